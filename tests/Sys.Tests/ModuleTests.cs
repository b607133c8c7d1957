/*
 * Tests the module menus and the field-format designer. SystemModule and PhoneModule build menu
 * HTML from the module table or from pushed entries, keep only the entries the logged-in user may
 * open, and refuse a develop-mode request made to a non-local host. ModuleFormatDAL stores the
 * per-field settings of a module. ModuleFormatDesigner combines those settings with the user's
 * rights to produce grid titles and styles, an input form filled from a model object, and the
 * JavaScript that reads and saves that form. AuthTests.LogInClerk sets up a restricted user before
 * the rights-dependent output is checked.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using SysCore;
using SysCore.Control;
using SysCore.DAL;
using SysCore.Model;
using Xunit;

namespace Sys.Tests
{
    /// <summary>
    /// A row model for the input form: its property values, read by name, fill the matching fields,
    /// and the DateTime is shown as a date.
    /// </summary>
    public class StockRow
    {
        public string goods_name { get; set; }
        public DateTime in_date { get; set; }
    }

    [Collection("web")]
    public class ModuleTests
    {
        readonly Web web;

        public ModuleTests(Web web)
        {
            this.web = web;
        }

        /// <summary>
        /// Adds one module row. url and flow_url decide what its menu entry opens, and auth_code is
        /// the right a user needs to see it.
        /// </summary>
        static void AddModule(string category, string code, string name, int sort, string auth_code, string img, string url, string flow_url) =>
            new ModuleDAL().Add(new Module { category = category, module_code = code, module_name = name, sort = sort, auth_code = auth_code, node_img = img, url = url, flow_url = flow_url });

        /// <summary>
        /// Builds a field format for module Stock. show 0 hides the field, sum_field 1 puts it in
        /// the sum row, and auth_view names the right needed to see it; can_edit and color are left
        /// at their defaults.
        /// </summary>
        static ModuleFormat Format(int id, string field, string field_name, string title, int sort, int width, int show, int sum, string auth_view, string auth_edit, string type, string default_value) =>
            new ModuleFormat { id = id, module = "Stock", field = field, field_name = field_name, title = title, width = width, sort = sort, show = show, hidden = 0,
                               auth_view = auth_view, auth_edit = auth_edit, sum_field = sum, type = type, default_value = default_value };

        [Fact]
        public void SystemModule_lists_the_category_modules_that_the_user_may_open()
        {
            web.Run(() =>
            {
                // These three modules have different targets: one has flow_url only, one has url
                // with an image, and one has neither.
                AddModule("Sale", "SaleOrder", "销售单", 2, "Sale_Order", "order.png", "Sale/Order.aspx", "");
                AddModule("Sale", "SaleFlow", "销售流程", 1, "Sale_Flow", "", "", "Sale/Flow.aspx");
                AddModule("Sale", "SaleReport", "销售报表", 3, "Sale_Report", "", "", "");
                var modules = new ModuleDAL();
                Assert.True(modules.CheckExist("SaleOrder"));
                Assert.Equal("Sale/Order.aspx", modules.GetByCode("SaleOrder").url);
                // GetListByCategory orders by sort, so SaleFlow (1) comes before SaleOrder (2) and
                // SaleReport (3).
                Assert.Equal(new[] { "SaleFlow", "SaleOrder", "SaleReport" }, MemberTests.Column(modules.GetListByCategory("Sale"), "module_code"));
                // LoadModule opens flow_url or url in a window and adds an img tag only when
                // node_img is set. A module with neither becomes a link to ModuleLeft.aspx with
                // its own code as the category.
                Assert.Equal(
                    "<li><a href=\"javascript:top.OpenWindow('Activate', 'SaleFlow', '销售流程', 'Sale/Flow.aspx');\"><div class='div_module_name'><span class='span_module_name'>销售流程</span></div></a></li>\n" +
                    "<li><a href=\"javascript:top.OpenWindow('Activate', 'SaleOrder', '销售单', 'Sale/Order.aspx');\"><img src='images/apps/order.png'/><div class='div_module_name'><span class='span_module_name'>销售单</span></div></a></li>\n" +
                    "<li><a href=\"javascript:window.location = 'ModuleLeft.aspx?category=SaleReport';\"><div class='div_module_name'><span class='span_module_name'>销售报表</span></div></a></li>\n",
                    new SystemModule().LoadModule("Sale"));

                // The clerk's rights leave only SaleOrder in the menu.
                AuthTests.LogInClerk("menu");
                Assert.Equal(
                    "<li><a href=\"javascript:top.OpenWindow('Activate', 'SaleOrder', '销售单', 'Sale/Order.aspx');\"><img src='images/apps/order.png'/><div class='div_module_name'><span class='span_module_name'>销售单</span></div></a></li>\n",
                    new SystemModule().LoadModule("Sale"));
                // Delete takes the module code.
                modules.Delete("SaleReport");
                Assert.False(modules.CheckExist("SaleReport"));
            });
        }

        [Fact]
        public void SystemModule_lists_only_the_licensed_top_modules_outside_develop_mode_and_checks_the_host_in_it()
        {
            web.RunOutsideDevelopMode(() =>
            {
                // The session is filled by hand as a login would leave it. It has an online record
                // for uid 1 and the licensed modules in rights_modules.
                HttpContext.Current.Session["db_id"] = "1";
                AddModule("", "TopSale", "销售", 1, "Sale", "", "", "");
                AddModule("", "TopStock", "库存", 2, "Stock", "", "", "");
                new OnlineUsersDAL().Add(new OnlineUsers { u_id = 1, ip = "local" });
                HttpContext.Current.Session["online_id"] = new OnlineUsersDAL().GetOnlineIDByUserID(1);
                HttpContext.Current.Session["uid"] = 1;
                HttpContext.Current.Session["username"] = HttpContext.Current.Session["nickname"] = "admin";
                HttpContext.Current.Session["login_date"] = "2026-12-13";
                HttpContext.Current.Session["rights_modules"] = "TopSale,SaleOrder";
                // Only TopSale is listed, because TopStock is missing from rights_modules.
                Assert.Equal("<li><a href=\"javascript:window.location = 'ModuleLeft.aspx?category=TopSale';\"><div class='div_module_name'><span class='span_module_name'>销售</span></div></a></li>\n",
                             new SystemModule().LoadModule(""));
                // A null category is treated the same as an empty one.
                Assert.Equal(new SystemModule().LoadModule(""), new SystemModule().LoadModule(null));
            });
            // Back in develop mode, a request to a non-local host gets an alert instead of the
            // menu.
            string output = web.Run(() => new SystemModule().LoadModule(""), "http://example.com/ModuleLeft.aspx?category=");
            Assert.Equal("<script>alert('开发者模式下只允许通过localhost或127.0.0.1访问!');</script>", output);
        }

        [Fact]
        public void PhoneModule_makes_the_menu_of_the_pushed_modules_that_the_user_may_open()
        {
            web.Run(() =>
            {
                // Pushed entries are filtered by the clerk's rights, so only the order entry
                // remains, and the image argument is not rendered.
                AuthTests.LogInClerk("phone");
                var phone = new PhoneModule();
                phone.PushModule("Sale_Order_Add", "订单", "Order.aspx", "order.png");
                phone.PushModule("Stock_In_Add", "入库", "StockIn.aspx", "in.png");
                Assert.Equal("<ul id='menu'><li><a href='Order.aspx'>订单</a></li></ul>", phone.CreateModule());
            });
            // In develop mode PhoneModule also refuses a non-local host, with its own message.
            string output = web.Run(() => new PhoneModule().CreateModule(), "http://example.com/Phone.aspx");
            Assert.Equal("<script>alert('开发者模式下只允许通过localhost访问!');</script>", output);
        }

        [Fact]
        public void ModuleFormatDAL_keeps_the_field_formats_of_a_module()
        {
            web.Run(() =>
            {
                var formats = new ModuleFormatDAL();
                formats.AddModuleFormat(Format(101, "spec", "规格", "规格", 1, 90, 1, 0, "", "", "text", ""));
                formats.AddModuleFormat(Format(102, "unit", "单位", "单位", 2, 50, 0, 0, "", "", "list", "个"));
                ModuleFormat f = formats.GetModuleFormat(102);
                Assert.Equal("unit", f.field);
                Assert.Equal("个", f.default_value);
                // Format does not set can_edit, and it reads back as 0.
                Assert.Equal(0, f.can_edit);
                f.can_edit = 1;
                f.color = "blue";
                f.title = "计量单位";
                // The update saves can_edit, color and title, which are read back after a fresh
                // Get.
                formats.UpdateModuleFormat(f);
                f = formats.GetModuleFormat(102);
                Assert.Equal(1, f.can_edit);
                Assert.Equal("blue", f.color);
                var pg = new Hashtable { { "order_field", "order by sort" }, { "page", "1" }, { "page_size", "10" }, { "sql_end", "and id in (101,102)" } };
                DataTable dt = formats.GetModuleFormatList(pg);
                Assert.Equal(new[] { "规格", "计量单位" }, MemberTests.Column(dt, "title"));
                // show_convert turns show 1 into the shown label and 0 into the hidden label.
                Assert.Equal(new[] { "显示", "隐藏" }, MemberTests.Column(dt, "show_convert"));
                Assert.Equal(2, formats.GetModuleFormatList_TotalNumbers(pg));
                formats.DeleteModuleFormat(101);
                // A deleted format reads back as an empty one with id 0.
                Assert.Equal(0, formats.GetModuleFormat(101).id);
            });
        }

        [Fact]
        public void ModuleFormatDesigner_makes_the_grid_titles_the_input_form_and_its_script_for_the_user()
        {
            web.Run(() =>
            {
                var formats = new ModuleFormatDAL();
                // These are four Stock fields in sort order. qty is summed and carries auth_edit
                // Stock_Qty_Edit, price needs Stock_Price_View to be seen, and in_date has show 0.
                formats.AddModuleFormat(Format(201, "goods_name", "名称", "品名", 1, 100, 1, 0, "", "", "text", ""));
                formats.AddModuleFormat(Format(202, "qty", "数量", "数量", 2, 60, 1, 1, "", "Stock_Qty_Edit", "text", "1"));
                formats.AddModuleFormat(Format(203, "price", "单价", "单价", 3, 60, 1, 0, "Stock_Price_View", "", "text", ""));
                formats.AddModuleFormat(Format(204, "in_date", "入库日期", "入库日期", 4, 80, 0, 0, "", "", "date", ""));
                ModuleFormat f = formats.GetModuleFormat(201);
                f.can_edit = 1;
                f.color = "red";
                formats.UpdateModuleFormat(f);
                // The designer output below is for the clerk.
                AuthTests.LogInClerk("designer");

                var designer = new ModuleFormatDesigner();
                var grid = new AWGridFun();
                string fields = "", index = "";
                // The grid, the field list and the index script are all filled through ref
                // parameters in one pass over the fields in sort order.
                designer.CreateTitlesAndStyles("Stock", ref grid, ref fields, ref index);
                Assert.Equal("goods_name,qty,price,in_date", fields);
                // A row-number column comes before the fields, so field columns start at index 1
                // in both aw-column-N and the _ix counter.
                Assert.Equal("\"行号\",\"品名\",\"数量\",\"单价\",\"入库日期\"", grid.GetColumns());
                Assert.Equal("var _ix=0;\nvar _RowNumber=_ix++;\nvar _goods_name=_ix++;\nvar _qty=_ix++;\nvar _price=_ix++;\nvar _in_date=_ix++;\n", index);
                // goods_name gets its red color. price, which the clerk may not view, stays in the
                // grid but is hidden with display:none.
                Assert.Contains("#aw_grid .aw-column-1 {font-family:'微软雅黑';width:100px;text-align:right;color:red;}\n", grid.GetStyles());
                Assert.Contains("#aw_grid .aw-column-3 {font-family:'微软雅黑';width:60px;text-align:right;display:none;}\n", grid.GetStyles());
                // Only fields that are shown and visible to the user are exported, as field as
                // [title]; price and in_date are left out.
                Assert.Equal("goods_name as [品名],qty as [数量]", designer.field_for_export);
                // There is one flag per grid column, row number included, and only qty in column 2
                // is summed.
                Assert.Equal("0,0,1,0,0", designer.last_row_info);

                var ui = new InputUI();
                string input_fields = "";
                // Values come from the model by field name. qty has no property there, so it falls
                // back to its default value 1.
                designer.CreateInput("Stock", ref ui, ref input_fields, new StockRow { goods_name = "螺丝", in_date = new DateTime(2026, 12, 1) });
                string html = ui.CreateUI();
                Assert.Equal("goods_name,qty,price,in_date", input_fields);
                // An editable field gets its color and no readonly attribute.
                Assert.StartsWith("<div class='input_box' style='color:red;' id='input_box_goods_name'><div class='input_box_title'>品名</div>\n" +
                                  "<input type='text' class='edit_text_box' id='goods_name' value='螺丝' style='width:100px;'/></div>\n", html);
                // Fields that cannot be edited are readonly and price's box is hidden. A date
                // field shows its value as yyyy-MM-dd and opens the date picker on click.
                Assert.Contains("<input type='text' class='edit_text_box' id='qty' value='1' style='width:60px;' readonly='readonly' /></div>", html);
                Assert.Contains("<div class='input_box' style='display:none;' id='input_box_price'>", html);
                Assert.Contains("id='in_date' value='2026-12-01' style='width:80px;' readonly='readonly'  onclick='ShowDateControl()' />", html);

                Hashtable script = designer.MakeJavaScript_GetInput("Stock");
                // Each field is read from its input by id. The trailing comment gives field_name,
                // followed by the title in brackets where the two differ.
                Assert.StartsWith("\nvar goods_name = $('#goods_name').val();//名称(品名)\nvar qty = $('#qty').val();//数量\n", (string)script["Script_GetInput"]);
                // Empty inputs are then turned into null through EmptyToNull.
                Assert.StartsWith("goods_name=EmptyToNull(goods_name);\nqty=EmptyToNull(qty);\n", (string)script["Script_GetInput_ToNull"]);
                // Script_SaveJSON is a fragment meant to sit inside a double-quoted JavaScript
                // string, so each value is spliced in by closing and reopening the quotes.
                Assert.Equal("goods_name:'\" + goods_name + \"',qty:'\" + qty + \"',price:'\" + price + \"',in_date:'\" + in_date + \"'", script["Script_SaveJSON"]);

                // Two formats are moved to module Memo to show the input for a plain text field
                // and a textarea field.
                foreach (ModuleFormat memo in new[] { Format(205, "DeliveryDate", "交货期", "交货期", 1, 80, 1, 0, "", "", "text", ""),
                                                      Format(206, "remark", "备注", "备注", 2, 200, 1, 0, "", "", "textarea", "") })
                {
                    memo.module = "Memo";
                    formats.AddModuleFormat(memo);
                }
                var memo_ui = new InputUI();
                string memo_fields = "";
                // Any object can serve as the model, here an anonymous one, since values are
                // looked up by property name.
                designer.CreateInput("Memo", ref memo_ui, ref memo_fields, new { DeliveryDate = "Tom's 月底", remark = "3 < 5" });
                // Values are HTML-encoded: an apostrophe becomes &#39; in the value attribute and
                // < becomes &lt; in the textarea body.
                Assert.Contains("id='DeliveryDate' value='Tom&#39;s 月底' style='width:80px;' readonly='readonly' />", memo_ui.CreateUI());
                Assert.Contains("<textarea class='edit_text_box' id='remark' style='width:200px;height:80px;' readonly='readonly' >3 &lt; 5</textarea>", memo_ui.CreateUI());
            });
        }

        [Fact]
        public void ModuleScriptDAL_keeps_the_scripts_of_a_module()
        {
            web.Run(() =>
            {
                var scripts = new ModuleScriptDAL();
                // A script of more than 5000 characters checks that the text is stored and read
                // back whole.
                string script = "function save() {\n" + new string('x', 5000) + "\n}";
                scripts.Add(new ModuleScript { ms_code = "Sale_Save", ms_name = "保存", ms_type = "js", remark = "销售单保存", script = script });
                ModuleScript m = scripts.GetByCode("Sale_Save");
                Assert.Equal(script, m.script);
                m.script = "alert('saved');";
                m.remark = "";
                scripts.Update(m);
                // Get by id returns the updated script.
                Assert.Equal("alert('saved');", scripts.Get(m.ms_id).script);
                var pg = new Hashtable { { "order_field", "order by ms_id" }, { "page", "1" }, { "page_size", "10" }, { "sql_end", "and ms_code='Sale_Save'" } };
                Assert.Equal(new[] { "保存" }, MemberTests.Column(scripts.GetList(pg, "ms_id,ms_code,ms_name"), "ms_name"));
                Assert.Equal(1, scripts.GetList_TotalNumbers(pg));
            });
        }
    }
}
