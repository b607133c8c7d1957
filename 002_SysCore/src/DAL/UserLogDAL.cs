/*
 * Writes and lists the operation log in System_UserLog. AddUserLog packs its arguments into a
 * UserLog and hands it to Add. Add fills the user fields from a new LoginInfo, the address from
 * the current HTTP request and the time from DateTime.Now, so it needs a live HttpContext. GetList
 * and GetList_TotalNumbers return a numbered page of rows and the matching count through
 * PageHelper.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using SysCore;
using SysCore.Model;
using System.Collections;
using System.Data;
using System.Web;
using SysCore.Control;

namespace SysCore.DAL
{
    public class UserLogDAL
    {
        /// <summary>
        /// 添加操作日志
        /// </summary>
        /// <param name="m"></param>
        public void Add(UserLog m)
        {
            

            // uid, nickname and login_date come from this LoginInfo, not from m, and LI.login_date
            // must be convertible by Convert.ToDateTime.
            LoginInfo LI = new LoginInfo();


            // system_date is bound to DateTime.Now at insert time and ip_addr to
            // Request.UserHostName. Only module, op_type, order_id and order_number are taken from
            // m.
            string s_sql = @"insert System_UserLog(module,op_type,order_id,order_number,uid,nickname,login_date,system_date,ip_addr)
                        select @module,@op_type,@order_id,@order_number,@uid,@nickname,@login_date,@system_date,@ip_addr";
            SqlParameter[] arrParams ={  
			                                new SqlParameter("@module",m.module),
                                            new SqlParameter("@op_type",m.op_type),
                                            new SqlParameter("@order_id",XTools.IntToDBNull(m.order_id)),
                                            new SqlParameter("@order_number",m.order_number),
                                            new SqlParameter("@uid",LI.uid),
                                            new SqlParameter("@nickname",LI.nickname),
                                            new SqlParameter("@login_date",Convert.ToDateTime(LI.login_date)),
                                            new SqlParameter("@system_date",DateTime.Now),
                                            new SqlParameter("@ip_addr",HttpContext.Current.Request.UserHostName)
                                      };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(s_sql, arrParams);
        }

        /// <summary>
        /// 添加操作日志-in
        /// </summary>
        /// <param name="module"></param>
        /// <param name="op_type"></param>
        /// <param name="order_id"></param>
        /// <param name="order_number"></param>
        public void AddUserLog(string module, string op_type, int? order_id, string order_number)
        {
            // order_id may be null; Add passes it through XTools.IntToDBNull before binding.
            UserLog m = new UserLog();
            m.module = module;
            m.op_type = op_type;
            m.order_id = order_id;
            m.order_number = order_number;
            m.system_date = DateTime.Now;
            this.Add(m);
        }


        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetList(Hashtable pg, string sql_select_field)
        {
            // Follows the same pattern as the online user list. pg["order_field"] must be a full
            // ORDER BY clause to sit inside OVER(...), and sql_select_field is pasted in as the
            // column list.
            string order_field = pg["order_field"].ToString();
            string Sql = @"select ROW_NUMBER() OVER(@order_field) AS row_num,@sql_select_field 
                from(
                    select *
                    from System_UserLog
                )t
                where 1=1 ";
            Sql = Sql.Replace("@order_field", order_field).Replace("@sql_select_field", sql_select_field);
            PageHelper p = new PageHelper();
            Sql = p.GetPageSQL(Sql, pg, true);
            SqlUtil h = new SqlUtil();
            DataTable dt = h.GetDataTable(Sql, null);
            return dt;
        }


        /// <summary>
        /// 获取列表－分页
        /// </summary>
        /// <returns></returns>
        public int GetList_TotalNumbers(Hashtable pg)
        {
            // The count starts from an open "where 1=1 " so GetPageSQL, called with false, can
            // extend it from the same pg as GetList.
            string Sql = "select count(1) from System_UserLog where 1=1 ";
            PageHelper p = new PageHelper();
            Sql = p.GetPageSQL(Sql, pg, false);
            int iTotalNumbers = (int)new SqlUtil().ExecuteScalar(Sql, null);
            return iTotalNumbers;
        }
    }
}
