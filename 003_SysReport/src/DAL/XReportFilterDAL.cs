/*
 * Reads and writes filter definitions in System_XReportFilter, each made of a code, a name and a
 * SQL text, and creates a new SqlUtil for each call. It mirrors XReportDAL: parameterised
 * single-row writes, lookup by xf_id, a check for whether a code is taken, and a
 * GetList/GetList_TotalNumbers pair that both pass pg through PageHelper.GetPageSQL. XReportView
 * reads GetListAll to match filter codes.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using SysCore;
using SysCore.Control;
using SysReport.Model;
namespace SysReport.DAL
{
    public class XReportFilterDAL
    {
        public void Add(XReportFilter m)
        {
            // xf_id is not in the column list, so the table supplies the id. Add does not check
            // whether xf_code is already used.
            string sql = @"insert System_XReportFilter(xf_code,xf_name,xf_sql)
                        select @xf_code,@xf_name,@xf_sql";
            SqlParameter[] parameters = { 
                         new SqlParameter("@xf_code",m.xf_code),
                        new SqlParameter("@xf_name",m.xf_name),
                        new SqlParameter("@xf_sql",m.xf_sql)
            
									    };
            new SqlUtil().ExecuteNonQuery(sql, parameters);
        }
        public XReportFilter Get(int xf_id)
        {
            // If no row matches, this comes back with xf_id 0 and null strings; otherwise NULL
            // text columns become empty strings.
            XReportFilter m = new XReportFilter();

           string sql = @"select *
                      from System_XReportFilter where xf_id=@xf_id";

            SqlParameter[] parameters = { 
                         new SqlParameter("@xf_id",xf_id)
            
									    };
            SqlUtil da = new SqlUtil();
           using(DataSet ds= da.GetDataSet(sql, parameters))
           {
               foreach (DataRow dr in ds.Tables[0].Rows)
               {
				   m.xf_id= Convert.ToInt32(dr["xf_id"]);
				   m.xf_code= dr["xf_code"].ToString();
				   m.xf_name= dr["xf_name"].ToString();
				   m.xf_sql= dr["xf_sql"].ToString();
               }
           }
            return m;
        }

        public void Update(XReportFilter m)
        {
			string sql = @"update System_XReportFilter set 
                        xf_code=@xf_code,
                        xf_name=@xf_name,
                        xf_sql=@xf_sql
                       where xf_id=@xf_id";

            SqlParameter[] parameters = { 
                         new SqlParameter("@xf_code",m.xf_code),
                        new SqlParameter("@xf_name",m.xf_name),
                        new SqlParameter("@xf_sql",m.xf_sql),
                        new SqlParameter("@xf_id",m.xf_id)
            
									    };
            new SqlUtil().ExecuteNonQuery(sql, parameters);
        }

        public void Delete(int xf_id)
        {
            // Only one id is bound, so at most the rows with that xf_id are removed.
            string sql = "delete System_XReportFilter where xf_id in (@xf_id)";

           SqlParameter[] parameters = { 
                         new SqlParameter("@xf_id",xf_id)
            
									    };
            new SqlUtil().ExecuteNonQuery(sql, parameters);
        }

        public DataTable GetListAll()
        {
            // Sorting by xf_id fixes the order in which XReportView.GetFastSearch emits filter
            // inputs.
            string sql = "select * from System_XReportFilter order by xf_id";
            DataTable dt = new SqlUtil().GetDataTable(sql, null);
            return dt;
        }

        public DataTable GetList(Hashtable pg, string sql_select_field)
        {
            string order_field = pg["order_field"].ToString();
            // Same check as XReportDAL.GetList: an empty value, or one containing parentheses,
            // quotes or semicolons, falls back to 'order by xf_id'. pg must hold the order_field
            // key, or ToString() throws.
            if (!Regex.IsMatch(order_field, @"^[\w\s,\.\[\]]+$"))
                order_field = "order by xf_id";
            pg["order_field"] = order_field;
            string sql = @"select ROW_NUMBER() OVER(@order_field) AS row_num,@sql_select_field 
                from(
                    select *
                    from System_XReportFilter
                )t
                where 1=1 ";
            // This is text substitution, so sql_select_field goes in unchanged and must be a valid
            // select list, such as '*' or 'xf_id,xf_code'.
            sql = sql.Replace("@order_field", order_field).Replace("@sql_select_field", sql_select_field);

            PageHelper ph = new PageHelper();

            sql = ph.GetPageSQL(sql, pg, true);

            DataTable dt = new SqlUtil().GetDataTable(sql, null);

            return dt;
        }
        public int GetList_TotalNumbers(Hashtable pg)
        {
            string sql = "select count(1) from System_XReportFilter where 1=1 ";
            PageHelper ph = new PageHelper();
            sql = ph.GetPageSQL(sql, pg, false);

            int num =Convert.ToInt32(new SqlUtil().ExecuteScalar(sql,null));
            return num;
        }

        public bool CheckExist(string xf_code)
        {
            string sql = "select count(1) from System_XReportFilter where xf_code=@xf_code";
            SqlParameter[] parameters = { 
                         new SqlParameter("@xf_code",xf_code)
            
									    };

           int m= Convert.ToInt32( new SqlUtil().ExecuteScalar(sql, parameters));
           if (m > 0)
               return true;
            else 
               return false;
        }
    }
}
