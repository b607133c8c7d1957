using System;

namespace SysCore.Control
{
    public class PhoneModule
    {
        private AuthUI au = new AuthUI();

        private string html = "";
        public void PushModule(string auth_code, string module_name, string url,string img)
        {
            if (au.AuthCheck(auth_code))
            {
                html+="<li><a href='" + url + "'>" + module_name + "</a></li>";
            }
        }

        public string CreateModule()
        {
            SysDoor.XCenter xc=new SysDoor.XCenter();

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            //检测当前是否时开发者模式

            bool is_dev_model = new Function.DevelopModel().CheckIsDevelopModel();

            //判断是否开发者模式（开发者模式下不进行此类验证）
            if (!is_dev_model)
            {
                Random ran = new Random();

                // Next(10) returns 0 to 9, so the check below runs on about one call in ten.
                int control = ran.Next(10); //这个数字越大越宽松

                //随机检测
                if (control == 1)
                {
                    doc.Load(System.Web.HttpContext.Current.Server.MapPath("~/App_Data/site.xml"));
                    string serial_number = doc.GetElementsByTagName("serial_number")[0].InnerText;


                    string new_str_code = "";
                    try
                    {
                        // If GetOldCode throws, the user sees an alert, is logged out, and the
                        // response ends before the result is split.
                        new_str_code = xc.GetOldCode(serial_number);
                    }
                    catch
                    {
                        System.Web.HttpContext.Current.Response.Write("<script>alert('序列号出错!');top.location='/Default.aspx';</script>");


                        SysCore.Function.XLogin xl = new SysCore.Function.XLogin();
                        xl.LogOut();


                        System.Web.HttpContext.Current.Response.End();
                    }

                    string[] parts = new_str_code.Split('|');
                    // The result is split on '|': part 0 must parse as an integer user limit, and
                    // part 1 is the module list.
                    int user_count = Convert.ToInt32(parts[0]);

                    string modules = parts[1];
                    // SystemModule.LoadModule reads this session value to limit the modules shown.
                    System.Web.HttpContext.Current.Session["rights_modules"] = modules;

                    SysCore.DAL.OnlineUsersDAL ol = new SysCore.DAL.OnlineUsersDAL();
                    int online_user_count = ol.GetOnlineUserCount();
                    if (!is_dev_model)
                    {
                        // The check uses >=, so with a limit of 10 and 10 users online the request
                        // is refused.
                        if (online_user_count >= user_count)
                        {
                            System.Web.HttpContext.Current.Response.Write("<script>alert('用户数已满!\\n当前用户数:" + online_user_count + ",许可用户数:" + user_count + "');</script>");


                            SysCore.Function.XLogin xl = new SysCore.Function.XLogin();
                            xl.LogOut();
                            System.Web.HttpContext.Current.Response.End();
                        }
                    }

                }

            }
            else
            {
                string cur_url = System.Web.HttpContext.Current.Request.Url.ToString();
                // This is a substring test anywhere in the full URL, not a host comparison.
                if (cur_url.IndexOf("localhost") == -1 && cur_url.IndexOf("127.0.0.1") == -1)
                {
                    System.Web.HttpContext.Current.Response.Write("<script>alert('开发者模式下只允许通过localhost访问!');</script>");


                    SysCore.Function.XLogin xl = new SysCore.Function.XLogin();
                    xl.LogOut();
                    System.Web.HttpContext.Current.Response.End();
                }
            }

            // The items are wrapped in ul id menu whether or not any module passed its check.
            return "<ul id='menu'>"+html+"</ul>";
        }
    }
}
