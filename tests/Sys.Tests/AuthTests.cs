using System;
using System.Collections;
using System.Data;
using System.Linq;
using SysCore;
using SysCore.Control;
using SysCore.DAL;
using SysCore.Function;
using SysCore.Model;
using Xunit;

namespace Sys.Tests
{
    [Collection("web")]
    public class AuthTests
    {
        readonly Web web;

        public AuthTests(Web web)
        {
            this.web = web;
        }

        // A member with one grant of its own and one through a role, logged in; returns its uid.
        internal static int LogInClerk(string username)
        {
            var members = new MemberDAL();
            members.Add(new Member { username = username, nickname = username, password = XTools.Encrypt("pw"), status = "1" });
            int uid = members.GetMaxID();
            new RoleDAL().Add(new Role { role_name = username + "_role", status = "1" });
            int role_id = (int)new SqlUtil().ExecuteScalar("select max(id) from System_Role");
            new AuthDAL().AddMemberAuth(uid, "Sale_Order_Add");
            new AuthDAL().AddRoleAuth(role_id, "Sale_Order_Print");
            members.AddMemberRole(uid, role_id.ToString());
            Assert.Equal("success", new XLogin().Login("1", username, "pw", "2026-12-13"));
            return uid;
        }

        [Fact]
        public void AuthUI_grants_by_own_and_role_permissions_and_lets_the_administrator_through()
        {
            string output = web.Run(() =>
            {
                LogInClerk("clerk");
                var ui = new AuthUI();
                Assert.True(ui.AuthCheck("Sale_Order_Add"));
                Assert.Equal("", ui.AuthView("Sale_Order_Print"));
                Assert.Equal("display:none", ui.AuthView("Sale_Order_Delete"));
                Assert.Equal("", ui.AuthReturn("Sale_Order_Add"));
                Assert.Equal("return;", ui.AuthReturn("Sale_Order_Delete"));
                Assert.Equal("display:none", ui.AdminView());
                Assert.False(ui.CheckLoginUserIsAdmin());
                Assert.Equal("display:none", ui.FormatView());
                ui.AuthCheckAndResponse("Sale_Order_Print");
                ui.AuthCheckAndResponse("Sale_Order_Delete");
            });
            Assert.Equal("当前用户没有访问权限！", output);

            web.Run(() =>
            {
                Assert.Equal("success", new XLogin().Login("1", "admin", "admin", "2026-12-13"));
                var ui = new AuthUI();
                Assert.True(ui.AuthCheck("Sale_Order_Delete"));
                Assert.Equal("", ui.AdminView());
                Assert.True(ui.CheckLoginUserIsAdmin());
                Assert.Equal("", ui.FormatView());
            });
        }

        [Fact]
        public void AuthDAL_checks_module_grants_by_prefix_leaving_out_the_common_module()
        {
            web.Run(() =>
            {
                int uid = LogInClerk("checker");
                var auth = new AuthDAL();
                auth.AddMemberAuth(uid, "System_CommonModule_FormatView");
                Assert.True(auth.CheckMemberHasAuth(uid, "System_CommonModule_FormatView"));
                Assert.False(auth.CheckMemberHasAuth(uid, "Sale_Order"));
                Assert.True(auth.CheckMemberHasModuleAuth(uid, "Sale_Order"));
                Assert.True(auth.CheckMemberHasModuleAuth(uid, "Sale"));
                Assert.False(auth.CheckMemberHasModuleAuth(uid, "System_CommonModule"));
                Assert.False(auth.CheckMemberHasModuleAuth(uid, "Stock"));
                Assert.True(auth.CheckMemberHasModuleAuth(1, "Stock"));
                int role_id = (int)new SqlUtil().ExecuteScalar("select max(id) from System_Role");
                Assert.True(auth.CheckRoleHasAuth(role_id, "Sale_Order_Print"));
                Assert.False(auth.CheckRoleHasAuth(role_id, "Sale_Order_Add"));
                Assert.True(auth.CheckUserIsAdmin(1));
                Assert.False(auth.CheckUserIsAdmin(uid));
            });
        }

