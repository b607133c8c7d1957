/*
 * Holds one System_XReport row as XReportDAL reads and writes it, with a backing field and a plain
 * get/set for each column and no checks or conversions. Every value except xr_id is a string,
 * including the date fields, so data read through XReportDAL.Get arrives as text and a NULL column
 * arrives as an empty string.
 */
namespace SysReport.Model
{
	/// <summary>
	/// XReport:实体类
	/// </summary>
    public class XReport
    {
        #region Model属性
        /// <summary>
        /// 0 on a new instance. XReportDAL.Update uses it only to find the row, and Add ignores it.
        /// </summary>
        private int _xr_id;
        public int xr_id
        {
            get { return _xr_id; }
            set { _xr_id = value; }
        }

        private string _module_code;
        public string module_code
        {
            get { return _module_code; }
            set { _module_code = value; }
        }

        private string _module_name;
        public string module_name
        {
            get { return _module_name; }
            set { _module_name = value; }
        }

        private string _column_names;
        public string column_names
        {
            get { return _column_names; }
            set { _column_names = value; }
        }

        private string _keywords;
        public string keywords
        {
            get { return _keywords; }
            set { _keywords = value; }
        }

        /// <summary>
        /// Stored as text rather than DateTime, so no format is enforced here.
        /// </summary>
        private string _date1;
        public string date1
        {
            get { return _date1; }
            set { _date1 = value; }
        }

        private string _date2;
        public string date2
        {
            get { return _date2; }
            set { _date2 = value; }
        }

        private string _textbox1;
        public string textbox1
        {
            get { return _textbox1; }
            set { _textbox1 = value; }
        }

        private string _textbox2;
        public string textbox2
        {
            get { return _textbox2; }
            set { _textbox2 = value; }
        }

        private string _order_field;
        public string order_field
        {
            get { return _order_field; }
            set { _order_field = value; }
        }

        /// <summary>
        /// A comma-separated list of xf_code values. XReportView.GetFastSearch splits it on ','
        /// without trimming, so 'a, b' yields ' b', which matches no code.
        /// </summary>
        private string _filters;
        public string filters
        {
            get { return _filters; }
            set { _filters = value; }
        }

        private string _html;
        public string html
        {
            get { return _html; }
            set { _html = value; }
        }
        private string _temp_sql;
        public string temp_sql
        {
            get { return _temp_sql; }
            set { _temp_sql = value; }
        }
        private string _report_sql;
        public string report_sql
        {
            get { return _report_sql; }
            set { _report_sql = value; }
        }


        #endregion Model
    }
}
