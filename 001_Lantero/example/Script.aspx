<%@ Page Language="C#" %>
<%@ Import Namespace="NorneLio" %>
<script runat="server">
    // The client script helpers (a page takes one startup script: ?show=alert, event or msg),
    // and checked boxes.
    void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["show"] == "event")
            new JSAction().EventAction(this, "document.title='event';");
        else if (Request.QueryString["show"] == "msg")
            global::NorneLio.NorneLio.MsgShow(this, "window.status='shown';");
        else
            new JSAction { DefaultString = "已保存", ErrorString = "保存失败" }.Alert(this, 1);
        global::NorneLio.NorneLio.CheckBoxChecked(choices, Request.QueryString["checked"] ?? "");
    }
</script>
<html><body>
<form runat="server">
  <asp:CheckBoxList ID="choices" runat="server">
    <asp:ListItem Value="1">one</asp:ListItem><asp:ListItem Value="2">two</asp:ListItem><asp:ListItem Value="3">three</asp:ListItem>
  </asp:CheckBoxList>
</form>
</body></html>
