/*
 * Carries one module script record: an integer key ms_id, text fields for the code, name, type and
 * remark, and the script text itself. The properties only store and return values, so nulls and
 * untrimmed or empty strings pass through unchanged.
 */
namespace SysCore.Model
{
    public class ModuleScript
    {
        private int _ms_id;
        public int ms_id
        {
            get { return _ms_id; }
            set { _ms_id = value; }
        }
        private string _ms_code;
        public string ms_code
        {
            get { return _ms_code; }
            set { _ms_code = value; }
        }
        private string _ms_name;
        public string ms_name
        {
            get { return _ms_name; }
            set { _ms_name = value; }
        }
        private string _ms_type;
        public string ms_type
        {
            get { return _ms_type; }
            set { _ms_type = value; }
        }
        private string _remark;
        public string remark
        {
            get { return _remark; }
            set { _remark = value; }
        }
        private string _script;
        public string script
        {
            get { return _script; }
            set { _script = value; }
        }
    }
}
