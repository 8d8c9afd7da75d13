/*
 * Calls Lantero's filtering, encoding, money, crypto and permission-string helpers and BelneRex's
 * connection settings directly, with no site or database. Each assert pairs an input with its
 * exact output, so most double as worked examples of a helper's rule. Several round-trip a value
 * through an encoder and its matching decoder, which ties the two sides to each other.
 */
using BelneRex;
using Lantero.Common.DBAccess.Action;
using Lantero.Common.FilterString;
using NorneLio;
using Xunit;

namespace Tests.Lantero
{
    // Lantero's helpers and BelneRex's connection settings, as library calls.
    public class HelperTests
    {
        [Fact]
        public void RequestFilteringAndItsDecoding()
        {
            var request = new SafeRequest();
            // The stored form drops raw quotes and backticks, and ConvertStr must restore the
            // original exactly, so the filter and the reader stay inverses.
            string stored = request.SafeRequestFilterStr("it's `x` & <y> -- z");
            Assert.DoesNotContain("'", stored);
            Assert.DoesNotContain("`", stored);
            Assert.Equal("it's `x` & <y> -- z", new SafeReader().ConvertStr(stored));
            Assert.Equal("q`x`", SafeReader.ConverString(request.SafeRequestFilterStr("q`x`"))); // not "q'2x'2"
            Assert.Equal("ab", request.SafeRequestFilterStr("a<script>x</script>b")); // as FilterHTML leaves it
            Assert.Equal("", request.SafeRequestFilterStr("1 union select name")); // FilterSQL blanks it
            // Only digits and dots survive: "12a3.5" loses the a and becomes "123.5".
            Assert.Equal("123.5", request.SafeRequestFilterInt("12a3.5"));
            Assert.Equal("abixi", request.SafeRequestFilterOther("a'b<i>x</i>"));
            // Keeps digits plus the characters listed in the second argument, here the hyphen.
            Assert.Equal("1-2", SafeRequest.FilterInt("a1-2b", "-"));
            Assert.Equal("ab-12", SafeRequest.FilterGUID("{ab-12}"));
            Assert.Equal("0", SafeReader.IsNullThenReturnZero(""));
            Assert.Equal("5", SafeReader.IsNullThenReturnZero("5"));
            // ASCII letters, digits, space and comma map to their full-width forms, and ToDBC maps
            // them back.
            Assert.Equal("ａｂ１　，", SafeReader.ToSBC("ab1 ,"));
            Assert.Equal("ab1 ,", SafeReader.ToDBC("ａｂ１　，"));
            // The result equals the first three characters of the input.
            Assert.Equal("a<b", SafeReader.InputText("a<b>\r\nc", 3));
        }

        [Fact]
        public void EncodedStringsMoneyAndTools()
        {
            var set = new SetStr();
            // The encoded text must not show the plain connection string, and GetEndStr must
            // recover it.
            string encoded = set.EndSetStr("Server=x;pwd=123");
            Assert.DoesNotContain("Server", encoded);
            Assert.Equal("Server=x;pwd=123", set.GetEndStr(encoded));
            Assert.Equal("-12", new FormatMoney().Format("-12"));

            Assert.Equal("d", CommonTool.IsNull(null, "d"));
            Assert.Equal("x", CommonTool.IsNull("x", "d"));
            Assert.Equal(3, CommonTool.IsNull(null, 3));
            // With an int default, a numeric string is converted too: "7" becomes 7.
            Assert.Equal(7, CommonTool.IsNull("7", 3)); // not only a boxed int
            // Null formats as "0.00", while "-12" comes back without decimals.
            Assert.Equal("0.00", new FormatMoney().Format(null));
            string secret = CommonTool.Cryptor("k1234567", "v1234567", "秘密");
            Assert.NotEqual("秘密", secret);
            Assert.Equal("秘密", CommonTool.Dcryptor("k1234567", "v1234567", secret));
            // The one-argument overloads take key and IV from the settings; their output differs
            // from the explicit-key result.
            Assert.Equal("秘密", CommonTool.Dcryptor(CommonTool.Cryptor("秘密"))); // key and IV from the settings
            Assert.NotEqual(secret, CommonTool.Cryptor("秘密"));
            // Four characters are kept, then an ellipsis character.
            Assert.Equal("abcd…", CommonTool.FormatShowMessage("abcdefghij", 4));
            Assert.Equal("12.5", CommonTool.FormartBuilderArea("12.5"));
        }

        [Fact]
        public void PermissionStrings()
        {
            // Positions combine by OR: 1010, 0110 and 0001 give 1111.
            Assert.Equal("1111", CommonUtils.MergeAnyPower("1010", "0110", "0001"));
            Assert.Equal("1110", CommonUtils.Merge2Power("1010", "0110"));
            // The listed 1-based positions 2 and 3 flip: 1010 becomes 1100.
            Assert.Equal("1100", CommonUtils.Merge2PowerIrregular("1010", ",2,3,")); // listed positions toggle
            Assert.Equal("3,7,", CommonUtils.ComparedMerge("3,7,9,101", "7,9"));
            Assert.Equal("3,9,", CommonUtils.ComparedMergeAll("3,7,9,101", '1'));
            Assert.True(CommonUtils.ComparedMerge_IsCheckAll("3,7,111"));
            Assert.False(CommonUtils.ComparedMerge_IsCheckAll("3,7,101"));
        }

        [Fact]
        public void SmallDisplayHelpers()
        {
            var action = new CommonAction();
            Assert.Equal("<b>有</b>", action.IsHave("1"));
            Assert.Equal("无", action.IsHave("0"));
            Assert.Equal("yellow", action.GetBgColor("1"));
            Assert.Equal("#FFFFFF", action.GetBgColorIndex("2"));
            // Six characters in total: three kept plus "..."; shorter input comes back unchanged.
            Assert.Equal("abc...", PageList.CutStr("abcdefghij", 6));
            Assert.Equal("abc", PageList.CutStr("abc", 6));
        }

        [Fact]
        public void BelneRexConnectionSettings()
        {
            // Before ParseDBType the first format is built; "oracle" switches to the Data Source
            // form.
            var setting = new ConnectSetting { Server = "127.0.0.1", DSN = "proofs", UserName = "u", Password = "p" };
            Assert.Equal("server=127.0.0.1;User ID=u;Password=p;database=proofs;", setting.ToString());
            setting.ParseDBType("oracle");
            Assert.Equal("Data Source=proofs;User=u;Password=p", setting.ToString());
            setting.ParseDBType("odbc");
            Assert.Equal(ConnectSetting.enumDBType.enumODBC, setting.DBType);
            // A DSN that is already a full connection string is returned as is, and one made by
            // EndSetStr is decoded first, so ConnectSetting depends on SetStr's encoding.
            setting.DSN = "Server=db;User ID=u;Password=p";
            Assert.Equal(setting.DSN, setting.ToString()); // a full one passes through
            setting.DSN = new SetStr().EndSetStr("Server=db;Database=d12");
            Assert.Equal("Server=db;Database=d12", setting.ToString()); // an encoded one is decoded
        }
    }
}
