/*
 * Converts DataTables into front-end text for search widgets and builds SQL WHERE fragments from a
 * user search string. CreateSearchJSON emits a JSON object whose rows array is keyed by column
 * name. CreateMSearchList emits li items whose onclick calls a named client function with the
 * first column's value and shows the second column's text. MakeSearchSqlForWhere splits search
 * words and a field list into an AND of OR groups. The three methods share no state.
 */
using System;
using System.Data;
using System.Web;

namespace SysCore.Control
{
    public class FastSearh
    {
        public string CreateSearchJSON(DataTable dt)
        {

            System.Data.DataColumnCollection dccs = dt.Columns;
            // page, total and records are literal values and do not follow the row count.
            string myData = "{\"page\":null,\"total\":6,\"records\":\"6\",\"rows\":[";
            int col_count = dt.Columns.Count;
            int rows_count = 0;
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                //循环表数据
                myData += "{";
                string str_row = "";
                for (int i = 0; i < col_count; i++)
                {
                    //列名 
                    string column_name = dccs[i].ColumnName;
                    //行数据
                    string str = HttpUtility.JavaScriptStringEncode(dr[i].ToString());
                    // The column name is used as the key unchanged, and only the value is encoded.
                    str_row += "\"" + column_name + "\":\"" + str + "\",";
                }
                str_row = str_row.Substring(0, str_row.Length - 1);
                myData += str_row + "},\n";
                rows_count++;

            }//end表循环

            // The trailing ",\n" is cut only when a row was written, so an empty table yields a
            // rows value of [].
            if (rows_count != 0)
                myData = myData.Substring(0, myData.Length - 2);
            myData += "]}";

            return myData;
        }

        public string CreateMSearchList(DataTable dt,string service)
        {
            DataColumnCollection dccs = dt.Columns;
            string myData = "";
            string jsAction;//创建代码片段
            foreach (DataRow dr in dt.Rows)
            {//循环表数据

                string t1=dr[0].ToString();
                // The value is JavaScript-encoded for the quoted argument and then
                // attribute-encoded because it sits inside a double-quoted onclick. service is
                // inserted as the function name.
                jsAction = service+"('" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(t1)) + "')";

                //这里开始
                myData += "<li onclick=\"" + jsAction + "\">";
                //显示文本
                string t2 = dr[1].ToString();

                // The second column is HTML-encoded as the visible text, so the table needs at
                // least two columns.
                myData += HttpUtility.HtmlEncode(t2) + "</li>\n";

            }//end表循环


