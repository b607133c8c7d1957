/*
 * Builds the client-side script data for a paged grid. Callers first register columns with
 * SetColumn, which appends a quoted header name and a CSS rule for that column index and advances
 * the shared counter i. MakeGridObject then turns a DataTable into a JavaScript array of row
 * arrays, can append a sum row, and emits variables for paging state, column names and data.
 * Because GetColumns, GetColCount and the style class indices all depend on i, SetColumn must be
 * called before MakeGridObject. CreateGridFrame wraps the page that emits this script in an
 * iframe.
 */
using System;
using System.Web;
using SysCore;
using System.Data;
using SysCore.DAL;

namespace SysCore.Control
{
    /// <summary>
    /// 为表格生成 js 对象
    /// </summary>
    public class AWGridFun
    {
        /// <summary>
        /// //Columns列表
        /// </summary>
        private string columns = "";

        /// <summary>
        /// //Column样式
        /// </summary>
        private string styles = "";

        /// <summary>
        /// 当前数据索引
        /// </summary>
        private int i = 0;

        /// <summary>
        /// 是否统计结果集合中的数值列,要统计哪些列由 last_row_info 指定
        /// </summary>
        public Boolean to_sum_row = false;

        /// <summary>
        /// 统计行信息,默认为0,第三列统计传入"0,0,1"
        /// </summary>
        public string last_row_info = "";

        /// <summary>
        /// 设置列信息
        /// </summary>
        /// <param name="column"></param>
        public void SetColumn(string column,string style)
        {
            // Each name is wrapped in double quotes and followed by a comma, and GetColumns later
            // strips the last comma.
            columns += "\"" + column + "\",";
            // The class index is the value of i before the increment, so the first column gets
            // aw-column-0 and the second gets aw-column-1. The caller's style text comes after the
            // font rule, so it can override the font.
            this.styles += "#aw_grid .aw-column-" + i + " {font-family:'微软雅黑';" + style + "}\n";
            i++;
        }

        /// <summary>
        /// //获取列信息
        /// </summary>
        /// <returns></returns>
        public string GetColumns()
        {
            string old_col = ("" + columns).ToString();
            // This drops the trailing comma, so "\"a\",\"b\"," becomes "\"a\",\"b\"". At least one
            // SetColumn call is required, because on an empty list Substring is given length -1
            // and throws.
            old_col = old_col.Substring(0, old_col.Length - 1);
            return old_col;
        }

        /// <summary>
        /// 获取样式
        /// </summary>
        /// <returns></returns>
        public string GetStyles()
        {
            return styles;
        }

        /// <summary>
        /// 列个数获取
        /// </summary>
        /// <returns></returns>
        public int GetColCount()
        {
            // This is the number of SetColumn calls, which may differ from the DataTable's column
            // count.
            return i;
        }

        /// <summary>
        /// 创建表格的 iframe 框架
        /// </summary>
        /// <param name="grid_page_url">自动生成数据的 aspx 页面url</param>
        /// <returns></returns>
        public string CreateGridFrame(string grid_page_url)
        {
            string s_html = "";
            // The URL is placed into src unchanged, and the frame always gets the id frame_grid.
            s_html = "<iframe frameborder='0' id='frame_grid' src='" + grid_page_url + "' style='border:0px;width:100%;height:98%' scrolling='no'></iframe>";
            return s_html;
        }

        /// <summary>
        /// 为文档功能创建表格的 iframe 框架
        /// </summary>
        /// <param name="grid_page_url"></param>
        /// <returns></returns>
        public string CreateGridFrameForDoc(string grid_page_url)
        {
            string s_html = "";
            // This produces markup identical to CreateGridFrame.
            s_html = "<iframe frameborder='0' id='frame_grid' src='" + grid_page_url + "' style='border:0px;width:100%;height:98%' scrolling='no'></iframe>";
            return s_html;
        }

        /// <summary>
        /// 获取当前页面的URL,用于分页功能
        /// </summary>
        /// <returns></returns>
        public string GetUrlForGrid()
        {
            string url;

            string str_rep = "&PagerQueryString=YES";

            // Appending the marker guarantees that IndexOf finds it. The cut therefore happens at
            // the first occurrence and drops any earlier marker plus everything after it.
            string news_url = HttpContext.Current.Request.ServerVariables["QUERY_STRING"].ToString() + str_rep;

            news_url = news_url.Substring(0, news_url.IndexOf(str_rep));


            // The marker is added back exactly once. For example,
            // "a=1&PagerQueryString=YES&page=3" gives "/x.aspx?a=1&PagerQueryString=YES", and an
            // empty query gives "/x.aspx?&PagerQueryString=YES".
            url = HttpContext.Current.Request.ServerVariables["URL"].ToString() + "?" + news_url + str_rep;
            return url;
        }

