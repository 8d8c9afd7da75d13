<%@ Page Language="C#" Inherits="NorneLio.NorneLio" %>
<script runat="server">
    // The captcha image; its code goes to the session under SessionName (Code.aspx shows it).
    void Page_Load(object sender, EventArgs e)
    {
        SessionName = "CheckCode";
        CreateImg(this);
        Response.End();
    }
</script>
