/*
 * Drives the login flow through XLogin and the classes that read its results. It covers the
 * session keys a login fills, the online-user record and the log entry it adds, LogOut, LoginInfo
 * in and out of develop mode, and the machine-code and serial helpers of XCenter. Login succeeds
 * under web.Run, which is develop mode, while RunOutsideDevelopMode shows the shipped serial being
 * refused. The request URL is given wherever the host matters.
 */
using System;
using System.Collections;
using System.Web;
using SysCore;
using SysCore.DAL;
using SysCore.Function;
using SysCore.Model;
using SysDoor;
using Xunit;

namespace Sys.Tests
{
    [Collection("web")]
    public class LoginTests
    {
        readonly Web web;

        public LoginTests(Web web)
        {
            this.web = web;
        }

        [Fact]
        public void Login_checks_the_account_set_and_password_then_records_the_user_online()
        {
            web.Run(() =>
            {
                // The log count is taken first so the single entry a login adds can be checked as
                // a difference.
                int logs = new UserLogDAL().GetList_TotalNumbers(new Hashtable());
                // The arguments are account set, user name, password and login date. The
                // account-set number is trimmed, so " 1 " is stored as "1".
                Assert.Equal("success", new XLogin().Login(" 1 ", "admin", "admin", "2026-12-13"));
                Assert.Equal("1", HttpContext.Current.Session["db_id"]);
                Assert.Equal(1, HttpContext.Current.Session["uid"]);
                Assert.Equal("admin", HttpContext.Current.Session["username"]);
                Assert.Equal("2026-12-13", HttpContext.Current.Session["login_date"]);
                // online_id in the session is the id of the online record the login added for uid
                // 1.
                Assert.Equal(new OnlineUsersDAL().GetOnlineIDByUserID(1), HttpContext.Current.Session["online_id"]);
                Assert.Equal(logs + 1, new UserLogDAL().GetList_TotalNumbers(new Hashtable()));
            });
        }

        [Fact]
        public void Login_refuses_missing_input_bad_dates_unknown_account_sets_and_wrong_passwords()
        {
            web.Run(() =>
            {
                var login = new XLogin();
                // A user name made only of spaces counts as missing.
                Assert.Equal("请输入用户名！", login.Login("1", " ", "admin", "2026-12-13"));
                Assert.Equal("请输入密码！", login.Login("1", "admin", "", "2026-12-13"));
                Assert.Equal("请输入账套号！", login.Login("", "admin", "admin", "2026-12-13"));
                // The date must be exactly yyyy-MM-dd. A word, a month or day without a leading
                // zero, and slash separators are all refused.
                Assert.Equal("日期格式不正确！", login.Login("1", "admin", "admin", "today"));
                Assert.Equal("日期格式不正确！", login.Login("1", "admin", "admin", "2026-1-2"));
                Assert.Equal("日期格式不正确！", login.Login("1", "admin", "admin", "2026/12/13"));
                // An unknown account set is reported by its number and leaves db_id empty in the
                // session.
                Assert.Equal("账套9不存在！", login.Login("9", "admin", "admin", "2026-12-13"));
                Assert.Equal("", HttpContext.Current.Session["db_id"]);
                // Passwords are compared as hashes, so a change of letter case fails and no uid is
                // put in the session.
                Assert.Equal("用户名不存在或密码有错！", login.Login("1", "admin", "Admin", "2026-12-13"));
                Assert.Null(HttpContext.Current.Session["uid"]);
            });
        }

        [Fact]
        public void Login_outside_develop_mode_is_refused_by_the_licence_check_on_the_shipped_serial()
        {
            web.RunOutsideDevelopMode(() =>
            {
                // The serial check refuses the login, and no online_id reaches the session.
                Assert.Equal("序列号不正确，请重新进行授权！", new XLogin().Login("1", "admin", "admin", "2026-12-13"));
                Assert.Null(HttpContext.Current.Session["online_id"]);
            });
        }

        [Fact]
        public void LogOut_removes_the_online_record_and_clears_the_session()
        {
            web.Run(() =>
            {
                Assert.Equal("success", new XLogin().Login("1", "admin", "admin", "2026-12-13"));
                int online_id = (int)HttpContext.Current.Session["online_id"];
                // LogOut deletes the online record named by online_id, so Get then returns an
                // empty record with ou_id 0. The session loses uid and db_id.
                Assert.Equal("success", new XLogin().LogOut());
                Assert.Equal(0, new OnlineUsersDAL().Get(online_id).ou_id);
                Assert.Null(HttpContext.Current.Session["uid"]);
                Assert.Null(HttpContext.Current.Session["db_id"]);
            });
        }

        [Fact]
        public void LoginInfo_comes_from_the_session_after_a_login_and_else_from_DevelopModel_xml()
        {
            web.Run(() =>
            {
                // With no login in the session, LoginInfo falls back to the developer account
                // configured for develop mode.
                Assert.True(new DevelopModel().CheckIsDevelopModel());
                LoginInfo developer = new LoginInfo();
                Assert.Equal("1", developer.db_id);
                Assert.Equal(1, developer.uid);
                Assert.Equal("admin", developer.username);
                // GetSearchBeginDate is one month before the login date.
                Assert.Equal("2026-11-13", developer.GetSearchBeginDate());

                // The password is stored as its hash, so logging in with the plain text pw
                // matches.
                new MemberDAL().Add(new Member { username = "info", nickname = "Info", password = XTools.Encrypt("pw"), status = "1" });
                Assert.Equal("success", new XLogin().Login("1", "info", "pw", "2026-03-31"));
                LoginInfo user = new LoginInfo();
                // After a real login, LoginInfo reads the session, so uid is the new member's id.
                Assert.Equal(new MemberDAL().GetMaxID(), user.uid);
                Assert.Equal("Info", user.nickname);
                // From the last day of a 31-day month, one month back lands on the last day of the
                // shorter month.
                Assert.Equal("2026-02-28", user.GetSearchBeginDate());
            });
            web.RunOutsideDevelopMode(() =>
            {
                Assert.False(new DevelopModel().CheckIsDevelopModel());
                // Outside develop mode and without a login there is no fallback, so the fields
                // stay null.
                Assert.Null(new LoginInfo().username);
            });
        }

        [Fact]
        public void XCenter_takes_the_machine_code_from_the_host_and_refuses_an_invalid_serial()
        {
            web.Run(() =>
            {
                var center = new XCenter();
                // The machine code is the request's host name.
                Assert.Equal("example.com", center.CreateMachineCode());
                // ShortMacCode keeps the last eight characters of a longer code and pads a shorter
                // one on the right with 1s up to eight.
                Assert.Equal("mple.com", center.ShortMacCode(center.CreateMachineCode()));
                Assert.Equal("abc11111", center.ShortMacCode("abc"));
                // A domain name does not count as an IP address request.
                Assert.False(center.CheckRequestIsIPAddress());
                // GetOldCode throws on text that is not a serial, and also on a 32-digit hex
                // string that is not a valid serial.
                Assert.ThrowsAny<Exception>(() => center.GetOldCode("not a serial"));
                Assert.ThrowsAny<Exception>(() => center.GetOldCode("00112233445566778899AABBCCDDEEFF"));
            }, "http://example.com/Default.aspx");
            // Both the loopback address and the loopback host name count as IP address requests.
            web.Run(() => Assert.True(new XCenter().CheckRequestIsIPAddress()), "http://127.0.0.1/Default.aspx");
            web.Run(() => Assert.True(new XCenter().CheckRequestIsIPAddress()), "http://localhost/Default.aspx");
        }
    }
}
