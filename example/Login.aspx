<%@ Page Language="C#" %>
<%@ Register Assembly="FaithCMSControls" Namespace="FaithCMSControls" TagPrefix="faith" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack && Request.QueryString["dest"] != null)
        {
            login.Destination = Request.QueryString["dest"];
        }
    }

    protected void Greet(object sender, EventArgs e)
    {
        Response.Write("<p>Welcome, " + Server.HtmlEncode(login.UserText) + ".</p>");
    }
</script>
<html>
<body>
    <form runat="server">
        <faith:TargetedLogin ID="login" runat="server" OnUserAuthenticated="Greet" />
    </form>
</body>
</html>
