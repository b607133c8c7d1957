/*
 * Builds the client-side pieces for a report's filter inputs. GetFastSearch reads every filter row
 * and keeps those whose xf_code appears in the report's filters. For each one it appends an HTML
 * table row with a hidden code input and a visible name input, a query-string fragment, a
 * JavaScript line that clears the code when the name is empty, and a fast_search setup call. The
 * four strings are returned in a Hashtable.
 */
using System;
using System.Data;
using System.Collections;
using SysCore;
using SysCore.Control;
using SysReport.Model;
namespace SysReport
{
    public class XReportView
    {
        public Hashtable GetFastSearch(XReport xr)
        {
            string search_pars = "";
            string get_pars = "";

            SysReport.DAL.XReportFilterDAL dalF = new DAL.XReportFilterDAL();
            DataTable dtF = dalF.GetListAll();
            string filters="";
            string fast_searchs = "";
            // xr.filters must not be null. The split neither trims nor removes duplicates, so a
            // code listed twice gets its markup twice.
            string[] sfilters = xr.filters.Split(',');
            // Output follows the order of the filter table, not the order of codes in xr.filters.
            foreach (DataRow dr in dtF.Rows)
            {
                string xf_code = dr["xf_code"].ToString();
                string xf_name = dr["xf_name"].ToString();
                for (int i = 0; i < sfilters.Length; i++)
                {
                    if (xf_code.Equals(sfilters[i]))
                    {
                        // Meant to sit inside a double-quoted JavaScript string. For code dept it
                        // reads &dept="+$('#dept').val()+", which closes the string, adds the
                        // hidden input's value and reopens the string.
                        search_pars += "&" + xf_code + "=\"+$('#" + xf_code + "').val()+\"";
                        get_pars += "if($('#" + xf_code + "_name').val()=='')$('#" + xf_code + "').val('');\n";
                        string filter = @"
                    <tr>
                        <td style='text-align:right'>@xf_name</td>
                        <td>
                            <input type='hidden' class='edit_text_box' id='@xf_code'/>
                            <input type='text' class='edit_text_box' id='@xf_code_name' style='width:98px'/></td>
                    </tr>
                    ";
                        // @xf_code is replaced first, so '@xf_code_name' becomes 'dept_name',
                        // which is the id of the visible input.
                        filter = filter.Replace("@xf_code", xf_code).Replace("@xf_name", xf_name);
                        filters += filter;

                        string fast_search = @"
                            $('#@xf_code_name').fast_search({
                                url: '../../System/XReport/ViewReport_FastSearch.aspx?xf_code=@xf_code',
                                replaceNull: true,
                                searchButton: true,
                                colModel: [{ 'columnName': 'xf_code', 'hidden': true, 'width': '80', 'label': '编码' },
                                    { 'columnName': 'xf_name', 'width': '100', 'label': '名称' }],
                                select: function (event, ui) {
                                    $('#@xf_code').val(ui.item.xf_code);
                                    $('#@xf_code_name').val(ui.item.xf_name);
                                    return false;
                                }
                            });
                            ";
                        fast_search = fast_search.Replace("@xf_code", xf_code).Replace("@xf_name", xf_name);
                        fast_searchs += fast_search;
                    }
                }
            }

            // Each entry is an empty string when no code matched.
            Hashtable ht = new Hashtable();
            ht.Add("filters", filters);
            ht.Add("search_pars", search_pars);
            ht.Add("get_pars", get_pars);
            ht.Add("fast_searchs", fast_searchs);
            return ht;
        }
    }
}
