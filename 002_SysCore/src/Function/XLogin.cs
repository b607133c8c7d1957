/*
 * Validates a login step by step and, on success, fills the session with the user's identity,
 * licence limits and online-user id; LogOut removes the identity part. Each failed step returns a
 * message string instead of throwing, and only the literal "success" means the login went through.
 * The order matters: the database name is checked in master before the member lookup, the password
 * is encrypted before comparison, and the licence and user-count checks run before the online row
 * is written.
 */
using System;
using System.Web;
using SysCore;
using SysDoor;
using SysCore.Model;
using System.Xml;

namespace SysCore.Function
{
    public class XLogin
    {
        public String Login(String db_id,String username, String password, String login_date)
        {

            // A null argument throws NullReferenceException here instead of producing a message.
            username = username.Trim();
            password = password.Trim();
            db_id = db_id.Trim();

            if (username.Equals("")) return "请输入用户名！";
            if (password.Equals("")) return "请输入密码！";
            if (db_id.Equals("")) return "请输入账套号！";

            try { 
                DateTime.Parse(login_date);
            }catch{
                return "日期格式不正确！";
            }

            // DateTime.Parse accepts short forms, so these checks also require at least ten
            // characters and a hyphen, which rejects slash-only forms.
            if (login_date.Length < 10)
            {
                return "日期格式不正确！";
            }

            if (login_date.LastIndexOf("-") < 0)
            {
                return "日期格式不正确！";
            }

            SqlUtil util = new SqlUtil();
            util.SetDatabaseName("master");
            // db_id "01" gives "xplat01", which must exist in master..sysdatabases. On a miss the
            // session db_id is cleared; on a hit it is set before any member query.
            string db_name = "xplat"+db_id;
            string sql = "select count(1) from master..sysdatabases where [name]=@db_name;";
            System.Data.SqlClient.SqlParameter[] parm = { new System.Data.SqlClient.SqlParameter ("db_name",db_name) };
            if (Convert.ToInt32(util.ExecuteScalar(sql,parm)) == 0)
            {
                HttpContext.Current.Session["db_id"] = "";
                return "账套" + db_id + "不存在！";
            }

            db_name = "xplat" + db_id;
      
            HttpContext.Current.Session["db_id"] = db_id;


            // CheckLogin and GetByLogin both receive the encrypted value, not the typed one.
            password = XTools.Encrypt(password);


            SysCore.Model.Member m = new Model.Member();
            m.username = username;
            m.password = password;


            SysCore.DAL.MemberDAL dalMember = new DAL.MemberDAL();
            bool IsOK;

            IsOK = dalMember.CheckLogin(m);
            if (IsOK == false)
            {
                return "用户名不存在或密码有错！";
            }
            else {

                m = dalMember.GetByLogin(username, password);

                HttpContext.Current.Session["login_date"] = login_date;
                HttpContext.Current.Session["uid"] = m.uid;
                HttpContext.Current.Session["username"] = m.username;
                HttpContext.Current.Session["nickname"] = m.nickname;

                // Session.Timeout is in minutes, so an idle session lasts two hours.
                HttpContext.Current.Session.Timeout = 120;


                //序列号相关
                SysDoor.XCenter dalCenter = new XCenter();
                bool IsDevelopModel = new DevelopModel().CheckIsDevelopModel();
                int allow_user_numbers = 0;

                // Outside develop mode, the serial number from App_Data/site.xml goes through
                // GetOldCode, and any exception there ends the login with a re-authorisation
                // message.
                if (IsDevelopModel == false)
                {

                    XmlDocument doc = new XmlDocument();
                    doc.Load(HttpContext.Current.Server.MapPath("~/App_Data/site.xml"));
                    XmlNodeList list = doc.GetElementsByTagName("serial_number");
                    string serial_number = list[0].InnerText;


                    string old_code = "";
                    try
                    {
                        old_code = dalCenter.GetOldCode(serial_number);
                    }
                    catch
                    {
                        return "序列号不正确，请重新进行授权！";

                    }


                    // "5|abc|" gives 5 allowed users, rights_modules "abc" and an empty expiry,
                    // which skips the date check. Fewer than three parts throws
                    // IndexOutOfRangeException.
                    string[] arr_old_code = old_code.Split('|');

                     allow_user_numbers = Convert.ToInt32(arr_old_code[0]);
                    HttpContext.Current.Session["allow_user_numbers"] = allow_user_numbers;

                    string rights_modules = arr_old_code[1];
                    HttpContext.Current.Session["rights_modules"] = rights_modules;

                    string expiry_date = arr_old_code[2];
                    HttpContext.Current.Session["expiry_date"] = expiry_date;

                    if ((expiry_date != null && expiry_date.Equals("") == false))
                    {
                        DateTime date_login_date = DateTime.Parse(login_date);
                        DateTime date_expiry_date = DateTime.Parse(expiry_date);

                        // Compare >= 0 refuses the login on the expiry date itself, not only after
                        // it.
                        if (DateTime.Compare(date_login_date, date_expiry_date) >= 0)
                        {
                            return "本期系统在"+ expiry_date +"已到期，请续费！";
                        }
                    }
                }




                //处理在线用户
               SysCore.Model.OnlineUsers m_onlineUsers= new SysCore.Model.OnlineUsers();
               SysCore.DAL.OnlineUsersDAL dalOnlineUsers = new SysCore.DAL.OnlineUsersDAL();
               // The user's earlier online rows are deleted before counting, so logging in again
               // does not count against the limit.
               dalOnlineUsers.DeleteByUser(m.uid);

               int consortium_count = dalOnlineUsers.GetOnlineUserCount();

               if (IsDevelopModel == false)
               {
                   // With 5 allowed and 5 others online the count is 5 and the login is refused.
                   // In develop mode the limit stays 0 and is never checked.
                   if (consortium_count >= allow_user_numbers)
                   {
                       return "用户数已满!";
                   }
               }



               m_onlineUsers.u_id = m.uid;
               m_onlineUsers.login_date = Convert.ToDateTime(login_date);


               try
               {
                   // Errors reading the host name are swallowed, leaving ip at the model default.
                   m_onlineUsers.ip = HttpContext.Current.Request.UserHostName;
               }
               catch { }


               dalOnlineUsers.Add(m_onlineUsers);


               new SysCore.DAL.UserLogDAL().AddUserLog("系统", "登录系统", m.uid, m.username);
               // online_id is read back after the insert so that LogOut can delete this row.
               HttpContext.Current.Session["online_id"] = dalOnlineUsers.GetOnlineIDByUserID(m.uid);

               return "success";
             

            }

        }//login


        public String LogOut()
        {

            try
            {

                SysCore.DAL.OnlineUsersDAL dal = new SysCore.DAL.OnlineUsersDAL();
                 // A missing online_id converts to 0. Any exception here or below is returned as
                 // its message instead of "success".
                 dal.Delete(Convert.ToInt32( HttpContext.Current.Session["online_id"]));

                HttpContext.Current.Session["db_id"] = null;
                HttpContext.Current.Session["login_date"] =null;
                HttpContext.Current.Session["uid"] = null;
                HttpContext.Current.Session["username"] = null;
                HttpContext.Current.Session["nickname"] = null;

            }
            catch (Exception e)
            {
                return e.Message;
            }

            return "success";

        }

   

    }
}
