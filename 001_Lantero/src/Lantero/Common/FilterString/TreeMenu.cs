/*
 * Builds the HTML for one level of a collapsible tree menu from a caller-supplied query, with one
 * div per row. The caller fills the public fields first: TreeSQL is run as given, and the others
 * name the columns for level, node id, parent id and title, plus the table HasSub probes and the
 * icon width. For every row, HasSub checks whether any row sits one level lower under that node,
 * which picks the expand or point icon. CreateTree adds add and delete links for management pages,
 * while CreateTreeNoManage turns the title into a selection link.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using Lantero.Common.DBAccess.DB;
using System.Data.SqlClient;

namespace Lantero.Common.FilterString
{
    /// <summary>
    /// 动态树菜单类
    /// </summary>
    public class TreeMenu
    {
        /// <summary>
        /// 生成动态树SQL
        /// </summary>
        public string TreeSQL;
        /// <summary>
        /// 源表
        /// </summary>
        public string TreeTableName;
        /// <summary>
        /// 条件 
        /// </summary>
        public string TreeSQLWhere;
        /// <summary>
        /// 每层子菜单间距大小
        /// </summary>
        public string margin_left;
        /// <summary>
        /// 父ID名称
        /// </summary>
        public string TreePreID;
        /// <summary>
        /// 父ID值
        /// </summary>
        public string TreePreIDValue;
        /// <summary>
        /// 标题列
        /// </summary>
        public string TreeTitle;
        /// <summary>
        /// 树级别列
        /// </summary>
        public string TreeLevel;
        /// <summary>
        /// URL地址
        /// </summary>
        public string TreeURL;

        public TreeMenu()
        {

        }

        /// <summary>
        /// 创建动态树菜单
        /// </summary>
        /// <returns></returns>
        public String CreateTree()
        {
            // HasSub runs its query through this same DataBase object while this reader is still
            // being read.
            DataBase db = new DataBase();
            //查询父菜单数据
            SqlDataReader sdr = db.RunProcGetReader(this.TreeSQL);
            StringBuilder sb = new StringBuilder();
            while (sdr.Read())
            {
                // Each field holds a column name, so values are looked up by name; a name the
                // query did not select throws IndexOutOfRangeException.
                string treelevel = sdr[this.TreeLevel].ToString();
                string preid = sdr[this.TreePreID].ToString();
                string title = SafeReader.ConverString(sdr[this.TreeTitle].ToString());
                // {0} is plus.gif when children exist; otherwise the point.jpg text closes the src
                // quote and adds a width of margin_left pixels. {4} is a new Guid per row, so the
                // div, its icon and its {4}sub container keep unique ids across repeated loads.
                // The title is HTML-encoded for display, and for {6} it is JavaScript-encoded and
                // then HTML-encoded, because it sits in a quoted string inside an onclick
                // attribute.
                sb.Append(string.Format("<div id='{4}' style='margin-left:15px'><a href='javascript:;' onclick=\"SubMenu('{1}','{2}','{4}','{5}','{6}')\"><img id='img{4}' src='/webctrl_client/1_0/treeimages/{0}' style='border:none'/><img src='/images/folder.gif' style='border:none'/> {3}</a>({2})&nbsp;<a href='javascript:;' title='增加下级栏目' onclick=\"AddSub('{2}','{1}','{4}')\"><b>+</b></a>&nbsp;&nbsp;<a href='javascript:;' title='删除此栏目' onclick=\"DelSub('{2}','{1}','{4}')\"><b>-</b></a><div id='{4}sub' style=\"display='none'\"></div></div>",
                                            (this.HasSub(ref preid, ref treelevel, ref db)) ? "plus.gif" : "point.jpg' style='width:" + this.margin_left + "px",
                                            treelevel,
                                            preid,
                                            HttpUtility.HtmlEncode(title),
                                            Guid.NewGuid().ToString(),
                                            sdr[this.TreePreIDValue].ToString(),
                                            HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(title))
                                            ));
            }
            sdr.Close();
            return sb.ToString();
        }
        /// <summary>
        /// 判断是否存在子菜单
        /// </summary>
        /// <param name="preid"></param>
        /// <param name="level"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        private bool HasSub(ref string preid, ref string level, ref DataBase db)
        {
            // Values are spliced in unquoted, so id and level must be numeric; for node 7 at level
            // 2 the query looks for rows whose parent column is 7 and whose level column is 2+1.
            // The ref parameters are only read.
            string sql = "select " + preid + " from " + this.TreeTableName + " where " + TreePreIDValue + "=" + preid +
                         " and " + TreeLevel + "=" + level + "+1";
            return db.ExistDate(sql);
        }

        /// <summary>
        /// 创建无管理动态树菜单
        /// </summary>
        /// <returns></returns>
        public String CreateTreeNoManage()
        {
            DataBase db = new DataBase();
            SqlDataReader sdr = db.RunProcGetReader(this.TreeSQL);
            StringBuilder sb = new StringBuilder();
            while (sdr.Read())
            {
                string treelevel = sdr[this.TreeLevel].ToString();
                string preid = sdr[this.TreePreID].ToString();
                string title = sdr[this.TreeTitle].ToString();
                // Unlike CreateTree, the title skips SafeReader.ConverString, the icon calls
                // SubMenuNoManager, the title link calls SelectedMenu with id and title, and there
                // are no add or delete links.
                sb.Append(string.Format("<div id='{4}' style='margin-left:15px'><a href='javascript:;' onclick=\"SubMenuNoManager('{1}','{2}','{4}','{5}','{6}')\"><img id='img{4}' src='/webctrl_client/1_0/treeimages/{0}' style='border:none'/><img src='/images/folder.gif' style='border:none'/></a>&nbsp;<a href='javascript:;' onclick=\"SelectedMenu('{2}','{6}')\" title='点击标题确认选中'>{3}</a><div id='{4}sub' style=\"display='none'\"></div></div>",
                                                (HasSub(ref preid, ref treelevel, ref db)) ? "plus.gif" : "point.jpg' style='width:" + this.margin_left + "px",
                                                treelevel,
                                                preid,
                                                HttpUtility.HtmlEncode(title),
                                                Guid.NewGuid().ToString(),
                                                sdr[this.TreePreIDValue].ToString(),
                                                HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(title))
                                                ));
            }
            sdr.Close();
            return sb.ToString();
        }

    }
}
