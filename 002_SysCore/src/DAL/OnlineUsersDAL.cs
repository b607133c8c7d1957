/*
 * Tracks signed-in users in System_OnlineUsers and keeps one live session per user. Add removes
 * any earlier rows for the same u_id before inserting a fresh row stamped by the database's
 * getdate(). A new login therefore deletes the ou_id that an older session was holding.
 * CheckUserOut runs inside a web request and reads the current session's online_id. Unless
 * DevelopModel.xml switches the check off, it ends the response with a redirect script when that
 * id is no longer in the table. The remaining methods are single-statement reads, updates, deletes
 * and paged lists through SqlUtil and PageHelper.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using SysCore;
using SysCore.Model;
using System.Collections;
using System.Data;
using System.Web;
using System.Xml;
using SysCore.Control;

namespace SysCore.DAL
{
    public class OnlineUsersDAL
    {
        /// <summary>
        /// 增加在线用户
        /// </summary>
        /// <param name="m"></param>
        public void Add(OnlineUsers m)
        {
            //先删除
             DeleteByUser(m.u_id);

            // login_date comes from the database clock via getdate(), not from m, so stored login
            // times follow the server's clock.
            string Sql = @"insert System_OnlineUsers(u_id,login_date,ip)
                        select @u_id,getdate(),@ip";
            SqlParameter[] arrParams ={ 
                                            new SqlParameter("@u_id",m.u_id),
                                            new SqlParameter("@ip",m.ip)
		                              };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(Sql, arrParams);


        }

        /// <summary>
        /// 取回在线用户
        /// </summary>
        /// <param name="ou_id"></param>
        /// <returns></returns>
        public OnlineUsers Get(int ou_id)
        {
            // A missing ou_id yields a blank OnlineUsers. Each column read below is converted
            // directly, so the matching row is expected to hold non-null u_id and login_date.
            OnlineUsers m = new OnlineUsers();
            string Sql = @"select *
                      from System_OnlineUsers where ou_id=@ou_id";
            SqlParameter[] arrParams ={ new SqlParameter("@ou_id", ou_id) };
            SqlUtil h = new SqlUtil();
            using (SqlDataReader dr = h.GetDataReader(Sql, arrParams))
            {
                while (dr.Read())
                {
                    m.ou_id = Convert.ToInt32(dr["ou_id"]);
                    m.u_id = Convert.ToInt32(dr["u_id"]);
                    m.login_date = Convert.ToDateTime(dr["login_date"]);
                    m.ip = dr["ip"].ToString();
                }
            }
            return m;
        }

        public int GetOnlineIDByUserID(int u_id)
        {
            OnlineUsers m = new OnlineUsers();
            // Takes the highest ou_id for the user. Because Add deletes earlier rows first, there
            // is normally only one row to choose from.
            string Sql = "select max(ou_id) from System_OnlineUsers where u_id=@u_id";
            SqlParameter[] arrParams ={ new SqlParameter("@u_id", u_id) };
            SqlUtil h = new SqlUtil();
            return Convert.ToInt32(h.ExecuteScalar(Sql, arrParams));
        }

        public void Update(OnlineUsers m)
        {
            // Rewrites every column for the row with this ou_id, including login_date taken from
            // m.
            string Sql = @"update System_OnlineUsers set 
                        u_id=@u_id,
                        login_date=@login_date,
                        ip=@ip
                       where ou_id=@ou_id";
            SqlParameter[] arrParams ={ 
                                         new SqlParameter("@u_id",m.u_id),
                                         new SqlParameter("@login_date",m.login_date),
                                         new SqlParameter("@ip",m.ip),
                                         new SqlParameter("@ou_id",m.ou_id)
		                              };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(Sql, arrParams);

        }

        /// <summary>
        /// 删除在线用户
        /// </summary>
        public void Delete(int ou_id)
        {
            OnlineUsers m = new OnlineUsers();
            // The IN list holds one parameter, so exactly one ou_id is matched.
            string Sql = @"delete System_OnlineUsers where ou_id in (@ou_id)";
            SqlParameter[] arrParams ={ new SqlParameter("@ou_id", ou_id) };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(Sql, arrParams);
        }
          /// <summary>
        /// 删除在线用户
        /// </summary>
        public void DeleteByUser(int u_id)
        {
            OnlineUsers m = new OnlineUsers();
            // Clears all rows for one user. Add calls this first, which is what removes an older
            // session's online_id and makes CheckUserOut eject that session.
            string Sql = @"delete System_OnlineUsers where u_id in (@u_id)";
            SqlParameter[] arrParams ={ new SqlParameter("@u_id", u_id) };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(Sql, arrParams);
        }

        /// <summary>
        /// 取回所有在线用户
        /// </summary>
        /// <returns></returns>
        public DataTable GetListAll()
        {
            string Sql = @"select * from System_OnlineUsers order by u_id";
            SqlUtil h = new SqlUtil();
            DataTable dt = h.GetDataTable(Sql, null);
            return dt;
        }


        /// <summary>
        /// 获取在线用户数
        /// </summary>
        /// <returns></returns>
        public int GetOnlineUserCount()
        {
            // Counts rows, not distinct users; with Add's delete-then-insert, the two normally
            // agree.
            string Sql = "select count(1) from System_OnlineUsers";
            int iTotalNumbers = (int)new SqlUtil().ExecuteScalar(Sql, null);
            return iTotalNumbers;
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetList(Hashtable pg, string sql_select_field)
        {
            // pg must contain "order_field", and its value goes inside OVER(...), so it has to be
            // a whole clause. For example, "order by login_date desc" gives "ROW_NUMBER()
            // OVER(order by login_date desc) AS row_num,...". sql_select_field is pasted in as the
            // column list after row_num.
            string order_field = pg["order_field"].ToString();
            string Sql = @"select ROW_NUMBER() OVER(@order_field) AS row_num,@sql_select_field 
                from(
                    select *
                    from System_OnlineUsers
                )t
                where 1=1 ";
            Sql = Sql.Replace("@order_field", order_field).Replace("@sql_select_field", sql_select_field);
            PageHelper p = new PageHelper();
            // GetPageSQL gets true here and false in GetList_TotalNumbers, the count that pairs
            // with this list.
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
            // The count starts from an open "where 1=1 " for PageHelper.GetPageSQL to extend using
            // the same pg as GetList.
            string Sql = "select count(1) from System_OnlineUsers where 1=1 ";
            PageHelper p = new PageHelper();
            Sql = p.GetPageSQL(Sql, pg, false);
            int iTotalNumbers = (int)new SqlUtil().ExecuteScalar(Sql, null);
            return iTotalNumbers;
        }

        /// <summary>
        /// 检查用户是否存在
        /// </summary>
        /// <param name="u_id">用户id</param>
        /// <returns></returns>
        public bool CheckExist(int u_id)
        {
            string Sql = "select count(1) from System_OnlineUsers where u_id=@u_id";
            SqlParameter[] arrParams ={ new SqlParameter("@u_id", u_id) };
            SqlUtil h = new SqlUtil();
            int iResult = Convert.ToInt32(h.ExecuteScalar(Sql, arrParams));
            // True when the user has at least one row, whatever its ou_id.
            if (iResult > 0) return true;
            return false;
        }

        /// <summary>
        /// 检查用户是否在线，如果不在线于返回登录页面
        /// </summary>
        public void CheckUserOut()
        {
            XmlDocument myDoc = new XmlDocument();
            myDoc.XmlResolver = null;
            //获取文件路径
            string mypath = "~/System/Config/DevelopModel.xml";
            //加载XMl文档
            myDoc.Load(HttpContext.Current.Server.MapPath(mypath));
            //获取配置文件内容
            string develop_model = myDoc.GetElementsByTagName("develop_model")[0].InnerText.Trim();
            // The first develop_model element in DevelopModel.xml controls the check. Only trimmed
            // text exactly equal to "True", case-sensitive, skips it; "true" or any other value
            // keeps it on.
            if (!develop_model.Equals("True"))
            {
                // A missing online_id session value converts to 0, and the count is then run for
                // ou_id 0 like any other id.
                int online_id = Convert.ToInt32(HttpContext.Current.Session["online_id"]);
                const string Sql = "select count(1) from System_OnlineUsers where ou_id=@online_id";
                SqlParameter[] arrParams = { new SqlParameter("@online_id", online_id) };
                int result = Convert.ToInt32(new SqlUtil().ExecuteScalar(Sql, arrParams));
                // Zero rows means this session's ou_id is gone, for example after the same user
                // logged in again through Add. The page then gets an alert script that moves the
                // top window to "/", and Response.End stops the rest of the page.
                if (result == 0)
                {
                    HttpContext.Current.Response.Write(@"<script type='text/javascript'>alert('当前用户已在别处登陆，您被踢出！');top.location='/';</script>");
                    HttpContext.Current.Response.End();
                }
            }
        }
    }
}
