/*
 * Maps "1"/"0" flag strings to display output for page binding: a bold HTML "有" or a plain "无",
 * and background colors for flagged rows or alternating rows.
 */
using System;
using System.Web.UI;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Common;

namespace Lantero.Common.DBAccess.Action
{
    /// <summary>
    /// 业务类
    /// 功能描述 [CommonAction] 
    /// </summary>
    public class CommonAction
    {
        public CommonAction()
        {
        }


        #region 通过1转成"有",通过0转为"无"

        /// <summary>
        /// 通过1转成"有",通过0转为"无"
        /// </summary>		
        public string IsHave(string flg)
        {
            // The flag is trimmed before comparing, so " 1 " counts as set, and a null flag
            // throws. Any other value, including "", yields "无".
            if (flg.Trim().Equals("1"))
            {
                return "<b>有</b>";
            }

            return "无";
        }
        #endregion

        #region 得到背景色(索引用)

        /// <summary>
        /// 得到背景色(索引用)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string GetBgColor(string value)
        {
            if (value.Trim().Equals("1"))
            {
                return "yellow";
            }

            return "#FFFFFF";
        }
        #endregion

        #region 得到背景色

        /// <summary>
        /// 隔行显示不同的颜色
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string GetBgColorIndex(string value)
        {
            // Only exactly "0" after trimming gets the light blue tint. Any other value, such as
            // "1" or "2", gives white.
            if (value.Trim().Equals("0"))
            {
                return "#DDECFE";
            }

            return "#FFFFFF";

        }
        #endregion

    }
}
