/*
 * Holds a code and a name as plain string properties with no checks; both stay null until
 * assigned.
 */
using System;

namespace SysCore.Model
{
    public class Auth
    {
        private String _auth_code;
        private String _auth_name;
        

        public String auth_code
        {
            get { return _auth_code;}
            set { _auth_code = value; }
        }

        public String auth_name
        {
            get { return _auth_name;}
            set { _auth_name = value; }
        }

        
    }
}
