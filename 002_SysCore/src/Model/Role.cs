/*
 * Holds a role's numeric id, name and status, with status kept as free text rather than a flag; a
 * new instance has id 0 and null strings.
 */
using System;

namespace SysCore.Model
{
    public class Role
    {
        private int _id;
        private String _role_name;
        private String _status;

        public int id
        {
            get { return _id;}
            set { _id = value; }
        }

        public String role_name
        {
            get { return _role_name;}
            set { _role_name = value; }
        }

        public String status
        {
            get { return _status;}
            set { _status = value; }
        }

        
    }
}
