<%@ Page Language="C#" Inherits="NorneLio.ImageModification" %>
<script runat="server">
    // A picture posted as "fu" (the FileUpload control) goes to /images/house/, one posted as
    // "file" with ?crop=1 to /images/News/; the page answers the stored and thumbnail names.
    void Page_Load(object sender, EventArgs e)
    {
        if (Request.HttpMethod == "POST")
        {
            System.Collections.ArrayList names = Request.QueryString["crop"] != null
                ? UpImgPostFiles(Request.Files["file"], 20, 20, 60, 40)
                : UpImg(fu, 20, 20);
            Response.Write(string.Join(",", names.ToArray()));
            Response.End();
        }
    }
</script>
<html><body>
<form runat="server" enctype="multipart/form-data"><asp:FileUpload ID="fu" runat="server" /><input type="submit" /></form>
</body></html>
