/*
 * Builds grid columns, input boxes, client-side JavaScript snippets, and paging HTML and SQL for a
 * module from its System_ModuleFormat rows, read in sort order. ModuleFormatDesigner reads those
 * rows once per call through a SqlUtil data reader. It feeds column titles and styles to an
 * AWGridFun and input boxes to an InputUI, and it builds comma-separated field lists in ref
 * strings and in its own public fields; each of its methods ends the HTTP response when the module
 * has no rows. CreateTitlesAndStyles first runs a periodic serial check or, in developer mode, a
 * localhost-only check. PageHelper derives the page count and neighbouring pages from page size,
 * current page and record total, renders pager links that keep the rest of the current query
 * string, and wraps a caller's query in a row_num range filter.
 */
using SysCore.DAL;
using SysCore.Function;
using SysDoor;
using System;
using System.Data.SqlClient;
using System.Data;
using System.Web;
using System.Reflection;
using SysCore.Model;
using System.Collections;
using System.Xml;

namespace SysCore.Control
{
    public class ModuleFormatDesigner
    {
        /// <summary>
        /// Comma-separated 0/1 flags, one per grid column, marking which columns are summed;
        /// CreateTitlesAndStyles fills it, and it is never reset, so a second call on the same
        /// instance appends to the earlier text.
        /// </summary>
        public string last_row_info = "";
        /// <summary>
        /// Comma-separated "field as [title]" list of the visible columns, built by
        /// CreateTitlesAndStyles for an export query; like last_row_info, it only grows within one
        /// instance.
        /// </summary>
        public string field_for_export="";

