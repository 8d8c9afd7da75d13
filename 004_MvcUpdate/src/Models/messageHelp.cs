/*
 * Turns one incoming platform callback, given as an XML string, into the XML reply string for it.
 * ReturnMessage parses the text and dispatches on MsgType to EventHandle for menu-click events or
 * to TextHandle for text messages. Any other message type, event or menu key yields an empty
 * string. The access token and open id given to the two-argument constructor are shared by the
 * branches that fetch data through WexinSendBase and build links carrying the open id. Every reply
 * is filled into a ReplyType template, and each news reply passes the number of items that follow.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Web.Security;
using System.Web;
using MvcUpdate.Models.Fsm;
using System.Collections.Generic;
using MvcUpdate.Models.Entities;

namespace MvcUpdate.Models
{
    /// <summary>
    /// MESSAGE消息 表示以用户发送消息、事件推送或者系统接口推送等方式向开发者推送数据。注意：微信会保证在推送过来的数据包保证在5秒内相应（比如消息推送、菜单拉取等），开发者不用担心响应超时，此时微服务器不会立即向用户发起超时报错，而是会在尝试5次（5秒间隔）发送数据失败后，才会告诉用户“该公众账号暂时无法提供服务，请稍后再试”。考虑到5秒对于业务逻辑处理来说可能太短，且受限于微服务器的繁忙程度，因此开发者应该在收到开发者的消息后，不用做任何回复或直接回复空串。假若开发者未处于服务器中立刻回复用户消息的话，微信服务器在尝试3次后仍然收不到响应的话，会再次向用户发出上面的“该公众账号暂时无法提供服务”的告示。
    /// http://mp.weixin.qq.com/wiki/index.php?title=%E6%B6%88%E6%81%AF%E6%8E%A5%E5%8F%A3%E6%8C%87%E5%8D%97#.E5.8F.91.E9.80.81.E8.A2.AB.E5.8A.A8.E5.93.8D.E5.BA.94.E6.B6.88.E6.81.AF
    /// </summary>
    public class messageHelp
    {
        private string strAccessToken;          //消息推送需要的AccessToken            
        private string strOpenId;              //需要推送消息的OpenId

        private string strLogFile;             //记录日志的文件位置

        /// <summary>
        /// Set before ReturnMessage so that the V1001_GOOD branch can hand it to WexinSendBase;
        /// WriteLog below does not read it.
        /// </summary>
        public string LogFile
        {
            get { return strLogFile; }
            set { strLogFile = value; }
        }

        /// <summary>
        /// 构造函数初始化
        /// </summary>
        public messageHelp()
        { }

        /// <summary>
        /// 构建函数初始化
        /// </summary>
        /// <param name="accesstoken"></param>
        public messageHelp(string accesstoken, string openid)
        {
            // The token goes to each WexinSendBase created below and the open id into the task and
            // binding links; with the parameterless constructor both stay null.
            strAccessToken = accesstoken;
            strOpenId = openid;
        }

        /// <summary>
        /// 返回消息
        /// </summary>
        /// <param name="postStr"></param>
        /// <returns></returns>
        public string ReturnMessage(string postStr)
        {
            // Stays empty when MsgType is missing or is neither event nor text, so the caller then
            // gets an empty reply.
            string strResult = "";

            //将参数转换为XmlDocument格式
            XmlDocument xd = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the posted
            // XML refers to. Malformed input makes LoadXml throw XmlException, which is not caught
            // here.
            xd.XmlResolver = null;
            xd.LoadXml(postStr);

            //读取消息类型
            XmlNode xMsgType = xd.SelectSingleNode("/xml/MsgType");
            if (xMsgType!= null)
            {
                switch (xMsgType.InnerText)
                { 
                    case "event"://表示微信系统推送的事件消息
                        // Each handler receives the parsed document rather than the raw string and
                        // reads its own fields from it.
                        strResult = EventHandle(xd);
                        break;
                    case "text":
                        strResult = TextHandle(xd);
                        break;
                    default:
                        break;
                }
            }
                
            //返回相应的结果
            return strResult;
        }

        /// <summary>
        /// Event事件推送
        /// EVENT事件推送 
        /// 在微信用户和公众号产生交互的过程中，用户的某些操作会使得微信服务器通过事件推送的形式通知到开发者在开发者中心处设置的服务器地址，从而开发者可以获取到该信息。微信目前支持的事件推送如下，以下事件仅支持微信iPhone5.4.1以上版本和Android5.4以上版本，
        ///http://mp.weixin.qq.com/wiki/index.php?title=%E6%B6%88%E6%81%AF%E6%8E%A5%E5%8F%A3%E6%8C%87%E5%8D%97#.E5.8F.91.E9.80.81LBS.E4.BD.8D.E7.BD.AE.E5.93.8D.E5.BA.94.E6.B6.88.E6.81.AF
        /// </summary>
        /// <param name="xmldoc"></param>
        /// <returns></returns>
        public string EventHandle(XmlDocument xmldoc)
        {
            // Only CLICK events whose EventKey matches one of the keys below produce a reply; any
            // other event or key leaves this empty.
            string strResult = "";

            XmlNode xEvent = xmldoc.SelectSingleNode("/xml/Event");
            XmlNode xEventKey = xmldoc.SelectSingleNode("/xml/EventKey");
            // Each reply passes FromUserName first and ToUserName second to its template,
            // reversing the incoming pair.
            XmlNode xToUser = xmldoc.SelectSingleNode("/xml/ToUserName");
            XmlNode xFromUser = xmldoc.SelectSingleNode("/xml/FromUserName");

            if (xEvent != null)
            {
                if (xEvent.InnerText.Equals("CLICK"))//点击菜单拉取消息时的事件推送
                {
                    if (xEventKey.InnerText.Equals("TASK0105"))
                    {
                        // TASK0105 lists pending tasks from the start of the list; the two task
                        // branches after it show later slices of the same list.
                        WexinSendBase fsm = new WexinSendBase(strAccessToken);
                        TaskItemResult result;
                        fsm.GetPendingTask(strOpenId, out result);
                        // One Random supplies the rnd query value of each link in this reply, so
                        // the URLs differ from one reply to the next.
                        Random ran = new Random();
                        StringBuilder taskData = new StringBuilder();
                       
                        // Counts only task items, capped at five below; the summary item is added
                        // separately at the end.
                        int iCount = 0;
                        // When the task fetch reports failure, no task items are added and the
                        // reply holds only the summary item.
                        if (result.code)
                        {
                            foreach (TaskItem item in result.data)
                            {
                                taskData.AppendFormat(ReplyType.Message_News_Item,
                                    string.Format("{0}({1})", item.NAME, item.STATUSNAME),
                                    item.TASKPATH,
                                    string.Format("http://portal.example/Task/CreateGanttImageWeixin?openid={0}&tkid={1}&rnd={2}", strOpenId, item.ID, ran.Next()),
                                    string.Format("http://portal.example/Task/TaskInfoExec?openid={0}&tkid={1}&rnd={2}", strOpenId, item.ID, ran.Next())
                                    );
                                iCount++;
                                // Stops at five task items, so with the summary item the reply has
                                // at most six.
                                if (iCount == 5)
                                    break;
                            }                            
                        }

                        // The summary item is placed before the task items, and the count is
                        // iCount + 1 to include it: with 3 pending tasks the count is 4, and with
                        // none it is 1.
                        strResult = string.Format(ReplyType.Message_News_Main, xFromUser.InnerText, xToUser.InnerText, DateTime.Now.Ticks, (iCount+1),string.Format(ReplyType.Message_News_Item,"任务执行概况","",string.Format("http://portal.example/Task/CreateWorkImagebyWeixin?openid={0}&pid={1}&rnd={2}", strOpenId,52,ran.Next()),"http://www.vendor.example/")+taskData.ToString());                     
                    }
                    else if (xEventKey.InnerText.Equals("TASK0610"))
                    {
                        // Works like TASK0105 except that the first five tasks are skipped; the
                        // task list is fetched again here rather than reused.
                        WexinSendBase fsm = new WexinSendBase(strAccessToken);
                        TaskItemResult result;
                        fsm.GetPendingTask(strOpenId, out result);
                        Random ran = new Random();
                        StringBuilder taskData = new StringBuilder();
                        
                        int iCount = 0;
                        if (result.code)
                        {
                            // Counts every task seen, while iCount counts only the tasks that are
                            // listed.
                            int iIndex = 0;
                            foreach (TaskItem item in result.data)
                            {
                                // Items at index 0 through 4 are the first menu's, so the first task
                                // listed is the sixth. With 8 pending tasks, items 5, 6 and 7 are
                                // shown and the count is 4.
                                if (iIndex > 4)                                
                                {
                                    taskData.AppendFormat(ReplyType.Message_News_Item,
                                    string.Format("{0}({1})", item.NAME, item.STATUSNAME),
                                    item.TASKPATH,
                                    string.Format("http://portal.example/Task/CreateGanttImageWeixin?openid={0}&tkid={1}&rnd={2}", strOpenId, item.ID, ran.Next()),
                                    string.Format("http://portal.example/Task/TaskInfoExec?openid={0}&tkid={1}&rnd={2}", strOpenId, item.ID, ran.Next())
                                    );
                                    iCount++;
                                    if (iCount == 5)
                                        break;
                                }
                                iIndex++;
                            }
                        }

                        // Built the same way as the TASK0105 reply, so the count again includes
                        // the summary item.
                        strResult = string.Format(ReplyType.Message_News_Main, xFromUser.InnerText, xToUser.InnerText, DateTime.Now.Ticks, (iCount + 1), string.Format(ReplyType.Message_News_Item, "任务执行概况", "", string.Format("http://portal.example/Task/CreateWorkImagebyWeixin?openid={0}&pid={1}&rnd={2}", strOpenId,52,ran.Next()),"http://www.vendor.example/") + taskData.ToString());
    
                    }
                    else if (xEventKey.InnerText.Equals("TASK1115"))
                    {
                        // Skips the first ten tasks and lists up to five after them.
                        WexinSendBase fsm = new WexinSendBase(strAccessToken);
                        TaskItemResult result;
                        fsm.GetPendingTask(strOpenId, out result);
                        Random ran = new Random();
                        StringBuilder taskData = new StringBuilder();

                        int iCount = 0;
                        if (result.code)
                        {
                            int iIndex = 0;
                            foreach (TaskItem item in result.data)
                            {
                                // Items at index 0 through 9 are the first two menus', so the first
                                // task listed is the eleventh. With 20 pending tasks, indexes 10 to
                                // 14 are listed, the cap of five stops the loop, and the count is 6.
                                if (iIndex > 9)
                                {
                                    taskData.AppendFormat(ReplyType.Message_News_Item,
                                    string.Format("{0}({1})", item.NAME, item.STATUSNAME),
                                    item.TASKPATH,
                                    string.Format("http://portal.example/Task/CreateGanttImageWeixin?openid={0}&tkid={1}&rnd={2}", strOpenId, item.ID, ran.Next()),
                                    string.Format("http://portal.example/Task/TaskInfoExec?openid={0}&tkid={1}&rnd={2}", strOpenId, item.ID, ran.Next())
                                    );
                                    iCount++;
                                    if (iCount == 5)
                                        break;
                                }
                                iIndex++;
                            }
                        }

                        // With 12 pending tasks, indexes 10 and 11 are listed and the count passed
                        // is 3, the two tasks plus the summary.
                        strResult = string.Format(ReplyType.Message_News_Main, xFromUser.InnerText, xToUser.InnerText, DateTime.Now.Ticks, (iCount + 1), string.Format(ReplyType.Message_News_Item, "任务执行概况", "", string.Format("http://portal.example/Task/CreateWorkImagebyWeixin?openid={0}&pid={1}&rnd={2}", strOpenId,52,ran.Next()),"http://www.vendor.example/") + taskData.ToString());
    
                    }
                    else if (xEventKey.InnerText.Equals("V1001_TODAY_MUSIC"))
                    {
                        // A plain text reply naming the clicked key; no data is fetched for it.
                        strResult = string.Format(ReplyType.Message_Text, xFromUser.InnerText, xToUser.InnerText, DateTime.Now.Ticks, "你点击的是V1001_TODAY_MUSIC");
                    }
                    else if (xEventKey.InnerText.Equals("SYSBIND"))
                    {
                        StringBuilder strNewsData = new StringBuilder();

                        // Both items link to the same binding page with the open id appended, and
                        // the literal count 2 below matches these two items.
                        strNewsData.AppendFormat(ReplyType.Message_News_Item, "项目管理平台", "项目管理平台", "http://portal.example/App_Image/Logo/rtlogo_full.png", "http://portal.example/Home/WeiXinBind?openid="+strOpenId);
                        strNewsData.AppendFormat(ReplyType.Message_News_Item, "用户绑定", "用户绑定", "http://portal.example/Images/right.png", "http://portal.example/Home/WeiXinBind?openid=" + strOpenId);

                        strResult = string.Format(ReplyType.Message_News_Main,
                            xFromUser.InnerText,
                            xToUser.InnerText,
                            DateTime.Now.Ticks,
                            2,
                            strNewsData.ToString());
                    }
                    else if (xEventKey.InnerText.Equals("SYSNOTICE"))
                    {
                        StringBuilder strNewsData = new StringBuilder();
                        // A single item, matched by the literal count 1 below.
                        strNewsData.AppendFormat(ReplyType.Message_News_Item, "平台关注", "平台关注", "http://www.vendor.example/demo/notice.jpg", "http://portal.example/Home/WeiXinBind?openid=" + strOpenId);

                        strResult = string.Format(ReplyType.Message_News_Main,
                            xFromUser.InnerText,
                            xToUser.InnerText,
                            DateTime.Now.Ticks,
                            1,
                            strNewsData.ToString());
                    }
                    //点赞
                    else if (xEventKey.InnerText.Equals("V1001_GOOD"))
                    {
                        WexinSendBase fsm = new WexinSendBase(strAccessToken);
                        // This is the only branch that hands the log file on to WexinSendBase.
                        fsm.LogFile = strLogFile;
                        int iCount=0;
                        List<string> strIds;
                        string strError;
                       
                        // The returned number is used directly as the item count, and strIds
                        // supplies one item per id; strError is not read here.
                        iCount = fsm.GetIDList(string.Empty, out strIds,out strError);
                        if (iCount > 0)
                        {
                            StringBuilder strNewsData = new StringBuilder();
                            foreach (string strValue in strIds)
                            {
                                // Each id becomes both the title and the description, with an
                                // empty image and link; AppendLine adds a line break after each
                                // item.
                                strNewsData.AppendLine(string.Format(ReplyType.Message_News_Item, strValue, strValue, string.Empty, string.Empty));                            
                            }

                            strResult = string.Format(ReplyType.Message_News_Main,
                               xFromUser.InnerText,
                               xToUser.InnerText,
                               DateTime.Now.Ticks,
                               iCount,
                               strNewsData.ToString());
                        }
                        else
                        {
                            // When no ids come back, a single fixed item is sent instead. The
                            // count is passed as the string "1", which formats the same as the
                            // number.
                            strResult = string.Format(ReplyType.Message_News_Main,
                               xFromUser.InnerText,
                               xToUser.InnerText,
                               DateTime.Now.Ticks,
                               "1",
                               string.Format(ReplyType.Message_News_Item, 
                               "点赞","赞一下","http://www.vendor.example/images/vendor_log.jpg","http://www.vendor.example/"));
                        }
                    }
                }
            }

            return strResult;
        }

        /// <summary>
        /// 文本消息
        /// </summary>
        /// <param name="xmldoc"></param>
        /// <returns></returns>
        public string TextHandle(XmlDocument xmldoc)
        {
            // Stays empty when the message has no Content element.
            string strResult = "";
            
            XmlNode xToUser = xmldoc.SelectSingleNode("/xml/ToUserName");
            XmlNode xFromUser = xmldoc.SelectSingleNode("/xml/FromUserName");
            XmlNode xContent = xmldoc.SelectSingleNode("/xml/Content");

            if (xContent != null)
            {
                // Echoes the user's text after a greeting prefix, followed by a line break and an
                // anchor tag.
                strResult = string.Format(ReplyType.Message_Text, xFromUser.InnerText, xToUser.InnerText, DateTime.Now.Ticks, "欢迎使用微信公共账号，您输入的内容为：" + xContent.InnerText + "\r\n" + "<a href=\"http://www.baidu.com\">点击进入</a>");
            }
               
            return strResult;
        }

        /// <summary>
        /// Appends one line to log.txt in the folder that "." maps to for the current request, and
        /// StreamWriter creates the file if it is absent. It depends on HttpContext.Current, so it
        /// works only while a request is being handled.
        /// </summary>
        public void WriteLog(string text)
        {
            StreamWriter sw = new StreamWriter(HttpContext.Current.Server.MapPath(".") + "\\log.txt", true);
            sw.WriteLine(text);
            sw.Close();
        }

    }
}
