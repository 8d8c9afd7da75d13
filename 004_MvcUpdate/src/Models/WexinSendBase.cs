/*
 * Wraps calls to the WeChat server API over HTTP: getting an access token, listing callback IPs
 * and follower openids, sending text and image messages, and uploading media and article images.
 * It also makes one GET to a task portal and reads the reply into a TaskItemResult. Each public
 * call comes in a pair: the plain form reads the token held in strAccessToken, and the Ex form
 * takes the token as an argument. GET calls go through HttpRequest, and file posts build multipart
 * bodies by hand. Replies are read by splitting text in ParseJsonResult or with regular
 * expressions, except the task portal reply, which DataContractJsonSerializer reads. Most methods
 * return counts or string lengths, so 0 means nothing was found, while the send methods return the
 * reply's errcode or -1.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Security.Cryptography;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Json;

namespace MvcUpdate.Models
{
    public class WexinSendBase
    {
        /// <summary>
        /// One key and value pair taken from a reply by ParseJsonResult. Values stay strings, so
        /// numbers such as errcode are parsed by the caller.
        /// </summary>
        public class ParameterItem
        {
            private string strName;

            public string Name
            {
                get { return strName; }
                set { strName = value; }
            }
            private string strValue;

            public string Value
            {
                get { return strValue; }
                set { strValue = value; }
            }
            public ParameterItem(string strName,string strValue)
            {
                Name = strName;
                Value = strValue;
            }

        }
        public string LogFile
        {
            get { return strLogFile; }
            set { strLogFile = value; }
        }
        // WeChat's API and the task portal; the settings WeixinApi, WeixinFileApi and TaskPortal
        // put them elsewhere (here, their stand-in)
        private static readonly string strApi = ConfigurationManager.AppSettings["WeixinApi"] ?? "https://api.weixin.qq.com";
        private static readonly string strFileApi = ConfigurationManager.AppSettings["WeixinFileApi"] ?? "http://file.api.weixin.qq.com";
        private static readonly string strTaskPortal = ConfigurationManager.AppSettings["TaskPortal"] ?? "http://model.taskportal.example";
        /// <summary>
        /// App credentials, read only by GetAccessToken to build the token URL. They stay empty
        /// when the token constructor is used, so that instance cannot fetch a token itself.
        /// </summary>
        private string strAppID = string.Empty;
        private string strAppSecret = string.Empty;
        /// <summary>
        /// Token read by every non-Ex method. It is replaced by SetAccessToken and by each
        /// GetAccessToken call whose request returns 200.
        /// </summary>
        private string strAccessToken = string.Empty;
        private string strLogFile = string.Empty;
        public WexinSendBase(string accessToken)
        {
            strAccessToken = accessToken;
        }
        public void SetAccessToken(string accessToken)
        {
            strAccessToken = accessToken;
        }
        public WexinSendBase(string appID, string appsecret)
        {
            strAppID = appID;
            strAppSecret = appsecret;
        }

        /// <summary>
        /// True only means the token request came back with status 200. The token can still be
        /// empty if the reply had no access_token field, and in that case the empty value also
        /// overwrites strAccessToken.
        /// </summary>
        public bool GetAccessToken(out string strToken)
        {
            string strUrl = string.Format(strApi + "/cgi-bin/token?grant_type=client_credential&appid={0}&secret={1}", strAppID, strAppSecret);
            string strErr;
            if (HttpRequest(strUrl, out strErr) == 0)
            {
                // Stores the token in the field first, so later SendText, UploadMedia and similar
                // calls on this instance use it without passing it in.
                strAccessToken = GetAccessToken(strErr);
                strToken = strAccessToken;
                return true;
            }
            else
            {
                strToken = string.Empty;
                return false;
            }
        }
        public int GetIPList(out List<string> list)
        {
            return GetIPListEx(this.strAccessToken, out list);
        }
        /// <summary>
        /// Returns the number of entries found. On a failed request or a reply without ip_list,
        /// list is null and the result is 0.
        /// </summary>
        public int GetIPListEx(string strToken, out List<string> list)
        {
            string strUrl = string.Format(strApi + "/cgi-bin/getcallbackip?access_token={0}", strToken);
            string strErr;
            if (HttpRequest(strUrl, out strErr) == 0)
            {
                int pos = strErr.IndexOf("ip_list");
                if (pos > 0)
                {
                    // The match is greedy, so it spans from the first '[' to the last ']' in the
                    // reply.
                    Match m = Regex.Match(strErr, @"\[.*\]");
                    if (m.Success)
                    {
                        list = new List<string>();
                        strErr = m.Value;
                        // For example, ["a","b"] splits on brackets, commas and quotes into a and
                        // b. Empty pieces are dropped by RemoveEmptyEntries.
                        string[] a = strErr.Split(new char[] { '[', ']', ',', '"' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach(string str in a)
                        {
                            list.Add(str);
                        }
                        return list.Count;
                    }
                }
            }
            list = null;
            return 0;
        }
        /*
         * message user openid
         * */
        public int GetIDList(string next_openid, out List<string> list, out string strNextOpenId)
        {
            return GetIDListEx(this.strAccessToken, next_openid, out list, out strNextOpenId);
        }
        /// <summary>
        /// The openid count comes from GetUserList. The strNextOpenId it returns can be passed back
        /// in as next_openid on a later call.
        /// </summary>
        public int GetIDListEx(string strToken, string next_openid, out List<string> listOpenId, out string strNextOpenId)
        {
            string strUrl = string.Format(strApi + "/cgi-bin/user/get?access_token={0}&next_openid={1}", strToken, next_openid);
            string strErr;
            if (HttpRequest(strUrl, out strErr) == 0)
            {
                int nCount = GetUserList(strErr, out listOpenId, out strNextOpenId);
                return nCount;
            }
            else
            {
                listOpenId = null;
                strNextOpenId = string.Empty;
                return 0;
            }
        }
        /*
         * custom text("Post请求")
         * strOpenId can split by ','
         * */
        public int SendText(string strContent, string strOpenId)
        {
            return this.SendTextEx(strAccessToken, strContent, strOpenId);
        }
        /// <summary>
        /// Posts a JSON text message and returns the errcode from the reply, or -1 when the reply
        /// has none. 0 in the reply therefore comes back as 0.
        /// </summary>
        public int SendTextEx(string strToken, string strContent, string strOpenId)
        {            
            // The placeholders are filled with Replace rather than string.Format. string.Format
            // would throw on the literal JSON braces in this template.
            string strPost="{\"touser\":\"{0}\",\"msgtype\":\"text\",\"text\":{\"content\":\"{1}\"}}";
            string url = string.Format(strApi + "/cgi-bin/message/custom/send?access_token={0}",strToken);
            System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            req.Method = "POST";
            // A comma anywhere after the first character switches touser from a single string to a
            // JSON array.
            bool isSplitOpenId = strOpenId.IndexOf(',') > 0;
            string strPostField=string.Empty;
            // For "a,b", the quoted "{0}" becomes ["a","b"]. The content is JavaScript-encoded so
            // quotes and newlines in it stay inside the JSON string.
            if(isSplitOpenId)
                strPostField = strPost.Replace("\"{0}\"",string.Format("[\"{0}\"]",strOpenId.Replace(",","\",\""))).Replace("{1}",HttpUtility.JavaScriptStringEncode(strContent));
            else
                strPostField = strPost.Replace("{0}", strOpenId).Replace("{1}", HttpUtility.JavaScriptStringEncode(strContent));
            byte[] btFPost = System.Text.Encoding.UTF8.GetBytes(strPostField);
            req.ContentLength = btFPost.Length;
            Stream newStream = req.GetRequestStream();
            newStream.Write(btFPost, 0, btFPost.Length);
            newStream.Close();
            System.Net.HttpWebResponse rsp = (System.Net.HttpWebResponse)req.GetResponse();
            Stream stream = rsp.GetResponseStream();
            // The reply is decoded as gb2312, while HttpRequest and HttpUploadFile decode replies
            // as UTF-8.
            StreamReader sReader = new StreamReader(stream, Encoding.GetEncoding("gb2312"));
            string strContent2 = sReader.ReadToEnd();
            sReader.Close();
            
            string err_ecode = ParseJsonItem(strContent2, "errcode");
            if (err_ecode.Length > 0)
                return int.Parse(err_ecode);
            else
                return -1;
        }
        public int SendImage(string strMediaId, string strOpenId)
        {
            return this.SendImageEx(strAccessToken, strMediaId, strOpenId);
        }
        /// <summary>
        /// Works like SendTextEx but sends a media id. The openid is inserted as given, with no
        /// comma handling, so only one recipient is addressed.
        /// </summary>
        public int SendImageEx(string strToken, string strMediaId, string strOpenId)
        {
            string strPost = "{\"touser\":\"{0}\",\"msgtype\":\"image\",\"image\":{\"media_id\":\"{1}\"}}";
            string url = string.Format(strApi + "/cgi-bin/message/custom/send?access_token={0}", strToken);
            System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            req.Method = "POST";
            string strPostField = strPost.Replace("{0}", strOpenId).Replace("{1}", strMediaId);

            byte[] btFPost = System.Text.Encoding.UTF8.GetBytes(strPostField);
            req.ContentLength = btFPost.Length;
            Stream newStream = req.GetRequestStream();
            newStream.Write(btFPost, 0, btFPost.Length);
            newStream.Close();
            System.Net.HttpWebResponse rsp = (System.Net.HttpWebResponse)req.GetResponse();
            Stream stream = rsp.GetResponseStream();
            StreamReader sReader = new StreamReader(stream, Encoding.GetEncoding("gb2312"));
            string strContent2 = sReader.ReadToEnd();
            sReader.Close();

            string err_ecode = ParseJsonItem(strContent2, "errcode");
            if (err_ecode.Length > 0)
                return int.Parse(err_ecode);
            else
                return -1;
        }
        /*
         * more media method
         * */
        public int UploadMedia(string type, string path, out string strMediaId)
        {
            return UploadMediaEx(this.strAccessToken, type, path, out strMediaId);
        }
        /// <summary>
        /// Uses the file API host rather than strApi. The result is the length of the media_id
        /// found in the reply, so 0 means the reply had no media_id.
        /// </summary>
        public int UploadMediaEx(string strToken, string type, string path, out string strMediaId)
        {
            string url = string.Format(strFileApi + "/cgi-bin/media/upload?access_token={0}&type={1}",strToken,type);
            string strContent = HttpUploadFile(url, path);
            strMediaId = this.ParseJsonItem(strContent, "media_id");
            return strMediaId.Length;
        }
        /// <summary>
        /// On status 200, the JSON body is read into a new TaskItemResult. Otherwise tir is null
        /// and the non-zero result of HttpRequest is returned.
        /// </summary>
        public int GetPendingTask(string openid, out TaskItemResult tir)
        {
            string strContent = string.Empty;
            int result = HttpRequest(string.Format(strTaskPortal + "/Task/TaskPendingbyWeixin?openid={0}&pid=52",openid), out strContent);
            if (result == 0)
            {
                tir = new TaskItemResult();
                DataContractJsonSerializer js = new DataContractJsonSerializer(tir.GetType());

                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(strContent));
                tir = (TaskItemResult)js.ReadObject(stream);
            }
            else
                tir = null; 
            return result;
        }
        /*
         *上传图文消息图片
         * */
        public int HttpPostFile(string strFileName, out string err_str)
        {
            return HttpPostFileEx(this.strAccessToken, strFileName, out err_str);
        }
        /// <summary>
        /// Sends one multipart part, then the file bytes, then the end boundary. The result is the
        /// length of the url value in the reply, so 0 means none was found.
        /// </summary>
        public int HttpPostFileEx(string strToken, string strFileName, out string strImageUrl)
        {
            string url = string.Format(strApi + "/cgi-bin/media/uploadimg?access_token={0}",strToken);

            System.IO.FileInfo fInfo = new System.IO.FileInfo(strFileName);
            System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);//url为上传地址
            req.Method = "POST";
            // The boundary comes from the current tick count, which keeps it unlikely to appear
            // inside the file bytes.
            string boundary = "----------"+DateTime.Now.Ticks.ToString();
            req.ContentType = string.Format("multipart/form-data; boundary={0}", boundary);
            StringBuilder sb = new StringBuilder();
            sb.Append("--");//HTTP头先是n个“-”加上boundary
            sb.Append(boundary);
            sb.Append("\r\n");
            sb.Append(string.Format("Content-Disposition: form-data;name=\"file\";filename=\"{0}\"\r\n", fInfo.Name));
            sb.Append("Content-Type:application/octet-stream\r\n\r\n");
            byte[] btFileDescript = System.Text.Encoding.UTF8.GetBytes(sb.ToString());//2.为了下面填写发送文件长度，此时必须要对性质文件进行转换成byte数组
            byte[] btEnd = System.Text.Encoding.UTF8.GetBytes(string.Format("\r\n--{0}--\r\n", boundary));//5.尾boundary
            System.IO.FileStream fStream = new System.IO.FileStream(strFileName, System.IO.FileMode.Open);
            byte[] bFile = new byte[fStream.Length];
            fStream.Read(bFile, 0, (int)fStream.Length);
            fStream.Close();

            // ContentLength is set before any write. It must equal the exact sum of the three
            // arrays written below, or the request stream rejects the body.
            req.ContentLength = btFileDescript.Length + bFile.Length + btEnd.Length;//6根据文件，描述，尾部boundary计算得来
            System.IO.Stream newStream = req.GetRequestStream();
            newStream.Write(btFileDescript, 0, btFileDescript.Length);//4.这个就是文件必须对数据进行转换得到的byte数组
            newStream.Write(bFile, 0, bFile.Length);
            newStream.Write(btEnd, 0, btEnd.Length);
            newStream.Close();
            System.Net.HttpWebResponse rsp = (System.Net.HttpWebResponse)req.GetResponse();
            Stream stream = rsp.GetResponseStream();
            StreamReader sReader = new StreamReader(stream, Encoding.GetEncoding("gb2312"));
            string strContent = sReader.ReadToEnd();
            sReader.Close();

            strImageUrl = ParseJsonItem(strContent, "url");
            return strImageUrl.Length;
        }
        /// <summary>
        /// Returns 0 with the body in err_str on status 200, and -1 with an empty string otherwise.
        /// HttpWebRequest throws a WebException for error statuses, so -1 is returned only for
        /// other non-200 responses.
        /// </summary>
        private int HttpRequest(string strUrl, out string err_str)
        {
            err_str = string.Empty;
            System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(strUrl);
            req.Method = "GET";
            req.ContentType = "text/html";
            using (System.Net.HttpWebResponse rsp = (System.Net.HttpWebResponse)req.GetResponse())
            {
                if (!(rsp.StatusCode == System.Net.HttpStatusCode.OK))
                {
                    return -1;
                }
                Stream stream = rsp.GetResponseStream();
                StreamReader sReader = new StreamReader(stream, Encoding.UTF8);
                string strContent = sReader.ReadToEnd();
                sReader.Close();
                rsp.Close();
                err_str = strContent;
                return 0;
            }
        }
        // http post file 
        private string HttpUploadFile(string url, string path)
        {
            // Posts the file at path as one multipart part named file and returns the raw reply
            // decoded as UTF-8.
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            CookieContainer cookie = new CookieContainer();
            request.CookieContainer = cookie;
            request.AllowAutoRedirect = true;
            request.Method = "POST";
            string boundary = DateTime.Now.Ticks.ToString("X"); // 随机分隔线  
            request.ContentType = "multipart/form-data;charset=utf-8;boundary=" + boundary;
            // Every boundary line here starts with CRLF, so the body opens with an empty preamble
            // line before the first boundary.
            byte[] itemBoundaryBytes = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");
            byte[] endBoundaryBytes = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");

            // Takes the text after the last backslash. With no backslash, pos is -1 and
            // Substring(0) keeps the whole path.
            int pos = path.LastIndexOf("\\");
            string fileName = path.Substring(pos + 1);

            //请求头部信息 
            StringBuilder sbHeader = new StringBuilder(string.Format("Content-Disposition:form-data;name=\"file\";filename=\"{0}\"\r\nContent-Type:application/octet-stream\r\n\r\n", fileName));
            byte[] postHeaderBytes = System.Text.Encoding.UTF8.GetBytes(sbHeader.ToString());

            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            byte[] bArr = new byte[fs.Length];
            fs.Read(bArr, 0, bArr.Length);
            fs.Close();

            Stream postStream = request.GetRequestStream();
            postStream.Write(itemBoundaryBytes, 0, itemBoundaryBytes.Length);
            postStream.Write(postHeaderBytes, 0, postHeaderBytes.Length);
            postStream.Write(bArr, 0, bArr.Length);
            postStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
            postStream.Close();

            //发送请求并获取相应回应数据 
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            //直到request.GetResponse()程序才开始向目标网页发送Post请求 
            Stream instream = response.GetResponseStream();
            StreamReader sr = new StreamReader(instream, System.Text.Encoding.UTF8);
            //返回结果网页（html）代码 
            string content = sr.ReadToEnd();
            sr.Close();
            response.Close();
            return content;
        }
        
        /// <summary>
        /// Same lookup as ParseJsonItem with the key access_token: the first pair whose name
        /// matches, ignoring case, or an empty string.
        /// </summary>
        private string GetAccessToken(string strContent)
        {
            List<ParameterItem> list = ParseJsonResult(strContent);
            ParameterItem pi = list.Find(p => p.Name.Equals("access_token", StringComparison.CurrentCultureIgnoreCase));
            if (pi != null)
                return pi.Value;
            else
                return string.Empty;
        }
        /// <summary>
        /// Returns the openid count and sets strNextOpenId only when the openid array is found.
        /// Otherwise it returns 0 with an empty list, not null.
        /// </summary>
        private int GetUserList(string strContent, out List<string> listOpenId, out string strNextOpenId)
        {
            listOpenId = new List<string>();
            strNextOpenId = string.Empty;
            // Greedy match from {"openid": up to the last ]} in the reply.
            Regex reg = new Regex("{\"openid\":.*]}");
            Match m = reg.Match(strContent);
            if (m.Success)
            {
                // The 11 characters of {"openid":[ and the 2 of ]} are cut off. For
                // {"openid":["a","b"]}, "a","b" is left, which splits on commas into a and b once
                // quotes are removed.
                string strVal = m.Value.Substring(11, m.Value.Length - 13);
                string[] arrVal = strVal.Split(',');
                foreach (string str in arrVal)
                {
                    listOpenId.Add(str.Replace("\"", ""));
                }
                reg = new Regex("\"next_openid\":\".*\"");
                m = reg.Match(strContent);
                if (m.Success)
                {
                    // "next_openid":" is 15 characters. Taking length minus 16 also drops the
                    // closing quote, so "next_openid":"x" yields x. The greedy .* runs to the last
                    // quote after the key.
                    strNextOpenId = m.Value.Substring(15, m.Value.Length - 16);
                }
                return listOpenId.Count;
            }
            else
                return 0;
        }
        /// <summary>
        /// Returns the first value whose key matches strKey ignoring case, or an empty string.
        /// Callers treat the empty string as not found.
        /// </summary>
        private string ParseJsonItem(string strContent,string strKey)
        {
            List<ParameterItem> list = ParseJsonResult(strContent);
            ParameterItem pi = list.Find(p => p.Name.Equals(strKey, StringComparison.CurrentCultureIgnoreCase));
            if (pi != null)
                return pi.Value;
            else
                return string.Empty;
        }
        /// <summary>
        /// Flattens a reply into key and value pairs by splitting text. Nested objects lose their
        /// nesting, so their keys appear alongside the top-level ones.
        /// </summary>
        public List<ParameterItem> ParseJsonResult(string strJson)
        {
            List<ParameterItem> list = new List<ParameterItem>();
            // For {"errcode":0,"errmsg":"ok"}, this gives "errcode":0 and "errmsg":"ok".
            string[] arr = strJson.Split(new char[] { '{', '}', ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string str in arr)
            {
                string[] arrItem = str.Split(new char[] { '"', ':' }, StringSplitOptions.RemoveEmptyEntries);
                // Splitting "errcode":0 on quotes and colons gives errcode and 0. An empty value
                // such as "k":"" gives only k and is skipped.
                if (arrItem.Length == 2)
                {
                    list.Add(new ParameterItem(arrItem[0], arrItem[1]));
                }
                else if (arrItem.Length > 2)
                {
                    // A fragment with no ':', such as the part of a value after its comma, gives
                    // fewer than two items and is left out.
                    string strValue = arrItem[1];
                    // Rejoins pieces that were split on ':' inside a value. For "k":"a:b", the
                    // pieces are k, a and b, and the value becomes a:b.
                    for (int i = 2; i < arrItem.Length;i++ )
                    {
                        strValue += string.Format(":{0}", arrItem[i]);
                    }
                    list.Add(new ParameterItem(arrItem[0], strValue));
                }
            }
            return list;
        }
    }
}