        //输出自己的标题和样式
        public void CreateTitlesAndStyles(string module, ref AWGridFun aw, ref string sql_select_field, ref string fields_index)
        {
            // The ref sql_select_field gets each field plus a comma and then loses its last
            // character, so any text the caller passes in is kept as a prefix; fields_index, by
            // contrast, is overwritten rather than appended to.
            XCenter xc = new XCenter();
            XmlDocument doc = new XmlDocument();
            if (!new DevelopModel().CheckIsDevelopModel())
            {
                #region 加密检查模块
                // 序列号验证
                Random r = new Random();
                // Next(30) returns 0 to 29, so the serial check below runs on roughly one call in
                // thirty; all other calls skip it.
                int i = r.Next(30);
                if (i == 1)
                {
                    doc.Load(HttpContext.Current.Server.MapPath("~/App_Data/site.xml"));
                    // Takes the first serial_number element from App_Data/site.xml; the text
                    // GetOldCode returns is split on '|' into at least three parts: licensed user
                    // count, rights stored in the session, and expiry.
                    string serial_number = doc.GetElementsByTagName("serial_number")[0].InnerText;
                    string decode_serial = "";
                    try
                    {
                        decode_serial = xc.GetOldCode(serial_number);
                    }
                    catch
                    {
                        // If GetOldCode throws, the user is logged out and Response.End stops the
                        // request, so the Split below never sees the empty default.
                        HttpContext.Current.Response.Write("<script>alert('序列号出错，请购买正版系统！');top.location='/Default.aspx';</script>");
                        new SysCore.Function.XLogin().LogOut();
                        HttpContext.Current.Response.End();
                    }
                    string[] arr_serial = decode_serial.Split('|');
                    int serial_user_count = Convert.ToInt32(arr_serial[0]);
                    string serial_rights = arr_serial[1];
                    HttpContext.Current.Session["rights_modules"] = serial_rights;
                    OnlineUsersDAL userDal = new OnlineUsersDAL();
                    int user_count = userDal.GetOnlineUserCount();
                    // Blocks once the online count exceeds the licensed count: with a licensed
                    // count of 5, 6 online users log out the current user, while 5 are still
                    // allowed.
                    if (user_count >= (serial_user_count + 1))
                    {
                        HttpContext.Current.Response.Write("<script>alert('用户数已满!\\n当前用户数:" + user_count + ",许可用户数:" + serial_user_count + "');top.location.reload();</script>");
                        new SysCore.Function.XLogin().LogOut();
                        HttpContext.Current.Response.End();
                    }
                    string serial_expiry_date = arr_serial[2]; //服务期限
                    HttpContext.Current.Session["expiry_date"] = serial_expiry_date;
                    // An empty expiry part means no time limit, so the date comparison is skipped.
                    if (serial_expiry_date != null && !serial_expiry_date.Equals(""))
                    {
                        //判断访问日期是否超过服务期限
                        //2012-10-02 11:11:33
                        LoginInfo li = new LoginInfo();
                        string cur_date = li.login_date;
                        DateTime curDate = DateTime.Parse(cur_date);
                        DateTime expDate = DateTime.Parse(serial_expiry_date);
                        // Access is refused on or after the expiry moment, because Compare returns
                        // 0 for equal times; both login_date from LoginInfo and the expiry text
                        // must be parseable by DateTime.Parse.
                        if (DateTime.Compare(curDate, expDate) >= 0)
                        {
                            HttpContext.Current.Response.Write("<script>alert('本期系统在" + serial_expiry_date + "已到期，请续费！');</script>");
                            new SysCore.Function.XLogin().LogOut();
                            HttpContext.Current.Response.End();
                        }
                    }
                }
                #endregion
            }
            else
            {
                #region 开发者模式，检查访问地址
                string req_url = HttpContext.Current.Request.Url.ToString();
                if (req_url.IndexOf("localhost") == -1 && req_url.IndexOf("127.0.0.1") == -1)
                {
                    HttpContext.Current.Response.Write("<script>alert('开发者模式下只允许通过localhost访问!');</script>");
                    new SysCore.Function.XLogin().LogOut();
                    HttpContext.Current.Response.End();
                }
                #endregion
            }

            AuthUI au = new AuthUI();
            string sql =
"select * from System_ModuleFormat where module=@module order by sort";
            SqlUtil su = new SqlUtil();
            SqlParameter[] paras = { new SqlParameter("@module", module) };
            SqlDataReader dr = new SqlUtil().GetDataReader(sql,paras);
            try
            {
                // With no format rows the request ends here, so the loop and the trailing-comma
                // trimming below always see at least one column.
                if (!dr.HasRows)
                {
                    HttpContext.Current.Response.Write("找不到格式模板!");
                    HttpContext.Current.Response.End();
                }
                // A hidden row-number column always comes first; this is why fields_index starts
                // _RowNumber at index 0 and why last_row_info later gets a leading 0.
                aw.SetColumn("行号", "width:60px;display:none;");
                // fields_index becomes JavaScript that gives each column its grid position through
                // the post-increment of _ix: for fields name then price it yields _RowNumber=0,
                // _name=1, _price=2.
                fields_index = "var _ix=0;\n";
                fields_index += "var _RowNumber=_ix++;\n";
                while (dr.Read())
                {
                    string field = dr["field"].ToString();
                    string title = dr["title"].ToString();
                    string width = dr["width"].ToString();
                    string auth_view = dr["auth_view"].ToString();
                    // These three columns must be non-NULL, because Convert.ToInt32 throws
                    // InvalidCastException on DBNull; this query, unlike the one in CreateInput,
                    // applies no isnull.
                    int hidden = Convert.ToInt32(dr["hidden"]);
                    int show = Convert.ToInt32(dr["show"]);
                    int sum_field = Convert.ToInt32(dr["sum_field"]);
                    string color = dr["color"].ToString();
                    fields_index += "var _" + field + "=_ix++;\n";
                    // Every column is right-aligned; display:none is added when show is 0 or
                    // hidden is 1, followed by an optional colour and the fragment AuthView
                    // returns for auth_view.
                    String style = "width:" + width + "px;";
                    style += "text-align:right;";
                    if (show == 0 || hidden == 1)
                    {
                        style += "display:none;";
                    }
                    if (color != null && !color.Equals(""))
                    {
                        style += "color:"+color+";";
                    }
                    if (auth_view != null&&!auth_view.Equals(""))
                    {
                        style += au.AuthView(auth_view) + ";";
                    }

                    //如果不是隐藏字段才导出
                    if (style.LastIndexOf("display:none") <= -1)
                    {
                        field_for_export += field + " as [" + title + "],";
                    }
                    
                    aw.SetColumn(title, style);
                    sql_select_field += field + ",";
                    if (sum_field == 1)
                    {
                        last_row_info += "1,";
                    }
                    else
                    {
                        last_row_info += "0,";
                    }
                }
                // Drops the trailing comma from each list; the sum flags get a leading 0 for the
                // row-number column, so flags 1 and 0 for two fields end as "0,1,0".
                sql_select_field = sql_select_field.Substring(0, sql_select_field.Length - 1);
                field_for_export = field_for_export.TrimEnd(',');
                last_row_info = "0,"+last_row_info;
                last_row_info = last_row_info.Substring(0, last_row_info.Length - 1);
            }
            finally
            {
                // Disposing in finally closes the reader even when Response.End or a conversion
                // throws in the middle of the loop.
                if (dr != null) dr.Dispose();
            }
            
        }
        //输出输入框
        public void CreateInput(string module,ref InputUI ui, ref string sql_select_field,object obj)
        {
            // Builds one InputBox per format row, taking its value from obj's public property of
            // the same name when one exists and otherwise from the row's default_value.
            AuthUI au = new AuthUI();
            // isnull turns NULL flags into 0 and NULL texts into empty strings, so the conversions
            // and Equals calls below never meet DBNull or null.
            string sql =
@"select id,module,field,field_name,title,width,sort,
                        isnull(show,0) as show,isnull(hidden,0) as hidden,
                        isnull(auth_view,'') as auth_view,isnull(auth_edit,'') as auth_edit,
                        isnull(sum_field,0) as sum_field,isnull(color,'') as color,isnull(default_value,'') as default_value,
                        isnull(can_edit,0) as can_edit,isnull(type,'') as type,isnull(can_select,0) as can_select
                        from System_ModuleFormat where module=@module order by sort";
            SqlUtil su = new SqlUtil();
            SqlParameter[] paras = { new SqlParameter("@module", module) };
            SqlDataReader dr = new SqlUtil().GetDataReader(sql, paras);
            try
            {
                if (!dr.HasRows)
                {
                    HttpContext.Current.Response.Write("找不到格式模板!");
                    HttpContext.Current.Response.End();
                }
                String txt_val = "";
                while (dr.Read())
                {
                    txt_val = dr["field"].ToString();
                    string title = dr["title"].ToString();
                    string width = dr["width"].ToString();
                    int hidden = Convert.ToInt32(dr["hidden"]);
                    int show = Convert.ToInt32(dr["show"]);
                    int can_edit = Convert.ToInt32(dr["can_edit"]);
                    int can_select = Convert.ToInt32(dr["can_select"]);
                    string type = dr["type"].ToString();
                    string color = dr["color"].ToString();
                    string auth_view = dr["auth_view"].ToString();
                    string auth_edit = dr["auth_edit"].ToString();
                    string default_value = dr["default_value"].ToString();
                    Object obj_value = null;
                    PropertyInfo columnPropertyInfo  = null;
                    if (obj != null)
                    {
                       // Property lookup is by exact field name; a field with no matching
                       // property, or a null obj, leaves obj_value null and falls through to the
                       // default value.
                       columnPropertyInfo = obj.GetType().GetProperty(txt_val);
                       if(columnPropertyInfo != null){
                            obj_value = columnPropertyInfo.GetValue(obj, null);
                       }
                    }
                    String val = "";
                    if (obj_value != null)
                    {
                        val = Convert.ToString(obj_value);
                        string typeName = columnPropertyInfo.PropertyType.ToString();
                        // 如果是日期类型，传入的是日期对象，需要把它转换成日期格式，如果从数据库取出是null，需处理一下
                        if (typeName.LastIndexOf("Date") > -1)
                        {
                            if (val.LastIndexOf("0001") > -1 || val.LastIndexOf("1900") > -1) val = "";
                            if (!val.Equals("")) val = Convert.ToDateTime(obj_value).ToString("yyyy-MM-dd");
                        }
                    }
                    else
                    {
                        val = "";
                        // A null property value, or a missing property, uses default_value; an
                        // empty default leaves the box blank.
                        if (!default_value.Equals(""))
                        {
                            val = default_value;
                        }
                    }

                    InputBox ib = new InputBox();
                    ib.id=txt_val;
                    ib.title = title;
                    ib.width = width;
                    ib.can_select = can_select;
                    // Visibility follows the same rule as the grid columns: a box is shown only
                    // when show is nonzero and hidden is not 1.
                    if (show == 0 || hidden == 1)
                    {
                        ib.show = 0;
                    }
                    else
                    {
                        ib.show = 1;
                    }
                    ib.can_edit = can_edit;
                    ib.color = color;
                    ib.type = type;
                    ib.value = val;

                    // Permission checks can only narrow: a failed auth_view check hides the box, a
                    // failed auth_edit check removes both editing and selecting, and neither
                    // raises a flag set above.
                    if (auth_view != null && !auth_view.Equals(""))
                    {
                        if (!au.AuthCheck(auth_view))
                        {
                            ib.show = 0;
                        }
                    }
                    if (auth_edit != null && !auth_edit.Equals(""))
                    {
                        if (!au.AuthCheck(auth_edit))
                        {
                            ib.can_edit = 0;
                            ib.can_select = 0;
                        }
                    }

                    ui.AddInputBox(ib);
                    // Field names are collected in format order, matching the order of the boxes
                    // added to ui; the last comma is cut after the loop.
                    sql_select_field += txt_val + ",";
                }
                sql_select_field = sql_select_field.Substring(0, sql_select_field.Length - 1);
            }
            finally
            {
                if (dr != null) dr.Dispose();
            }
        }
        /// <summary>
        /// Returns three JavaScript fragments keyed Script_GetInput, Script_GetInput_ToNull and
        /// Script_SaveJSON, each holding one entry per format row, for reading inputs by element id
        /// and building a save payload.
        /// </summary>
        public Hashtable MakeJavaScript_GetInput(string module)
        {
            Hashtable ht = new Hashtable();
            string sql =
@"select * from System_ModuleFormat where module=@module order by sort";
            SqlUtil su = new SqlUtil();
            SqlParameter[] paras = { new SqlParameter("@module", module) };
            string script_save_json = "";
            string script_get_input = "\n";
            string script_get_input_ToNull = "";
            SqlDataReader dr = new SqlUtil().GetDataReader(sql, paras);
            try
            {
                if (!dr.HasRows)
                {
                    HttpContext.Current.Response.Write("找不到格式模板!");
                    HttpContext.Current.Response.End();
                }
                while (dr.Read())
                {
                    string field = dr["field"].ToString();
                    string field_name = dr["field_name"].ToString();
                    string title = dr["title"].ToString();
                    // For field f with field_name F and title T, this adds "var f =
                    // $('#f').val();//F(T)"; the trailing comment shows only F when the title is
                    // empty or equal to it.
                    script_get_input += "var " + field + " = $('#" + field + "').val();";
                    if (title.Equals(field_name) || title.Equals("")) script_get_input += "//" + field_name + "\n";
                    else script_get_input += "//" + field_name + "(" + title + ")\n";
                    //脚本中有SaveToJson里面用的，如果是空，用null插入数据库
                    script_get_input_ToNull += field + "=EmptyToNull(" + field + ");\n";
                    //取值保存为对象
                    script_save_json += field + ":'\" + " + field + " + \"',";
                }
                // Each entry closes a surrounding double-quoted JavaScript string, appends the
                // variable and reopens the string, so fields a and b give a:'" + a + "',b:'" + b +
                // "' once the last comma is removed; the fragment only works inside such a string.
                script_save_json = script_save_json.Substring(0, script_save_json.Length - 1);
                ht.Add("Script_GetInput", script_get_input);
                ht.Add("Script_GetInput_ToNull", script_get_input_ToNull);
                ht.Add("Script_SaveJSON", script_save_json);
            }
            finally
            {
                if (dr != null) dr.Dispose();
            }
            return ht;
        }
    }
    /// <summary>
    /// Keeps paging state in plain fields; only the three-argument constructor computes the derived
    /// values, and the setters do not recompute them.
    /// </summary>
    public class PageHelper
    {