            return myData;
        }

        /// <summary>
        /// Returns "" for null or empty input. Otherwise it returns " AND " plus groups joined by
        /// AND. For example, "abc 12" with "name,code" gives " AND (CAST(name AS varchar(8000))
        /// LIKE '%abc%'  OR CAST(code ...) LIKE '%abc%' ) AND (... '%12%' ...)".
        /// </summary>
        public static string MakeSearchSqlForWhere(string searchString,string sqlMatchString)
        {
            Boolean isOnlyForOne = false;//是否仅是精确匹配
            //无搜索数据直接返回
            if (searchString == null || searchString.Equals(""))
                return "";
            //无匹配组字符串直接返回
            if (sqlMatchString == null || sqlMatchString.Equals(""))
                return "";


            //匹配模式
            if(searchString.LastIndexOf("!")>-1)
            {
                // A "!" anywhere in the search text switches every comparison from LIKE to
                // equality, and all "!" characters are then removed.
                isOnlyForOne =true;
            }
            searchString = searchString.Replace("!","");

            
            // Single quotes are doubled so each word stays inside its SQL string literal.
            searchString = searchString.Replace("'", "''");
            searchString = searchString.Trim();                 //去除两端的空格
            sqlMatchString = sqlMatchString.Trim();             //去除两端的空格

            //处理匹配字符串出错问题
            if (!sqlMatchString.Substring(sqlMatchString.Length -1,1).Equals(","))
            {
                // A trailing comma is guaranteed, so Split yields a final empty entry, which the
                // empty check in the field loops skips.
                sqlMatchString = sqlMatchString + ",";                     //最后要加上一个逗号
            }

            string whereString = "";//最后要返回的条件
            string orString = "";//or使用的子字符串
            string sFieldString = "";//字段or组
            
            // The search text can become empty here, for example "!", which is empty after "!" is
            // removed and the text trimmed.
            if (searchString.Equals("") || sqlMatchString.Equals(""))
            {
                return "";
            }


            //构造匹配组数据
            String[] sFields = sqlMatchString.Split(',');                   //获得处理后的匹配信息组
            // Splits on single spaces; runs of spaces give empty pieces that are skipped below.
            String[] searchStrings = searchString.Split(' ');               //获得搜索信息组

            //构造条件语句
            for (int i = 0; i < searchStrings.Length; i++)
            {
                string sTempString = searchStrings[i].Trim();                                       //当前串信息

                if (!sTempString.Equals(""))
                {

                    // A word such as "a,b" becomes ((fields match a) OR (fields match b)), which
                    // is ANDed with the other words.
                    if (sTempString.LastIndexOf(",") > -1)//单字段匹配多个条件(用括号连接)
                    {
                        sFieldString = "";
                        String[] ors = sTempString.Split(',');
                        for (int n = 0; n < ors.Length; n++)
                        {
                            sTempString = ors[n].Trim();
                            if (!sTempString.Equals(""))
                            {

                                orString = "";

                                for (int j = 0; j < sFields.Length; j++)
                                {
                                    string sFieldString_Temp = "";
                                    sFieldString_Temp = sFields[j].Trim();
                                    if (!sFieldString_Temp.Equals(""))
                                    {
                                        if (isOnlyForOne)
                                        {
                                            // Each field is cast to varchar(8000) so that non-text
                                            // columns can be compared as text.
                                            orString += " OR CAST(" + sFieldString_Temp + " AS varchar(8000)) = '" + sTempString + "' ";
                                        }
                                        else
                                        {
                                            orString += " OR CAST(" + sFieldString_Temp + " AS varchar(8000)) LIKE '%" + sTempString + "%' ";
                                        }
                                    }
                                }

                                //去掉多余的or条件
                                orString = orString.Substring(4, orString.Length - 4);//去掉前面的or
                                // Within a group, one word is matched against every field with OR,
                                // so a row passes if any field matches.
                                orString = "(" + orString + ")";                      //构造数据库逻辑数据组

                                if (sFieldString.Equals(""))                 //构造匹配组，同一字段的多个条件之间是OR关系
                                {
                                    sFieldString = orString;
                                }
                                else
                                {
                                    sFieldString = sFieldString + " OR " + orString;
                                }
                            }

                        }
                        //构造数据库逻辑数据组
                        sFieldString = "(" + sFieldString + ")";

                        //构造总逻辑数据组
                        if (whereString.Equals(""))                 //构造匹配组，因为多个匹配组之间是AND关系
                        {
                            whereString = sFieldString;
                        }
                        else
                        {
                            whereString = whereString + " AND " + sFieldString;
                        }

                    }
                    else //单个条件进行匹配
                    {
                        orString = "";

                        for (int j = 0; j < sFields.Length; j++)
                        {
                            string sFieldString_Temp = "";
                            sFieldString_Temp = sFields[j].Trim();
                            if (!sFieldString_Temp.Equals(""))
                            {
                                if (isOnlyForOne)
                                {
                                    orString += " OR CAST(" + sFieldString_Temp + " AS varchar(8000)) = '" + sTempString + "' ";
                                }
                                else
                                {
                                    orString += " OR CAST(" + sFieldString_Temp + " AS varchar(8000)) LIKE '%" + sTempString + "%' ";
                                }
                                
                            }
                        }


                        //去掉多余的or条件
                        orString = orString.Substring(4, orString.Length - 4);//去掉前面的or

                        orString = "(" + orString + ")";                      //构造数据库逻辑数据组

                        //构造总逻辑数据组
                        if (whereString.Equals(""))                 //构造匹配组，因为多个匹配组之间是AND关系，所以这个位置要区分对待
                        {
                            whereString = orString;
                        }
                        else
                        {
                            // Separate words are ANDed, so every word must match some field.
                            whereString = whereString + " AND " + orString;
                        }
                    }


                }


            }


            //最系统的组数据库逻辑数据
            whereString = " AND " + whereString;

            // The leading " AND " lets the caller append the result after an existing WHERE
            // condition.
            return whereString;
        }



    }
}
