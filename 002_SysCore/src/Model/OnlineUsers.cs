//在线用户数据实体类
using System;

namespace SysCore.Model
{
    /// <summary>
    /// Plain data holder for one online entry: u_id links it to a user, login_date holds the login
    /// time and ip holds the address text, all stored without checks.
    /// </summary>
    public class OnlineUsers
    {
        private int _ou_id;
        public int ou_id
        {
            get { return _ou_id; }
            set { _ou_id = value; }
        }
        private int _u_id;
        public int u_id
        {
            get { return _u_id; }
            set { _u_id = value; }
        }
        /// <summary>
        /// DateTime is not nullable, so an unset login_date stays at DateTime.MinValue.
        /// </summary>
        private DateTime _login_date;
        public DateTime login_date
        {
            get { return _login_date; }
            set { _login_date = value; }
        }
        private string _ip;
        public string ip
        {
            get { return _ip; }
            set { _ip = value; }
        }
    }
}
