<%@ Page Language="C#" %>
<%-- The values of a report filter for its search box (XReportView.GetFastSearch): the rows of the filter's xf_sql,
     those whose xf_code or xf_name holds searchTerm when one is typed, as FastSearh.CreateSearchJSON writes them. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        System.Data.DataTable dt = new System.Data.DataTable();
        string searchTerm = Request.QueryString["searchTerm"] ?? "";
        foreach (System.Data.DataRow dr in new SysReport.DAL.XReportFilterDAL().GetListAll().Rows)
        {
            if (!dr["xf_code"].ToString().Equals(Request.QueryString["xf_code"])) continue;
            string sql = dr["xf_sql"].ToString();
            if (searchTerm != "")
                sql = "select * from (" + sql + ")t where xf_code like '%'+@searchTerm+'%' or xf_name like '%'+@searchTerm+'%'";
            dt = new SysCore.SqlUtil().GetDataTable(sql, new System.Data.SqlClient.SqlParameter("@searchTerm", searchTerm));
        }
        Response.ContentType = "application/json";
        Response.Write(new SysCore.Control.FastSearh().CreateSearchJSON(dt));
        Response.End();
    }
</script>