        //记录页大小
        private int pageSize = 0;
        //记录当前页
        private int curPage = 1;
        //记录总记录数
        private int totalRecords = 0;
        //记录总页数
        private int pageNumbers = 0;
        //记录上一页
        private int prevPage;
        //记录下一页
        private int nextPage;
        //记录上一条记录索引号
        private int curRecord;
        //构造方法
        public PageHelper()
        {
        }
        //构造方法(重载)
        public PageHelper(int pageSize, int curPage, int totalRecords)
        {
            this.pageSize = pageSize;
            this.curPage = curPage;
            this.totalRecords = totalRecords;
            // SetPageNumbers must run before SetNextPage, because nextPage is capped at
            // pageNumbers; prevPage and curRecord depend only on curPage and pageSize.
            this.SetPageNumbers();//计算总页数
            this.SetPrevPage();//计算上一页
            this.SetNextPage();//计算下一页
            this.SetCurRecord();//计算当前记录号
        }

        //页大小的getter,setter方法
        public int GetPageSize()
        {
            return pageSize;
        }
        /// <summary>
        /// Changing page size, current page or record count leaves pageNumbers, prevPage, nextPage
        /// and curRecord stale until their Set methods are called again, in the constructor's
        /// order.
        /// </summary>
        public void SetPageSize(int pageSize)
        {
            this.pageSize = pageSize;
        }

