/*
 * Holds one System_XReportFilter row for XReportFilterDAL: xf_id, which is 0 until read and is
 * used only in Update's where clause, plus the text fields xf_code, xf_name and xf_sql, each with
 * a plain get/set and no checks.
 */
namespace SysReport.Model
{
	/// <summary>
	/// XReportFilter:实体类
	/// </summary>
    public class XReportFilter
    {
        #region Model属性
        private int _xf_id;
        public int xf_id
        {
            get { return _xf_id; }
            set { _xf_id = value; }
        }

        private string _xf_code;
        public string xf_code
        {
            get { return _xf_code; }
            set { _xf_code = value; }
        }

        private string _xf_name;
        public string xf_name
        {
            get { return _xf_name; }
            set { _xf_name = value; }
        }

        private string _xf_sql;
        public string xf_sql
        {
            get { return _xf_sql; }
            set { _xf_sql = value; }
        }

        #endregion Model
    }
}
