/*
 * Stores and checks which wh_id values each uid is granted, as rows of System_WhAuth keyed by
 * wa_id. Each method opens a new SqlUtil for one statement and keeps nothing between calls.
 * CheckMemberHasWhAuth lets AuthDAL admins through before it counts rows.
 */
using System;
using System.Data;
namespace SysCore.DAL
{
    public class WhAuthDAL
    {
     

       public void Add(SysCore.Model.WhAuth m)
       {
           SqlUtil util = new SqlUtil();

           // One row is added per call from uid and wh_id; wa_id is left out of the insert.
           string  sql = @"insert System_WhAuth(uid,wh_id)
                           select @uid,@wh_id";

           System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[2];
           parm[0] = new System.Data.SqlClient.SqlParameter("@uid", m.uid);
           parm[1] = new System.Data.SqlClient.SqlParameter("@wh_id", m.wh_id);
           util.ExecuteNonQuery(sql, parm);

       }



       public void Update(SysCore.Model.WhAuth m)
       {
           // The row is found by m.wa_id, and both uid and wh_id are replaced; an unknown wa_id
           // changes nothing.
           string  sql = @"update System_WhAuth set 
                           uid=@uid,
                           wh_id=@wh_id
                           where wa_id=@wa_id";

           System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[3];
           parm[0] = new System.Data.SqlClient.SqlParameter("@wa_id", m.wa_id);
           parm[1] = new System.Data.SqlClient.SqlParameter("@uid", m.uid);
           parm[2] = new System.Data.SqlClient.SqlParameter("@wh_id", m.wh_id);
           new SqlUtil().ExecuteNonQuery(sql, parm);

       }

       public SysCore.Model.WhAuth Get( int id)
       {
           SysCore.Model.WhAuth m = new  SysCore.Model.WhAuth();

           string  sql = @"select wa_id,uid,wh_id from System_WhAuth where wa_id=@wa_id";
           System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[1];
           parm[0] = new System.Data.SqlClient.SqlParameter("@wa_id", id);

           System.Data.SqlClient.SqlDataReader dr = new SqlUtil().GetDataReader(sql, parm);
            using (dr)
            {
               // An unmatched id leaves the loop unrun and returns a new model with default
               // values.
               while (dr.Read())
               {
                  m.wa_id = Convert.ToInt32(dr["wa_id"]);
                  m.uid = Convert.ToInt32(dr["uid"]);
                  m.wh_id = Convert.ToInt32(dr["wh_id"]);
                 }
           }
            return m;
       }

      public void Delete(Int32 wa_id)
      {
           SysCore.Model.WhAuth m = new  SysCore.Model.WhAuth();

           // IN with one parameter behaves as equality on wa_id.
           string  sql = @"delete System_WhAuth where wa_id in (@wa_id)";
           System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[1];
           parm[0] = new System.Data.SqlClient.SqlParameter("@wa_id", wa_id);

           new SqlUtil().ExecuteNonQuery(sql, parm);

       }

      public DataTable GetList(string module)
       {
         string  sql = @"select a.*
                        from System_WhAuth a
                        where a.uid like @module + '%'
                        order by a.uid";

           System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[1];
           parm[0] = new System.Data.SqlClient.SqlParameter("@module", (object)module ?? "");


           DataTable dt = new SqlUtil().GetDataTable(sql, parm);

           return dt;
       }

      public bool CheckMemberHasWhAuth(int uid, int wh_id) {


          // An admin passes for any wh_id, and the grant table is not read.
          bool IsAdmin = new AuthDAL().CheckUserIsAdmin(uid);
          if (IsAdmin == true) { return true; }

          string sql;
          sql = "select count(1) from System_WhAuth where uid=@uid and wh_id=@wh_id";
          System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[2];
          parm[0] = new System.Data.SqlClient.SqlParameter("@uid", uid);
          parm[1] = new System.Data.SqlClient.SqlParameter("@wh_id", wh_id);
          int res = Convert.ToInt32(new SqlUtil().ExecuteScalar(sql, parm));

          // Any count above zero grants access.
          if (res > 0) { return true; }

          return false;
      }

      public void DeleteMemberAuth(int uid)
      {
          string sql =  @"delete System_WhAuth where uid=@uid";
          // The uid is placed into the SQL text as digits, so the statement runs with a null
          // parameter list and removes all of that uid's rows.
          sql = sql.Replace("@uid", uid.ToString());

          new SqlUtil().ExecuteNonQuery(sql, null);

          
      }


    }
}
