/*
 * Renders the module launcher list. It refreshes online-user state, asks ModuleDAL for modules
 * matching a condition string, and skips modules the user has no right to unless the user is an
 * admin. Each remaining row becomes an li link. For an empty category outside developer mode,
 * modules are limited to the session rights_modules list, which PhoneModule.CreateModule stores,
 * so that session value must already exist.
 */
using System;
using SysCore.DAL;
using System.Data;
using System.Web;

namespace SysCore.Control
{
    public class SystemModule
    {
        /// <summary>
        /// 加载系统模块控件
        /// </summary>
        /// <returns></returns>
        public string LoadModule(string category)
        {
            new OnlineUsersDAL().CheckUserOut();
            AuthDAL auth = new AuthDAL();

            int uid = new LoginInfo().uid;
            bool IsAdmin = auth.CheckUserIsAdmin(uid);

            string html = "";



            ModuleDAL module = new ModuleDAL();


            // Phone modules are always excluded. A null category concatenates as empty, so
            // isnull(category,'')='' matches rows whose category is null or empty.
            string default_condition = " and module_code!='Phone' and isnull(category,'')='" + (category == null ? null : category.Replace("'", "''")) + "' ";
            if (category == null || category.Equals(""))
            {
                
                bool is_dev_model = new SysCore.Function.DevelopModel().CheckIsDevelopModel(); ;
                //判断是否开发者模式（开发者模式下不进行此类验证）
                if (!is_dev_model)
                {
                    string str_modules = HttpContext.Current.Session["rights_modules"].ToString();
                    // A list such as "a,b" becomes "'a','b'" for the SQL IN clause.
                    str_modules = "'" + str_modules.Replace(",", "','") + "'";
                    default_condition += " and isnull(module_code,'') in (" + str_modules + ") ";
                }
                else
                {

                    string cur_url = System.Web.HttpContext.Current.Request.Url.ToString();
                    if (cur_url.IndexOf("localhost") == -1 && cur_url.IndexOf("127.0.0.1") == -1)
                    {
                        System.Web.HttpContext.Current.Response.Write("<script>alert('开发者模式下只允许通过localhost或127.0.0.1访问!');</script>");


                        SysCore.Function.XLogin xl = new SysCore.Function.XLogin();
                        xl.LogOut();
                        System.Web.HttpContext.Current.Response.End();
                    }
                }

            }

            
            DataTable dt = module.GetList(default_condition);
            foreach (DataRow dr in dt.Rows)
            {
                string category_code = dr["module_code"].ToString();
                string auth_id = dr["auth_code"].ToString();
                // Admins see every module returned by the query, without the per-module check.
                if (IsAdmin == false)
                {
                    //针对个人判断是否有权限
                    if (auth.CheckMemberHasModuleAuth(uid, auth_id) == false)
                    {
                        continue;
                    }
                }
                string module_name = dr["module_name"].ToString();
                string node_img = dr["node_img"].ToString();
                string url = dr["url"].ToString();
                string flow_url = dr["flow_url"].ToString();

                // Link choice goes in this order: url opens a window, then flow_url opens a
                // window, otherwise the page navigates to ModuleLeft.aspx for this module_code.
                string jump_url = "javascript:top.OpenWindow('Activate', '" + category_code + "', '" + module_name + "', '" + url + "');";
                if (url == null || url.Equals(""))
                {
                    jump_url = "";
                    if (flow_url != null && !flow_url.Equals(""))
                    {
                        jump_url = "javascript:top.OpenWindow('Activate', '" + category_code + "', '" + module_name + "', '" + flow_url + "');";
                    }
                    else
                    {
                        // jump_url is "" at this point, so only the location script remains.
                        jump_url = jump_url + "javascript:window.location = 'ModuleLeft.aspx?category=" + category_code + "';";
                    }
                }



                string node_html = "<li><a href=\"" + jump_url + "\">";
                //如果图片为空，则不显示图片
                if (node_img != null && !node_img.Equals(""))
                {
                    // The image file name is resolved under images/apps/, and no img tag is added
                    // when node_img is empty.
                    node_html = node_html + "<img src='images/apps/" + node_img + "'/>";
                }

                // module_name is inserted into both the link script and the visible text
                // unchanged.
                node_html = node_html + "<div class='div_module_name'><span class='span_module_name'>" + module_name + "</span></div></a></li>\n";
                html += node_html;

            }

            return html;
        }
    }
}
