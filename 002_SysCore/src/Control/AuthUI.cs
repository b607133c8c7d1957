/*
 * Wraps AuthDAL permission checks for the logged-in user, whose uid comes from a new LoginInfo on
 * every call. The yes/no answer is turned into something a page can use directly: a bool, an
 * inline style that hides an element, a script statement that exits a function, or an ended
 * response.
 */
using SysCore.DAL;

namespace SysCore.Control
{
    public class AuthUI
    {
        public bool AuthCheck(string auth_code)
        {
            if (new AuthDAL().CheckMemberHasAuth
                (new LoginInfo().uid, auth_code))
                return true;
            else
                return false;
        }

        public string AdminView()
        {
            if (new AuthDAL().CheckUserIsAdmin(new LoginInfo().uid))
                return "";
            else
                return "display:none";
        }

        public bool CheckLoginUserIsAdmin()
        {
            return new AuthDAL().CheckUserIsAdmin(new LoginInfo().uid);
        }

        public string FormatView()
        {
            // This uses the fixed permission code System_CommonModule_FormatView.
            if (new AuthDAL().CheckMemberHasAuth(new LoginInfo().uid, "System_CommonModule_FormatView"))

                return "";
            else
                return "display:none";
        }

        public string AuthView(string auth_code)
        {
            if (new AuthDAL().CheckMemberHasAuth(new LoginInfo().uid, auth_code))
                return "";
            else
                return "display:none";
        }

        public string AuthReturn(string auth_code)
        {
            // The "return;" text is meant for insertion into client script, so a handler exits
            // early when permission is missing.
            if (new AuthDAL().CheckMemberHasAuth(new LoginInfo().uid, auth_code))
                return "";
            else
                return "return;";
        }

        public void AuthCheckAndResponse(string auth_code)
        {


            if (!new AuthDAL().CheckMemberHasAuth
                (new LoginInfo().uid, auth_code))
            {
                System.Web.HttpContext.Current.Response.Write("当前用户没有访问权限！");
                // Ending the response stops the request, so nothing after this call runs for a
                // denied user.
                System.Web.HttpContext.Current.Response.End();
            }
            
        }
    }
}
