namespace MvcUpdate.Models.Fsm
{
    /// <summary>
    /// 被动回复消息的 XML 模板 (经 string.Format 填充)
    /// </summary>
    public class ReplyType
    {
        /// <summary>文本消息: {0} 接收方, {1} 开发者, {2} 时间, {3} 内容</summary>
        public const string Message_Text = "<xml><ToUserName><![CDATA[{0}]]></ToUserName><FromUserName><![CDATA[{1}]]></FromUserName><CreateTime>{2}</CreateTime><MsgType><![CDATA[text]]></MsgType><Content><![CDATA[{3}]]></Content></xml>";

        /// <summary>图文消息: {0} 接收方, {1} 开发者, {2} 时间, {3} 图文条数, {4} 各条 (Message_News_Item)</summary>
        public const string Message_News_Main = "<xml><ToUserName><![CDATA[{0}]]></ToUserName><FromUserName><![CDATA[{1}]]></FromUserName><CreateTime>{2}</CreateTime><MsgType><![CDATA[news]]></MsgType><ArticleCount>{3}</ArticleCount><Articles>{4}</Articles></xml>";

        /// <summary>图文中的一条: {0} 标题, {1} 描述, {2} 图片链接, {3} 跳转链接</summary>
        public const string Message_News_Item = "<item><Title><![CDATA[{0}]]></Title><Description><![CDATA[{1}]]></Description><PicUrl><![CDATA[{2}]]></PicUrl><Url><![CDATA[{3}]]></Url></item>";
    }
}
