/*
 * Builds the current user's identity from the session values written at login. If there is no uid
 * in the session and develop mode is on, it uses fixed values from DevelopModel.xml instead. If
 * neither applies, the strings stay null and uid stays 0.
 */
using System;
using System.Web;
using System.Xml;

namespace SysCore
{
    public class LoginInfo
    {
        private String _db_id;
        private String _login_date;
        private int _uid;
        private String _username;
        private String _nickname;

        public String db_id { get { return _db_id; } set { _db_id = value; } }
        public String login_date { get { return _login_date; } set { _login_date = value; } }
        public int uid { get { return _uid; } set { _uid = value; } }
        public String username { get { return _username; } set { _username = value; } }
        public String nickname { get { return _nickname; } set { _nickname = value; } }


        public LoginInfo()
        {
            // Only uid is tested. Once it is set, the other four keys must also exist, because
            // ToString on a missing one throws NullReferenceException.
            if (HttpContext.Current.Session["uid"] != null)
            {

                db_id = HttpContext.Current.Session["db_id"].ToString();
                login_date = HttpContext.Current.Session["login_date"].ToString();
                uid = Convert.ToInt32(HttpContext.Current.Session["uid"]);
                username = HttpContext.Current.Session["username"].ToString();
                nickname = HttpContext.Current.Session["nickname"].ToString();


            }
            else {

                XmlDocument doc = new XmlDocument();
                string file_path = "~/System/Config/DevelopModel.xml";
                doc.Load(HttpContext.Current.Server.MapPath(file_path));
                XmlNodeList list = doc.GetElementsByTagName("develop_model");
                string model = list[0].InnerText.Trim();


                // As in DevelopModel, only the exact text "True" turns on the fallback identity.
                if (model.Equals("True"))
                {


                    db_id = doc.GetElementsByTagName("db_id")[0].InnerText;
                    uid = Convert.ToInt32(doc.GetElementsByTagName("uid")[0].InnerText);
                    username = doc.GetElementsByTagName("username")[0].InnerText;
                    nickname = doc.GetElementsByTagName("nickname")[0].InnerText;
                    login_date = doc.GetElementsByTagName("login_date")[0].InnerText;

                }
        
            }
        }

        public String GetSearchBeginDate()
        {
            // login_date must parse. AddMonths clamps the day, so the 31st becomes the 30th when
            // the previous month has 30 days, and the result is formatted yyyy-MM-dd.
            DateTime dt = DateTime.Parse(login_date);
            dt = dt.AddMonths(-1);
            return dt.ToString("yyyy-MM-dd");
        }

    }
}
