/*
 * Checks the helpers that turn query results into page output. AWGridFun builds the grid's
 * JavaScript data object, column styles and iframe; PageHelper wraps SQL for paging and renders
 * pager links; FastSearh builds search JSON, list items and LIKE conditions; DTree emits the tree
 * script. Most bodies run under web.Run with a given request URL, because the grid and the pager
 * take the current path and query string from the request. The MakeSearchSqlForWhere test first
 * checks the generated SQL as text. It then feeds that SQL as sql_end into MemberDAL.GetList to
 * show that the conditions select the expected rows.
 */
using System.Collections;
using System.Data;
using SysCore.Control;
using SysCore.DAL;
using SysCore.Model;
using Xunit;

namespace Sys.Tests
{
    [Collection("web")]
    public class GridTests
    {
        readonly Web web;

        public GridTests(Web web)
        {
            this.web = web;
        }

        [Fact]
        public void AWGridFun_makes_the_grid_object_with_its_paging_and_sum_row()
        {
            web.Run(() =>
            {
                var grid = new AWGridFun();
                // Each SetColumn adds a title with extra CSS. The call order is the column order
                // and gives the N in the aw-column-N class.
                grid.SetColumn("品名", "width:80px;");
                grid.SetColumn("数量", "width:60px;");
                var dt = new DataTable();
                dt.Columns.Add("name");
                dt.Columns.Add("qty");
                dt.Rows.Add("螺'丝", "3");
                dt.Rows.Add("螺\"母", "4.5");
                // to_sum_row adds a total row. last_row_info holds one flag per column, and here
                // only column 1 is summed.
                grid.to_sum_row = true;
                grid.last_row_info = "0,1";
                // The request's path and query are kept, page included, and PagerQueryString=YES
                // is appended.
                Assert.Equal("/Grid.aspx?kw=a&page=2&PagerQueryString=YES", grid.GetUrlForGrid());
                // MakeGridObject takes the table, total records, page size and current page: 45
                // records at 20 a page give 3 pages, and aw_rs_count is the 2 data rows plus 1 for
                // the sum row. Straight quotes in cells become full-width quotes so they cannot
                // close the JavaScript string. The sum row holds a blank for column 0 and 3 + 4.5
                // = 7.5 in green for column 1.
                Assert.Equal(
                    " var pg_current_page = 2;\nvar pg_total_page_count = 3;\nvar pg_total_record_count = 45;\nvar pg_page_size = 20;\n" +
                    "var pg_url = '/Grid.aspx?kw=a&page=2&PagerQueryString=YES';\nvar aw_colCount =2;\nvar aw_rs_count=2  + 1;\n" +
                    "var aw_myColumns = [\"品名\",\"数量\"];\n" +
                    "var aw_myData = [[\"螺‘丝\",\"3\"],\n[\"螺“母\",\"4.5\"],\n[\"\",\"<font color='green'>7.5</font>\"]];\n",
                    grid.MakeGridObject(dt, 45, 20, 2));
                // Every column style starts with the same font, followed by the CSS given to
                // SetColumn.
                Assert.Equal("#aw_grid .aw-column-0 {font-family:'微软雅黑';width:80px;}\n#aw_grid .aw-column-1 {font-family:'微软雅黑';width:60px;}\n", grid.GetStyles());
                Assert.Equal("<iframe frameborder='0' id='frame_grid' src='Grid.aspx?x=1' style='border:0px;width:100%;height:98%' scrolling='no'></iframe>",
                             grid.CreateGridFrame("Grid.aspx?x=1"));
            }, "http://localhost/Grid.aspx?kw=a&page=2");

            web.Run(() =>
            {
                var grid = new AWGridFun();
                grid.SetColumn("路径", "");
                var dt = new DataTable();
                dt.Columns.Add("path");
                dt.Rows.Add(@"C:\temp");
                string grid_object = grid.MakeGridObject(dt, 1, 20, 1);
                Assert.Contains("var pg_url = '/Grid.aspx?kw=o\\u0027neil&PagerQueryString=YES';\n", grid_object);
                Assert.Contains("var aw_myData = [[\"C:\\\\temp\"]];\n", grid_object);
            }, "http://localhost/Grid.aspx?kw=o'neil");
        }

