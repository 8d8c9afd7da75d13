/*
 * Writes a JavaScript block into the page's response that fills one array per menu and passes each
 * array to makeMenu. Callers go JavaBegin, then MenuBegin, MenuAdd as often as needed and MenuEnd
 * for each menu, then JavaEnd. The two counters tie the emitted array names together across those
 * calls. Every method writes nothing while no page is set.
 */
using System;
namespace DaldaVex.Common
{
    public class MenuBuilder
    {
        /// <summary>
        /// Menu number used in the emitted names menu0, menu1 and so on; JavaBegin resets it and
        /// MenuEnd advances it.
        /// </summary>
        private int nIndex = 0;
        /// <summary>
        /// Item slot within the current menu; MenuBegin resets it and MenuAdd advances it.
        /// </summary>
        private int nSubIndex = 0;
        private System.Web.UI.Page pageSet = null;

        public MenuBuilder()
        {
        }

        public MenuBuilder(System.Web.UI.Page page)
        {
            this.pageSet = page;
        }

        public void SetPage(System.Web.UI.Page page)
        {
            this.pageSet = page;
        }

        public void JavaBegin()
        {
            if (this.pageSet == null)
            {
                return;
            }
            this.pageSet.Response.Write("<script language=\"javascript\" id=\"menuScript\">\r\n");
            this.pageSet.Response.Write("<!--\r\n");
            // Script-side counter, separate from the field, which each emitted makeMenu call
            // passes and then increments.
            this.pageSet.Response.Write("var nIndex = 0;\r\n");
            this.nIndex = 0;
        }

        public void JavaEnd()
        {
            if (this.pageSet == null)
            {
                return;
            }
            this.pageSet.Response.Write("//-->\r\n");
            this.pageSet.Response.Write("</script>\r\n");
        }

        public void MenuBegin()
        {
            if (this.pageSet == null)
            {
                return;
            }
            this.pageSet.Response.Write(string.Format("var menu{0} = new Array(0);\r\n", this.nIndex));
            this.nSubIndex = 0;
        }

        public void MenuAdd(string strTitle, string strURL, string strImage, bool bEnable)
        {
            if (this.pageSet == null)
            {
                return;
            }
            // Each item becomes a four-slot array: image, title, URL, then the enabled flag as
            // quoted text. For example, the second item of the first menu fills menu0[1][0] to
            // menu0[1][3].
            this.pageSet.Response.Write(string.Format("menu{0}[{1}] = new Array(0);\r\n", this.nIndex, this.nSubIndex));
            this.pageSet.Response.Write(string.Format("menu{0}[{1}][0]=\"{2}\";\r\n", this.nIndex, this.nSubIndex, strImage));
            this.pageSet.Response.Write(string.Format("menu{0}[{1}][1]=\"{2}\";\r\n", this.nIndex, this.nSubIndex, strTitle));
            this.pageSet.Response.Write(string.Format("menu{0}[{1}][2]=\"{2}\";\r\n", this.nIndex, this.nSubIndex, strURL));
            this.pageSet.Response.Write(string.Format("menu{0}[{1}][3]=\"{2}\";\r\n", this.nIndex, this.nSubIndex, bEnable ? "true" : "false"));
            this.nSubIndex++;
        }

        /// <summary>
        /// Adds the item as enabled.
        /// </summary>
        public void MenuAdd(string strTitle, string strURL, string strImage)
        {
            this.MenuAdd(strTitle, strURL, strImage, true);
        }

        public void MenuEnd(string strTitle)
        {
            if (this.pageSet == null)
            {
                return;
            }
            // Advancing the field after the call makes the next MenuBegin declare a fresh array
            // name.
            this.pageSet.Response.Write(string.Format("makeMenu(\"{0}\" , menu{1} , \"main\" , nIndex ++);\r\n\r\n", strTitle, this.nIndex));
            this.nIndex++;
        }
    }
}
