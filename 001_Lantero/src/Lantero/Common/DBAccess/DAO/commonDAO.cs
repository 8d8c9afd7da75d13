/*
 * Runs one-off SQL through DataBase: a house-info existence check, a user-name lookup, image rows
 * keyed by a link id, and a generic drop-down fill through SQLCommon. String values go into the
 * SQL text only after SqlQuote doubles their single quotes. Each method closes any reader it opens
 * once that reader has been read or bound. Delimg deletes an image row and then removes the
 * matching file under /images/news/.
 */
using System;
using System.Linq;
using System.Web;
using Lantero.Common.DBAccess.DB;
using Lantero.Common.FilterString;
using Lantero.Common.DBAccess.VO;
using Lantero.Common.DBAccess.Common;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using System.Web.UI.WebControls;
using System.IO;

namespace Lantero.Common.DBAccess.DAO
{
    /// <summary>
    /// 公用方法类
    /// </summary>
    public class commonDAO
    {
        SafeReader srd = new SafeReader();
        SafeRequest srq = new SafeRequest();
        #region commonDAO  构造函数
        /// <summary>
        /// commonDAO  构造函数
        /// </summary>
        public commonDAO()
        {
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlQuote(string value)
        {
            // Null becomes an empty string, so the result can go straight into a quoted literal;
            // it's becomes it''s, which SQL Server reads back as one quote.
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// 检查id是否存在
        /// </summary>
        /// <param name="id"></param>
        /// <param name="flg"></param>
        /// <returns></returns>
        public bool CheckInfoIsExist(string id, string flg)
        {
            DataBase objDB = new DataBase();
            string strTable = "tb_houseinfo";
            // The id is compared with the shop id and row id joined as text, so shop id 12 on row
            // 5 matches "125"; id is trimmed first and must not be null.
            string idcolname = "V_shopid";
            // 产生sql
            string strSQL = "select rowid," + idcolname + " from " + strTable + " where (cast(" + idcolname +
                            " as varchar)+cast(ROWID as varchar))='" + SqlQuote(id.Trim()) + "' order by rowid Desc";

            //执行
            return objDB.ExistDate(strSQL);
        }
       
        /// <summary>
        /// 获取管理员名称
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public string GetUserName(string uid)
        {
            DataBase objDB = new DataBase();
            string sql = string.Format("Select uname from User_Info where uid='{0}'", SqlQuote(uid.Trim()));
            SqlDataReader sdr = objDB.RunProcGetReader(sql);
            // If several rows match, the last one read wins; if none match, the uid passed in is
            // returned unchanged.
            while (sdr.Read())
            {
                uid = srd.ConvertStr(sdr[0].ToString()).Trim();
            }
            sdr.Close();
            return uid;
        }

        /// <summary>
        /// 绑定下拉列表通用函数
        /// </summary>
        /// <param name="al"></param>
        public void BindDDL(ArrayList al)
        {
            // The list is read by position: [0] the DropDownList to fill, [1] the where clause,
            // [2] the table name, [3] an ArrayList of columns.
            DropDownList ddl = (DropDownList)al[0];
            //库
            SQLVO vo = new SQLVO();

            vo.SQLWhere = al[1].ToString();
            vo.TableName = al[2].ToString();
            vo.Colname = (ArrayList)al[3];

            SQLCommon sc = new SQLCommon();
            SqlDataReader sdr = sc.GetData(vo);
            int i = 0;
            while (sdr.Read())
            {
                // The first selected column is the item text and the second its value; inserting
                // at 0, 1, 2 keeps reader order ahead of any existing items.
                ddl.Items.Insert(i, new ListItem(srd.ConvertStr(sdr[0].ToString()), srd.ConvertStr(sdr[1].ToString())));
                i++;
            }
            sdr.Close();
        }

        /// <summary>
        /// 插入图片新路径
        /// </summary>
        /// <param name="al"></param>
        public static void updateImgPath(ArrayList al)
        {
            DataBase objDB = new DataBase();
            // The list must hold five values in order: image name, large image name, link id,
            // title and type.
            string sql = string.Format("insert into Img(imgname,imgbigname,linkid,imgtitle,imgtype) values('{0}','{1}','{2}','{3}','{4}')", SqlQuote(al[0].ToString()), SqlQuote(al[1].ToString()), SqlQuote(al[2].ToString()), SqlQuote(al[3].ToString()), SqlQuote(al[4].ToString()));
            objDB.RunProc(sql);
        }

        /// <summary>
        /// 获取图片并绑定到datalist
        /// </summary>
        /// <param name="LinkID"></param>
        /// <param name="dl"></param>
        public static void getimg(string LinkID, DataList dl)
        {
            DataBase objDB = new DataBase();
            string sql = string.Format("select rowid,imgname,imgbigname,imgtitle,imgtype from img where linkid='{0}' order by rowid", SqlQuote(LinkID));
            SqlDataReader sdr = objDB.RunProcGetReader(sql);

            // The DataList binds straight from the open reader, so DataBind must run before Close.
            dl.DataSource = sdr;
            dl.DataBind();
            sdr.Close();
        }

        public static string getFirstimg(string LinkID)
        {            
            string imgname = "";
            DataBase objDB = new DataBase();
            // Returns an empty string when the link id has no image rows, otherwise the name on
            // the lowest rowid.
            string sql = string.Format("select top 1 imgname from img where linkid='{0}' order by rowid", SqlQuote(LinkID));
            SqlDataReader sdr = objDB.RunProcGetReader(sql);
            while (sdr.Read())
            {
                imgname = sdr[0].ToString();
            }
            sdr.Close();
            return imgname;
        }


        #region 删除图片 及文件夹下图片
        /// <summary>
        /// 删除图片 及文件夹下图片
        /// </summary>
        public static void Delimg(string id, string imgName)
        {
            DataBase objDB = new DataBase();
            SafeRequest srq = new SafeRequest();
            // The id passes through SafeRequestFilterInt before it is placed unquoted in the
            // delete.
            string sql = string.Format("delete img where rowid={0}", srq.SafeRequestFilterInt(id));
            objDB.RunProc(sql);
            // The folder path ends in exactly one separator, so the prefix test cannot accept a
            // sibling folder such as newsold.
            string strImgFolder = System.IO.Path.GetFullPath(System.Web.HttpContext.Current.Server.MapPath("/images/news/")).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string strImgPath = System.IO.Path.GetFullPath(System.Web.HttpContext.Current.Server.MapPath("/images/news/" + imgName));
            // A name like ../x.jpg resolves outside the folder, and the method returns without
            // touching files; the row is already deleted by then.
            if (!strImgPath.StartsWith(strImgFolder, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // A file that is already gone is skipped without error.
            if (System.IO.File.Exists(strImgPath))
            {
                System.IO.File.Delete(strImgPath);
            }
            
        }
        #endregion 

    }
}
