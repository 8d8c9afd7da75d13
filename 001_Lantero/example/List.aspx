<%@ Page Language="C#" %>
<%@ Import Namespace="Lantero.DBAccess.SQLServerDAL" %>
<%@ Import Namespace="NorneLio" %>
<%@ Import Namespace="NorneLio.Model" %>
<script runat="server">
    // Three houses a page, read through DBAction; the page asked for comes back as syspage.
    void Page_Load(object sender, EventArgs e)
    {
        DataActionProfile profile = new DataActionProfile { TABLE_NAME = "tb_houseinfo", PRIMARY_KEY_NAME = "rowid", PAGE_LIST_DATA_SIZE = 3, DATA_ORDER_BY_DESC_OR_ASC = 0 };
        profile.LIST_COLUMNS.Add("title");
        long nPage;
        if (long.TryParse(Request["syspage"], out nPage))
            profile.CURRENT_PAGE_NUMBER = nPage;
        using (var rows = new DBAction().QueryDataAndBinding(ref profile))
            while (rows.Read())
                Response.Write("<div class='row'>" + HttpUtility.HtmlEncode(rows["title"]) + "</div>\n");
        Response.Write("<div class='pages'>" + new PageList().ListPageButton(ref profile) + "</div>");
    }
</script>
