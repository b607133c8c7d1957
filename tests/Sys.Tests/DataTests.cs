/*
 * Exercises four data-access classes against the database behind the shared Web fixture, running
 * each body inside web.Run or web.RunOutsideDevelopMode so that HttpContext.Current and its
 * session exist. Each test writes rows through a DAL and reads them back through other methods of
 * the same DAL, checking round trips, filters and counts. Filters are passed either as a raw
 * condition string that begins with " and" or as a Hashtable whose sql_end, order_field, page and
 * page_size keys drive paging. Where other tests may already have added rows, a count is taken
 * first and the result is checked as a difference.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using SysCore.DAL;
using SysCore.Model;
using Xunit;

namespace Sys.Tests
{
    /// <summary>
    /// Joining the web collection makes xUnit give every class in it the same Web fixture and run
    /// those classes one after another, so their database and HttpContext state do not interleave.
    /// </summary>
    [Collection("web")]
    public class DataTests
    {
        readonly Web web;

        public DataTests(Web web)
        {
            this.web = web;
        }

        [Fact]
        public void ConfigDAL_keeps_the_system_settings_and_lists_their_modules()
        {
            web.Run(() =>
            {
                var configs = new ConfigDAL();
                configs.Add(new Config { cf_code = "Sys_Name", cf_name = "系统名称", cf_value = "ERP", cf_intro = "标题", category = "System_Config", cf_type = "text", value_list = "" });
                Config c = configs.GetByCode("Sys_Name");
                Assert.Equal("ERP", c.cf_value);
                c.cf_value = "进销存";
                configs.Update(c);
                Assert.Equal("进销存", configs.GetByCode("Sys_Name").cf_value);
                // GetList appends the raw condition to its query, so the string has to begin with
                // "and". Column turns the rows into strings for comparison.
                Assert.Equal(new[] { "系统名称" }, MemberTests.Column(configs.GetList(" and cf_code='Sys_Name'"), "cf_name"));
                // A count needs only the sql_end key; the paging keys can be left out.
                Assert.Equal(1, configs.GetList_TotalNumbers(new Hashtable { { "sql_end", "and category='System_Config'" } }));
                // GetModuleList reads modules rather than configs, so a module is added first to
                // give it something to list.
                new ModuleDAL().Add(new Module { category = "System", module_code = "SysConfig", module_name = "系统设置", sort = 9, auth_code = "System_Config", node_img = "", url = "", flow_url = "" });
                Assert.Contains("系统设置", MemberTests.Column(configs.GetModuleList(), "module_name"));
                configs.Delete(c.cf_id);
                // After Delete, GetByCode returns an empty Config with cf_id 0 instead of null,
                // and that is how the absence is checked.
                Assert.Equal(0, configs.GetByCode("Sys_Name").cf_id);
            });
        }

        [Fact]
        public void OnlineUsersDAL_keeps_one_record_a_user_and_CheckUserOut_kicks_a_user_whose_record_is_gone()
        {
            // RunOutsideDevelopMode returns the text the body wrote to the response. The single
            // alert in it shows that only the second CheckUserOut writes anything.
            string output = web.RunOutsideDevelopMode(() =>
            {
                // No login has run here, so the account-set id is put in the session by hand.
                HttpContext.Current.Session["db_id"] = "1";
                var online = new OnlineUsersDAL();
                int count = online.GetOnlineUserCount();
                online.Add(new OnlineUsers { u_id = 9100, ip = "host-a" });
                // A second Add for the same u_id does not add a row. The count grows by one, and
                // the stored ip is the later one, host-b.
                online.Add(new OnlineUsers { u_id = 9100, ip = "host-b" });
                Assert.Equal(count + 1, online.GetOnlineUserCount());
                int id = online.GetOnlineIDByUserID(9100);
                OnlineUsers m = online.Get(id);
                Assert.Equal("host-b", m.ip);
                // Add stamps login_date with the current time, so it must fall within ten minutes
                // of now.
                Assert.True((DateTime.Now - m.login_date).Duration() < TimeSpan.FromMinutes(10));
                m.login_date = new DateTime(2026, 12, 1, 8, 30, 0);
                online.Update(m);
                Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 0), online.Get(id).login_date);
                // Page 1 of size 10, ordered by ou_id and filtered to this user; the same table is
                // reused for the count.
                var pg = new Hashtable { { "order_field", "order by ou_id" }, { "page", "1" }, { "page_size", "10" }, { "sql_end", "and u_id=9100" } };
                Assert.Equal(new[] { "host-b" }, MemberTests.Column(online.GetList(pg, "ou_id,ip"), "ip"));
                Assert.Equal(1, online.GetList_TotalNumbers(pg));
                Assert.Contains(id.ToString(), MemberTests.Column(online.GetListAll(), "ou_id"));

                // While online_id points at a live record, CheckUserOut writes nothing.
                HttpContext.Current.Session["online_id"] = id;
                online.CheckUserOut();
                online.Delete(id);
                // Once the record is deleted, CheckUserOut finds no record for the session's
                // online_id. It writes the kick-out alert, which also sends the top window to the
                // site root.
                Assert.False(online.CheckExist(9100));
                online.CheckUserOut();
            });
            Assert.Equal("<script type='text/javascript'>alert('当前用户已在别处登陆，您被踢出！');top.location='/';</script>", output);
        }

        [Fact]
        public void PrintTemplateDAL_keeps_templates_and_deleting_one_only_marks_it()
        {
            web.Run(() =>
            {
                var templates = new PrintTemplateDAL();
                templates.Add(new PrintTemplate { module = "SaleOrder", template_name = "销售单", is_system = 1, grf_file = "sale.grf", sql_where = "and order_id=@id" });
                // The new id is taken from the listed row for module SaleOrder.
                int id = (int)templates.GetList(" and module='SaleOrder'").Rows[0]["prt_id"];
                PrintTemplate t = templates.Get(id);
                Assert.Equal("sale.grf", t.grf_file);
                Assert.Equal("and order_id=@id", t.sql_where);
                t.template_name = "销售单(宽)";
                t.sql_where = "";
                templates.Update(t);
                Assert.Equal("销售单(宽)", templates.Get(id).template_name);
                // Delete only flags the row. GetList no longer returns it, but a count with
                // is_delete=1 in sql_end still finds it, so the row stays in the table.
                templates.Delete(id);
                Assert.Equal(0, templates.GetList(" and module='SaleOrder'").Rows.Count);
                Assert.Equal(1, templates.GetList_TotalNumbers(new Hashtable { { "sql_end", "and module='SaleOrder' and is_delete=1" } }));
            });
        }

        [Fact]
        public void UserLogDAL_records_the_operation_with_the_login_user_and_lists_it()
        {
            web.Run(() =>
            {
                var logs = new UserLogDAL();
                // An empty Hashtable counts every log row.
                int count = logs.GetList_TotalNumbers(new Hashtable());
                logs.AddUserLog("销售", "删除单据", 42, "SO-0042");
                // A null order id and an empty order number are both accepted.
                logs.AddUserLog("销售", "查看", null, "");
                Assert.Equal(count + 2, logs.GetList_TotalNumbers(new Hashtable()));
                // Ordering by log_id descending with a page size of 2 puts the second entry at
                // rows[0] and the first at rows[1].
                var pg = new Hashtable { { "order_field", "order by log_id desc" }, { "page", "1" }, { "page_size", "2" } };
                DataRow[] rows = logs.GetList(pg, "log_id,module,op_type,order_id,order_number,uid,nickname,login_date,system_date").Rows.Cast<DataRow>().ToArray();
                // The null order id is stored as a database null.
                Assert.Equal(DBNull.Value, rows[0]["order_id"]);
                Assert.Equal("删除单据", rows[1]["op_type"]);
                Assert.Equal(42, rows[1]["order_id"]);
                Assert.Equal("SO-0042", rows[1]["order_number"]);
                // uid, nickname and login_date are not passed to AddUserLog. They come from the
                // current login, which under web.Run is the develop-mode administrator with its
                // configured login date.
                Assert.Equal(1, rows[1]["uid"]);
                Assert.Equal("Administrator", rows[1]["nickname"]);
                Assert.Equal(new DateTime(2026, 12, 13), rows[1]["login_date"]);
                // system_date is stamped with the current time when the entry is inserted.
                Assert.True((DateTime.Now - (DateTime)rows[1]["system_date"]).Duration() < TimeSpan.FromMinutes(10));
            });
        }
    }
}
