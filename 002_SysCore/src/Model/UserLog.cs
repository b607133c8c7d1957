/*
 * Describes one user log entry: the module and operation type, an optional order reference, the
 * acting user's id and nickname, login and system times, and an IP address. Every member is a
 * plain get/set property with no validation and no defaults beyond the type defaults.
 */
using System;

namespace SysCore.Model
{
    public class UserLog
    {
        private int _log_id;
        public int log_id
        {
            get { return _log_id; }
            set { _log_id = value; }
        }
        private string _module;
        public string module
        {
            get { return _module; }
            set { _module = value; }
        }
        private string _op_type;
        public string op_type
        {
            get { return _op_type; }
            set { _op_type = value; }
        }
        /// <summary>
        /// order_id is nullable so an entry can have no order; XTools.IntToDBNull turns that null
        /// into DBNull.Value when it is passed as a SQL parameter.
        /// </summary>
        private int? _order_id;
        public int? order_id
        {
            get { return _order_id; }
            set { _order_id = value; }
        }
        private string _order_number;
        public string order_number
        {
            get { return _order_number; }
            set { _order_number = value; }
        }
        private int _u_id;
        public int u_id
        {
            get { return _u_id; }
            set { _u_id = value; }
        }
        private string _nickname;
        public string nickname
        {
            get { return _nickname; }
            set { _nickname = value; }
        }
        /// <summary>
        /// Both dates are non-nullable and default to DateTime.MinValue, which
        /// XTools.DateTimeToDBNull writes as DBNull.Value.
        /// </summary>
        private DateTime _login_date;
        public DateTime login_date
        {
            get { return _login_date; }
            set { _login_date = value; }
        }
        private DateTime _system_date;
        public DateTime system_date
        {
            get { return _system_date; }
            set { _system_date = value; }
        }
        private string _ip_addr;
        public string ip_addr
        {
            get { return _ip_addr; }
            set { _ip_addr = value; }
        }
    }
}
