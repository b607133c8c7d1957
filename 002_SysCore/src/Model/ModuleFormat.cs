/*
 * Stores one row of per-field settings for a module: identifiers, title, width, sort position,
 * flags, access strings, colour, type and default value. Every property reads or writes its
 * private field directly, so no value is checked, trimmed or converted, and any validation has to
 * happen outside this class. A new instance has zero in each int and null in each string.
 */
using System;

namespace SysCore.Model
{
    public class ModuleFormat
    {
        /// <summary>
        /// Zero until set, so a freshly constructed instance cannot be told apart from a row whose
        /// id really is zero.
        /// </summary>
        private int _id;
        private String _module;
        private String _field;
        private String _field_name;
        private String _title;
        private int _width;
        private int _sort;
        /// <summary>
        /// Flags such as show, hidden, sum_field, can_edit and can_select are ints, not bools, so
        /// any integer is accepted; nothing here limits them to 0 or 1.
        /// </summary>
        private int _show;
        private int _hidden;
        private String _auth_view;
        private String _auth_edit;
        private int _sum_field;
        private int _can_edit;
        private String _color;
        private String _type;
        private int _can_select;
        /// <summary>
        /// Kept as a string whatever the type property holds; no conversion to another type happens
        /// here.
        /// </summary>
        private String _default_value;
        
        public int id
        {
            get { return _id;}
            set { _id = value; }
        }

        public String module
        {
            get { return _module;}
            set { _module = value; }
        }

        public String field
        {
            get { return _field;}
            set { _field = value; }
        }

        public String field_name
        {
            get { return _field_name;}
            set { _field_name = value; }
        }

        public String title
        {
            get { return _title;}
            set { _title = value; }
        }

        public int width
        {
            get { return _width;}
            set { _width = value; }
        }

        public int sort
        {
            get { return _sort;}
            set { _sort = value; }
        }

        public int show
        {
            get { return _show;}
            set { _show = value; }
        }

        public int hidden
        {
            get { return _hidden;}
            set { _hidden = value; }
        }

        public String auth_view
        {
            get { return _auth_view;}
            set { _auth_view = value; }
        }

        public String auth_edit
        {
            get { return _auth_edit;}
            set { _auth_edit = value; }
        }

        public int sum_field
        {
            get { return _sum_field;}
            set { _sum_field = value; }
        }

        public int can_edit
        {
            get { return _can_edit;}
            set { _can_edit = value; }
        }

        public String color
        {
            get { return _color;}
            set { _color = value; }
        }

        public String type
        {
            get { return _type;}
            set { _type = value; }
        }

        public int can_select
        {
            get { return _can_select;}
            set { _can_select = value; }
        }

        public String default_value
        {
            get { return _default_value;}
            set { _default_value = value; }
        }

        
    }
}