        [Fact]
        public void AuthDAL_keeps_permission_codes_and_grants_them_to_members_and_roles_by_module()
        {
            web.Run(() =>
            {
                var auth = new AuthDAL();
                auth.Add(new Auth { auth_code = "Stock_In_Add", auth_name = "入库新增" });
                auth.Add(new Auth { auth_code = "Stock_In_Del", auth_name = "入库删除" });
                auth.Add(new Auth { auth_code = "Stock_Out_Add", auth_name = "出库新增" });
                Assert.Equal("入库新增", auth.Get("Stock_In_Add").auth_name);
                Assert.Equal(new[] { "Stock_In_Add", "Stock_In_Del" }, auth.GetList("Stock_In").Rows.Cast<DataRow>().Select(r => (string)r["auth_code"]));
                new ModuleDAL().Add(new Module { category = "Stock", module_code = "StockIn", module_name = "入库", sort = 1, auth_code = "Stock_In_Add", node_img = "", url = "", flow_url = "" });
                DataTable tree = auth.GetTree();
                Assert.Equal("入库", tree.Select("auth_code='Stock_In_Add'")[0]["module_name"]);
                Assert.Equal(DBNull.Value, tree.Select("auth_code='Stock_Out_Add'")[0]["module_name"]);
                auth.Delete("Stock_In_Del");
                Assert.Null(auth.Get("Stock_In_Del").auth_code);

                auth.AddMemberAuth(9001, "Stock_In_Add");
                auth.AddMemberAuth(9001, "Stock_Out_Add");
                auth.DeleteMemberAuthByModule(9001, "Stock_In");
                Assert.False(auth.CheckMemberHasAuth(9001, "Stock_In_Add"));
                Assert.True(auth.CheckMemberHasAuth(9001, "Stock_Out_Add"));
                auth.AddRoleAuth(9001, "Stock_In_Add");
                auth.AddRoleAuth(9001, "Sale_Order_Add");
                auth.DeleteRoleAuthByModule(9001, "Stock");
                Assert.False(auth.CheckRoleHasAuth(9001, "Stock_In_Add"));
                Assert.True(auth.CheckRoleHasAuth(9001, "Sale_Order_Add"));
            });
        }

        [Fact]
        public void Department_and_warehouse_grants_are_checked_per_member_and_pass_the_administrator()
        {
            web.Run(() =>
            {
                var dep = new DepAuthDAL();
                dep.Add(new DepAuth { uid = 9002, dep_id = 3 });
                Assert.True(dep.CheckMemberHasDepAuth(9002, 3));
                Assert.False(dep.CheckMemberHasDepAuth(9002, 4));
                Assert.True(dep.CheckMemberHasDepAuth(1, 4));
                DepAuth d = dep.Get(Convert.ToInt32(dep.GetList("9002").Rows[0]["da_id"]));
                d.dep_id = 4;
                dep.Update(d);
                Assert.True(dep.CheckMemberHasDepAuth(9002, 4));
                dep.Delete(d.da_id);
                Assert.False(dep.CheckMemberHasDepAuth(9002, 4));
                dep.Add(new DepAuth { uid = 9002, dep_id = 5 });
                dep.DeleteMemberAuth(9002);
                Assert.Equal(0, dep.GetList("9002").Rows.Count);

                var wh = new WhAuthDAL();
                wh.Add(new WhAuth { uid = 9002, wh_id = 8 });
                Assert.True(wh.CheckMemberHasWhAuth(9002, 8));
                Assert.False(wh.CheckMemberHasWhAuth(9002, 9));
                WhAuth w = wh.Get(Convert.ToInt32(wh.GetList("9002").Rows[0]["wa_id"]));
                w.wh_id = 9;
                wh.Update(w);
                Assert.True(wh.CheckMemberHasWhAuth(9002, 9));
                wh.Delete(w.wa_id);
                wh.Add(new WhAuth { uid = 9002, wh_id = 1 });
                wh.DeleteMemberAuth(9002);
                Assert.Equal(0, wh.GetList("9002").Rows.Count);
            });
        }
    }
}