        [Fact]
        public void PageHelper_makes_the_page_sql_and_the_pager_links_around_the_current_page()
        {
            web.Run(() =>
            {
                var pg = new Hashtable { { "order_field", "order by uid" }, { "page", "3" }, { "page_size", "10" }, { "sql_end", "and status=1" } };
                var sql = new PageHelper();
                // With paging on, the query plus sql_end is wrapped in an outer select that keeps
                // row_num from (page-1)*page_size+1 to page*page_size and then applies
                // order_field. Page 3 of size 10 gives rows 21 to 30, left as arithmetic for the
                // database. The outer filter and order refer to the inner query's columns, so that
                // query must yield row_num and the order field.
                Assert.Equal("select * from \n(\nselect uid from t where 1=1  and status=1\n)tb where row_num between (3-1)*10+1 and 3*10 order by uid",
                             sql.GetPageSQL("select uid from t where 1=1 ", pg, true));
                // With paging off, only sql_end is appended, which gives the count query for the
                // same filter. The doubled space comes from the query's trailing space plus the
                // space added before sql_end.
                Assert.Equal("select count(1) from t where 1=1  and status=1", sql.GetPageSQL("select count(1) from t where 1=1 ", pg, false));
                // A page value that is not a plain integer is replaced by 0, so the bounds become
                // (0-1)*10+1 and 0*10.
                pg["page"] = "1;drop table t";
                Assert.EndsWith("where row_num between (0-1)*10+1 and 0*10 order by uid", sql.GetPageSQL("select uid from t", pg, true));

                // The arguments are page size, current page and total records: 125 records at 10 a
                // page need 13 pages, and the last one holds 5.
                var pager = new PageHelper(10, 12, 125);
                Assert.Equal(13, pager.GetPageNumbers());
                string u = "/List.aspx?kw=a&amp;page=";
                // The link is rebuilt from the request query without its page value, with &
                // written as &amp;, and page=N is appended. Around current page 12 the number
                // links run from 11 to 13, cut off at the last page. Previous and next point to 11
                // and 13, the current number is bold red, and the tail gives the record and page
                // totals.
                Assert.Equal("<a href='" + u + "1'>首页</a>\n<a href='" + u + "11'>上一页</a>\n<a href='" + u + "11'>11</a>\n" +
                             "<a href='" + u + "12'><b style='color:red'>12</b></a>\n<a href='" + u + "13'>13</a>\n" +
                             "<a href='" + u + "13'>下一页</a>\n<a href='" + u + "13'>尾页</a>\n 共125篇 13页", pager.GetPagerHTML(5, "/List.aspx"));
                // The Js variant puts the same targets into javascript:GotoPage calls.
                string js = pager.GetPagerHTMLJs(5, "/List.aspx");
                Assert.StartsWith("<a href='javascript:GotoPage(\"/List.aspx?kw=a", js);
                Assert.Contains("page=12\")'><b style='color:red'>12</b></a>\n", js);
                Assert.EndsWith("page=13\")'>尾页</a>\n 共125篇 13页", js);
            }, "http://localhost/List.aspx?kw=a&page=2");
        }

        [Fact]
        public void FastSearh_makes_the_search_box_json_and_list_from_the_rows_found()
        {
            web.Run(() =>
            {
                // The fast search result also carries uid, so uid is removed to leave just
                // username and nickname for the JSON and the list.
                new MemberDAL().Add(new Member { username = "qian", nickname = "钱一", password = "x", status = "1" });
                new MemberDAL().Add(new Member { username = "qianer", nickname = "钱二", password = "x", status = "1" });
                DataTable dt = new MemberDAL().GetList_FastSearch("qian");
                dt.Columns.Remove("uid");
                var search = new FastSearh();
                // Each row becomes an object keyed by column name, and rows are joined by a comma
                // and a newline.
                Assert.Equal("{\"page\":null,\"total\":6,\"records\":\"6\",\"rows\":[{\"username\":\"qian\",\"nickname\":\"钱一\"},\n{\"username\":\"qianer\",\"nickname\":\"钱二\"}]}",
                             search.CreateSearchJSON(dt));
                // Clone copies only the columns, so rows is an empty array.
                Assert.Equal("{\"page\":null,\"total\":6,\"records\":\"6\",\"rows\":[]}", search.CreateSearchJSON(dt.Clone()));
                // Each item calls the named function with the first column as its argument and
                // shows the second column as its text.
                Assert.Equal("<li onclick=\"pick('qian')\">钱一</li>\n<li onclick=\"pick('qianer')\">钱二</li>\n", search.CreateMSearchList(dt, "pick"));
                dt.Rows.Clear();
                dt.Rows.Add("o'neil", "Tom \"T\" C:\\temp");
                Assert.Equal("{\"page\":null,\"total\":6,\"records\":\"6\",\"rows\":[{\"username\":\"o\\u0027neil\",\"nickname\":\"Tom \\\"T\\\" C:\\\\temp\"}]}",
                             search.CreateSearchJSON(dt));
                Assert.Equal("<li onclick=\"pick('o\\u0027neil')\">Tom &quot;T&quot; C:\\temp</li>\n", search.CreateMSearchList(dt, "pick"));
            });
        }

