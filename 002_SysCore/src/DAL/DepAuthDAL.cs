/*
 * Stores and checks which dep_id values each uid is granted, as rows of System_DepAuth keyed by
 * da_id. Each method creates its own SqlUtil and runs one statement, so no state is kept between
 * calls and they may be called in any order. CheckMemberHasDepAuth first asks AuthDAL whether the
 * user is an admin and only then counts matching rows.
 */
using System;
using System.Data;
namespace SysCore.DAL
{
    public class DepAuthDAL
    {
     

       public void Add(SysCore.Model.DepAuth m)
       {
           SqlUtil util = new SqlUtil();

           // INSERT ... SELECT with two parameters adds one row per call; da_id is not supplied
           // here.
           string  sql = @"insert System_DepAuth(uid,dep_id)
                           select @uid,@dep_id";

           System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[2];
           parm[0] = new System.Data.SqlClient.SqlParameter("@uid", m.uid);
           parm[1] = new System.Data.SqlClient.SqlParameter("@dep_id", m.dep_id);
           util.ExecuteNonQuery(sql, parm);

       }



       public void Update(SysCore.Model.DepAuth m)
       {
           // m.da_id picks the row while uid and dep_id are overwritten from the model; a da_id
           // with no row updates nothing.
           string  sql = @"update System_DepAuth set 
                           uid=@uid,
                           dep_id=@dep_id
                           where da_id=@da_id";

           System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[3];
           parm[0] = new System.Data.SqlClient.SqlParameter("@da_id", m.da_id);
           parm[1] = new System.Data.SqlClient.SqlParameter("@uid", m.uid);
           parm[2] = new System.Data.SqlClient.SqlParameter("@dep_id", m.dep_id);
           new SqlUtil().ExecuteNonQuery(sql, parm);

       }

       public SysCore.Model.DepAuth Get( int id)
       {
           SysCore.Model.DepAuth m = new  SysCore.Model.DepAuth();

           string  sql = @"select da_id,uid,dep_id from System_DepAuth where da_id=@da_id";
           System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[1];
           parm[0] = new System.Data.SqlClient.SqlParameter("@da_id", id);

           System.Data.SqlClient.SqlDataReader dr = new SqlUtil().GetDataReader(sql, parm);
            using (dr)
            {
               // If nothing matches, the loop never runs and the caller gets a fresh model with
               // default values, not null or an exception.
               while (dr.Read())
               {
                  m.da_id = Convert.ToInt32(dr["da_id"]);
                  m.uid = Convert.ToInt32(dr["uid"]);
                  m.dep_id = Convert.ToInt32(dr["dep_id"]);
                 }
           }
            return m;
       }

      public void Delete(Int32 da_id)
      {
           SysCore.Model.DepAuth m = new  SysCore.Model.DepAuth();

           // A single parameter inside IN (...) acts as plain equality, so this removes the rows
           // whose da_id equals the argument.
           string  sql = @"delete System_DepAuth where da_id in (@da_id)";
           System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[1];
           parm[0] = new System.Data.SqlClient.SqlParameter("@da_id", da_id);

           new SqlUtil().ExecuteNonQuery(sql, parm);

       }

      public DataTable GetList(string module)
       {
         string  sql = @"select a.*
                        from System_DepAuth a
                        where a.uid like @module + '%'
                        order by a.uid";

           System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[1];
           parm[0] = new System.Data.SqlClient.SqlParameter("@module", (object)module ?? "");


           DataTable dt = new SqlUtil().GetDataTable(sql, parm);

           return dt;
       }

      public bool CheckMemberHasDepAuth(int uid, int dep_id) {


          // Admins get true without any query on System_DepAuth, so they pass for every dep_id.
          bool IsAdmin = new AuthDAL().CheckUserIsAdmin(uid);
          if (IsAdmin == true) { return true; }

          string sql;
          sql = "select count(1) from System_DepAuth where uid=@uid and dep_id=@dep_id";
          System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[2];
          parm[0] = new System.Data.SqlClient.SqlParameter("@uid", uid);
          parm[1] = new System.Data.SqlClient.SqlParameter("@dep_id", dep_id);
          // count(1) is converted to an int, and any value above zero means at least one grant row
          // exists.
          int res = Convert.ToInt32(new SqlUtil().ExecuteScalar(sql, parm));

          if (res > 0) { return true; }

          return false;
      }

      public void DeleteMemberAuth(int uid)
      {
          string sql =  @"delete System_DepAuth where uid=@uid";
          // The integer uid is written into the SQL text by string replacement, so no parameter
          // array is passed, and every row for that uid is removed.
          sql = sql.Replace("@uid", uid.ToString());

          new SqlUtil().ExecuteNonQuery(sql, null);

          
      }


    }
}
