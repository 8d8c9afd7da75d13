/*
 * Checks how the site answers WeChat pushes and how WexinSendBase calls the API. Push posts raw
 * XML to the WeixinMessage action and parses any reply. Click wraps a menu CLICK event from a
 * given user, and Titles reads the article titles of a news reply. SignedIn builds a WexinSendBase
 * from an app id and secret and fetches an access token, which must succeed before the other API
 * calls in the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using MvcUpdate.Models;
using Xunit;

namespace Tests.MvcUpdate
{
    // WeChat pushes answered by the running site, and WexinSendBase against WeChat's stand-in
    // (stubs/WeChat, started with the site).
    public class WeChatTests
    {
        private static XmlDocument Push(string xml)
        {
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                web.Headers["Content-Type"] = "text/xml; charset=utf-8";
                string reply = web.UploadString(Site.Root + "UUTools/WeixinMessage", xml);
                var doc = new XmlDocument();
                // An empty reply leaves a document without a root, so tests check DocumentElement
                // for null when no answer is expected.
                if (reply.Length > 0) doc.LoadXml(reply);
                return doc;
            }
        }

        private static XmlDocument Click(string key, string openId = "oUser01") =>
            Push($"<xml><ToUserName><![CDATA[gh_account]]></ToUserName><FromUserName><![CDATA[{openId}]]></FromUserName><CreateTime>1</CreateTime><MsgType><![CDATA[event]]></MsgType><Event><![CDATA[CLICK]]></Event><EventKey><![CDATA[{key}]]></EventKey></xml>");

        private static string[] Titles(XmlDocument doc) => doc.SelectNodes("/xml/Articles/item/Title").Cast<XmlNode>().Select(n => n.InnerText).ToArray();

        private static WexinSendBase SignedIn()
        {
            var api = new WexinSendBase("YOUR_WEIXIN_APPID", "YOUR_WEIXIN_APPSECRET");
            string token;
            Assert.True(api.GetAccessToken(out token));
            // The token must be 32 characters long.
            Assert.Equal(32, token.Length);
            return api;
        }

        [Fact]
        public void TextMessageIsEchoed()
        {
            XmlDocument reply = Push("<xml><ToUserName><![CDATA[gh_account]]></ToUserName><FromUserName><![CDATA[oUser01]]></FromUserName><CreateTime>1</CreateTime><MsgType><![CDATA[text]]></MsgType><Content><![CDATA[你好]]></Content></xml>");
            // The reply swaps the sender and receiver of the pushed message.
            Assert.Equal("oUser01", reply.SelectSingleNode("/xml/ToUserName").InnerText);
            Assert.Equal("gh_account", reply.SelectSingleNode("/xml/FromUserName").InnerText);
            Assert.Equal("text", reply.SelectSingleNode("/xml/MsgType").InnerText);
            Assert.StartsWith("欢迎使用微信公共账号，您输入的内容为：你好\r\n", reply.SelectSingleNode("/xml/Content").InnerText);
            // An image message gets no reply.
            Assert.Null(Push("<xml><MsgType><![CDATA[image]]></MsgType><FromUserName><![CDATA[oUser01]]></FromUserName></xml>").DocumentElement);
        }

        [Fact]
        public void MenuClicksGetTheirReplies()
        {
            XmlDocument tasks = Click("TASK0105");
            // TASK0105 gives six articles: the summary item, then five tasks.
            Assert.Equal("6", tasks.SelectSingleNode("/xml/ArticleCount").InnerText);
            Assert.Equal(new[] { "任务执行概况", "需求分析(进行中)", "设计(待办)", "编码(待办)", "测试(待办)", "部署(待办)" }, Titles(tasks));
            Assert.Equal(new[] { "任务执行概况", "培训(待办)", "验收(待办)", "维护(待办)", "需求分析B(待办)", "设计B(待办)" }, Titles(Click("TASK0610"))); // from the sixth
            Assert.Equal(new[] { "任务执行概况", "编码B(待办)", "测试B(待办)", "部署B(待办)", "培训B(待办)", "验收B(待办)" }, Titles(Click("TASK1115"))); // from the eleventh
            // A user with no pending tasks gets only the summary article.
            Assert.Equal(new[] { "任务执行概况" }, Titles(Click("TASK0105", "oUser02"))); // no pending tasks
            Assert.Equal(new[] { "项目管理平台", "用户绑定" }, Titles(Click("SYSBIND")));
            // The bind link carries the openid of the user who clicked.
            Assert.Contains("WeiXinBind?openid=oUser01", Click("SYSBIND").SelectSingleNode("/xml/Articles/item/Url").InnerText);
            Assert.Equal(new[] { "平台关注" }, Titles(Click("SYSNOTICE")));
            // The follower openids are returned as article titles.
            Assert.Equal(new[] { "oUser01", "oUser02" }, Titles(Click("V1001_GOOD"))); // the first page of followers
            Assert.Equal("你点击的是V1001_TODAY_MUSIC", Click("V1001_TODAY_MUSIC").SelectSingleNode("/xml/Content").InnerText);
            // A key the site does not know gets no reply.
            Assert.Null(Click("NO_SUCH_KEY").DocumentElement);
        }

        [Fact]
        public void ApiCallsAgainstTheStandIn()
        {
            var api = SignedIn();
            List<string> list;
            // The returned count equals the length of the list.
            Assert.Equal(2, api.GetIPList(out list));
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, list);
            string next;
            // An empty next id starts from the first page. The next id returned there is passed
            // back to fetch the remaining user.
            Assert.Equal(2, api.GetIDList("", out list, out next));
            Assert.Equal("oUser02", next);
            Assert.Equal(1, api.GetIDList(next, out list, out next));
            Assert.Equal(new[] { "oUser03" }, list);

            // The text holds quotes, a backslash, CRLF and a unique tail, so its JSON escaping can
            // be checked against the record of sent messages.
            string text = "hello \"q\" \\\r\n" + Db.Unique();
            // Sending to two comma-separated users returns 0, and an unknown openid returns 40003.
            Assert.Equal(0, api.SendText(text, "oUser01,oUser03"));
            Assert.Equal(40003, api.SendText(text, "stranger"));
            // A token-only instance with a bad token returns 40001.
            Assert.Equal(40001, new WexinSendBase("no-such-token").SendText(text, "oUser01")); // "errmsg" with a comma
            string image = Path.GetTempFileName();
            File.WriteAllBytes(image, new byte[] { 1, 2, 3, 250 });
            string mediaId;
            // A positive return marks a successful upload, and the media id it gives is then sent
            // as an image.
            Assert.True(api.UploadMedia("image", image, out mediaId) > 0);
            Assert.Equal(0, api.SendImage(mediaId, "oUser02"));
            string url;
            Assert.True(api.HttpPostFile(image, out url) > 0);
            using (var web = new WebClient())
            {
                // The uploaded bytes, including 250, come back unchanged from the returned URL.
                Assert.Equal(new byte[] { 1, 2, 3, 250 }, web.DownloadData(url)); // kept as sent
                string sent = Encoding.UTF8.GetString(web.DownloadData("http://127.0.0.1:8092/standin/sent"));
                // The text must appear in the record exactly as JavaScriptSerializer escapes it.
                Assert.Contains(new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(text), sent);
                Assert.Contains(mediaId, sent);
            }
            File.Delete(image);

            TaskItemResult tasks;
            Assert.Equal(0, api.GetPendingTask("oUser01", out tasks));
            Assert.True(tasks.code);
            // Sixteen pending tasks come back for this user, the first named 需求分析.
            Assert.Equal(16, tasks.data.Count);
            Assert.Equal("需求分析", tasks.data[0].NAME);
        }

        [Fact]
        public void WeiXinLoginExchangesTheCode()
        {
            // The page embeds the JSON as an escaped string, so each quote is preceded by a
            // backslash. Each code maps to one user, and an unknown code gives 40029.
            Assert.Contains("\\\"openid\\\":\\\"oUser01\\\"", Site.Get("UUTools/WeiXinLogin?code=CODE"));
            Assert.Contains("\\\"openid\\\":\\\"oUser02\\\"", Site.Get("UUTools/WeiXinLogin?code=CODE2"));
            Assert.Contains("\\\"errcode\\\":40029", Site.Get("UUTools/WeiXinLogin?code=unknown"));
        }
    }
}
