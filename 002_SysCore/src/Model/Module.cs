/*
 * Holds one module record as nine settable values, each a private field exposed through a matching
 * lower-case property that stores and returns the value unchanged. Nothing in this class
 * validates, links or orders records, so any meaning of sort, auth_code or the url fields comes
 * from code that reads these objects.
 */
namespace SysCore.Model
{
    public class Module
    {
        private int _id;
        private string _module_code;
        private string _module_name;
        private string _category;
        /// <summary>
        /// Plain integer with no range check; it is 0 until assigned, so every record whose sort is
        /// never set shares that value.
        /// </summary>
        private int _sort;
        private string _auth_code;
        private string _node_img;
        private string _url;
        private string _flow_url;

        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string module_code
        {
            get { return _module_code; }
            set { _module_code = value; }
        }
        public string module_name
        {
            get { return _module_name; }
            set { _module_name = value; }
        }
        public string category
        {
            get { return _category; }
            set { _category = value; }
        }
        public int sort
        {
            get { return _sort; }
            set { _sort = value; }
        }
        public string auth_code
        {
            get { return _auth_code; }
            set { _auth_code = value; }
        }
        public string node_img
        {
            get { return _node_img; }
            set { _node_img = value; }
        }
        public string url
        {
            get { return _url; }
            set { _url = value; }
        }
        public string flow_url
        {
            get { return _flow_url; }
            set { _flow_url = value; }
        }
    }
}
