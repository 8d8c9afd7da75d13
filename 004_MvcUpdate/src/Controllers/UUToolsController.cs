/*
 * Exposes small web utilities as MVC actions: text encoding conversions, hashing, number summing,
 * a 24-point solver, spelling lookup, file and image serving, QR and verification-code images, and
 * remote HTTP calls. Most actions read parameters through GetStringParam or GetIntParam,
 * URL-decode the input, run one conversion and return an anonymous { res, text } object serialized
 * as JSON. Image actions write bytes straight to Response and return null, so MVC sends an empty
 * result after those bytes. CheckCode stores the code in Session["CheckCode"] before drawing its
 * image. GetClientIP and WeiXinLogin share HttpRequest, which returns 0 with the body or -1 with
 * an error text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using System.Web.Security;


using MvcUpdate.Models;
using MvcCom;
using DaldaVex.ASP;
using DaldaVex.Common;
using DaldaVex.Data;
using System.Xml;
using DaldaVex.Express;
using DaldaVex.Maths;

namespace MvcUpdate.Controllers
{
    public class UUToolsController : Controller
    {
        /// <summary>
        /// Reports the caller's address as the server sees it; no forwarding headers are consulted,
        /// so behind a proxy this is the proxy's address.
        /// </summary>
        public JsonResult IPApi()
        {
            string strIP = Request.ServerVariables["REMOTE_ADDR"];
            return Json(new { ip = strIP }, JsonRequestBehavior.AllowGet);
        }

        // GET: /UUTools/
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Request validation is off so input holding "&lt;" or "&amp;#" sequences reaches the
        /// action instead of raising a validation exception.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult Unicode2String()
        {
            // GetStringParam already returns a decoded value; this second UrlDecode removes one
            // more level, so a literal "%41" in the text also becomes "A".
            string strInput = HttpUtility.UrlDecode( GetStringParam("input"));
            string strType = GetStringParam("type");
            // Only "on", "true" (case-insensitive) or exactly "1" set the flag; a missing
            // parameter arrives as "" and gives false.
            bool bIgnore = (strType.Equals("on", StringComparison.CurrentCultureIgnoreCase) ||
                            strType.Equals("true", StringComparison.CurrentCultureIgnoreCase) ||
                            strType.Equals("1"));

            string outstr = string.Empty;

            // Input that begins with "#@~^" and is longer than the marker goes whole to
            // ASPDecode.DecodeSection and skips the hex and unicode handling.
            if(strInput.Length > 4 && strInput.Substring(0,4).Equals("#@~^"))
                outstr = (new ASPDecode()).DecodeSection( strInput );
            else
            {
                // Hex input of even length is rewritten to percent form; the loop starts at 1 to
                // skip the "0x" pair. Example "0x4142": len 3, so indexes 1 and 2 give "%41%42".
                // Odd-length hex passes through unchanged.
                if (strInput.StartsWith("0x") && strInput.Length % 2 == 0)
                {
                    int len = strInput.Length / 2;
                    string newStrInput = string.Empty;
                    for (int index = 1; index < len; index++)
                    {
                        newStrInput += string.Format("%{0}", strInput.Substring(index*2, 2));
                    }

                    strInput = newStrInput;
                }
                outstr = (new DaldaVex.Common.Convert()).Unicode2String(strInput, bIgnore);
            }

            var obj = new { res = "0", text = outstr };
            // The JSON is labelled text/html; AllowGet is required because MVC otherwise rejects
            // JsonResult on GET requests.
            return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
        }

        public ActionResult String2Unicode()
        {
            string strInput = HttpUtility.UrlDecode(GetStringParam("input"));
            
            // GetIntParam returns 1 for a missing or empty value, so the defaults are enumUnicode
            // with ignore on. Any other number, such as 0 or 4, falls through to EncodeSection.
            // Non-numeric text throws from int.Parse.
            int nType = GetIntParam("type");
            int nIgnore = GetIntParam("ignore");

            string outstr = string.Empty;
            if (nType == 1)
                outstr = (new DaldaVex.Common.Convert()).String2Unicode(strInput, DaldaVex.Common.Convert.enumFormat.enumUnicode, nIgnore == 1);
            else if (nType == 2)
                outstr = (new DaldaVex.Common.Convert()).String2Unicode(strInput, DaldaVex.Common.Convert.enumFormat.enumUTF8, nIgnore == 1);
            else if (nType == 3)
                outstr = (new DaldaVex.Common.Convert()).String2Unicode(strInput, DaldaVex.Common.Convert.enumFormat.enumDefault, nIgnore == 1);
            else
                outstr = (new ASPDecode()).EncodeSection( strInput);

            var obj = new { res = "0", text = outstr };
            return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Unlike String2Base64, the input is not URL-decoded a second time here.
        /// </summary>
        public ActionResult Base642String()
        {
            try
            {
                string strInput = GetStringParam("input");
                // Restores stripped padding: "QQ" becomes "QQ==" and decodes to one byte. A length
                // of 1 mod 4 stays invalid and ends in the catch.
                while (strInput.Length % 4 != 0)
                    strInput += "=";

                // Encoding.Default is the server's ANSI code page in .NET Framework. String2Base64
                // uses the same encoding, so the two actions round-trip on one server.
                string outstr = Encoding.Default.GetString(System.Convert.FromBase64String(strInput));
                var obj = new { res = "0", text = outstr };
                return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
            }
            catch
            {
                // Any decode failure yields this message with res still "0"; callers tell failure
                // only by the text.
                var obj = new { res = "0", text = "无效的BASE64串" };
                return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
            }
        }
        public ActionResult String2Base64()
        {
            string strInput = HttpUtility.UrlDecode(GetStringParam("input"));

            // Non-ASCII characters become bytes of the server code page, not UTF-8, so the Base64
            // differs between servers with different locales.
            string outstr = System.Convert.ToBase64String(Encoding.Default.GetBytes(strInput));
            var obj = new { res = "0", text = outstr };
            return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
        }

        public ActionResult QW2String()
        {
            // Tokens are space-separated codes. Each token goes through QWCode2String, and tokens
            // that fail to parse come back unchanged.
            string strInput = HttpUtility.UrlDecode(GetStringParam("input"));

            string[] strGroup = strInput.Split(new char[] { ' ' });
            string outstr = "";
            bool isSpace = false;
            for (int index = 0; index < strGroup.Length; index++)
            {
                string newstr = QWCode2String(strGroup[index]);
                // A space is put back only before an unchanged token that follows another
                // unchanged token. "1601 abc def" gives the converted character, then "abc" with
                // no space, then " def".
                if (index > 0 && !isSpace && newstr.Equals(strGroup[index]))
                    outstr += " ";
                outstr += newstr;
                // isSpace means the previous token was converted, which suppresses a separator
                // before the next token.
                isSpace = !newstr.Equals(strGroup[index]);
            }
            var obj = new { res = "0", text = outstr };
            return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
        }

        public ActionResult String2QW()
        {
            string strInput = HttpUtility.UrlDecode(GetStringParam("input"));

            string outstr = "";
            bool isSpace = false;
            for (int index = 0; index < strInput.Length; index++)
            {
                // Each UTF-16 char is converted on its own; GetQWCode leaves single-byte
                // characters as they are.
                string newstr = GetQWCode(strInput[index].ToString());
                // A converted character gets a space before it, and so does whatever follows one.
                // "a中b" becomes "a", space, code, space, "b", while runs of unchanged characters
                // stay joined.
                if (index > 0 && (isSpace || !newstr.Equals(strInput[index].ToString())))
                    outstr += " ";
                isSpace = !newstr.Equals(strInput[index].ToString());
                outstr += newstr;
            }
            var obj = new { res = "0", text = outstr };
            return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
        }
        
        //GB2312繁体转简体
        public ActionResult J2F()
        {
            string strInput = HttpUtility.UrlDecode(GetStringParam("input"));
            string strType = GetStringParam("type");
            bool bIgnore = (strType.Equals("on", StringComparison.CurrentCultureIgnoreCase) || 
                            strType.Equals("true", StringComparison.CurrentCultureIgnoreCase) ||
                            strType.Equals("1"));
            // Same flag parsing as Unicode2String; only the enumFormat value differs from F2J.
            string outstr = (new DaldaVex.Common.Convert()).String2Unicode(strInput, DaldaVex.Common.Convert.enumFormat.enumToGB18030, bIgnore);
            var obj = new { res = "0", text = outstr };
            return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
        }

        //GB2312简体转繁体
        public ActionResult F2J()
        {
            string strInput = HttpUtility.UrlDecode(GetStringParam("input"));
            string strType = GetStringParam("type");
            bool bIgnore = (strType.Equals("on", StringComparison.CurrentCultureIgnoreCase) ||
                            strType.Equals("true", StringComparison.CurrentCultureIgnoreCase) ||
                            strType.Equals("1"));

            // Mirrors J2F with enumToGB2132 as the format.
            string outstr = (new DaldaVex.Common.Convert()).String2Unicode(strInput, DaldaVex.Common.Convert.enumFormat.enumToGB2132, bIgnore);
            var obj = new { res = "0", text = outstr };
            return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
        }

        public JsonResult Dot24()
        {
            string strInput = HttpUtility.UrlDecode(GetStringParam("input"));
            // Splitting on CR and LF with empty entries removed makes each non-blank line one
            // item, whatever the line-ending style.
            char[] sep = { (char)13, (char)10 };
            string[] dealArray = strInput.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            // "hh" is the 12-hour clock, so the separator timestamps carry no AM/PM.
            string show = DateTime.Now.ToString("--------------------hh:mm:ss.fff\r\n");
            // The bound rounds down to a multiple of four: with 10 lines, items 0–7 form two
            // groups and items 8–9 are echoed by the loop below.
            for (int index = 0; index < dealArray.Length / 4 * 4; index += 4)
            {
                // A group is solved only if all four items are non-empty ASCII digit strings;
                // otherwise the four lines are copied to the output.
                if (IsNumGroup(dealArray, index, 4))
                {
                    // A first number of 0 switches the target from 24 to 6. A digit string beyond
                    // int range throws OverflowException here.
                    double nBase = int.Parse( dealArray[index]) == 0 ? 6 : 24;
                    string strResult;
                    // Only the text from Cal24Dot is shown; the numeric return is not used.
                    int nResult = MultiFork.Cal24Dot(dealArray, nBase, index, true, out strResult);
                    show += strResult;
                }
                else
                {
                    for (int sub = index; sub < index + 4; sub++)
                    {
                        show += dealArray[sub];
                        show += "\r\n";
                    }
                }

                show += DateTime.Now.ToString("--------------------hh:mm:ss.fff\r\n");
            }

            for (int index = dealArray.Length / 4 * 4; index < dealArray.Length; index ++)
            {
                show += dealArray[index];
                show += "\r\n";
            }

            var obj = new { res = "0", text = show };
            return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
        }

        [ValidateInput(false)]
        public JsonResult NumAdd()
        {
            string strInput = HttpUtility.UrlDecode(GetStringParam("input"));

            // Matches unsigned integers and decimals only, so "-3" adds 3 and "1,200" adds 1 and
            // 200.
            string regular = @"\d+(\.\d+)?";
            Regex reg = new Regex(regular);

            MatchCollection matches = reg.Matches(strInput);

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool first = true;
            double sum = 0;
            foreach (Match match in matches)
            {
                string value = match.Value;

                if (first)
                    first = false;
                else
                    sb.Append("+");

                sb.Append(value);
                
                // Example: "a1b2.5" gives "1+2.5=3.50", because {0:f} uses two decimals.
                sum+=double.Parse(value);
            }

            // first is still true only when the regex found nothing.
            if (first)
            {
                sb.Append("文本中没找到数字！");
            }
            else
            {
                sb.AppendFormat("={0:f}", sum);
            }

            var obj = new { res = "0", text = sb.ToString() };
            return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
        }

        [ValidateInput(false)]
        public ActionResult ExpX()
        {
            // A missing size becomes 1 through GetIntParam, so MakeCommon receives (1, 0).
            int nSize = GetIntParam("size");
            MatrixResult result = new MatrixResult( nSize);
            var obj = new { res = "0", text = result.MakeCommon(nSize, nSize - 1) };
            return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// input comes from MVC model binding, not from GetStringParam. After decoding it must hold
        /// exactly two tokens, split by space, comma, semicolon or line break.
        /// </summary>
        public JsonResult GetClientIP(string input)
        {
            string strInput = HttpUtility.UrlDecode(input);

            string[] param = strInput.Split(new char[] { ' ', ',', ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            if (param.Length == 2)
            {
                string strUser = param[0];
                string strPassword = param[1];
                // Both credentials are escaped with Uri.EscapeDataString. The base URL falls back
                // to a default when the LoginServer app setting is absent.
                string strUrl = string.Format("{0}/Phone/Login?username={1}&password={2}", WebConfigurationManager.AppSettings["LoginServer"] ?? "http://login.example", Uri.EscapeDataString(strUser), Uri.EscapeDataString(strPassword));

                string err_str = string.Empty;
                int ret = HttpRequest(strUrl, out err_str);

                if (ret == 0)
                {
                    // The body is passed as a string, so the client gets a quoted JSON string
                    // literal, not the remote JSON object.
                    return Json(err_str, "text/html", JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { res = -1, text = "读取失败" }, "text/html", JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                return Json(new { res = -1, text = "输入用户名及口令，并以空格分隔！" }, "text/html", JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Returns 0 and puts the response body in err_str on HTTP 200. Otherwise it returns -1,
        /// with err_str empty for other status codes or set to the exception message.
        /// WebRequest.Create sits outside the try, so a malformed URL throws to the caller.
        /// </summary>
        private int HttpRequest(string strUrl, out string err_str)
        {
            err_str = string.Empty;
            var request = (HttpWebRequest)WebRequest.Create(strUrl);
            request.Method = "GET";
            request.ContentType = "text/html";
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // GetResponse already throws WebException for error statuses, so this check
                    // only catches non-200 success or redirect codes such as 204.
                    if (response.StatusCode != HttpStatusCode.OK)
                        return -1;
                    Stream stream = response.GetResponseStream();
                    // The body is read as UTF-8 no matter what charset the response declares.
                    StreamReader tsr = new StreamReader(stream, Encoding.UTF8);
                    string text = tsr.ReadToEnd();

                    tsr.Close();
                    response.Close();

                    err_str = text;
                }

                return 0;
            }
            catch(WebException webex)
            {
                // Only WebException is caught; other exceptions propagate to the action.
                err_str = webex.Message;
                return -1;
            }
        }
        
        //标准方式计算
        public ActionResult String2Md5()
        {
            string strInput = HttpUtility.UrlDecode(GetStringParam("input"));
            // Each non-blank line is hashed separately, so "a\r\n\r\nb" gives two hashes.
            string[] dealArray = strInput.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string show = "";
            var dealString = from s in dealArray select s;
            foreach (string s in dealString)
            {
                // The hash is uppercase hex of the UTF-8 bytes of each line, one per output line.
                show += string.Format("{0}\r\n",FormsAuthentication.HashPasswordForStoringInConfigFile(s, "md5"));
            }

            var obj = new { res = "0", text = show };
            return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
        }

        //sha1方式
        public ActionResult String2Sha1()
        {
            string strInput = HttpUtility.UrlDecode(GetStringParam("input"));
            string[] dealArray = strInput.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string show = "";
            var dealString = from s in dealArray select s;
            foreach (string s in dealString)
            {
                // SHA1.ToString() yields "SHA1", a format name this API accepts.
                show += string.Format("{0}\r\n", FormsAuthentication.HashPasswordForStoringInConfigFile(s, FormsAuthPasswordFormat.SHA1.ToString()));
            }

            var obj = new { res = "0", text = show };
            return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
        }

        public ActionResult Spell() { 
            string strInput = HttpUtility.UrlDecode(GetStringParam("input"));
            string strIgnore = GetStringParam("ignore");
            // Parsed like the other flags; true selects phrase matching in GetSpell.
            bool bIgnore = (strIgnore.Equals("on", StringComparison.CurrentCultureIgnoreCase) || 
                            strIgnore.Equals("true", StringComparison.CurrentCultureIgnoreCase) ||
                            strIgnore.Equals("1"));

            string out_str = GetSpell(strInput, bIgnore);

            var obj = new { res = "0", text = out_str };
            return Json(obj, "text/html", JsonRequestBehavior.AllowGet);
        }

        public ActionResult LostFileJson()
        {

            // Server.MapPath("/") is the site's physical root, so the project file is expected
            // next to the web root.
            string strFilePath = string.Format("{0}MvcUpdate.csproj", Server.MapPath("/"));
                      
            ProjectFileCheck pfCheck = new ProjectFileCheck(strFilePath);
            List<string> fileList = pfCheck.CheckLostFile();
            // Missing files are reported first, as HTML with <br> breaks; cleanup and the second
            // check run only when none are missing.
            if (fileList.Count > 0)
            {
               System.Text.StringBuilder retVal = new System.Text.StringBuilder();
               retVal.AppendLine("项目中包含但缺失的文件清单：");
               foreach (string str in fileList)
               {
                   retVal.AppendLine(str);
               }
               return Content(retVal.ToString().Replace("\r\n", "<br>"));
            }
            else
            {
                //删除html目录下所有文件
                string strPath = Server.MapPath(@"html");
                // Server.MapPath("html") is relative to the current request's virtual path. Files
                // removed here are gone before CheckUnIncludeFile runs.
                pfCheck.DeleteFoldFile(strPath, "*.*");
                
                fileList = pfCheck.CheckUnIncludeFile();
                if (fileList.Count > 0)
                {
                    System.Text.StringBuilder retVal = new System.Text.StringBuilder();
                    retVal.AppendLine("未在项目中包含的文件清单：");
                    foreach (string str in fileList)
                    {
                        retVal.AppendLine(str);
                    }
                    return Content(retVal.ToString().Replace("\r\n", "<br>"));
                }
                else
                {
                    // Success returns JSON, while both file lists return plain Content, so callers
                    // must handle both response shapes.
                    return Json(new { res = 0, text = "项目没有缺失文件！" }, "text/html", JsonRequestBehavior.AllowGet);
                }
            }
        }

        //微信登录，获取openid等信息
        public JsonResult WeiXinLogin()
        {
            //CODE为授权码
            string strAppId = WebConfigurationManager.AppSettings["WeixinAppId"];
            string strAppKey = WebConfigurationManager.AppSettings["WeixinAppSecret"];
            // Only the code parameter is escaped; appid and secret go in as configured. The host
            // falls back to the public WeChat API when WeixinApi is absent.
            string strUrl = string.Format("{2}/sns/oauth2/access_token?appid={0}&secret={1}&code={3}&grant_type=authorization_code", strAppId, strAppKey, WebConfigurationManager.AppSettings["WeixinApi"] ?? "https://api.weixin.qq.com", Uri.EscapeDataString(GetStringParam("code")));

            string err_str = string.Empty;
            int ret = HttpRequest(strUrl, out err_str);

            if (ret == 0)
            {
                // The token response body is returned as a JSON string literal with content type
                // text/json.
                return Json(err_str, "text/json", JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(new { res = -1, text = "读取失败" }, "text/html", JsonRequestBehavior.AllowGet);
            }
        }

        //接收微信推送的消息, 返回被动回复
        [HttpPost, ValidateInput(false)]
        public ContentResult WeixinMessage()
        {
            // Reads the raw POST body, since WeChat pushes XML, not form fields.
            string strBody = new StreamReader(Request.InputStream, Encoding.UTF8).ReadToEnd();
            string strToken;
            // An access token is fetched for every incoming message; its success result is not
            // checked, and strToken goes to messageHelp as is.
            new WexinSendBase(WebConfigurationManager.AppSettings["WeixinAppId"], WebConfigurationManager.AppSettings["WeixinAppSecret"]).GetAccessToken(out strToken);
            // Non-greedy capture of the sender's openid from its CDATA block; when the element is
            // absent, Groups[1].Value is an empty string.
            string strOpenId = Regex.Match(strBody, @"<FromUserName><!\[CDATA\[(.*?)\]\]></FromUserName>").Groups[1].Value;
            // The reply XML built by messageHelp goes back as UTF-8 text/xml.
            return Content(new messageHelp(strToken, strOpenId).ReturnMessage(strBody), "text/xml", Encoding.UTF8);
        }

        [HttpGet]
        public ActionResult QRCode()
        {
            // Without a Referer header nothing is written and the response is empty.
            if (Request.UrlReferrer == null)
                return null;
            string strPath = Request.UrlReferrer.ToString();
            // The referring page's URL is encoded into the QR image, with the logo file mapped
            // from the site path.
            CreateQRCodeImage(strPath, "/Images/galnevik_log.jpg");
            return null;
        }

        [HttpGet]
        public ActionResult CheckCode()
        {
            //创建随机范围代码
            CreateCheckCodeImage(GenerateCheckCode());
            return null;
        }
        
        [HttpGet]
        public FileContentResult ShowPhoto2()
        {
            // photo is a virtual path mapped to disk. Only the listed image extensions are served,
            // compared after ToLower.
            string strPath = Server.MapPath(GetStringParam("photo"));
            FileInfo f = new FileInfo(strPath);
            if (f.Exists && Array.IndexOf(new[] { ".gif", ".jpg", ".png", ".bmp", ".ico" }, f.Extension.ToLower()) >= 0)
            {
                FileStream fs = new FileStream(f.FullName, FileMode.Open);
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, (int)fs.Length);
                fs.Close();

                // Every allowed file is labelled image/gif, whatever its real format.
                return File(bytes, "image/gif");
            }

            // A missing file or a disallowed extension gives an empty response.
            return null;
        }

        [HttpGet]
        public ActionResult ShowPhoto()
        {
            // Unlike ShowPhoto2, files outside the extension lists are answered with a message
            // instead of an empty result.
            string strPath = GetStringParam("photo");
            string strFilePath=Server.MapPath(strPath);
            FileInfo f = new FileInfo(strFilePath);

            if (f.Exists)
            {
                //设置图片的格式
                string strPicture= "image/jpg";
                MemoryStream ms = new MemoryStream();

                // Text, document and archive extensions are sent byte for byte; image extensions
                // below are re-encoded through System.Drawing.
                if (f.Extension.Equals(".txt", StringComparison.CurrentCultureIgnoreCase) ||
                    f.Extension.Equals(".htm", StringComparison.CurrentCultureIgnoreCase) ||
                    f.Extension.Equals(".html", StringComparison.CurrentCultureIgnoreCase) ||
                    f.Extension.Equals(".xml", StringComparison.CurrentCultureIgnoreCase) ||
                    f.Extension.Equals(".pdf", StringComparison.CurrentCultureIgnoreCase) ||
                    f.Extension.Equals(".exe", StringComparison.CurrentCultureIgnoreCase) ||
                    f.Extension.Equals(".msi", StringComparison.CurrentCultureIgnoreCase) ||
                    f.Extension.Equals(".zip", StringComparison.CurrentCultureIgnoreCase) ||
                    f.Extension.Equals(".rar", StringComparison.CurrentCultureIgnoreCase))
                {
                    FileStream fs = new FileStream(f.FullName, FileMode.Open);
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, (int)fs.Length);
                    ms.Write(bytes, 0, (int)fs.Length);
                    fs.Close();
                    fs.Dispose();
                    // Defaults to text/plain for .txt, .htm, .html and .xml; the checks below
                    // change it for PDF and for executables and archives.
                    strPicture = "text/plain";

                    //pdf
                    if (f.Extension.Equals(".pdf", StringComparison.CurrentCultureIgnoreCase))
                        strPicture = "application/pdf";
                    else if (f.Extension.Equals(".exe", StringComparison.CurrentCultureIgnoreCase) ||
                             f.Extension.Equals(".msi", StringComparison.CurrentCultureIgnoreCase) ||
                             f.Extension.Equals(".zip", StringComparison.CurrentCultureIgnoreCase) ||
                             f.Extension.Equals(".rar", StringComparison.CurrentCultureIgnoreCase))
                        strPicture = "application/x-msdownload";

                    Response.ClearContent();
                    Response.ContentType = strPicture;
                    Response.BinaryWrite(ms.ToArray());
                    
                    ms.Close();
                    ms.Dispose();
                }
                else if (f.Extension.Equals(".gif", StringComparison.CurrentCultureIgnoreCase) ||
                         f.Extension.Equals(".jpg", StringComparison.CurrentCultureIgnoreCase) ||
                         f.Extension.Equals(".png", StringComparison.CurrentCultureIgnoreCase) ||
                         f.Extension.Equals(".bmp", StringComparison.CurrentCultureIgnoreCase) ||
                         f.Extension.Equals(".ico", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Only .gif and .bmp keep their own format. .jpg, .png and .ico are all
                    // re-saved as JPEG and labelled image/jpg.
                    ImageFormat retFormat= System.Drawing.Imaging.ImageFormat.Jpeg;
                    if (f.Extension.Equals(".gif", StringComparison.CurrentCultureIgnoreCase))
                    {
                        retFormat= System.Drawing.Imaging.ImageFormat.Gif;
                        strPicture="image/gif";
                    }
                    else if (f.Extension.Equals(".bmp", StringComparison.CurrentCultureIgnoreCase))
                    {
                        retFormat= System.Drawing.Imaging.ImageFormat.Bmp;
                        strPicture="image/bmp";
                    }
                       
                    // Image.FromFile keeps the file open until Dispose in the finally block.
                    Image img = Image.FromFile(strFilePath); 
                   
                    //兼容ios8，不使用流的形式
                    try
                    {
                        img.Save(ms, retFormat);

                        Response.ClearContent();
                        Response.ContentType = strPicture;
                        Response.BinaryWrite(ms.ToArray());
                    }
                    catch(Exception e)
                    {
                        // A save failure writes the requested path and the exception message, then
                        // ends the response.
                        Response.Write(strPath);
                        Response.Write(e.Message);
                        Response.End();
                    }
                    finally 
	                { img.Dispose();}
                }
                else
                {
                    // Response.End throws ThreadAbortException, so in this branch and the
                    // missing-file branch the final return is never reached.
                    Response.Write("不支持的文件：" + strPath);
                    Response.End();
                }
            }
            else
            {
                Response.Write("不支持的文件：" + strPath);
                Response.End();
            }
            return null;
        }

        [HttpGet]
        public FileContentResult DownloadMacInfo()
        {
            // The XML holds one mac element whose text is MacList. InnerText escapes any markup
            // characters in it.
            MacInfo myMacInfo = new MacInfo();
            string macInfo = myMacInfo.MacList;

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><macinfo></macinfo>");

            XmlNode Node_product = xmldoc.SelectSingleNode("macinfo");
            XmlNode Node_code = xmldoc.CreateNode(XmlNodeType.Element, "mac", "");
            Node_code.InnerText =myMacInfo.MacList;

            Node_product.AppendChild(Node_code);

            // The bytes use the server's ANSI code page, although the XML declaration says utf-8.
            byte[] macinfobyte = Encoding.Default.GetBytes(xmldoc.OuterXml);
            // The content type and file name make the browser save the XML as machine.key.
            return File(macinfobyte, "text/key", "machine.key");
        }

        #region 自定义实现函数

        //产生验证码
        private string GenerateCheckCode()
        {
            // Builds a 5-character code from cryptographic random numbers and stores it in
            // Session["CheckCode"] for later comparison.
            int number;
            char code;
            string checkCode = string.Empty;
            System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create();
            byte[] buffer = new byte[4];
            for (int i = 0; i < 5; i++)
            {
                random.GetBytes(buffer);
                // Masking with int.MaxValue clears the sign bit, so the modulo results below are
                // never negative.
                number = BitConverter.ToInt32(buffer, 0) & int.MaxValue;
                // Parity picks the kind and limits the range. An even number has an even remainder
                // mod 10, so only 0, 2, 4, 6, 8 appear. An odd number has an odd remainder mod 26,
                // so only B, D, …, Z appear. Example: 1234 gives '4'; 37 gives 37 % 26 = 11, 'L'.
                if (number % 2 == 0)
                    code = (char)('0' + (char)(number % 10));
                else
                    code = (char)('A' + (char)(number % 26));
                checkCode += code.ToString();
            }
            Session["CheckCode"] = checkCode;
            return checkCode;
        }
        
        //创建二维码图片
        private void CreateQRCodeImage(string strUrl, string strImageUrl)
        {
            // strImageUrl is a virtual path to the logo; 6 is passed through to GetQRCodeWithLogo.
            string strQRImage = Server.MapPath(strImageUrl);
            Image image = MvcUpdate.Models.GenerateQRCode.GetQRCodeWithLogo(strUrl, strQRImage, 6);

            MemoryStream ms = new MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
            Response.ClearContent();
            // The QR image is always sent as GIF.
            Response.ContentType = "image/Gif";
            Response.BinaryWrite(ms.ToArray());
        }
        
        //创建验证码图片 需要加引用System.Drawing;
        private void CreateCheckCodeImage(string checkCode)
        {
            // A null or blank code returns without writing anything, so the caller's response
            // stays empty.
            if (checkCode == null || checkCode.Trim() == string.Empty)
                return;
            // About 12.5 pixels per character: 5 characters give ceil(62.5) = 63 pixels wide by 22
            // high.
            Bitmap image = new Bitmap((int)Math.Ceiling((checkCode.Length * 12.5)), 22);
            Graphics g = Graphics.FromImage(image);
            try
            {
                //生成随机生成器
                Random random = new Random();
                //清空图片背景色
                g.Clear(Color.White);
                //画图片的干扰线
                for (int i = 0; i < 25; i++)
                {
                    int x1 = random.Next(image.Width);
                    int x2 = random.Next(image.Width);
                    int y1 = random.Next(image.Height);
                    int y2 = random.Next(image.Height);
                    g.DrawLine(new Pen(Color.Silver), x1, y1, x2, y2);
                }
                Font font = new System.Drawing.Font("Arial", 12, (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic));
                LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, image.Width, image.Height),
                 Color.Blue, Color.DarkRed, 1.2f, true);
                g.DrawString(checkCode, font, brush, 2, 2);
                //画图片的前景干扰点
                for (int i = 0; i < 100; i++)
                {
                    int x = random.Next(image.Width);
                    int y = random.Next(image.Height);
                    // Random.Next() is non-negative, so the top ARGB bit is clear and the noise
                    // pixels have alpha between 0 and 127.
                    image.SetPixel(x, y, Color.FromArgb(random.Next()));
                }
                //画图片的边框线
                g.DrawRectangle(new Pen(Color.Silver), 0, 0, image.Width - 1, image.Height - 1);
                // The picture is finished before encoding; the bitmap and graphics are disposed in
                // finally after the bytes are written.
                MemoryStream ms = new MemoryStream();
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
                Response.ClearContent();
                Response.ContentType = "image/Gif";
                Response.BinaryWrite(ms.ToArray());               
            }
            finally
            {
                g.Dispose();
                image.Dispose();
            }
        }

        //1.由字转码
        private string GetQWCode(string ch)
        {
            // Assumes a double-byte code page such as GB2312. Characters that encode to one byte
            // are returned unchanged.
            byte[] bytes = Encoding.Default.GetBytes(ch);

            if (bytes.Length == 2)
            {
                // Area is the first byte minus 160, position the second minus 160, and code =
                // area*100 + position. Bytes 0xB0,0xA1 give 16*100 + 1 = 1601.
                string strQWCode = ((((int)bytes[0] - 160) * 100) + ((int)bytes[1] - 160)).ToString();
                // Pads an odd-length code with one zero: bytes 0xA1,0xA1 give 101, which becomes
                // "0101".
                if (strQWCode.Length % 2 == 1)
                    return "0"+strQWCode;
                else
                    return strQWCode;
            }
            else
            {
                return ch;
            }
        }

        //2.由码转字
        private string QWCode2String(string qw)
        {
            try
            {
                // Any token int.Parse accepts is converted, plain numbers included.
                int qwInt = int.Parse(qw);
                // Reverses GetQWCode: "0101" parses to 101, giving bytes 1+160 and 1+160.
                byte[] str = { (byte)((qwInt / 100) + 160), (byte)((qwInt % 100) + 160) };

                return Encoding.Default.GetString(str);
            }
            catch
            {
                // Non-numeric tokens come back unchanged, which QW2String uses to detect
                // unconverted text.
                return qw;
            }
        }

        private bool IsNumGroup(string[] Array, int nStart, int nCount)
        {
            // Returns false rather than reading past the end when fewer than nCount items remain.
            if (Array.Length < nStart + nCount)
                return false;

            bool bRet = true;
            for (int index = nStart; index < nStart + nCount; index++)
            {
                if (!IsNum(Array[index]))
                {
                    bRet = false;
                    break;
                }
            }
            return bRet;
        }

        public static bool IsNum(string str)
        {
            // Accepts only ASCII digits; signs, decimal points and other Unicode digits fail.
            for (int index = 0; index < str.Length; index++ )
            {
                if (str[index] >= '0' && str[index] <= '9')
                    continue;

                return false;
            }
            // The empty string fails the check even though the loop never runs.
            return str.Length > 0;
        }

        private int GetIntParam(string strParam)
        {
            // Request[...] searches query string, form, cookies and server variables. Missing or
            // empty values default to 1, and non-numeric text throws FormatException.
            if (Request[strParam] != null && !Request[strParam].Equals(""))
                return int.Parse(Request[strParam]);
            
            return 1;
        }

        private string GetSpell(string str, bool bEnhanced)
        {
            // bOk turns false when any lookup fails; this appends the configuration hint once at
            // the end instead of per character.
            bool bOk = true;
            bool bShow = false;
            
            string out_str="";
            bool bSpace = true;
            int nindex = 0;
            int nLength = 0;
            while(nindex<str.Length)
            {
                nLength = 1;
                // Characters 1–127 are copied through. Code 0 falls to the lookup branch.
                if (str[nindex] > 0 && str[nindex] < 128)
                {
                    // bShow means the last output was a converted spelling, so a space separates
                    // it from the next ASCII character.
                    if (bShow)
                        out_str += " ";
                    out_str += str[nindex];
                    bShow = false;
                    // bSpace records whether the last ASCII character was whitespace or a control
                    // character, which avoids doubling the space before the next spelling.
                    // Example: "a中b" gives "a py b", where py is the looked-up spelling.
                    bSpace = (str[nindex] <= ' ');
                }
                else
                {
                    // In enhanced mode GetOneSpell may consume a multi-character phrase and
                    // reports its length in nLength; otherwise nLength stays 1.
                    string out_show;
                    if(bEnhanced)
                        out_show = GetOneSpell(str.Substring(nindex), out nLength);
                    else
                        out_show = GetOneSpell(str.Substring(nindex, 1), bEnhanced);
                    
                    if (out_show.Length > 0)
                    {
                        if (!bSpace)
                            out_str += " ";

                        out_str += out_show;
                    }
                    else
                    {
                        // An empty spelling means the lookup itself failed, since a successful
                        // lookup with no rows returns the character.
                        bOk = false;
                    }
                    
                    bShow = true;
                    bSpace = false;
                }

                // nLength is at least 1 on every path, so the loop always advances.
                nindex += nLength;
            }

            if (!bOk)
            {
                out_str += "请确认配置项：<add name=\"WebTrade_ACCDB\" connectionString=\"Provider=microsoft.ace.oledb.12.0;Data Source=|DataDirectory|\\SPELL.accdb\" providerName=\"System.Data.OleDb\" />";
            }

            return out_str;
        }

        private string GetOneSpell(string str, bool bEnhanced)
        {
            // GetSpell calls this overload only with bEnhanced false.
            string out_str = "";
            MTInterface myCommon = new MTInterface();
            DataSet ds;
            if (myCommon.GetSpellAccess(str, bEnhanced, out ds))
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    int count=0;                 
                    // Joins every PY1 value: the first plain, the rest in parentheses. Rows "a",
                    // "b", "c" give "a(b,c)".
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        if(count == 1)
                            out_str += "(";
                        else if(count>1)
                            out_str += ",";

                        out_str += dr["PY1"].ToString();

                        count++;
                    }

                    if (count > 1)
                        out_str += ")";
                }
            }
            else
                return string.Empty;

            // A successful lookup with no rows, or only empty values, returns the input itself.
            if (out_str.Length > 0)
                return out_str;
            else
                return str;
        }

        private string GetOneSpell(string str, out int nLength)
        {
            // nLength reports how many characters of str were consumed; it stays 0 until a row
            // matches.
            nLength = 0;

            string out_str = "";
            MTInterface myCommon = new MTInterface();
            DataSet ds;
            // Rows are fetched by the first character only. Longer HZ entries are then matched
            // against the rest of str.
            if (myCommon.GetSpellAccess(str.Substring(0,1), out ds))
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    string temp_str_chinese=string.Empty;
                    string temp_py1=string.Empty;

                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        temp_str_chinese = dr["HZ"].ToString();
                        temp_py1 = dr["PY1"].ToString();

                        // Keeps the longest match; the strict > lets the first row of a given
                        // length win. For str "ABCD" with HZ rows "A", "AB", "ABX", the result is
                        // "AB" with nLength 2.
                        if (temp_str_chinese.Length > nLength)
                        {
                            if (temp_str_chinese.Length == 1)
                            {
                                out_str = temp_py1;
                                nLength = temp_str_chinese.Length;
                            }
                            else
                            {
                                // A multi-character entry counts only when str starts with it;
                                // "ABX" is skipped for "ABCD".
                                if ( str.Length >= temp_str_chinese.Length && str.StartsWith(temp_str_chinese))
                                {
                                    out_str = temp_py1;
                                    nLength = temp_str_chinese.Length;
                                }
                            }
                        }
                    }

                }
            }
            else
            {
                // A failed lookup still consumes one character so GetSpell advances, and the empty
                // result marks the failure.
                nLength = 1;
                return string.Empty;
            }

            if (nLength > 0)
                return out_str;

            // No usable row: the first character is returned unchanged and consumed.
            nLength = 1;
            return str.Substring(0,1);
        }
        
        [ValidateInput(false)]
        private string GetStringParam(string strParam)
        {
            // Never returns null; missing and empty values both give "", so callers can call
            // string methods without null checks.
            if (Request[strParam] != null && !Request[strParam].Equals(""))
                return Request[strParam].ToString();

            return "";
        }
        #endregion
    }
}
