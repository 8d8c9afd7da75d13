/*
 * Queues JavaScript to run when an ASP.NET page loads, choosing between a default and an error
 * message by the static ToolsPropertyVO.ErrorInfo. Alert shows the chosen text in an alert box and
 * then clears ErrorInfo. EventAction runs the given script, or ErrorInfo as script when it is set,
 * and leaves ErrorInfo as it is.
 */
using System;
using System.Web.UI;

namespace NorneLio
{
    public class JSAction
    {
        /// <summary>
        /// 默认参数
        /// </summary>
        private string _DefaultString;
        /// <summary>
        /// 错误参数
        /// </summary>
        private string _ErrorString;

        /// <summary>
        /// 默认参数
        /// </summary>
        public string DefaultString
        {
            get { return _DefaultString; }
            set { _DefaultString = value; }
        }

        /// <summary>
        /// 错误参数
        /// </summary>
        public string ErrorString
        {
            get { return _ErrorString; }
            set { _ErrorString = value; }
        }

        /// <summary>
        /// 是否弹出提示：0不弹出，1弹出
        /// </summary>
        /// <param name="page"></param>
        /// <param name="AlertFlg"></param>
        public void Alert(Page page, int AlertFlg)
        {
            string tmpDefaultString = DefaultString;

            // Any flag other than 1 shows nothing, but ErrorInfo is still cleared below.
            if (AlertFlg == 1)
            {
                // A null ErrorInfo also counts as set, since only "" compares equal.
                if (ToolsPropertyVO.ErrorInfo != "")
                {
                    tmpDefaultString = ErrorString;
                }

                Action(page, "alert('" + tmpDefaultString + "')");
            }
            ToolsPropertyVO.ErrorInfo = "";
        }

        /// <summary>
        /// 执行某事件
        /// </summary>
        /// <param name="page"></param>
        /// <param name="Events"></param>
        public void EventAction(Page page, string Events)
        {
            if (ToolsPropertyVO.ErrorInfo != "")
            {
                Events = ToolsPropertyVO.ErrorInfo;
            }
            Action(page, Events);
        }

        /// <summary>
        /// 提交方法
        /// </summary>
        /// <param name="OutPage">页面</param>
        /// <param name="ActionString">提交JS参数</param>
        private static void Action(Page OutPage, string ActionString)
        {
            // Every script is registered under the page type with an empty key, and
            // ClientScriptManager keeps one script per type and key, so only the first call on a
            // page takes effect. The true argument wraps the text in script tags.
            OutPage.ClientScript.RegisterStartupScript(OutPage.GetType(), "", ActionString, true);
        }
    }
}
