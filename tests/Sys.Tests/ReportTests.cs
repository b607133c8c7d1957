/*
 * Exercises the report and report-filter data classes inside the shared hosted site, with each
 * test body run through web.Run so the classes see a page request with a session. Each test adds
 * rows, reads them back by code and by id, updates one field and checks the stored value, lists
 * them through a paging Hashtable, then deletes what it added and checks that the code is gone.
 * The second test also passes an XReport naming one filter code to XReportView.GetFastSearch and
 * checks the script and HTML fragments it returns.
 */
using System.Collections;
using System.Data;
using SysReport;
using SysReport.DAL;
using SysReport.Model;
using Xunit;

namespace Sys.Tests
{
    /// <summary>
    /// Joins the collection whose single Web fixture xUnit passes to the constructor, so every
    /// class in it shares one site and one database.
    /// </summary>
    [Collection("web")]
    public class ReportTests
    {
        readonly Web web;

        public ReportTests(Web web)
        {
            this.web = web;
        }

        [Fact]
        public void XReportDAL_keeps_the_reports()
        {
            web.Run(() =>
            {
                var reports = new XReportDAL();
                reports.Add(new XReport { module_code = "R_Sale", module_name = "销售报表", column_names = "客户,金额", filters = "customer", keywords = "", date1 = "",
                                          date2 = "", textbox1 = "", textbox2 = "", order_field = "order by 金额", html = "<table/>", temp_sql = "", report_sql = "select 1" });
                Assert.True(reports.CheckExist("R_Sale"));
                int id = reports.GetIdByCode("R_Sale");
                XReport r = reports.Get(id);
                Assert.Equal("客户,金额", r.column_names);
                r.report_sql = "select 2";
                reports.Update(r);
                Assert.Equal("select 2", reports.Get(id).report_sql);
                Assert.Contains("R_Sale", MemberTests.Column(reports.GetListAll(), "module_code"));
                // This order_field ends in a second statement after a semicolon; the two
                // assertions that follow require the list to still return the one report and a
                // count of 1.
                var pg = new Hashtable { { "order_field", "order by xr_id; delete System_XReport" }, { "page", "1" }, { "page_size", "10" }, { "sql_end", "and module_code='R_Sale'" } };
                Assert.Equal(new[] { "销售报表" }, MemberTests.Column(reports.GetList(pg, "xr_id,module_name"), "module_name"));
                Assert.Equal(1, reports.GetList_TotalNumbers(pg));
                // An empty order_field must still list the report.
                pg["order_field"] = "";
                Assert.Equal(new[] { "销售报表" }, MemberTests.Column(reports.GetList(pg, "xr_id,module_name"), "module_name"));
                reports.Delete(id);
                Assert.False(reports.CheckExist("R_Sale"));
            });
        }

        [Fact]
        public void XReportFilterDAL_keeps_the_filters_and_GetFastSearch_makes_the_search_boxes_of_a_report()
        {
            web.Run(() =>
            {
                var filters = new XReportFilterDAL();
                filters.Add(new XReportFilter { xf_code = "customer", xf_name = "客户", xf_sql = "select id,name from customer" });
                filters.Add(new XReportFilter { xf_code = "goods", xf_name = "商品", xf_sql = "select id,name from goods" });
                Assert.True(filters.CheckExist("goods"));
                var pg = new Hashtable { { "order_field", "order by xf_id desc;" }, { "page", "1" }, { "page_size", "10" } };
                DataTable dt = filters.GetList(pg, "xf_id,xf_code");
                // The expected order is customer then goods, the order they were added, although
                // order_field asks for descending ids.
                Assert.Equal(new[] { "customer", "goods" }, MemberTests.Column(dt, "xf_code"));
                Assert.Equal(2, filters.GetList_TotalNumbers(pg));
                // This Hashtable has no page or page_size keys, and GetList must still return both
                // filters.
                Assert.Equal(new[] { "customer", "goods" }, MemberTests.Column(filters.GetList(new Hashtable { { "order_field", "" } }, "xf_id,xf_code"), "xf_code"));
                // Row 1 is goods, given the order asserted above.
                XReportFilter goods = filters.Get((int)dt.Rows[1]["xf_id"]);
                goods.xf_name = "货品";
                filters.Update(goods);
                Assert.Equal("货品", filters.Get(goods.xf_id).xf_name);

                Hashtable ht = new XReportView().GetFastSearch(new XReport { filters = "customer" });
                Assert.Equal("&customer=\"+$('#customer').val()+\"", ht["search_pars"]);
                Assert.Equal("if($('#customer_name').val()=='')$('#customer').val('');\n", ht["get_pars"]);
                Assert.Contains("<td style='text-align:right'>客户</td>", (string)ht["filters"]);
                Assert.Contains("<input type='text' class='edit_text_box' id='customer_name' style='width:98px'/>", (string)ht["filters"]);
                // The goods filter exists in the table but is not named in the report's filters,
                // so it must not appear.
                Assert.DoesNotContain("goods", (string)ht["filters"]);
                Assert.Contains("$('#customer_name').fast_search({\n                                url: '../../System/XReport/ViewReport_FastSearch.aspx?xf_code=customer',", (string)ht["fast_searchs"]);
                filters.Delete(goods.xf_id);
                Assert.False(filters.CheckExist("goods"));
            });
        }
    }
}
