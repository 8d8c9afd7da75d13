/*
 * Sanitises request strings in two steps and reverses one of them. SafeRequest's public wrappers
 * all call Filter, which trims the input, strips script, iframe, frameset and event-handler
 * markup, and empties the whole string when it contains any listed SQL keyword. It then applies a
 * per-type step: a text encoding that swaps punctuation for ML word tokens, a digit strip, a date
 * check or a GUID-character strip. SafeReader turns those ML tokens back into characters, converts
 * between half-width and full-width forms, and reduces HTML to plain text for output.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

namespace Lantero.Common.FilterString
{
    /// <summary>
    /// 安全类
    /// </summary>
    public class SafeRequest
    {
        public SafeRequest() { }
        #region 过滤HTML脚本和SQL脚本
        /// <summary>
        /// 过滤特定字符串
        /// </summary>
        /// <param name="GetStr">要过滤的字符串</param>
        /// <param name="ActionFlag">过滤方式(0=excluded,1=int型,2=时间型,3=Guid型)</param>
        /// <param name="ReplaceHTML">是否进行过滤HTML脚本(0=include,1=excluded)</param>
        /// <param name="ReplaceSQL">是否检测过滤SQL脚本(0=include,1=excluded)</param>
        /// <retutns>返回过滤后的字符</retutns>
        private string Filter(string GetStr, int ActionFlag, int ReplaceHTML, int ReplaceSQL)
        {

            // Null and empty both return an empty string, so no later step has to handle null; a
            // value of only spaces passes here and the Trim below reduces it to empty.
            if (GetStr == "" || GetStr == null)
                return "";

            GetStr = GetStr.Trim();
            //过滤HTML
            if (ReplaceHTML == 1)
            {
                // HTML stripping runs before the SQL check, so keywords that sat inside a removed
                // script block no longer count.
                GetStr = FilterHTML(GetStr);
            }
            //过滤SQL
            if (ReplaceSQL == 1)
            {
                // A keyword hit empties the whole value rather than removing the word; see
                // FilterSQL.
                GetStr = FilterSQL(GetStr);
            }
            Regex reg;
            //过滤其他
            switch (ActionFlag)
            {

                //字符串
                case 0:

                    // Case 0 encodes text: each listed symbol becomes an ML word token that
                    // SafeReader.ConvertStr and ConverString turn back. The double dash is
                    // replaced before the single one, so "a--b" becomes "aML双横线b" rather than two
                    // ML减号 tokens. No token contains a replaced symbol, so a later Replace never
                    // rewrites an earlier token. Example: "5%(x)" becomes "5ML百分号ML左括号xML右括号".
                    GetStr = GetStr.Replace("//", "ML双斜杆");
                    GetStr = GetStr.Replace("--", "ML双横线");
                    GetStr = GetStr.Replace("_", "ML下横线");
                    GetStr = GetStr.Replace("'", "ML引号");
                    GetStr = GetStr.Replace("&", "ML或者");
                    GetStr = GetStr.Replace("<", "ML小于");
                    GetStr = GetStr.Replace(">", "ML大于");
                    GetStr = GetStr.Replace("?", "ML问号");
                    GetStr = GetStr.Replace("%", "ML百分号");
                    GetStr = GetStr.Replace(",", "ML逗号");
                    GetStr = GetStr.Replace(";", "ML分号");
                    GetStr = GetStr.Replace("(", "ML左括号");
                    GetStr = GetStr.Replace(")", "ML右括号");
                    GetStr = GetStr.Replace("`", "ML引号2");
                    GetStr = GetStr.Replace("~", "ML波浪号");
                    GetStr = GetStr.Replace("!", "ML叹号");
                    GetStr = GetStr.Replace("@", "ML邮箱号");
                    GetStr = GetStr.Replace("#", "ML井号");
                    GetStr = GetStr.Replace("$", "ML美元号");
                    GetStr = GetStr.Replace("^", "ML上键号");
                    GetStr = GetStr.Replace("*", "ML米字号");
                    GetStr = GetStr.Replace("{", "ML左大括号");
                    GetStr = GetStr.Replace("}", "ML右大括号");
                    GetStr = GetStr.Replace("[", "ML左方括号");
                    GetStr = GetStr.Replace("]", "ML右方括号");
                    GetStr = GetStr.Replace("|", "ML竖直号");
                    GetStr = GetStr.Replace("+", "ML加号");
                    GetStr = GetStr.Replace("=", "ML等于号");
                    GetStr = GetStr.Replace("-", "ML减号");
                    GetStr = GetStr.Replace(":", "ML冒号");
                    GetStr = GetStr.Replace("'", "单引号");

                    break;

                //字母数字过滤
                case 10:
                    // Flag 10 keeps only ASCII letters and digits, so "ab-12 c" becomes "ab12c".
                    reg = new Regex(@"[^0-9a-zA-Z]");
                    GetStr = reg.Replace(GetStr, "");
                    break;

                //int类型
                case 1:
                    // Flag 1 delegates to the private FilterInt, which keeps digits and dots only.
                    GetStr = this.FilterInt(GetStr);
                    break;

                //datetime类型
                case 2:
                    try
                    {
                        // Flag 2 only validates. A value DateTime.Parse accepts under the current
                        // culture is returned unchanged, and anything it rejects becomes an empty
                        // string.
                        DateTime.Parse(GetStr);
                    }
                    catch (Exception)
                    {
                        GetStr = "";
                    }
                    break;

                //其他
                case 3:
                    // Flag 3 keeps ASCII letters, digits, braces and hyphens, so a braced value
                    // such as "{ab12-cd34}" survives intact while spaces and quotes are dropped.
                    reg = new Regex(@"[^0-9\{\-\}a-zA-Z]");
                    GetStr = reg.Replace(GetStr, "");
                    break;
                default:
                    // Any other flag yields an empty string.
                    GetStr = "";
                    break;
            }
            return GetStr;
        }
        /// <summary>
        /// 替换HTML脚本
        /// </summary>
        /// <param name="GetHtml">内容</param>
        /// <returns></returns>
        private string FilterHTML(string GetHtml)
        {
            //验证SCRIPT 标签
            Regex regOfScript = new Regex(@"<script[\s\S]+</script *>", RegexOptions.IgnoreCase);

            //href script 替换
            Regex regOfOnError = new Regex(@" href *= *[\s\S]*script *:", RegexOptions.IgnoreCase);

            //其他ON事件替换
            Regex regOfOnEvent = new Regex(@" on[\s\S]*=", RegexOptions.IgnoreCase);

            //iframe替换
            Regex regOfIframe = new Regex(@"<iframe[\s\S]+</iframe *>", RegexOptions.IgnoreCase);

            //frameset 替换
            Regex regOfFrameSet = new Regex(@"<frameset[\s\S]+</frameset *>", RegexOptions.IgnoreCase);

            // Script blocks go first and the match is greedy. With two blocks, everything from the
            // first <script to the last </script> is removed, including the text between them.
            GetHtml = regOfScript.Replace(GetHtml, "");
            // Removes from a space-preceded href= through the last "script:" in the string; '
            // href="javascript:go()"' is left as 'go()"'.
            GetHtml = regOfOnError.Replace(GetHtml, "");
            // Greedy again: the match runs from the first " on" to the last '=' in the string, and
            // that whole span becomes one " _disibledevent=". For example, ' onclick=a' becomes '
            // _disibledevent=a'.
            GetHtml = regOfOnEvent.Replace(GetHtml, " _disibledevent=");
            // iframe and frameset blocks are removed with the same greedy first-to-last span as
            // script blocks.
            GetHtml = regOfIframe.Replace(GetHtml, "");
            GetHtml = regOfFrameSet.Replace(GetHtml, "");
            return GetHtml;
        }
        /// <summary>
        /// 过滤SQL脚本
        /// </summary>
        /// <param name="GetSQL">内容</param>
        /// <returns></returns>
        private string FilterSQL(string GetSQL)
        {
            // Matching uses a lower-cased copy so "SELECT" and "Select" are both caught, but an
            // input with no hits is returned in its original case.
            string lowerSQL = GetSQL.ToLower();
            string CheckString = "exec|declare|xp_cmdshell|/add|net user|select|count|asc|char|mid|insert|delete|drop|truncate|from";

            // Splitting on '|' gives 15 keywords.
            string[] SplitString = CheckString.Split("|".ToCharArray());

            for (int i = 0; i < SplitString.Length; i++)
            {
                // This is a plain substring search, not a whole-word one: "Account" contains
                // "count", so it comes back empty.
                if (lowerSQL.IndexOf(SplitString[i].ToString()) > -1)
                {
                    // One hit is enough; the loop stops at the first keyword found.
                    GetSQL = "";
                    break;
                }
            }
            return GetSQL;
        }
        /// <summary>
        /// 过滤整数型
        /// </summary>
        /// <param name="GetInt"></param>
        /// <returns></returns>
        private string FilterInt(string GetInt)
        {
            // Keeps digits and every dot: "12.5kg" becomes "12.5" and "1.2.3" stays as it is.
            Regex reg = new Regex(@"[^0-9.]");
            return reg.Replace(GetInt, "");
        }
        /// <summary>
        /// 过滤整数型外加需要保留的字符
        /// </summary>
        /// <param name="RegString">原字符串</param>
        /// <param name="OtherReplaceString">需要保留的字符串</param>
        /// <returns></returns>
        public static string FilterInt(string RegString, string OtherReplaceString)
        {
            // OtherReplaceString is placed inside the character class unescaped, so it must be
            // valid there. Passing ".," gives [^0-9.,] and turns "1,234.5 kg" into "1,234.5".
            Regex reg = new Regex(string.Format(@"[^0-9{0}]", OtherReplaceString));
            return reg.Replace(RegString, "");
        }
        /// <summary>
        /// 过滤Guid
        /// </summary>
        /// <param name="GUID"></param>
        /// <returns></returns>
        public static string FilterGUID(string GUID)
        {
            // Unlike Filter's flag 3, this drops braces: "{ab12-cd34}" becomes "ab12-cd34".
            Regex reg = new Regex(@"[^a-zA-Z0-9\-]");
            return reg.Replace(GUID, "");
        }
        /// <summary>
        /// 关键字过滤
        /// </summary>
        /// <param name="GetStr"></param>
        /// <returns></returns>
        public string SafeRequestFilterStr(string GetStr)
        {
            // Text path: HTML strip, SQL keyword check, then ML token encoding.
            return Filter(GetStr, 0, 1, 1);
        }
        /// <summary>
        /// 过滤int关键字
        /// </summary>
        /// <param name="GetInt"></param>
        /// <returns></returns>
        public string SafeRequestFilterInt(string GetInt)
        {
            // Number path: after the HTML and SQL steps, only digits and dots remain.
            return Filter(GetInt, 1, 1, 1);
        }
        /// <summary>
        /// 过滤时间
        /// </summary>
        /// <param name="GetTime"></param>
        /// <returns></returns>
        public string SafeRequestFilterTime(string GetTime)
        {
            // Date path: the trimmed value comes back unchanged or empty.
            return Filter(GetTime, 2, 1, 1);
        }
        /// <summary>
        /// 过滤Guid
        /// </summary>
        /// <param name="GetStr"></param>
        /// <returns></returns>
        public string SafeRequestFilterOther(string GetStr)
        {
            // GUID-character path, braces kept.
            return Filter(GetStr, 3, 1, 1);
        }
        #endregion
    }
    public class SafeReader
    {
        public SafeReader() { }
        #region 解码数字类型
        /// <summary>
        /// 解码导入Excel 文件名
        /// </summary>
        /// <param name="GetConvertStr"></param>
        /// <returns></returns>
        public string ConvertStr(string GetConvertStr)
        {
            // Reverses Filter's case 0 token by token. Each Replace scans the whole string, so a
            // token typed literally in the input is decoded too.
            GetConvertStr = GetConvertStr.Replace("ML双斜杆", "//");
            GetConvertStr = GetConvertStr.Replace("ML双横线", "--");
            GetConvertStr = GetConvertStr.Replace("ML下横线", "_");
            // ML引号 is a prefix of ML引号2, so the longer token must be decoded first; in the other
            // order "ML引号2" would come out as "'2".
            GetConvertStr = GetConvertStr.Replace("ML引号2", "`");
            GetConvertStr = GetConvertStr.Replace("ML引号", "'");
            // This method also maps ML空格 and ML大空格 to a space and U+3000. Filter's case 0 does not
            // emit these tokens, and ConverString does not decode them.
            GetConvertStr = GetConvertStr.Replace("ML空格", " ");
            GetConvertStr = GetConvertStr.Replace("ML大空格", "\u3000");
            GetConvertStr = GetConvertStr.Replace("ML或者", "&");
            GetConvertStr = GetConvertStr.Replace("ML小于", "<");
            GetConvertStr = GetConvertStr.Replace("ML大于", ">");
            GetConvertStr = GetConvertStr.Replace("ML问号", "?");
            GetConvertStr = GetConvertStr.Replace("ML百分号", "%");
            GetConvertStr = GetConvertStr.Replace("ML逗号", ",");
            GetConvertStr = GetConvertStr.Replace("ML分号", ";");
            GetConvertStr = GetConvertStr.Replace("ML冒号", ":");
            GetConvertStr = GetConvertStr.Replace("ML左括号", "(");
            GetConvertStr = GetConvertStr.Replace("ML右括号", ")");
            GetConvertStr = GetConvertStr.Replace("ML波浪号", "~");
            GetConvertStr = GetConvertStr.Replace("ML叹号", "!");
            GetConvertStr = GetConvertStr.Replace("ML邮箱号", "@");
            GetConvertStr = GetConvertStr.Replace("ML井号", "#");
            GetConvertStr = GetConvertStr.Replace("ML美元号", "$");
            GetConvertStr = GetConvertStr.Replace("ML上键号", "^");
            GetConvertStr = GetConvertStr.Replace("ML米字号", "*");
            GetConvertStr = GetConvertStr.Replace("ML左大括号", "{");
            GetConvertStr = GetConvertStr.Replace("ML右大括号", "}");
            GetConvertStr = GetConvertStr.Replace("ML左方括号", "[");
            GetConvertStr = GetConvertStr.Replace("ML右方括号", "]");
            GetConvertStr = GetConvertStr.Replace("ML竖直号", "|");
            GetConvertStr = GetConvertStr.Replace("ML加号", "+");
            GetConvertStr = GetConvertStr.Replace("ML减号", "-");
            GetConvertStr = GetConvertStr.Replace("ML等于号", "=");
            GetConvertStr = GetConvertStr.Replace("ML单引号", "'");
            return GetConvertStr;
        }
        /// <summary>
        /// TEXT 解码
        /// </summary>
        /// <param name="GetConvertStr"></param>
        /// <returns></returns>
        public static string ConverString(string GetConvertStr)
        {
            // Same mapping as ConvertStr without the two space tokens. ML引号2 must again be decoded
            // before ML引号.
            GetConvertStr = GetConvertStr.Replace("ML双斜杆", "//");
            GetConvertStr = GetConvertStr.Replace("ML双横线", "--");
            GetConvertStr = GetConvertStr.Replace("ML下横线", "_");
            GetConvertStr = GetConvertStr.Replace("ML引号2", "`");
            GetConvertStr = GetConvertStr.Replace("ML引号", "'");
            GetConvertStr = GetConvertStr.Replace("ML或者", "&");
            GetConvertStr = GetConvertStr.Replace("ML小于", "<");
            GetConvertStr = GetConvertStr.Replace("ML大于", ">");
            GetConvertStr = GetConvertStr.Replace("ML问号", "?");
            GetConvertStr = GetConvertStr.Replace("ML百分号", "%");
            GetConvertStr = GetConvertStr.Replace("ML逗号", ",");
            GetConvertStr = GetConvertStr.Replace("ML分号", ";");
            GetConvertStr = GetConvertStr.Replace("ML冒号", ":");
            GetConvertStr = GetConvertStr.Replace("ML左括号", "(");
            GetConvertStr = GetConvertStr.Replace("ML右括号", ")");
            GetConvertStr = GetConvertStr.Replace("ML波浪号", "~");
            GetConvertStr = GetConvertStr.Replace("ML叹号", "!");
            GetConvertStr = GetConvertStr.Replace("ML邮箱号", "@");
            GetConvertStr = GetConvertStr.Replace("ML井号", "#");
            GetConvertStr = GetConvertStr.Replace("ML美元号", "$");
            GetConvertStr = GetConvertStr.Replace("ML上键号", "^");
            GetConvertStr = GetConvertStr.Replace("ML米字号", "*");
            GetConvertStr = GetConvertStr.Replace("ML左大括号", "{");
            GetConvertStr = GetConvertStr.Replace("ML右大括号", "}");
            GetConvertStr = GetConvertStr.Replace("ML左方括号", "[");
            GetConvertStr = GetConvertStr.Replace("ML右方括号", "]");
            GetConvertStr = GetConvertStr.Replace("ML竖直号", "|");
            GetConvertStr = GetConvertStr.Replace("ML加号", "+");
            GetConvertStr = GetConvertStr.Replace("ML减号", "-");
            GetConvertStr = GetConvertStr.Replace("ML等于号", "=");
            GetConvertStr = GetConvertStr.Replace("ML单引号", "'");
            return GetConvertStr;
        }
        /// <summary>
        /// 如果查询的整形字段(0=field1) NULL为0
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string IsNullThenReturnZero(string str)
        {
            // Only null and the empty string become "0"; whitespace such as " " is returned
            // unchanged.
            if (str == null)
                return "0";
            else if (("").Equals(str))
                return "0";
            else
                return str;
        }
        #endregion
        #region 转换全角和半角格式
        /// <summary>
        /// 转全角的函数(SBC case)
        /// </summary>
        /// <param name="input">任意字符串</param>
        /// <returns>全角字符串</returns>
        ///<remarks>
        ///全角空格为12288，半角空格为32
        ///其他字符半角(33-126)与全角(65281-65374)的对应关系是：均相差65248
        ///</remarks>
        public static String ToSBC(String input)
        {
            //半角转全角：
            char[] c = input.ToCharArray();
            // Example: 'A' (65) becomes 65313, the full-width Ａ. Characters outside 32–126, such
            // as CJK text, pass through unchanged.
            for (int i = 0; i < c.Length; i++)
            {
                // The space is mapped on its own because 32 + 65248 is not the ideographic space
                // 12288.
                if (c[i] == 32)
                {
                    c[i] = (char)12288;
                    continue;
                }
                if (c[i] < 127 && c[i] > 32)
                    c[i] = (char)(c[i] + 65248);
            }
            return new String(c);
        }
        /// <summary>
        /// 转半角的函数(DBC case)
        /// </summary>
        /// <param name="input">任意字符串</param>
        /// <returns>半角字符串</returns>
        ///<remarks>
        ///全角空格为12288，半角空格为32
        ///其他字符半角(33-126)与全角(65281-65374)的对应关系是：均相差65248
        ///</remarks>
        public static String ToDBC(String input)
        {

            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                // This is the inverse of ToSBC. U+3000 becomes a space, and 65281–65374 drop by
                // 65248, so 'Ａ' (65313) becomes 'A'; other characters are left as they are.
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                    continue;
                }
                if (c[i] > 65280 && c[i] < 65375)
                    c[i] = (char)(c[i] - 65248);
            }
            return new String(c);
        }
        #endregion
        #region 网页HTML样式 输出模式
        /// <summary>
        /// 文本输出格式化 去除HTML标签
        /// </summary>
        /// <param name="text"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static string InputText(string text, int maxLength)
        {
            // Trim text and make sure not too long
            text = text.Trim();
            // Input must not be null, because Trim runs before this check.
            if (String.IsNullOrEmpty(text))
                return String.Empty;
            // Truncation happens before tags are removed, so maxLength counts raw markup and the
            // result is often shorter. The later quote doubling can make it longer again.
            if (text.Length > maxLength)
                text = text.Substring(0, maxLength);

            // Consolidate multiple spaces
            text = Regex.Replace(text, @"[\s]{2,}", " ");

            // Replace line breaks with space
            // because browsers inserts space
            text = Regex.Replace(text, @"(<[b|B][r|R]/*>)+|(<[p|P](.|\n)*?>)", "\n");

            // Decode html spaces
            text = Regex.Replace(text, @"(\s*&[n|N][b|B][s|S][p|P];\s*)+", " ");

            // Remove html tags
            text = Regex.Replace(text, @"<(.|\n)*?>", String.Empty);
            // Single quotes should be escaped
            text = text.Replace("'", "''");

            // Example: "O'Neil<br>x" becomes "O''Neil\nx", with the br tag turned into a newline
            // and the quote doubled.
            return text;
        }
        #endregion
    }
}