        //页码的getter,setter方法
        public int GetCurPage()
        {
            return curPage;
        }
        public void SetCurPage(int curPage)
        {
            this.curPage = curPage;
        }

        //记录数的getter,setter方法
        public int GetTotalRecords()
        {
            return totalRecords;
        }
        public void SetTotalRecords(int totalRecords)
        {
            this.totalRecords = totalRecords;
        }

        //上一页的getter,setter方法
        public int GetPrevPage()
        {
            return prevPage;
        }
        public void SetPrevPage()
        {
            // Clamped at the first page: curPage 1 gives prevPage 1, and curPage 4 gives 3.
            if (curPage > 1) prevPage = curPage - 1; else prevPage = curPage;

        }

        //下一页的getter,setter方法
        public int GetNextPage()
        {
            return nextPage;
        }
        public void SetNextPage()
        {
            // Clamped at the last page: with 5 pages, curPage 5 gives nextPage 5; with zero
            // records pageNumbers is 0, so nextPage stays equal to curPage.
            if (curPage < pageNumbers) nextPage = curPage + 1; else nextPage = curPage;
        }

        //页数的getter,setter方法
        public int GetPageNumbers()
        {
            return pageNumbers;
        }
        public void SetPageNumbers()
        {
            // Rounds a partial last page up: 45 records at 10 per page give 5 pages, while 40 give
            // 4.
            if (totalRecords % pageSize != 0)
            {
                pageNumbers = totalRecords / pageSize + 1;
            }
            else
            {
                pageNumbers = totalRecords / pageSize;
            }
            //以上代码等同于下面这代码
            pageNumbers = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(totalRecords) / Convert.ToDouble(pageSize)));
        }

        //上一个记录的索引的getter,setter方法
        public int GetCurRecord()
        {
            return curRecord;
        }
        public void SetCurRecord()
        {
            // Zero-based offset of the page's first record: pageSize 10 and curPage 3 give 20.
            curRecord = pageSize * (curPage - 1);
        }
        //Html代码
        //journal.aspx?page=
        //numsPageSize  页面显示最多的页数
        public String GetPagerHTML(int numsPageSize,String url)
        {
            // The query string is rebuilt without its page pair so the links keep the other
            // parameters: "page=3&kw=abc" becomes "?kw=abc" and url then ends in "&page="; with
            // nothing left it ends in "?page=". Empty keys are dropped, and a value containing '='
            // keeps only its part before that '='.
            String query_string = HttpContext.Current.Request.QueryString.ToString();
            //...?page=1&kw=123
            String query_string_without_page = "";
            String[] queryArr = query_string.Split('&');
            if (queryArr.Length > 0)
            {
                for (int i = 0; i < queryArr.Length; i++)
                {
                    String item = queryArr[i];
                    String[] itemArr = item.Split('=');
                    String itemValue = itemArr.Length > 1 ? itemArr[1] : "";
                    if(!itemArr[0].Equals("page"))
                    {
                        if (!itemArr[0].Equals(""))
                        {
                            if (query_string_without_page.Trim().Equals(""))
                            {
                                query_string_without_page = "?" + itemArr[0] + "=" + itemValue;
                            }
                            else
                            {
                                query_string_without_page = query_string_without_page + "&" + itemArr[0] + "=" + itemValue;
                            }
                        }
                        
                    }
                }
            }
            if (query_string_without_page.Equals(""))
            {
                url = url + query_string_without_page + "?page=";
            }
            else
            {
                url = url + query_string_without_page + "&page=";
            }
            
        
            //下面的换行都因为输出到html后，可以格式化，所以加上
            url = HttpUtility.HtmlAttributeEncode(url);
            // Each link is url plus a page number, so the attribute encoding applied above covers
            // every href.
            String prevPageHTML = "<a href='" + url + prevPage + "'>上一页</a>\n";//上一页
            String nextPageHTML = "<a href='" + url + nextPage + "'>下一页</a>\n";//下一页
            String firstPageHTML = "<a href='" + url + "1'>首页</a>\n";
            String lastPageHTML = "<a href='" + url + pageNumbers + "'>尾页</a>\n";
            String countPageHTML = " 共" + totalRecords + "篇 " + pageNumbers + "页";
            int curPageTotalNums;
            // Finds the first page of the block of numsPageSize numbers that holds curPage: with
            // 10 per block, curPage 7 and curPage 10 both start at 1 and curPage 11 starts at 11;
            // the exact-multiple branch keeps page 10 in block 1 to 10.
            if (curPage % numsPageSize == 0)
            {
                curPageTotalNums = numsPageSize * (curPage / numsPageSize - 1) + 1;
            }
            else
            {
                curPageTotalNums = numsPageSize * (curPage / numsPageSize) + 1;
            }
            String otherPageHTML = "";
            // Prints up to numsPageSize page numbers, the current one in red bold, and stops once
            // pageNumbers is reached, so a block starting at 11 with 13 pages shows 11 to 13; at
            // least one number is printed even when there are no pages.
            for (int curOtherPage = curPageTotalNums; curOtherPage < (curPageTotalNums+numsPageSize); curOtherPage++)
            {
                //当前页加粗
                String curPageHtml = curOtherPage.ToString();

                if (curOtherPage == curPage)
                    curPageHtml = "<b style='color:red'>" + curPageHtml + "</b>";
                otherPageHTML += "<a href='" + url + curOtherPage + "'>" + curPageHtml + "</a>\n";
                if (curOtherPage >= GetPageNumbers()) break;
            }
            // Links are ordered first, previous, numbered, next and last, followed by the total
            // record and page counts.
            String PageHtml = 
            firstPageHTML+
            prevPageHTML+
            otherPageHTML+
            nextPageHTML+
            lastPageHTML+
            countPageHTML;
            return PageHtml;
        }

        //Html代码
        //journal.aspx?page=
        //numsPageSize  页面显示最多的页数
        public String GetPagerHTMLJs(int numsPageSize, String url)
        {
            // Uses the same query-string handling and page block as GetPagerHTML, but each href
            // calls GotoPage with the target url as a JavaScript string argument instead of
            // linking to it directly.
            String query_string = HttpContext.Current.Request.QueryString.ToString();
            //...?page=1&kw=123

            String query_string_without_page = "";
            String[] queryArr = query_string.Split('&');
            if (queryArr.Length > 0)
            {
                for (int i = 0; i < queryArr.Length; i++)
                {
                    String item = queryArr[i];
                    String[] itemArr = item.Split('=');
                    String itemValue = itemArr.Length > 1 ? itemArr[1] : "";
                    if (!itemArr[0].Equals("page"))
                    {
                        if (!itemArr[0].Equals(""))
                        {
                            if (query_string_without_page.Trim().Equals(""))
                            {
                                query_string_without_page = "?" + itemArr[0] + "=" + itemValue;
                            }
                            else
                            {
                                query_string_without_page = query_string_without_page + "&" + itemArr[0] + "=" + itemValue;
                            }
                        }

                    }
                }
            }
            if (query_string_without_page.Equals(""))
            {
                url = url + query_string_without_page + "?page=";
            }
            else
            {
                url = url + query_string_without_page + "&page=";
            }


            //下面的换行都因为输出到html后，可以格式化，所以加上
            url = HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(url).Replace("%", "%25"));
            // The url above is escaped for a JavaScript string, then each % becomes %25 because
            // the browser percent-decodes a javascript: href before running it, and finally the
            // result is encoded for the attribute.
            String prevPageHTML = "<a href='javascript:GotoPage(\"" + url + prevPage + "\")'>上一页</a>\n";//上一页
            String nextPageHTML = "<a href='javascript:GotoPage(\"" + url + nextPage + "\")'>下一页</a>\n";//下一页
            String firstPageHTML = "<a href='javascript:GotoPage(\"" + url + "1\")'>首页</a>\n";
            String lastPageHTML = "<a href='javascript:GotoPage(\"" + url + pageNumbers + "\")'>尾页</a>\n";
            String countPageHTML = " 共" + totalRecords + "篇 " + pageNumbers + "页";
            int curPageTotalNums;
            if (curPage % numsPageSize == 0)
            {
                curPageTotalNums = numsPageSize * (curPage / numsPageSize - 1) + 1;
            }
            else
            {
                curPageTotalNums = numsPageSize * (curPage / numsPageSize) + 1;
            }
            String otherPageHTML = "";
            for (int curOtherPage = curPageTotalNums; curOtherPage < (curPageTotalNums + numsPageSize); curOtherPage++)
            {
                //当前页加粗
                String curPageHtml = curOtherPage.ToString();

                if (curOtherPage == curPage)
                    curPageHtml = "<b style='color:red'>" + curPageHtml + "</b>";
                otherPageHTML += "<a href='javascript:GotoPage(\"" + url +curOtherPage + "\")'>" + curPageHtml + "</a>\n";
                if (curOtherPage >= GetPageNumbers()) break;
            }
            String PageHtml =
            firstPageHTML +
            prevPageHTML +
            otherPageHTML +
            nextPageHTML +
            lastPageHTML +
            countPageHTML;
            return PageHtml;
        }
        //传入page页数，page_size 每页显示记录数,order_field 排序字段，如 order by id asc，
        //返回分页查询语句
        public String GetPageSQL(String sql,Hashtable pg,Boolean need_page)
        {
            // sql_end is appended before any wrapping, so it belongs to the inner query rather
            // than to the outer select.
            if (pg["sql_end"] != null)
            {
                sql += " " + pg["sql_end"];
            }

            // Without paging, the row range and order_field are both skipped, and the query
            // returns with only sql_end added.
            if (!need_page)
            {
                return sql;
            }

            // The inner query must expose a row_num column, because the range filter below refers
            // to it on the derived table tb.
            sql = "select * from \n(\n"+sql+"\n)tb";

            if (pg["page"] != null)
            {
                int page_num;
                int page_size_num;
                // Unparseable page or page_size text becomes 0, and both are written back as plain
                // integers; page 2 with page_size 20 filters row_num between 21 and 40. page_size
                // must be present whenever page is, because its ToString call is unguarded.
                int.TryParse(pg["page"].ToString(), out page_num);
                int.TryParse(pg["page_size"].ToString(), out page_size_num);
                String page = page_num.ToString();
                String page_size = page_size_num.ToString();

                sql += " where row_num between (" + page + "-1)*" + page_size + "+1 and " + page + "*" + page_size;
                
            }
            // order_field is appended as given, for example "order by id asc", and must be present
            // when paging, because a null entry makes ToString throw.
            sql += " "+pg["order_field"].ToString();
            return sql;
        }
    }
}
