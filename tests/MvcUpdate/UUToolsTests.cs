/*
 * Drives the site's UUTools actions over HTTP and checks the text each one returns. It covers
 * escape decoding and encoding, Base64 and area codes, simplified and traditional conversion,
 * hashes and the number tools, and it tests which actions refuse raw markup. Each test posts form
 * fields with Site's Post helper and reads the reply with Text.
 */
using System;
using System.Net;
using System.Text;
using Xunit;
using static Tests.Site;

namespace Tests.MvcUpdate
{
    // The text and number tools, by HTTP on the running site.
    public class UUToolsTests
    {
        /// <summary>
        /// The index page must hold a form that posts to each tool; two of the action paths are
        /// checked.
        /// </summary>
        [Fact]
        public void IndexShowsTheTools()
        {
            string page = Get("");
            Assert.Contains("action=\"/UUTools/Unicode2String\"", page);
            Assert.Contains("action=\"/UUTools/ExpX\"", page);
        }

        [Fact]
        public void UnicodeEscapesDecode_ScriptEncoderToo()
        {
            Assert.Equal("中国中", Text(Post("UUTools/Unicode2String", "input", Typed("\\u4e2d%E5%9B%BD&#20013;"))));
            Assert.Equal("中", Text(Post("UUTools/Unicode2String", "input", Typed("0xe4b8ad")))); // hex bytes, UTF-8
            // Script-encoded input, which starts with the same #@~^ marker that type 4 output
            // starts with below, is decoded as well.
            Assert.Equal("MsgBox \"Hello\"", Text(Post("UUTools/Unicode2String", "input", Typed("#@~^DgAAAA==\\ko$K6,JC\x7fV^GJqAQAAA==^#~@"))));
            // These percent bytes are the code page 936 form that type 3 produces below, and they
            // must decode back to the two characters.
            Assert.Equal("中文", Text(Post("UUTools/Unicode2String", "input", Typed("%D6%D0%CE%C4")))); // String2Unicode type 3's form
            // Empty input gives an empty body rather than an error.
            Assert.Equal("", Text(Post("UUTools/Unicode2String", "input", Typed(""))));
            // The decimal entity becomes U+012C, while the hex entity is kept in the output
            // exactly as typed.
            Assert.Equal("\u012c&#x4;", Text(Post("UUTools/Unicode2String", "input", Typed("&#300;&#x4;")))); // no number for two hex digits
        }

        [Fact]
        public void TextEncodesByType_AnyOtherTypeIsTheScriptEncoder()
        {
            Assert.Equal("\\u4e2d\\u56fd", Text(Post("UUTools/String2Unicode", "input", Typed("中国"), "type", "1")));
            Assert.Equal("%e4%b8%ad%e5%9b%bd", Text(Post("UUTools/String2Unicode", "input", Typed("中国"), "type", "2")));
            // A character above U+FFFF becomes its surrogate pair in type 1 and four UTF-8 bytes
            // in type 2.
            Assert.Equal("\\ud83d\\ude00", Text(Post("UUTools/String2Unicode", "input", Typed("\U0001F600"), "type", "1"))); // outside the basic plane
            Assert.Equal("%f0%9f%98%80", Text(Post("UUTools/String2Unicode", "input", Typed("\U0001F600"), "type", "2")));
            Assert.Equal("%d6%d0%b9%fa", Text(Post("UUTools/String2Unicode", "input", Typed("中国"), "type", "3")));
            // Type 4 output is not compared literally. It is checked by its marker and a plus
            // sign, then round-tripped through Unicode2String.
            string encoded = Text(Post("UUTools/String2Unicode", "input", Typed("Response.Write(\"Hello, world\")"), "type", "4"));
            Assert.StartsWith("#@~^", encoded);
            Assert.Contains("+", encoded);
            Assert.Equal("Response.Write(\"Hello, world\")", Text(Post("UUTools/Unicode2String", "input", Typed(encoded))));
        }