        [Fact]
        public void MakeSearchSqlForWhere_ands_the_words_ors_the_fields_and_the_commas_and_matches_exactly_with_a_bang()
        {
            // An empty search text or an empty field list gives an empty string, so nothing is
            // added to the query.
            Assert.Equal("", FastSearh.MakeSearchSqlForWhere("", "username"));
            Assert.Equal("", FastSearh.MakeSearchSqlForWhere("wang", ""));
            // Words are split on spaces after trimming. Each word becomes its own AND group that
            // ORs a LIKE over every field, and an apostrophe is doubled inside the literal.
            Assert.Equal(" AND (CAST(username AS varchar(8000)) LIKE '%zh%'  OR CAST(nickname AS varchar(8000)) LIKE '%zh%' )" +
                         " AND (CAST(username AS varchar(8000)) LIKE '%o''b%'  OR CAST(nickname AS varchar(8000)) LIKE '%o''b%' )",
                         FastSearh.MakeSearchSqlForWhere(" zh o'b ", "username,nickname"));
            // Comma-separated terms share one AND group instead, each ORed in its own parentheses.
            // The trailing comma in the field list adds no empty field.
            Assert.Equal(" AND ((CAST(username AS varchar(8000)) LIKE '%a%' ) OR (CAST(username AS varchar(8000)) LIKE '%b%' ))",
                         FastSearh.MakeSearchSqlForWhere("a,b", "username,"));
            // A trailing ! turns the term into an exact = match with no wildcards.
            Assert.Equal(" AND (CAST(username AS varchar(8000)) = 'wang' )", FastSearh.MakeSearchSqlForWhere("wang!", "username"));

            web.Run(() =>
            {
                var members = new MemberDAL();
                members.Add(new Member { username = "wanglei", nickname = "王磊", password = "x", status = "1" });
                members.Add(new Member { username = "wangfang", nickname = "王芳", password = "x", status = "1" });
                var pg = new Hashtable { { "order_field", "order by username" }, { "page", "1" }, { "page_size", "10" } };
                // Both words must match, each in any of the fields. Only wanglei has wang in
                // username and 磊 in nickname.
                pg["sql_end"] = FastSearh.MakeSearchSqlForWhere("wang 磊", "username,nickname");
                Assert.Equal(new[] { "wanglei" }, MemberTests.Column(members.GetList(pg, "username"), "username"));
                // One comma group mixes a LIKE term with an exact term, so both members come back.
                pg["sql_end"] = FastSearh.MakeSearchSqlForWhere("wangfang,wanglei!", "username");
                Assert.Equal(new[] { "wangfang", "wanglei" }, MemberTests.Column(members.GetList(pg, "username"), "username"));
            });
        }

        [Fact]
        public void DTree_writes_the_tree_script()
        {
            // The name given to DTree is the JavaScript variable that the script creates and calls
            // add on.
            var tree = new DTree("d");
            // A parent node's ids are written unquoted, while every child node argument is a
            // quoted string. The script ends by writing the tree into the document.
            tree.AddParentNode("0", "-1", "系统");
            tree.AddChildNode("1", "0", "用户", "User.aspx", "用户管理", "main", "user.png");
            Assert.Equal("<script type='text/javascript'>\nvar d = new dTree('d');d.add(0,-1, '系统');\n" +
                         "d.add('1', '0', '用户','User.aspx','用户管理','main','user.png');\ndocument.write(d);\n</script>", tree.GetTree());
        }
    }
}