        /// <summary>
        /// 生成表格的 js 对象
        /// </summary>
        /// <param name="dt">表格要显示的数据的 datatable</param>
        /// <param name="rows_count">要查询的总记录数</param>
        /// <param name="page_size">分页大小，可使用下面的 GetDefaultPageSize() 函数获取</param>
        /// <param name="current_page">当前页数</param>
        /// <returns></returns>
        public string MakeGridObject(System.Data.DataTable dt, int rows_count, int page_size, int current_page)
        {

            string myData = "";
            int j = 0;
            int col_count = dt.Columns.Count;
            // Sums are indexed by column position, so with to_sum_row set the table can have at
            // most 1000 columns.
            double[] sum_row = new double[1000];

            //循环表数据
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                // j counts data rows only and is later written into aw_rs_count.
                j++;
                myData += "[";
                string str_row = "";
                //循环列
                for (int i = 0; i < col_count; i++)
                {
                    //字段内容
                    string str = dr[i].ToString();
                    //替换换行
                    str = str.Replace("\n", " ");
                    str = str.Replace("\r", " ");
                    //解决单引号问题
                    str = str.Replace("'", "‘");
                    //解决双引号问题
                    str = str.Replace("\"", "“");
                    // Encodes the remaining backslashes and control characters so the text is a
                    // valid JavaScript string literal.
                    str = HttpUtility.JavaScriptStringEncode(str);

                    str_row += "\"" + str + "\",";

                    //用来统计求和行
                    if (to_sum_row == true)
                    {
                        try
                        {
                            // Cells that are not numeric throw and are skipped. For example, cells
                            // "12", "abc" and "3.5" in one column sum to 15.5.
                            sum_row[i] += Convert.ToDouble(str);
                        }
                        catch
                        { }
                    }


                }

                // Removes the row's trailing comma. A table with zero columns would make this
                // length -1.
                str_row = str_row.Substring(0, str_row.Length - 1);
                myData += str_row + "],\n";

            }//end表循环


            //生成统计行
            string total_row = "";
            string[] condition;
            // Position k holding "1" means column k shows its sum. With "0,0,1" and four columns,
            // only the third column gets a total, and columns past the end of the list stay empty.
            condition = last_row_info.Split(new char[] { ',' });
            if (to_sum_row == true)
            {
                myData += "[";
                for (int i = 0; i < col_count; i++)
                {
                    if (i < condition.Length && condition[i].Equals("1"))
                    {
                        // The total cell holds HTML, a green font tag around the number.
                        total_row += "\"<font color='green'>" + sum_row[i] + "</font>\",";
                    }
                    else
                    {
                        total_row += "\"\",";
                    }
                }
                total_row = total_row.Substring(0, total_row.Length - 1);
                myData += total_row + "],\n";
            }


            //去尾巴逗号
            if (!myData.Equals(""))
                myData = myData.Substring(0, myData.Length - 2);



            string row_count_plus_str = "";
            if (to_sum_row == true)
            {
                // aw_rs_count becomes a JavaScript expression such as "25  + 1", so the sum row is
                // counted client-side.
                row_count_plus_str = " + 1";
            }


            // The pg_ variables below come from PageHelper's getters, not directly from the
            // arguments.
            PageHelper ph = new PageHelper(page_size, current_page, rows_count); //分页助手
            string url = GetUrlForGrid();


            string pager_html = ph.GetPagerHTML(page_size, url);

            string s;

            // The result is a series of var declarations to place inside a script. With no rows
            // and no sum row, aw_myData is [].
            s =
                " var pg_current_page = " + ph.GetCurPage() + ";\n" +
                "var pg_total_page_count = " + ph.GetPageNumbers() + ";\n" +
                "var pg_total_record_count = " + ph.GetTotalRecords() + ";\n" +
                "var pg_page_size = " + ph.GetPageSize() + ";\n" +
                "var pg_url = '" + HttpUtility.JavaScriptStringEncode(url) + "';\n" +
                "var aw_colCount =" + GetColCount() + ";\n" +
                "var aw_rs_count=" + j + " " + row_count_plus_str + ";\n" +
                "var aw_myColumns = [" + GetColumns() + "];\n" +
                "var aw_myData = [" + myData + "];\n";
            return s;
        }

        /// <summary>
        /// 获取系统默认最大显示记录数
        /// </summary>
        /// <returns></returns>
        public int GetDefaultPageSize()
        {
            // The page size is fixed at 100.
            int rows_count = 100;
            return rows_count;
        }


    }
}
