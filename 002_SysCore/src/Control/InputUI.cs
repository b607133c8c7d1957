/*
 * Accumulates HTML for a form one field at a time. AddInputBox turns an InputBox into a titled
 * wrapper div holding a text, date, select or textarea control, and CreateUI returns everything
 * appended so far in call order.
 */
using System;
using System.Web;
using SysCore.Model;

namespace SysCore.Control
{
    public class InputUI
    {
        private string input_elements = "";

        public void AddInputBox(InputBox box)
        {

                    string htmls = "";
                    //特殊属性样式
                    string div_style = "";

                    // The width in px goes on the inner control, not the wrapper. A textarea also
                    // gets an 80px height.
                    div_style += "width:" + box.width+"px;";

                    string input_div_style = "";
                    // show 0 hides the whole wrapper including its title, and color also applies
                    // to the wrapper.
                    if (box.show==0)
                    {
                        input_div_style += "display:none;";
                    }
                    if (box.color != null && !box.color.Equals(""))
                    {
                        input_div_style += "color:" + box.color + ";";
                    }


                    string inner_input_style = "";
                    // box.type is compared with Equals, so it must not be null.
                    if (box.type.Equals("textarea"))
                    {
                        inner_input_style = "height:80px;";
                    }

                    div_style = "style='" + div_style + inner_input_style + "'";
                    input_div_style = "style='" + input_div_style + "'";

                    string str_input = "";
                    string str_readonly = "";
                    if (box.can_edit == 0)
                    {
                        // The readonly attribute is added to text, date and textarea controls but
                        // not to the select.
                        str_readonly = " readonly='readonly' ";
                    }

                    // When type matches none of the four values, str_input stays empty and only
                    // the title and an optional trigger are produced.
                    if (box.type.Equals("text"))
                    {
                        str_input = "<input type='text' class='edit_text_box' id='" + box.id + "' value='" + HttpUtility.HtmlAttributeEncode(box.value) + "' " + div_style + str_readonly + "/>";
                    }

                    if (box.type.Equals("list"))
                    {
                        // The select is emitted with no options.
                        str_input = "<select class='select_box' id='" + box.id + "' " + div_style + ">\n</select>";
                    }

                    if (box.type.Equals("date"))
                    {
                        // This is the text markup plus an onclick that calls ShowDateControl().
                        str_input = "<input type='text' class='edit_text_box' id='" + box.id + "' value='" + HttpUtility.HtmlAttributeEncode(box.value) + "' " + div_style + str_readonly + " onclick='ShowDateControl()' />";
                    }

                    if (box.type.Equals("textarea"))
                    {
                        str_input = "<textarea class='edit_text_box' id='" + box.id + "' " + div_style + str_readonly + ">" + HttpUtility.HtmlEncode(box.value) + "</textarea>";
                    }

                    //判断是否需要下拉按钮
                    string can_select_str = "";
                    if(box.can_select==1)
                    {
                        // The trigger id is derived from the box id, so id "dept" gives
                        // "trigger_dept" for client script to find.
                        string combo_button_id = "trigger_" + box.id;
                        //需要下拉框
                        can_select_str = "<div class='combobox_trigger'><a href='javascript:void(0)' id='" + combo_button_id + "'></a></div>";

                    }
                    str_input += can_select_str;

                    // The wrapper id is "input_box_" plus the box id, and the title is inserted as
                    // given.
                    htmls =
                        "<div class='input_box' " + input_div_style + " id='input_box_" + box.id + "'><div class='input_box_title'>" + box.title + "</div>\n" +
                        str_input +
                        "</div>\n";
                    
                    input_elements += htmls;
        }

        public string CreateUI()
        {
            return input_elements;
        }

    }




}
