/*
 * Holds one record pairing a user id (uid) with a dep_id value, keyed by da_id, through plain
 * get/set properties with no checks.
 */
namespace SysCore.Model
{
    public class DepAuth
    {
        private int _da_id;
        public int da_id
        {
            get { return _da_id; }
            set { _da_id = value; }
        }
        private int _uid;
        public int uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
        private int _dep_id;
        public int dep_id
        {
            get { return _dep_id; }
            set { _dep_id = value; }
        }
    }
}
