/*
 * Builds the HTML pager shown under a paged list. ListPageButton reads the totals and current page
 * from a DataActionProfile and picks the window of page numbers to print (ForStarNumber to
 * ForEndNumber). It also fills display with four CSS values for the previous-group, previous-page,
 * next-page and next-group buttons, then hands over to ReturnString. ReturnString clamps the
 * window and writes the page links, sort toggle, optional page-size menu from ChangeDiv and arrow
 * buttons; each one points back at the request's url value with syspage, sysob and sysld
 * parameters. Instance properties carry these values between the two calls, so display must hold
 * four entries before ReturnString runs.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Lantero.Common.Model;
using Lantero.Common.FilterString;
using NorneLio.Model;

namespace NorneLio
{
    public class PageList
    {
        string _UrlOrderBy;
        string _UrlPageSize;
        List<string> _display;
        /// <summary>
        /// Inclusive range of page numbers printed as links. ListPageButton sets it and
        /// ReturnString clamps it to 1..TOTAL_PAGE_SIZE.
        /// </summary>
        long _ForStarNumber = 0;
        long _ForEndNumber = 0;
        /// <summary>
        /// 创建翻页按钮
        /// </summary>
        /// <param name="daProfile">包含属性</param>
        /// <returns></returns>
        public string ListPageButton(ref DataActionProfile daProfile)
        {
            SafeRequest sq = new SafeRequest();

            StringBuilder sb = new StringBuilder();
            // A fresh list is made on each call. Every branch below adds exactly four entries,
            // which ReturnString reads as indexes 0 to 3.
            display = new List<string>();
            //判断有几组按钮
            long grouop = daProfile.TOTAL_PAGE_SIZE / daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE;
            long fraction = daProfile.TOTAL_PAGE_SIZE % daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE;
            if (fraction > 0)
                grouop += 1;
            if (HttpContext.Current.Request["sysstar"] != null)
            {
                if (sq.SafeRequestFilterInt(HttpContext.Current.Request["sysstar"].ToString()).Trim() != "")
                    long.Parse(sq.SafeRequestFilterInt(HttpContext.Current.Request["sysstar"].ToString()).Trim());
            }
            //当前页所在的按钮组
            long CurrentGroup = daProfile.CURRENT_PAGE_NUMBER / daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE;
            long CurrentFraction = daProfile.CURRENT_PAGE_NUMBER % daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE;
            if (CurrentFraction > 0 || CurrentFraction == 0)
                CurrentGroup += 1;
            //当总页数为1
            if (daProfile.TOTAL_PAGE_SIZE == 1)
            {
                sb.Append(string.Format("<b><font color='#CC0033'>{0}</font></b>&nbsp;", "1"));
                display.Add("none");
                display.Add("none");
                display.Add("none");
                display.Add("none");
                ForStarNumber = 1;
                ForEndNumber = 1;
                return this.ReturnString(ref sb, ref daProfile);
            }
            //当总页数 小于等于EVERY_PAGE_LIST_PAGEBUTTON_SIZE按钮数时
            else if (daProfile.TOTAL_PAGE_SIZE <= daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE)
            {
                display.Add("none");
                display.Add("none");
                display.Add("none");
                display.Add("none");
                ForStarNumber = 1;
                ForEndNumber = daProfile.TOTAL_PAGE_SIZE;
                return this.ReturnString(ref sb, ref daProfile);
            }
            //总页数等于两组页数按钮时
            else if (daProfile.TOTAL_PAGE_SIZE == daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE * 2)
            {
                display.Add("none");
                display.Add("none");
                display.Add("none");
                display.Add("none");
                ForStarNumber = 1;
                ForEndNumber = daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE * 2;
                return this.ReturnString(ref sb, ref daProfile);
            }
            //当前页为1
            else if (daProfile.CURRENT_PAGE_NUMBER == 1)
            {
                display.Add("none");
                display.Add("none");
                display.Add("block");
                display.Add("block");
                ForStarNumber = 1;
                ForEndNumber = daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE * 2;
                return this.ReturnString(ref sb, ref daProfile);
            }
            //当前页在第一组按钮内
            else if (daProfile.CURRENT_PAGE_NUMBER >= 1 && CurrentGroup == 1)
            {
                display.Add("none");
                display.Add("block");
                display.Add("block");
                display.Add("block");
                ForStarNumber = 1;
                ForEndNumber = daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE * 2;
                return this.ReturnString(ref sb, ref daProfile);
            }
            //中间
            else if (CurrentGroup < grouop)
            {
                if (daProfile.CURRENT_PAGE_NUMBER < (daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE * 2))
                    display.Add("none");
                else
                    display.Add("block");
                display.Add("block");
                display.Add("block");
                display.Add("block");
                // For group 2 this start is 0; ReturnString raises it to 1.
                ForStarNumber = daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE * (CurrentGroup - 2);
                ForEndNumber = daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE * CurrentGroup;
                return this.ReturnString(ref sb, ref daProfile);
            }
            else
            {
                // Last group: the window covers the final two groups' worth of pages and
                // next-group is hidden. With size 5 and 23 pages, page 22 is group 5, so pages 13
                // to 23 are listed and next-page stays visible.
                display.Add("block");
                display.Add("block");
                if (daProfile.TOTAL_PAGE_SIZE == daProfile.CURRENT_PAGE_NUMBER)
                    display.Add("none");
                else
                    display.Add("block");
                display.Add("none");
                ForStarNumber = daProfile.TOTAL_PAGE_SIZE - (daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE * 2);
                ForEndNumber = daProfile.TOTAL_PAGE_SIZE;

                // When the current page sits exactly at the computed start, both ends shift back
                // one group, keeping the window's width.
                if (ForStarNumber == daProfile.CURRENT_PAGE_NUMBER)
                {
                    ForStarNumber -= daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE;
                    ForEndNumber -= daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE;
                }
                return this.ReturnString(ref sb, ref daProfile);
            }
        }
        /// <summary>
        /// Builds the final markup from the page window, the four display values and sb, which may
        /// already hold the bold 1 of a single-page list. The ref parameters are read or appended
        /// to but never reassigned.
        /// </summary>
        private string ReturnString(ref StringBuilder sb, ref DataActionProfile daProfile)
        {
            // A start at or below 0 from the middle or last branch ends up here as 1.
            if (ForStarNumber < 1)
                ForStarNumber = 1;
            if (ForEndNumber > daProfile.TOTAL_PAGE_SIZE)
                ForEndNumber = daProfile.TOTAL_PAGE_SIZE;
            // Page count shown in the titles of the group buttons, two groups wide like the
            // window.
            int iPageListDataSize = daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE * 2;
            // Previous-group target is one group before the window start, at least 1. With window
            // 5..15 and size 5, it is page 1.
            long PreGroupPage = ForStarNumber - daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE;
            if (PreGroupPage < 1)
                PreGroupPage = 1;
            long PrePage = daProfile.CURRENT_PAGE_NUMBER - 1;
            if (PrePage < -1)
                PrePage = 1;

            // Next-group target is one group past the window end, capped at the last page. Window
            // 5..15, size 5 and 23 pages give page 20.
            long AftGroupPage = ForEndNumber + daProfile.EVERY_PAGE_LIST_PAGEBUTTON_SIZE;
            if (AftGroupPage > daProfile.TOTAL_PAGE_SIZE)
                AftGroupPage = daProfile.TOTAL_PAGE_SIZE;
            long AftPage = daProfile.CURRENT_PAGE_NUMBER + 1;
            if (AftPage > daProfile.TOTAL_PAGE_SIZE)
                AftPage = daProfile.TOTAL_PAGE_SIZE;

            // Request["url"] is looked up in the query string, form, cookies and then server
            // variables, so the client can supply it. PageUrlPath blanks it unless it has no
            // scheme or an http/https one. The key must resolve to a value, since ToString is
            // called on it.
            string RequestURL = PageUrlPath(HttpContext.Current.Request["url"].ToString().Trim());
            // LinkURL goes into href attributes, so HTML attribute encoding is all it needs.
            string LinkURL = HttpUtility.HtmlAttributeEncode(RequestURL);
            // CurrentURL sits inside a single-quoted JavaScript string within an onclick
            // attribute. It is escaped for JavaScript first and then for the attribute, because
            // the browser undoes the attribute encoding before running the script.
            string CurrentURL = HttpUtility.HtmlAttributeEncode(ScriptString(RequestURL));
               // ORDER_BY_URL_DATA wins when it is 0 or more; otherwise the profile's default
               // direction is used. The value is reused in every link and in the sort toggle.
               UrlOrderBy = daProfile.ORDER_BY_URL_DATA > -1 ? daProfile.ORDER_BY_URL_DATA.ToString() : daProfile.DATA_ORDER_BY_DESC_OR_ASC.ToString();

            // Single-page lists skip the loop, because ListPageButton already added the bold 1.
            if (ForEndNumber > 1)
            {
                for (long i = ForStarNumber; i <= ForEndNumber; i++)
                {
                    // Other pages become links carrying GET_URL_DATA, the page number, the sort
                    // value and the rows-per-page size.
                    if (daProfile.CURRENT_PAGE_NUMBER != i)
                        sb.Append(string.Format("<a href=\"{0}?copyright=lantero&{1}&syspage={2}&sysob={4}&sysld={5}\" style='text-decoration:underline;'>{2}</a>&nbsp;", LinkURL, daProfile.GET_URL_DATA.ToString(), i.ToString(), "", UrlOrderBy, daProfile.PAGE_LIST_DATA_SIZE));
                    else
                    {
                        // The current page is shown bold, and the previous and next targets are
                        // reset to its neighbours.
                        sb.Append(string.Format("<b><font color='#CC0033'>{0}</font></b>&nbsp;", i.ToString()));
                        PrePage = i - 1;
                        AftPage = i + 1;
                    }
                }
            }


            StringBuilder Page = new StringBuilder();
            // The sort toggle links to page 1 with the opposite sysob: "1" links to 0 with sprite
            // offset 178, and anything else links to 1 with offset 195. The four arrow divs use
            // display[0] to display[3] in the order previous group, previous page, next page, next
            // group.
            Page.Append(@"<table border='0' cellspacing='0' cellpadding='3' width='100%'>
  <tr>
    <td>
    <div style=""float:left;font-family: Arial, Helvetica, sans-serif;padding: 5px;font-size:12px;"">[ <b>" + daProfile.TOTAL_PAGE_SIZE.ToString() + "</b> page of <b>" + daProfile.TOTAL_DATA_SIZE.ToString() + "</b> ]</div>\r\n" +
"    <div style=\"display:" + (daProfile.ORDER_BY_VISIBLE ? "block" : "none") + ";float:left;font-family: Arial, Helvetica, sans-serif;padding: 5px;font-size:12px;\">[ 排序</div>\r\n" +
"    <div title='调整为" + (UrlOrderBy.Equals("1") ? " [ 升序 ] " : "[ 降序 ] ") + "排列' style=\"display:" + (daProfile.ORDER_BY_VISIBLE ? "block" : "none") + ";cursor:pointer;float:left;font-family: Arial, Helvetica, sans-serif;padding: 5px;font-size:12px;width:10px;BACKGROUND:url('" + ImgProfile.SYS_IMG_FOLDER_PATH + "btn/pagebtn.gif') no-repeat;background-position: -" + (UrlOrderBy.Equals("1") ? "178" : "195") + "px 7px\"  onclick=\"document.location.href='" + CurrentURL + "?copyright=lantero&" + daProfile.GET_URL_DATA.ToString() + "&syspage=1&sysob=" + (UrlOrderBy.Equals("1") ? "0" : "1") + "&sysld=" + daProfile.PAGE_LIST_DATA_SIZE + "'\"></div>\r\n" +
"    <div style=\"display:" + (daProfile.ORDER_BY_VISIBLE ? "block" : "none") + ";float:left;font-family: Arial, Helvetica, sans-serif;padding: 5px;font-size:12px;width:2px;\">]</div>\r\n    " +
               (daProfile.CHANGE_PAGE_LIST_SIZE_VISIBLE ? this.ChangeDiv(ref CurrentURL, ref daProfile, ref PreGroupPage) : "") + "\r\n" +
"	<div title='前" + iPageListDataSize.ToString() + "页' style=\"display:" + display[0] + ";cursor:pointer;float:left;padding: 5px;width:15px;BACKGROUND:url('" + ImgProfile.SYS_IMG_FOLDER_PATH + @"btn/pagebtn.gif') no-repeat;background-position: -148px 7px"" onclick=""document.location.href='" + CurrentURL + "?copyright=lantero&" + daProfile.GET_URL_DATA.ToString() + @"&syspage=" + PreGroupPage.ToString() + @"&sysob=" + UrlOrderBy + @"&sysld=" + daProfile.PAGE_LIST_DATA_SIZE + @"'""></div>
	<div title='上一页' style=""display:" + display[1] + @";cursor:pointer;float:left;padding: 5px;width:15px;BACKGROUND:url('" + ImgProfile.SYS_IMG_FOLDER_PATH + @"btn/pagebtn.gif') no-repeat;background-position: -59px 7px"" onclick=""document.location.href='" + CurrentURL + "?copyright=lantero&" + daProfile.GET_URL_DATA.ToString() + @"&syspage=" + PrePage.ToString() + @"&sysob=" + UrlOrderBy + @"&sysld=" + daProfile.PAGE_LIST_DATA_SIZE + @"'""></div>
	<div style=""float:left;font-family: Arial, Helvetica, sans-serif;padding: 5px;font-size:13px;"">[&nbsp;" + sb.ToString() + @"]</div>
	<div title='下一页' style=""display:" + display[2] + @";cursor:pointer;float:left;padding: 5px;width:15px;BACKGROUND:url('" + ImgProfile.SYS_IMG_FOLDER_PATH + @"btn/pagebtn.gif') no-repeat;background-position: -18px 7px"" onclick=""document.location.href='" + CurrentURL + "?copyright=lantero&" + daProfile.GET_URL_DATA.ToString() + @"&syspage=" + AftPage.ToString() + @"&sysob=" + UrlOrderBy + @"&sysld=" + daProfile.PAGE_LIST_DATA_SIZE + @"'""></div> 
	<div title='后" + iPageListDataSize.ToString() + @"页' style=""display:" + display[3] + @";cursor:pointer;float:left;padding: 5px;width:15px;BACKGROUND:url('" + ImgProfile.SYS_IMG_FOLDER_PATH + @"btn/pagebtn.gif') no-repeat;background-position: -113px 7px"" onclick=""document.location.href='" + CurrentURL + "?copyright=lantero&" + daProfile.GET_URL_DATA.ToString() + @"&syspage=" + AftGroupPage.ToString() + @"&sysob=" + UrlOrderBy + @"&sysld=" + daProfile.PAGE_LIST_DATA_SIZE + @"'""></div>
    </td>
  </tr>
</table>");
            return Page.ToString();
        }
        /// <summary>
        /// Returns a hover menu offering 5, 10, 20, 30, 50 and 100 rows per page. Each choice
        /// reloads at PreGroupPage with sysob left empty and sysld set to that size. The menu opens
        /// and closes by toggling the element with id ChangeSizeDiv on mouseover and mouseout.
        /// </summary>
        private string ChangeDiv(ref string CurrentURL, ref DataActionProfile daProfile, ref long PreGroupPage)
        {
            string Result = @"    <div style=""position:relative;display:" + "block" + @";float:left;cursor:pointer;font-family: Arial, Helvetica, sans-serif;padding: 5px;font-size:12px;width:135px;"" onmouseover=""document.getElementById('ChangeSizeDiv').style.display='block'"" onmouseout=""document.getElementById('ChangeSizeDiv').style.display='none'"">[ 每页显示" + daProfile.PAGE_LIST_DATA_SIZE + @"条信息 <img src=""" + ImgProfile.SYS_IMG_FOLDER_PATH + @"menu/more.gif""/> ]
    <div id='ChangeSizeDiv' style=""border:1px;position:absolute;z-index:1;top: 22px;left:2px;display:none;width:130px;"">
<table width=""100%"" border=""0"" cellspacing=""1"" cellpadding=""3"" style=""background-color:" + daProfile.CHANGE_PAPGE_LIST_MENU_BGCOLOR + @";"">
  <tr  onmouseover=""this.style.backgroundColor='#ffffff'""  onmouseout=""this.style.backgroundColor='" + daProfile.CHANGE_PAPGE_LIST_MENU_BGCOLOR + @"'"">
    <td onclick=""document.location.href='" + CurrentURL + "?copyright=lantero&" + daProfile.GET_URL_DATA.ToString() + "&syspage=" + PreGroupPage.ToString() + @"&sysob=&sysld=5'"">每页显示5条信息</td>
  </tr>
  <tr onmouseover=""this.style.backgroundColor='#ffffff'""  onmouseout=""this.style.backgroundColor='" + daProfile.CHANGE_PAPGE_LIST_MENU_BGCOLOR + @"'"">
    <td onclick=""document.location.href='" + CurrentURL + "?copyright=lantero&" + daProfile.GET_URL_DATA.ToString() + "&syspage=" + PreGroupPage.ToString() + @"&sysob=&sysld=10'"">每页显示10条信息</td>
  </tr>
  <tr onmouseover=""this.style.backgroundColor='#ffffff'""  onmouseout=""this.style.backgroundColor='" + daProfile.CHANGE_PAPGE_LIST_MENU_BGCOLOR + @"'"">
    <td onclick=""document.location.href='" + CurrentURL + "?copyright=lantero&" + daProfile.GET_URL_DATA.ToString() + "&syspage=" + PreGroupPage.ToString() + @"&sysob=&sysld=20'"">每页显示20条信息</td>
  </tr>       
  <tr onmouseover=""this.style.backgroundColor='#ffffff'""  onmouseout=""this.style.backgroundColor='" + daProfile.CHANGE_PAPGE_LIST_MENU_BGCOLOR + @"'"">
    <td onclick=""document.location.href='" + CurrentURL + "?copyright=lantero&" + daProfile.GET_URL_DATA.ToString() + "&syspage=" + PreGroupPage.ToString() + @"&sysob=&sysld=30'"">每页显示30条信息</td>
  </tr>     
  <tr onmouseover=""this.style.backgroundColor='#ffffff'""  onmouseout=""this.style.backgroundColor='" + daProfile.CHANGE_PAPGE_LIST_MENU_BGCOLOR + @"'"">
    <td onclick=""document.location.href='" + CurrentURL + "?copyright=lantero&" + daProfile.GET_URL_DATA.ToString() + "&syspage=" + PreGroupPage.ToString() + @"&sysob=&sysld=50'"">每页显示50条信息</td>
  </tr>    
  <tr onmouseover=""this.style.backgroundColor='#ffffff'""  onmouseout=""this.style.backgroundColor='" + daProfile.CHANGE_PAPGE_LIST_MENU_BGCOLOR + @"'"">
    <td onclick=""document.location.href='" + CurrentURL + "?copyright=lantero&" + daProfile.GET_URL_DATA.ToString() + "&syspage=" + PreGroupPage.ToString() + @"&sysob=&sysld=100'"">每页显示100条信息</td>
  </tr>   
</table>  
</div></div>";
            return Result;
        }
        private static string PageUrlPath(string url)
        {
            int colon = url.IndexOf(':');
            if (colon > -1)
            {
                int delimiter = url.IndexOfAny(new char[] { '/', '?', '#' });
                if (delimiter < 0 || colon < delimiter)
                {
                    string scheme = url.Substring(0, colon).Trim().ToLower();
                    if (scheme != "http" && scheme != "https")
                        return "";
                }
            }
            return url;
        }
        private static string ScriptString(string value)
        {
            // Escapes backslash, both quote kinds, CR, LF and the Unicode line and paragraph
            // separators, so the value stays one JavaScript string literal; a'b becomes a\'b.
            // Other characters, including '<', are left for HtmlAttributeEncode.
            StringBuilder result = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': result.Append("\\\\"); break;
                    case '\'': result.Append("\\'"); break;
                    case '"': result.Append("\\\""); break;
                    case '\r': result.Append("\\r"); break;
                    case '\n': result.Append("\\n"); break;
                    case '\u2028': result.Append("\\u2028"); break;
                    case '\u2029': result.Append("\\u2029"); break;
                    default: result.Append(c); break;
                }
            }
            return result.ToString();
        }
        public string UrlOrderBy
        {
            get { return _UrlOrderBy; }
            set { _UrlOrderBy = value; }
        }
        public string UrlPageSize
        {
            get { return _UrlPageSize; }
            set { _UrlPageSize = value; }
        }

        /// <summary>
        /// Four CSS display values, "none" or "block", for the previous-group, previous-page,
        /// next-page and next-group buttons, in that order.
        /// </summary>
        public List<string> display
        {
            get { return _display; }
            set { _display = value; }
        }
        public long ForStarNumber
        {
            get { return _ForStarNumber; }
            set { _ForStarNumber = value; }
        }
        public long ForEndNumber
        {
            get { return _ForEndNumber; }
            set { _ForEndNumber = value; }
        }
        ///<summary>
        ///更改字符串长度
        ///<param name="str">字符串</param>
        ///<param name="len">返回长度值</param>
        /// </summary>
        public static string CutStr(string str, int len)
        {
            // Length is tested on the trimmed string, but the cut is taken from the original, and
            // len must be at least 3. Example: "abcdefgh" with 5 gives "ab...".
            if (str.Trim().Length > len)
                return str.Substring(0, (len - 3)) + "...";
            else
                return str;
        }
        /// <summary>
        /// 取得URL
        /// </summary>
        /// <returns></returns>
        public static string GetFullURL()
        {
            // Joins the url value with the raw QUERY_STRING server variable, and always inserts
            // '?', even when the query string is empty.
            return HttpContext.Current.Request["url"].ToString() + "?" + HttpContext.Current.Request.ServerVariables["Query_String"].ToString();
        }
    }
}
