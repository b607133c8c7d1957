<%@ Page Language="C#" %>
<%-- The login page: account set, user name, password and login date into XLogin.Login; log-out through XLogin.LogOut. --%>
<script runat="server">
    string message = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack) login_date.Text = DateTime.Today.ToString("yyyy-MM-dd");
    }

    protected void Login_Click(object sender, EventArgs e)
    {
        message = new SysCore.Function.XLogin().Login(db_id.Text, username.Text, password.Text, login_date.Text);
        if (message == "success") Response.Redirect("ModuleLeft.aspx?category=");
    }

    protected void LogOut_Click(object sender, EventArgs e)
    {
        message = new SysCore.Function.XLogin().LogOut();
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>登录</title></head>
<body>
<form id="login_form" runat="server">
    <p>账套号 <asp:TextBox ID="db_id" runat="server" Text="1" /></p>
    <p>用户名 <asp:TextBox ID="username" runat="server" /></p>
    <p>密码 <asp:TextBox ID="password" runat="server" TextMode="Password" /></p>
    <p>登录日期 <asp:TextBox ID="login_date" runat="server" /></p>
    <p><asp:Button ID="login" runat="server" Text="登录" OnClick="Login_Click" />
       <asp:Button ID="logout" runat="server" Text="退出" OnClick="LogOut_Click" /></p>
    <p id="message"><%= HttpUtility.HtmlEncode(message) %></p>
</form>
</body>
</html>
