/*
 * Holds the settings of one input field (type, value, id, title, width, colour and three flags) as
 * plain get/set properties with no checks or logic.
 */
using System;
using System.Web;

namespace SysCore.Model
{
    public class InputBox
    {
        private String _type;
        private String _value;
        private String _id;
        private String _title;
        private String _width;
        /// <summary>
        /// show, can_edit and can_select are ints rather than bools, so callers read and write them
        /// as numbers, and no range is enforced.
        /// </summary>
        private int _show;
        private int _can_edit;
        private int _can_select;
        private String _color;

        public String type { get { return _type; } set { _type = value; } }
        public String value { get { return _value; } set { _value = value; } }
        public String id { get { return _id; } set { _id = value; } }
        public String title { get { return _title; } set { _title = value; } }
        public String width { get { return _width; } set { _width = value; } }
        public int show { get { return _show; } set { _show = value; } }
        public int can_edit { get { return _can_edit; } set { _can_edit = value; } }
        public int can_select { get { return _can_select; } set { _can_select = value; } }
        public String color { get { return _color; } set { _color = value; } }

     

    }
}
