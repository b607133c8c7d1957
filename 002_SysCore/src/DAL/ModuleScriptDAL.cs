/*
 * Reads and writes scripts in System_ModuleScript, each identified by ms_id and also found by
 * ms_code. GetByCode resolves a code to an id with a scalar query and then reuses Get for the full
 * row. GetList and GetList_TotalNumbers work as a pair for paged lists. Both send the caller's
 * Hashtable through PageHelper.GetPageSQL. The first returns rows numbered by ROW_NUMBER and the
 * second returns the count.
 */
using System;
using System.Data;

namespace SysCore.DAL
{
    public class ModuleScriptDAL
    {
       public void Add(SysCore.Model.ModuleScript m)
       {
           LoginInfo li = new LoginInfo();

           // All five text columns are supplied; ms_id is not given.
           string  sql = @"insert System_ModuleScript(ms_code,ms_name,ms_type,remark,script)
                        select @ms_code,@ms_name,@ms_type,@remark,@script";

           SqlUtil util = new SqlUtil();

           System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[5];
           parm[0] = new System.Data.SqlClient.SqlParameter("@ms_code", m.ms_code);
           parm[1] = new System.Data.SqlClient.SqlParameter("@ms_name", m.ms_name);
           parm[2] = new System.Data.SqlClient.SqlParameter("@ms_type", m.ms_type);
           parm[3] = new System.Data.SqlClient.SqlParameter("@remark", m.remark);
           parm[4] = new System.Data.SqlClient.SqlParameter("@script", m.script);
           util.ExecuteNonQuery(sql, parm);

       }

       public SysCore.Model.ModuleScript Get(int ms_id)
       {
           SysCore.Model.ModuleScript m = new SysCore.Model.ModuleScript();

           string  sql = @"select ms_id,ms_code,ms_name,ms_type,remark,script from System_ModuleScript where ms_id=@ms_id";
           System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[1];
           parm[0] = new System.Data.SqlClient.SqlParameter("@ms_id", ms_id);


           System.Data.SqlClient.SqlDataReader dr = new SqlUtil().GetDataReader(sql, parm);
            using (dr)
            {
               // With no matching ms_id the model keeps its default values. DBNull.ToString yields
               // an empty string, so NULL columns arrive as "".
               while (dr.Read())
               {
                  m.ms_id = Convert.ToInt32(dr["ms_id"]);
                  m.ms_code = dr["ms_code"].ToString();
                  m.ms_name = dr["ms_name"].ToString();
                  m.ms_type = dr["ms_type"].ToString();
                  m.remark = dr["remark"].ToString();
                  m.script = dr["script"].ToString();
                 }
           }
            return m;
       }

        public SysCore.Model.ModuleScript GetByCode(String ms_code)
        {
            string sql = @"select ms_id from System_ModuleScript where ms_code=@ms_code";
            System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[1];
            parm[0] = new System.Data.SqlClient.SqlParameter("@ms_code", ms_code);



            int ms_id;
            // Convert.ToInt32 turns a null scalar into 0, so an unknown code ends in Get(0) rather
            // than an exception.
            ms_id= Convert.ToInt32(new SqlUtil().ExecuteScalar(sql, parm));

            return this.Get(ms_id);

        }



       public void Update(SysCore.Model.ModuleScript m)
       {
           // Only remark and script change, so ms_code, ms_name and ms_type keep their inserted
           // values. The array order does not matter because parameters bind by name.
           string  sql = @"update System_ModuleScript set 
                           remark=@remark,
                           script=@script
                           where ms_id=@ms_id";

           System.Data.SqlClient.SqlParameter[] parm = new System.Data.SqlClient.SqlParameter[3];
           parm[0] = new System.Data.SqlClient.SqlParameter("@script", m.script);
           parm[1] = new System.Data.SqlClient.SqlParameter("@remark", m.remark);
           parm[2] = new System.Data.SqlClient.SqlParameter("@ms_id", m.ms_id);
           new SqlUtil().ExecuteNonQuery(sql, parm);


       }

       public DataTable GetList(System.Collections.Hashtable pg,string sql_select_field)
       {
           
           // pg must hold "order_field", or ToString on the missing value throws
           // NullReferenceException. The value goes inside OVER(...), so it must be a whole clause
           // such as "order by ms_id".
           string order_field = pg["order_field"].ToString();

           string sql = @"select ROW_NUMBER() OVER(@order_field) AS row_num,@sql_select_field 
                from(
                    select *
                    from System_ModuleScript
                )t
                where 1=1 ";

           // Both placeholders are filled by text replacement, not SQL parameters, which is why
           // the query later runs with a null parameter list. sql_select_field is a column list
           // such as "ms_id,ms_code".
           sql = sql.Replace("@order_field", order_field).Replace("@sql_select_field", sql_select_field);

           SysCore.Control.PageHelper pageHelper = new SysCore.Control.PageHelper();
           // The flag is true here and false in GetList_TotalNumbers; it is the only difference
           // between the two PageHelper calls.
           sql = pageHelper.GetPageSQL(sql, pg, true);



           SqlUtil util = new SqlUtil();
           System.Data.DataTable dt = util.GetDataTable(sql, null);

           return dt;
       }

       public int GetList_TotalNumbers(System.Collections.Hashtable pg) {
           string sql = "select count(1) from System_ModuleScript where 1=1 ";

           SysCore.Control.PageHelper pageHelper = new SysCore.Control.PageHelper();
           sql = pageHelper.GetPageSQL(sql, pg, false);

           int TotalNumbers;

           SqlUtil util = new SqlUtil();
           System.Data.SqlClient.SqlParameter[] parm = null;

           object obj = util.ExecuteScalar(sql, parm);

           // The direct cast needs a boxed int, which count(1) returns. A null would throw
           // NullReferenceException and any other type would throw InvalidCastException.
           TotalNumbers = (int)obj;

           return TotalNumbers;

       }
    }





}
