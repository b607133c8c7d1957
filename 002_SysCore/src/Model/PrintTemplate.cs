using System;

namespace SysCore.Model
{
    /// <summary>
    /// 打印模板
    /// </summary>
    public class PrintTemplate
    {
        /// <summary>
        /// None of the setters validate, so is_system and is_delete accept any int even though
        /// is_delete is documented as 0 or 1.
        /// </summary>
        private int _prt_id;
        private String _module;
        private String _template_name;
        private int _is_system;
        private String _grf_file;
        /// <summary>
        /// Holds a query condition as text, and this class never checks what it contains.
        /// </summary>
        private String _sql_where;
        private int _is_delete;

        /// <summary>
        /// 模板ID
        /// </summary>
        public int prt_id { get { return _prt_id; } set { _prt_id = value; } }

        /// <summary>
        /// 模块
        /// </summary>
        public String module { get { return _module; } set { _module = value; } }

        /// <summary>
        /// 模板名称
        /// </summary>
        public String template_name { get { return _template_name; } set { _template_name = value; } }

        /// <summary>
        /// 是否为系统模板
        /// </summary>
        public int is_system { get { return _is_system; } set { _is_system = value; } }

        /// <summary>
        /// 模板文件
        /// </summary>
        public String grf_file { get { return _grf_file; } set { _grf_file = value; } }

        /// <summary>
        /// 单据查询条件
        /// </summary>
        public String sql_where { get { return _sql_where; } set { _sql_where = value; } }

        /// <summary>
        /// 是否删除 0-否 1-是
        /// </summary>
        public int is_delete { get { return _is_delete; } set { _is_delete = value; } }
    }
}
