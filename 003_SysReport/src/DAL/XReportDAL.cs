/*
 * Reads and writes report definitions in the System_XReport table, one XReport per row, and
 * creates a new SqlUtil for each call. Add, Update and Delete each write a single row using
 * SqlParameters. Get and GetIdByCode look up one definition, and CheckExist tells whether a
 * module_code is taken. GetList and GetList_TotalNumbers are used as a pair: both pass their SQL
 * and the same pg Hashtable to PageHelper.GetPageSQL, the first to fetch rows numbered by row_num
 * and the second to count rows.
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
    public class XReportDAL
    {
        public void Add(XReport m)
        {
            // Inserts one row with the insert…select form. xr_id is not in the column list, so the
            // table supplies the id, which GetIdByCode can read back by module_code.
            string sql = @"insert System_XReport(module_code,module_name,column_names,filters,
                        keywords,date1,date2,textbox1,textbox2,order_field,html,temp_sql,report_sql)
                        select @module_code,@module_name,@column_names,@filters,
                        @keywords,@date1,@date2,@textbox1,@textbox2,@order_field,@html,@temp_sql,@report_sql";
            // Each property is passed as it is, so a null string gives a parameter whose Value is
            // null, not DBNull.Value.
            SqlParameter[] parameters = { 
                         new SqlParameter("@module_code",m.module_code),
                        new SqlParameter("@module_name",m.module_name),
                        new SqlParameter("@column_names",m.column_names),
                        new SqlParameter("@filters",m.filters),
                        new SqlParameter("@keywords",m.keywords),
                        new SqlParameter("@date1",m.date1),
                        new SqlParameter("@date2",m.date2),
                        new SqlParameter("@textbox1",m.textbox1),
                        new SqlParameter("@textbox2",m.textbox2),
                        new SqlParameter("@order_field",m.order_field),
                        new SqlParameter("@html",m.html),
                        new SqlParameter("@temp_sql",m.temp_sql),
                        new SqlParameter("@report_sql",m.report_sql)
            
									    };
            new SqlUtil().ExecuteNonQuery(sql, parameters);
        }
        public XReport Get(int xr_id)
        {
            // If no row matches, this instance comes back unchanged: xr_id stays 0 and every
            // string stays null.
            XReport m = new XReport();

           string sql = @"select *
                      from System_XReport where xr_id=@xr_id";

            SqlParameter[] parameters = { 
                         new SqlParameter("@xr_id",xr_id)
            
									    };
            SqlUtil da = new SqlUtil();
           using(DataSet ds= da.GetDataSet(sql, parameters))
           {
               // Each row overwrites m, so if several rows came back the last one would win. A
               // NULL text column becomes an empty string through DBNull.ToString(), while a NULL
               // xr_id would make Convert.ToInt32 throw.
               foreach (DataRow dr in ds.Tables[0].Rows)
               {
				   m.xr_id= Convert.ToInt32(dr["xr_id"]);
				   m.module_code= dr["module_code"].ToString();
				   m.module_name= dr["module_name"].ToString();
				   m.column_names= dr["column_names"].ToString();
				   m.filters= dr["filters"].ToString();
				   m.keywords= dr["keywords"].ToString();
				   m.date1= dr["date1"].ToString();
				   m.date2= dr["date2"].ToString();
				   m.textbox1= dr["textbox1"].ToString();
				   m.textbox2= dr["textbox2"].ToString();
				   m.order_field= dr["order_field"].ToString();
				   m.html= dr["html"].ToString();
				   m.temp_sql= dr["temp_sql"].ToString();
				   m.report_sql= dr["report_sql"].ToString();
               }
           }
            return m;
        }
        
        public int GetIdByCode(string module_code)
        {
           string sql = @"select xr_id
                      from System_XReport where module_code=@module_code";

            SqlParameter[] parameters = { 
                         new SqlParameter("@module_code",module_code)
            
									    };
            SqlUtil da = new SqlUtil();
          // If the scalar call yields null, Convert.ToInt32 returns 0, which is the same id that
          // an unfilled XReport carries.
          int xr_id=Convert.ToInt32( da.ExecuteScalar(sql, parameters));
          return xr_id;
        }

        public void Update(XReport m)
        {
			// Rewrites every column except xr_id, which only selects the row, so callers pass a
			// fully filled XReport; there is no partial update.
			string sql = @"update System_XReport set 
                        module_code=@module_code,
                        module_name=@module_name,
                        column_names=@column_names,
                        filters=@filters,
                        keywords=@keywords,
                        date1=@date1,
                        date2=@date2,
                        textbox1=@textbox1,
                        textbox2=@textbox2,
                        order_field=@order_field,
                        html=@html,
                        temp_sql=@temp_sql,
                        report_sql=@report_sql
                       where xr_id=@xr_id";

            SqlParameter[] parameters = { 
                         new SqlParameter("@module_code",m.module_code),
                        new SqlParameter("@module_name",m.module_name),
                        new SqlParameter("@column_names",m.column_names),
                        new SqlParameter("@filters",m.filters),
                        new SqlParameter("@keywords",m.keywords),
                        new SqlParameter("@date1",m.date1),
                        new SqlParameter("@date2",m.date2),
                        new SqlParameter("@textbox1",m.textbox1),
                        new SqlParameter("@textbox2",m.textbox2),
                        new SqlParameter("@order_field",m.order_field),
                        new SqlParameter("@html",m.html),
                        new SqlParameter("@temp_sql",m.temp_sql),
                        new SqlParameter("@report_sql",m.report_sql),
                        new SqlParameter("@xr_id",m.xr_id)
            
									    };
            new SqlUtil().ExecuteNonQuery(sql, parameters);
        }

        public void Delete(int xr_id)
        {
            // Only one id is bound, so this removes at most the rows with that id; an unknown id
            // deletes nothing.
            string sql = "delete System_XReport where xr_id in (@xr_id)";

           SqlParameter[] parameters = { 
                         new SqlParameter("@xr_id",xr_id)
            
									    };
            new SqlUtil().ExecuteNonQuery(sql, parameters);
        }

        public DataTable GetListAll()
        {
            string sql = "select * from System_XReport order by module_code";
            DataTable dt = new SqlUtil().GetDataTable(sql, null);
            return dt;
        }

        public DataTable GetList(Hashtable pg, string sql_select_field)
        {
            // pg must hold an order_field entry, because a missing key gives null and ToString()
            // throws. The value must be a whole clause such as 'order by module_code', since it
            // goes inside OVER(...).
            string order_field = pg["order_field"].ToString();
            // An empty value, or one with any character other than letters, digits, underscore,
            // whitespace, comma, dot or square brackets, becomes 'order by xr_id'. For example,
            // 'order by module_code desc' passes, but 'order by len(html)' fails because of the
            // parentheses.
            if (!Regex.IsMatch(order_field, @"^[\w\s,\.\[\]]+$"))
                order_field = "order by xr_id";
            // Writes the checked value back so the pg passed to GetPageSQL carries the same
            // ordering as the OVER clause.
            pg["order_field"] = order_field;
            string sql = @"select ROW_NUMBER() OVER(@order_field) AS row_num,@sql_select_field 
                from(
                    select *
                    from System_XReport
                )t
                where 1=1 ";
            // These @ names are text placeholders filled by string.Replace, not SqlParameters.
            // With 'order by module_code' and '*', the head reads 'select ROW_NUMBER() OVER(order
            // by module_code) AS row_num,*'. The trailing where 1=1 filters nothing and leaves a
            // where clause for text appended after it.
            sql = sql.Replace("@order_field", order_field).Replace("@sql_select_field", sql_select_field);

            PageHelper ph = new PageHelper();

            sql = ph.GetPageSQL(sql, pg, true);

            DataTable dt = new SqlUtil().GetDataTable(sql, null);

            return dt;
        }

        public int GetList_TotalNumbers(Hashtable pg)
        {
            // Passes false to GetPageSQL where GetList passes true, and never reads order_field.
            string sql = "select count(1) from System_XReport where 1=1 ";
            PageHelper ph = new PageHelper();
            sql = ph.GetPageSQL(sql, pg, false);

            int num =Convert.ToInt32(new SqlUtil().ExecuteScalar(sql,null));
            return num;
        }

        public bool CheckExist(string module_code)
        {
            string sql = "select count(1) from System_XReport where module_code=@module_code";
            SqlParameter[] parameters = { 
                         new SqlParameter("@module_code",module_code)
            
									    };

           // Any count above zero reports the code as taken; Add inserts without calling this.
           int m= Convert.ToInt32( new SqlUtil().ExecuteScalar(sql, parameters));
           if (m > 0)
               return true;
            else 
               return false;
        }
    }
}
