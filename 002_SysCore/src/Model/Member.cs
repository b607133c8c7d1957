/*
 * Holds one member record as five settable values, an integer id and four strings, each kept in a
 * private field and read or written through a matching property with no checks.
 */
namespace SysCore.Model
{
    public class Member
    {
        /// <summary>
        /// Fields never assigned keep their defaults: 0 for the id and null for each string.
        /// </summary>
        private int _uid;
        private string _username;
        private string _nickname;
        private string _password;
        private string _status;

        public int uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
        public string username
        {
            get { return _username; }
            set { _username = value; }
        }
        public string nickname
        {
            get { return _nickname; }
            set { _nickname = value; }
        }
        public string password
        {
            get { return _password; }
            set { _password = value; }
        }
        public string status
        {
            get { return _status; }
            set { _status = value; }
        }
    }
}
