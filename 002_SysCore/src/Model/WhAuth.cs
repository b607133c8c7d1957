/*
 * Holds one record pairing a user id (uid) with a wh_id value, keyed by wa_id; same shape as
 * DepAuth, with unchecked get/set properties.
 */
namespace SysCore.Model
{
    public class WhAuth
    {
        private int _wa_id;
        public int wa_id
        {
            get { return _wa_id; }
            set { _wa_id = value; }
        }
        private int _uid;
        public int uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
        private int _wh_id;
        public int wh_id
        {
            get { return _wh_id; }
            set { _wh_id = value; }
        }
    }
}
