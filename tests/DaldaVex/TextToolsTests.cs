/*
 * Checks the text helpers against fixed inputs. It covers tag stripping, word splitting and
 * character classes, and spelling lookup and homophone search, which work through database tables.
 * It also covers a two-text comparison rendered as HTML, wiki parsing and rendering, small string
 * and file helpers, and the menu script writer. The spelling and GUID tests open a connection from
 * Db.ConnectionString and hand it to the code under test. The menu test attaches a request context
 * so that the written script lands in a StringWriter.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using System.Web;
using System.Web.UI;
using DaldaVex.Common;
using DaldaVex.Common.Wiki;
using Xunit;

namespace Tests.DaldaVex
{
    public class TextToolsTests
    {
        [Fact]
        public void WordsTagsAndCharacterTypes()
        {
            Assert.Equal("中x中", TextBase.DelHtmlTag("<b>中</b>x\\u4e2d"));
            // Entities and percent signs are left as written; only the tags go.
            Assert.Equal("A &lt; B, 50% off", TextBase.DelHtmlTag("<b>A</b> &lt; B, 50% off"));
            // The tags are stripped and the two Chinese words are joined without the space, while
            // the space before the Latin word stays.
            Assert.Equal("中国人民 hello", TextBase.GetAbbrContext("<p>中国 人民 hello</p>"));
            Assert.Equal("ab cd", TextBase.GetAbbrContext("ab, cd.")); // no trailing punctuation as a word
            Assert.Equal(TextBase.enumCharType.enumChinese, TextBase.GetCharType('中'));
            Assert.Equal(TextBase.enumCharType.enumNumeric, TextBase.GetCharType('1'));
            string text = "中国 hello,world", words = "";
            int pos = 0, count;
            // GetNextWord moves pos to the start of the next word and reports its length in count,
            // and the caller steps pos past it. Each Chinese character is its own word, and the
            // space and comma are skipped.
            while (TextBase.GetNextWord(text, ref pos, out count)) { words += "[" + text.Substring(pos, count) + "]"; pos += count; }
            Assert.Equal("[中][国][hello][world]", words);
        }

        [Fact]
        public void SpellingSearchFindsHomophonesThroughTheDatabase()
        {
            using (var conn = new SqlConnection(Db.ConnectionString))
            {
                conn.Open();
                string spell;
                // GetSpell looks the character up through the open connection. For X it returns
                // false and gives the input back as the spelling.
                Assert.True(TextBase.GetSpell("钟", out spell, conn));
                Assert.Equal("zhong", spell);
                Assert.False(TextBase.GetSpell("X", out spell, conn));
                Assert.Equal("X", spell);

                var cell = new SpellCell("中国", conn);
                // CompareStep with zhong at 3 does not match and guo at 4 does; afterwards
                // RecStartPosition reads 3.
                Assert.False(cell.CompareStep("zhong", 3));
                Assert.True(cell.CompareStep("guo", 4));
                Assert.Equal(3, cell.RecStartPosition);

                ITextFind find = new TextFind(conn);
                // The | separates alternatives. Matching goes by spelling, so 雪洗 is found
                // alongside 学习 and 拼音, three hits in all.
                find.SetPattern("学习|拼音");
                string text = "我们雪洗汉语, 也学习, 拼音的人民";
                Assert.Equal(3, find.Find(text));
                int start, length;
                Assert.True(find.GetPosition(1, out start, out length));
                // Hits count from zero. Hit 1, 学习, starts at index 9: 我0 们1 雪2 洗3 汉4 语5 ,6 space7
                // 也8.
                Assert.Equal(9, start);
                // MakeStrike wraps each hit, the homophone included, in strike tags.
                Assert.Equal("我们<strike>雪洗</strike>汉语, 也<strike>学习</strike>, <strike>拼音</strike>的人民", find.MakeStrike(text));

                ITextFind words = new TextFind(conn);
                words.SetPattern(); // wk_senseword
                int from = 0, n;
                // With the word table, Find scans from the given index and moves it to the first
                // hit: 人民 at index 16, length 2. Starting at 17, inside that word, it finds
                // nothing.
                Assert.True(words.Find(text, ref from, out n));
                Assert.Equal(16, from);
                Assert.Equal(2, n);
                from = 17;
                Assert.False(words.Find(text, ref from, out n));
            }
        }

        [Fact]
        public void TextCompareMarksRemovedAndAddedText()
        {
            string html;
            // The red struck-through span holds text found only in the first string, and the green
            // bold span text found only in the second.
            Assert.Equal(66, new TextCompare().GetCompareResult("今天天气很好", "今天天气不好", out html));
            Assert.Equal("今天天气<font style=\"TEXT-DECORATION: line-through\" color =red>很好</font><font color =\"#00ff00\"><b>不好</b></font>", html);
            Assert.Equal(50, new TextCompare().GetSimulateRate("abcdef", "abcxef"));
        }

        [Fact]
        public void WikiRendersSectionsAndRewritesOne()
        {
            // Three headings, the middle one a level deeper, follow an untitled intro, and
            // SegCount reports 3.
            var wiki = new WikiData("intro\r\n==A==\r\ntext a\r\n===B===\r\ntext b\r\n==C==\r\ntext c");
            Assert.Equal(3, wiki.SegCount);
            Assert.Equal("intro\r\n==A==\r\ntext a\r\n===B===\r\ntext b\r\n==C==\r\ntext c\r\n", wiki.WikiText); // each section ends its line
            Assert.Contains("<li><a href=#QQA=>1.A</a></li>", wiki.HtmlData);
            Assert.Contains("<UL><LI><a name='QQA='></a>A</LI></UL>text a", wiki.HtmlDataforHep);
            // Edit links carry the section index; B, the second heading, gets Section=2.
            Assert.Contains("href=WikiEdit.aspx?Location=%3a&PointId=0&Section=2>B</a>", wiki.HtmlDataWithEdit);
            // ReplaceSegText(1) swaps out section A, its heading and body up to the B heading, and
            // returns the whole text with B and C unchanged.
            Assert.Equal("intro\r\n==A2==\r\nnew a\r\n===B===\r\ntext b\r\n==C==\r\ntext c\r\n", wiki.ReplaceSegText(1, "==A2==\r\nnew a"));

            Assert.Contains("<LI><a name='QQA='></a>A</LI>", new WikiData("==A==").HtmlDataforHep); // a heading at the very end
            // The input is one heading and one line mixing author markup, a javascript: link, an
            // http link and an image whose title holds attribute-like text.
            string page = new WikiData("==<b>T</b>==\r\n<i>x</i> [javascript:go()!click] [http://a.example/?q=1!ok] [[Image:a.png!t onerror=y]]").HtmlDataforHep;
            Assert.Contains("&lt;b&gt;T&lt;/b&gt;</LI></UL>&lt;i&gt;x&lt;/i&gt; ", page); // the author's markup shows as text
            // The javascript: target is not turned into an href. The http link becomes an anchor,
            // and the image title stays inside quotes.
            Assert.DoesNotContain("href=\"javascript:", page);
            Assert.Contains("<a href=\"http://a.example/?q=1\" target=_black>ok</a>", page);
            Assert.Contains("<image title=\"t onerror=y\" src=\"../File/a.png\">", page);
        }

        [Fact]
        public void SmallHelpers()
        {
            Assert.Equal("Microsoft Excel工作表", CommonFunction.GetDocTypeDesc(CommonFunction.GetDocType("xls")));
            // 2048000 bytes / 1048576 = 1.953…, shown with two decimals as 1.95M.
            Assert.Equal("1.95M", CommonFunction.GetSizeDesc("2048000"));
            // A Base64 round trip of mixed Chinese and Latin text returns it unchanged.
            Assert.Equal("中A", CommonFunction.Base642String(CommonFunction.String2Base64("中A")));
            string path, name, ext;
            // The path comes back without its trailing separator and the extension without its
            // dot.
            Assert.True(CommonFunction.SplitFileName("c:\\x\\y.doc", out path, out name, out ext));
            Assert.Equal(new[] { "c:\\x", "y", "doc" }, new[] { path, name, ext });
            // The union keeps the first list's order and drops the repeated 3.
            Assert.Equal("1,2,3,4", global::DaldaVex.Common.StringBuilder.CombineCollection("1,2,3", "3,4"));
            // With ';' as separator, a,b is one item: {a,b; b} ∪ {b; c} gives a,b;b;c.
            Assert.Equal("a,b;b;c", global::DaldaVex.Common.StringBuilder.CombineCollection("a,b;b", "b;c", ';'));
            // The intersection follows the first list's order: 2, then 3.
            Assert.Equal("2,3", global::DaldaVex.Common.StringBuilder.GetInterCollection("1,2,3", "3,2,5"));
            using (var conn = new SqlConnection(Db.ConnectionString))
            {
                conn.Open();
                // CreateGUID goes through the connection, and each call yields a new GUID that
                // parses.
                Assert.True(Guid.TryParse(CommonFunction.CreateGUID(conn), out _));
                Assert.NotEqual(CommonFunction.CreateGUID(conn), CommonFunction.CreateGUID(conn));
            }
        }

        [Fact]
        public void MenuBuilderWritesTheMenuScriptToThePage()
        {
            // Db.Request sets HttpContext.Current and returns the StringWriter its response writes
            // into.
            var output = Db.Request();
            var page = new Page();
            // the page as the site hands it a request (Mono's Page fields)
            typeof(Page).GetField("_context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, HttpContext.Current);
            // The page's response field is filled too, so MenuBuilder's writes reach the current
            // response.
            typeof(Page).GetField("_response", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, HttpContext.Current.Response);
            var menu = new MenuBuilder(page);
            // The calls go script begin, menu begin, items, menu end with its name, and script
            // end. The first menu's items are written into menu0.
            menu.JavaBegin();
            menu.MenuBegin();
            menu.MenuAdd("Home", "/", "home.gif");
            menu.MenuEnd("Main");
            menu.JavaEnd();
            // Flushing moves the buffered response into the StringWriter before it is read.
            HttpContext.Current.Response.Flush();
            string script = output.ToString();
            Assert.Contains("menu0[0][1]=\"Home\";", script);
            Assert.Contains("makeMenu(\"Main\" , menu0 , \"main\" , nIndex ++);", script);
            Assert.EndsWith("</script>\r\n", script);
        }
    }
}
