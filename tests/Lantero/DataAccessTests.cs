/*
 * Runs the data access classes against real tables. DataBase handles raw SQL, readers and stored
 * procedures. DBAction and SQLCommon insert, page, update and delete from profile objects. The
 * tests also cover commonDAO lookups, TreeMenu HTML, and NorneLio MAC approval and visit logging.
 * Houses resets the tb_houseinfo and sysviewer rows for one shop id and seeds h0, h1, … in insert
 * order, so paging results follow rowid order. Expected values are read back with Db.Scalar.
 * Db.Request supplies a request context: a query string for paging, and a writer for error output.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.UI.WebControls;
using Lantero.Common.DBAccess.Common;
using Lantero.Common.DBAccess.DAO;
using Lantero.Common.DBAccess.DB;
using Lantero.Common.DBAccess.VO;
using Lantero.Common.FilterString;
using Lantero.Common.Model;
using Lantero.DBAccess.SQLServerDAL;
using NorneLio.Model;
using Xunit;

namespace Tests.Lantero
{
    // Lantero's data access on MariaDB through the SQL Server stand-in (connection from App.config).
    // Where the code takes SQL text (a condition, a query), each test has its own fixed shop id.
    [Collection("MariaDB")]
    public class DataAccessTests
    {
        private static string Houses(string shop, int n)
        {
            // Clearing sysviewer by ip as well lets the procedure tests count exactly the rows
            // they add.
            Db.Scalar("delete from tb_houseinfo where V_shopid=@p0", shop);
            Db.Scalar("delete from sysviewer where ip=@p0", shop);
            for (int i = 0; i < n; i++) Db.Scalar("insert into tb_houseinfo(V_shopid,title) values(@p0,@p1)", shop, "h" + i);
            return shop;
        }

        [Fact]
        public void DataBase_RunsSqlFillsReadsAndCallsProcedures()
        {
            var db = new DataBase();
            Houses("da-database", 5);
            string where = "from tb_houseinfo where V_shopid='da-database'";

            // RunProc fills the DataSet it is given, and all five seeded rows come back.
            Assert.Equal(5, db.RunProc("select * " + where, new DataSet()).Tables[0].Rows.Count);
            // Start 3 and count 10 over h0..h4 leave h3 and h4, so the start is zero-based; the
            // rows go into a table named t.
            DataTable page = db.RunProc("select title " + where + " order by rowid", new DataSet(), 3, 10, "t").Tables["t"];
            Assert.Equal(new[] { "h3", "h4" }, page.Rows.Cast<DataRow>().Select(r => (string)r[0]));
            Assert.Equal("5", db.ReturnValue("select count(*) " + where));
            // The second argument picks the column: 1 returns title, the second one selected.
            Assert.Equal("h1", db.ReturnValue("select rowid, title " + where + " and title='h1'", 1));
            Assert.True(db.ExistDate("select rowid " + where));
            // A DataBase is built from a named connection; no row exists for shop none.
            Assert.False(new DataBase("LanteroDB").ExistDate("select rowid from tb_houseinfo where V_shopid='none'"));
            using (SqlDataReader r = db.RunProcGetReader("select title " + where + " order by rowid"))
                Assert.True(r.Read() && r.GetString(0) == "h0");

            // Page size 2, page 2, over h0..h4 in rowid order begins at h2, the value RunProc
            // returns.
            var prams = new[] { new SqlParameter("tblName", "tb_houseinfo"), new SqlParameter("fldName", "rowid"), new SqlParameter("PageSize", 2),
                new SqlParameter("PageIndex", 2), new SqlParameter("OrderType", 1), new SqlParameter("strWhere", "V_shopid='da-database'"), new SqlParameter("rowName", "title") };
            Assert.Equal("h2", db.RunProc("GetRecordFromPage", prams));
            SqlDataReader reader = null;
            // Fresh SqlParameter copies are needed, because a parameter already in one command's
            // collection cannot be added to another.
            db.RunProc("GetRecordFromPage", prams.Select(p => new SqlParameter(p.ParameterName, p.Value)).ToArray(), ref reader);
            using (reader)
                Assert.True(reader.Read() && reader.GetString(0) == "h2");
            // Database errors arrive wrapped in a plain Exception with the SqlException inside.
            Assert.IsType<SqlException>(Assert.Throws<System.Exception>(() => db.RunProc("delete from no_such_table")).InnerException);
        }

        [Fact]
        public void DBAction_QueriesPagesAndChangesRows()
        {
            string shop = Houses("da-action", 3);
            var action = new DBAction();
            var insert = new SQLProfile { TABLE_NAME = "tb_houseinfo", COLUMNS_AND_VALUE = new Dictionary<string, string> { { "V_shopid", shop }, { "title", "new" } } };
            action.InsertData(ref insert);

            // After the insert there are four rows, so page 2 at 3 per page holds only the fourth,
            // titled new.
            var query = new SQLProfile { TABLE_NAME = "tb_houseinfo", PRIMARY_KEY_COLUMN = "rowid", SORT_ORDER_COLUMN = "", SORT_BY_DESC_OR_ASC = "0",
                SQL_WHERE_FILTER = " and V_shopid='da-action'", LIST_ALL_COLUMNS = new List<string> { "rowid", "title" }, CURRENT_PAGE_NUMBER = 2, PAGE_LIST_DATA_SIZE = 3 };
            using (SqlDataReader r = action.QueryData(ref query))
                Assert.True(r.Read() && r.GetString(1) == "new" && !r.Read());

            var update = new SQLProfile { TABLE_NAME = "tb_houseinfo", SQL_WHERE_FILTER = "V_shopid='da-action' and title='new'", COLUMNS_AND_VALUE = new Dictionary<string, string> { { "title", "changed" } } };
            action.UpData(ref update);
            Db.Request();
            // GetData takes the columns, a where fragment that starts with and, and an order
            // column.
            var get = new DataActionProfile { TABLE_NAME = "tb_houseinfo", LIST_COLUMNS = { "title" }, ORDER_BY_COLUMN = "rowid" };
            get.LIST_DATA_WHERE_INFO.Append(" and V_shopid='da-action'");
            using (SqlDataReader r = action.GetData(ref get))
                Assert.True(r.Read() && r.GetString(0) == "changed");

            var delete = new SQLProfile { TABLE_NAME = "tb_houseinfo", SQL_WHERE_FILTER = "V_shopid='da-action'" };
            action.DelData(ref delete);
            Assert.Equal(0, Db.Scalar("select count(*) from tb_houseinfo where V_shopid=@p0", shop));

            // UpDataProc runs the ReordViewer procedure with the dictionary as its arguments and
            // returns a message containing 成功. One sysviewer row then carries the shop id as ip.
            var proc = new SQLProfile { TABLE_NAME = "ReordViewer", COLUMNS_AND_VALUE = new Dictionary<string, string> { { "ip", shop }, { "url", "u" }, { "referUrl", "r" }, { "flag", "1" } } };
            Assert.Contains("成功", action.UpDataProc(ref proc));
            Assert.Equal(1, Db.Scalar("select count(*) from sysviewer where ip=@p0", shop));
        }

        [Fact]
        public void DBAction_PageAndPageSizeFromRequest_PagePastTheEndShowsTheFirst()
        {
            Houses("da-paging", 5);
            // The counts show 2 rows per page, taken from sysld=2 rather than PAGE_LIST_DATA_SIZE
            // 10. Five rows make 3 pages, and page 3 holds h4 alone.
            Db.Request(query: "sysld=2");
            var profile = new DataActionProfile { TABLE_NAME = "tb_houseinfo", PRIMARY_KEY_NAME = "rowid", LIST_COLUMNS = { "title" },
                DATA_ORDER_BY_DESC_OR_ASC = 0, CURRENT_PAGE_NUMBER = 3, CHANGE_PAGE_LIST_SIZE_VISIBLE = true, PAGE_LIST_DATA_SIZE = 10 };
            profile.LIST_DATA_WHERE_INFO.Append(" and V_shopid='da-paging'");
            using (SqlDataReader r = new DBAction().QueryDataAndBinding(ref profile))
                Assert.True(r.Read() && r.GetString(0) == "h4" && !r.Read());
            Assert.Equal(3, profile.TOTAL_PAGE_SIZE);
            Assert.Equal(5, profile.TOTAL_DATA_SIZE);

            profile.CURRENT_PAGE_NUMBER = 9; // past the end: back to the first page
            using (SqlDataReader r = new DBAction().QueryDataAndBinding(ref profile))
                Assert.True(r.Read() && r.GetString(0) == "h0");
            // The profile itself is set back to page 1.
            Assert.Equal(1, profile.CURRENT_PAGE_NUMBER);
        }

        [Fact]
        public void DBAction_BadSqlSetsErrorInfo()
        {
            // ErrorInfo is static and shared, so it is cleared before each group to show which
            // call wrote it.
            NorneLio.ToolsPropertyVO.ErrorInfo = "";
            Db.Request();
            var bad = new SQLProfile { TABLE_NAME = "no_such_table", SQL_WHERE_FILTER = "a=1", COLUMNS_AND_VALUE = new Dictionary<string, string> { { "a", "1" } } };
            Assert.Throws<SqlException>(() => new DBAction().InsertData(ref bad)); // the caller is told
            Assert.Contains("no_such_table", NorneLio.ToolsPropertyVO.ErrorInfo);
            Assert.Throws<SqlException>(() => new DBAction().UpData(ref bad));
            Assert.Throws<SqlException>(() => new DBAction().DelData(ref bad));

            NorneLio.ToolsPropertyVO.ErrorInfo = "";
            var get = new DataActionProfile { TABLE_NAME = "no_such_table", LIST_COLUMNS = { "a" } };
            // Errors from GetData also reach the caller and are recorded in ErrorInfo.
            Assert.Throws<SqlException>(() => new DBAction().GetData(ref get));
            Assert.Contains("no_such_table", NorneLio.ToolsPropertyVO.ErrorInfo);
        }

        [Fact]
        public void SQLCommon_BindsPagesAndChangesRows()
        {
            string shop = Houses("da-sqlcommon", 0);
            Db.Request();
            var sc = new SQLCommon();
            foreach (string t in new[] { "a", "b", "c" })
                sc.InsertData(new ArrayList { new ListItem("V_shopid", shop), new ListItem("title", t) }, "tb_houseinfo");

            // Three rows at two per page; QueryData and QueryDataAjax both return the pair 3 and
            // 2.
            var vo = new SQLVO { TableName = "tb_houseinfo", ROWID = "rowid", OrderColname = "", OrderBy = 1, PageSize = 2, PageIndex = 1,
                SQLWhere = " and V_shopid='da-sqlcommon'", Colname = new ArrayList { "rowid", "title" } };
            var repeater = new Repeater();
            Assert.Equal(new ArrayList { 3L, 2L }, sc.QueryData(repeater, vo));
            Assert.Equal(new ArrayList { 3L, 2L }, sc.QueryDataAjax(repeater, vo));

            using (SqlDataReader r = sc.GetData(vo)) // no order column: by ROWID, as the paging
                Assert.True(r.Read() && r.GetString(1) == "c");
            vo.OrderColname = "title";
            // Ordering by title with OrderBy 1 also puts c first.
            using (SqlDataReader r = sc.GetData(vo))
                Assert.True(r.Read() && r.GetString(1) == "c");

            string id = Db.Scalar("select rowid from tb_houseinfo where V_shopid=@p0 and title=@p1", shop, "a").ToString();
            // The row is found by ROWIDValue, and Colname holds ListItem name/value pairs to set.
            sc.UpData(new SQLVO { TableName = "tb_houseinfo", ROWID = "rowid", ROWIDValue = id, SQLWhere = "", Colname = new ArrayList { new ListItem("title", "z") } });
            Assert.Equal("z", Db.Scalar("select title from tb_houseinfo where rowid=@p0", id));

            // DelDate removes every row matching SQLWhere.
            sc.DelDate(new SQLVO { TableName = "tb_houseinfo", SQLWhere = "V_shopid='da-sqlcommon'" });
            Assert.Equal(0, Db.Scalar("select count(*) from tb_houseinfo where V_shopid=@p0", shop));
            // A new request gives a fresh writer, which captures the output InsertData writes
            // before the exception reaches the test.
            System.IO.StringWriter output = Db.Request();
            Assert.Throws<SqlException>(() => sc.InsertData(new ArrayList { new ListItem("no_column", shop) }, "tb_houseinfo"));
            System.Web.HttpContext.Current.Response.Flush();
            Assert.StartsWith("<center>", output.ToString());
            Assert.DoesNotContain("no_column", output.ToString()); // the error's details stay off the page

            // An empty referUrl is passed to the procedure, which still records one row.
            sc.UpDataProc(new SQLVO { TableName = "ReordViewer", Colname = new ArrayList { new ListItem("ip", shop), new ListItem("url", "u"), new ListItem("referUrl", ""), new ListItem("flag", "0") } });
            Assert.Equal(1, Db.Scalar("select count(*) from sysviewer where ip=@p0", shop));
        }

        [Fact]
        public void CommonDAO_ImagesUsersAndLookups()
        {
            string link = Houses("da-dao", 0);
            Db.Scalar("delete from img where linkid=@p0", link);
            Db.Scalar("delete from User_Info where uid=@p0", link);
            // The list holds two image names, the link id, a title and a type. getFirstimg returns
            // the first name, and the lookup finds type jpg for s.jpg.
            commonDAO.updateImgPath(new ArrayList { "s.jpg", "b.jpg", link, "title", "jpg" });
            commonDAO.updateImgPath(new ArrayList { "s2.jpg", "b2.jpg", link, "t2", "png" });
            Assert.Equal("jpg", Db.Scalar("select imgtype from img where linkid=@p0 and imgname=@p1", link, "s.jpg"));
            Assert.Equal("s.jpg", commonDAO.getFirstimg(link));
            var list = new DataList();
            commonDAO.getimg(link, list);
            Assert.Equal(2, list.Items.Count);

            // The stored name has ML小于 and ML大于 where < and > appear, and GetUserName turns them
            // back.
            Db.Scalar("insert into User_Info(uid,uname) values(@p0,@p1)", link, "LiML小于LeiML大于");
            Assert.Equal("Li<Lei>", new commonDAO().GetUserName(link));
            // An unknown uid comes back as itself.
            Assert.Equal("nobody", new commonDAO().GetUserName("nobody"));

            Db.Scalar("insert into tb_houseinfo(V_shopid,title) values(@p0,@p1)", link, "x");
            string rowid = Db.Scalar("select rowid from tb_houseinfo where V_shopid=@p0", link).ToString();
            // CheckInfoIsExist takes the shop id and rowid run together; the shop id alone does
            // not match.
            Assert.True(new commonDAO().CheckInfoIsExist(link + rowid, ""));
            Assert.False(new commonDAO().CheckInfoIsExist(link, ""));

            var ddl = new DropDownList();
            // The items are the list to fill, an extra condition, the table, and the text and
            // value columns. The titles come out in insert order.
            new commonDAO().BindDDL(new ArrayList { ddl, " and linkid='da-dao'", "img", new ArrayList { "imgtitle", "imgname" } });
            Assert.Equal(new[] { "title", "t2" }, ddl.Items.Cast<ListItem>().Select(i => i.Text));
        }

        [Fact]
        public void TreeMenu_ListsTopItemsAndMarksThoseWithChildren()
        {
            const string t = "treetest";
            Db.Scalar("delete from sysmenu where title like @p0", t + "%");
            Db.Scalar("insert into sysmenu(preid,menulevel,title) values(0,0,@p0)", t + "a");
            int a = (int)Db.Scalar("select rowid from sysmenu where title=@p0", t + "a");
            // c sits under a, so a has a child; the last title carries markup and single quotes.
            Db.Scalar("insert into sysmenu(preid,menulevel,title) values(0,0,@p0),(@p1,1,@p2),(0,0,@p3)", t + "b", a, t + "c", t + "<i>'d'");
            var tree = new TreeMenu { TreeSQL = "select * from sysmenu where preid=0 and title like 'treetest%' order by rowid", TreeTableName = "sysmenu",
                TreePreID = "rowid", TreePreIDValue = "preid", TreeTitle = "title", TreeLevel = "menulevel", margin_left = "10" };
            string html = tree.CreateTree();
            // A top item with children gets the plus and folder icons and its rowid in brackets.
            Assert.Contains($"plus.gif' style='border:none'/><img src='/images/folder.gif' style='border:none'/> {t}a</a>({a})", html);
            // margin_left 10 becomes a 10px spacer.
            Assert.Contains("point.jpg' style='width:10px", html);
            // TreeSQL selects top items only, so the child c is absent.
            Assert.DoesNotContain(t + "c", html);
            // Titles are HTML-encoded in the link text.
            Assert.Contains($" {t}&lt;i&gt;&#39;d&#39;</a>", html);
            string noManage = tree.CreateTreeNoManage();
            Assert.Contains($"SelectedMenu('{a}','{t}a')", noManage);
            Assert.Contains($"','{t}\\u003ci\\u003e\\u0027d\\u0027')\" title='点击标题确认选中'>{t}&lt;i&gt;&#39;d&#39;</a>", noManage);
        }

        [Fact]
        public void NorneLio_MacApprovalAndViewRecord()
        {
            string mac = Db.Unique();
            // A first check of an unknown MAC fails and leaves a pending sysmacpass row, whose
            // rowid Pass then marks with 1.
            Assert.False(global::NorneLio.NorneLio.MACIsPass(mac, "Li", false));
            string id = Db.Scalar("select rowid from sysmacpass where MAC=@p0", mac).ToString();
            new global::NorneLio.NorneLio().Pass(id, "1");
            Assert.True(global::NorneLio.NorneLio.MACIsPass(mac, "Li", false));

            // The visit is to view.aspx with the MAC as id. RecordViewer logs the request URL and
            // the request's client address.
            Db.Request("view.aspx", "id=" + mac);
            global::NorneLio.NorneLio.RecordViewer(); // exec ReordViewer …
            Assert.Equal("127.0.0.1", Db.Scalar("select ip from sysviewer where url like @p0", "%view.aspx?id=" + mac));

        }
    }
}