        [Fact]
        public void Base64AndAreaCodes()
        {
            // The expected Base64 is computed locally from code page 936 bytes, so the action must
            // encode with that page and keep the + and = of the input.
            string b64 = Text(Post("UUTools/String2Base64", "input", Typed("a+b=c 中文")));
            Assert.Equal(Convert.ToBase64String(Encoding.GetEncoding(936).GetBytes("a+b=c 中文")), b64);
            // Decoding must accept the Base64 with its = padding stripped.
            Assert.Equal("a+b=c 中文", Text(Post("UUTools/Base642String", "input", b64.TrimEnd('='))));
            // Input that is not Base64 returns the fixed message as the body, not an error status.
            Assert.Equal("无效的BASE64串", Text(Post("UUTools/Base642String", "input", "!!")));
            // 中 becomes area and position code 5448, and the ASCII letter passes through after a
            // space. QW2String reverses this.
            Assert.Equal("5448 A", Text(Post("UUTools/String2QW", "input", Typed("中A"))));
            Assert.Equal("中A", Text(Post("UUTools/QW2String", "input", Typed("5448 A"))));
        }

        [Fact]
        public void SimplifiedAndTraditional()
        {
            Assert.Equal("中國愛", Text(Post("UUTools/J2F", "input", Typed("中国爱"), "type", "1")));
            Assert.Equal("中国爱", Text(Post("UUTools/F2J", "input", Typed("中國愛"), "type", "1")));
        }

        [Fact]
        public void HashesOneItemALine()
        {
            // Each CRLF-separated line is hashed on its own as uppercase hex, and each hash is
            // followed by CRLF. These are the standard MD5 values of abc and 123456.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72\r\nE10ADC3949BA59ABBE56E057F20F883E\r\n", Text(Post("UUTools/String2Md5", "input", Typed("abc\r\n123456"))));
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D\r\n", Text(Post("UUTools/String2Sha1", "input", Typed("abc"))));
        }

        [Fact]
        public void NumbersSumsTwentyFourPointsAndExpansions()
        {
            // Numbers are pulled out of surrounding letters and tags, joined with + and summed to
            // two decimals: 1+2.5+3 gives 6.50.
            Assert.Equal("1+2.5+3=6.50", Text(Post("UUTools/NumAdd", "input", Typed("a1 b2.5 <c>3</c>"))));
            Assert.Equal("文本中没找到数字！", Text(Post("UUTools/NumAdd", "input", Typed(""))));
            // In v1.2.3 the parts 1.2 and 3 are taken as two numbers, and the dot after end is not
            // a number, so the sum is 4.20.
            Assert.Equal("1.2+3=4.20", Text(Post("UUTools/NumAdd", "input", Typed("v1.2.3 end."))));
            // Dot24 takes one number per line. The output must include a tab-separated product
            // reaching 24, and its last line must be 5.
            string dots = Text(Post("UUTools/Dot24", "input", Typed("1\r\n2\r\n3\r\n4\r\n5")));
            Assert.Contains("4*3*2*1\t=24", dots);
            Assert.EndsWith("5\r\n", dots);
            // The coefficients 4, 6, 4, 1 are the binomial row for power 4 without its leading 1.
            Assert.Equal("4x^3+6x^2+4x+1", Text(Post("UUTools/ExpX", "size", "4")));
            // IPApi replies with JSON naming the address the request came from.
            Assert.Contains("\"ip\":\"127.0.0.1\"", Get("UUTools/IPApi"));
        }

        [Fact]
        public void MarkupIsRefusedWhereTheActionValidatesInput()
        {
            // Raw markup makes String2Md5 fail with status 500, which WebClient raises as
            // WebException. Unicode2String echoes the same markup back.
            var e = Assert.Throws<WebException>(() => Post("UUTools/String2Md5", "input", "<b>x</b>")); // posted as is, not as the page does
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)e.Response).StatusCode);
            Assert.Equal("<b>x</b>", Text(Post("UUTools/Unicode2String", "input", "<b>x</b>")));
        }

    }
}
