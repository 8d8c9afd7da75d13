/*
 * Exercises MTInterface's account, coupon, goods and test-IP calls against the database, and the
 * spelling tool through the site. Each test registers a new user named with Db.Unique, so the
 * taken-name check never trips across tests and the coupons and goods made belong to that account
 * alone. A token from Register or Login feeds later calls. Results come back as an int code, 0 for
 * success, or a bool with data in out parameters.
 */
using System;
using System.Data;
using System.Linq;
using MvcUpdate.Models;
using Xunit;
using Code = MvcUpdate.Models.MTInterface.enumErrorCode;

namespace Tests.MvcUpdate
{
    // MTInterface's stored procedures on MariaDB through the SQL Server stand-in.
    public class MTInterfaceTests
    {
        private readonly MTInterface mt = new MTInterface();
        /// <summary>
        /// xUnit builds a new instance for each test, so each fact gets its own user name.
        /// </summary>
        private readonly string user = "u" + Db.Unique();

        /// <summary>
        /// Asserts success and a 36-character token, then looks up the numeric user id behind that
        /// token.
        /// </summary>
        private string Register(out int userId)
        {
            string token;
            Assert.Equal(0, mt.Register(user, "Li Lei", "secret", "key1", out token));
            Assert.Equal(36, token.Length);
            mt.GetUserId(token, out userId);
            return token;
        }

        /// <summary>
        /// Keeps row order, so comparisons with these arrays depend on the order the procedures
        /// return.
        /// </summary>
        private static string[] Codes(DataSet ds) => ds.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["VERIFYCODE"]).ToArray();

        [Fact]
        public void AccountsRegisterLogInAndKeepSignKeys()
        {
            int userId;
            string token = Register(out userId), other, name;
            Assert.True(userId > 0);
            // A taken name gives -11 and a wrong password -10.
            Assert.Equal(-11, mt.Register(user, "x", "y", "z", out other)); // taken
            Assert.Equal(-10, mt.Login(user, "wrong", "127.0.0.1", 80, out other));
            Assert.Equal(0, mt.Login(user, "secret", "127.0.0.1", 80, out token)); // MD5 of the password
            // Login accepts either the plain password or its MD5 hex, so both forms must keep
            // matching.
            Assert.Equal(0, mt.Login(user, System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile("secret", "md5"), "127.0.0.1", 80, out token));
            Assert.Equal(0, mt.GetLoginName(token, out name));
            Assert.Equal(user, name);
            Assert.Equal(-10, mt.GetLoginName("no-token", out name));
            int again;
            mt.GetUserId(token, out again);
            Assert.Equal(userId, again);

            Assert.False(mt.UpdateLoginPassword(token, "wrong", "new"));
            Assert.True(mt.UpdateLoginPassword(token, "secret", "new"));
            // After the change the old password gives -10 and the new one succeeds; an empty IP
            // and port 0 are accepted.
            Assert.Equal(-10, mt.Login(user, "secret", "", 0, out other));
            Assert.Equal(0, mt.Login(user, "new", "", 0, out token));

            string key;
            Assert.True(mt.GetSignKeybyToken(token, out key));
            Assert.Equal("key1", key);
            // The new key is what GetUserSignKey later reads by user id.
            Assert.True(mt.UpdateSignKeybyToken(token, "key2"));
            Assert.Equal(0, mt.GetUserSignKey(userId, out key));
            Assert.Equal("key2", key);
        }

        [Fact]
        public void CouponsApplyUseCancelAndSend()
        {
            int userId, couponId, other;
            string token = Register(out userId);
            // Quantity 3 for order 7001 yields the three verify codes read below.
            Assert.Equal(0, mt.ApplyCoupon(userId, "138", 7001, "G1", 3, "m", "Tea", 1, "", "", "t", 1, "2026-01-01", "2026-12-31", "app", "sig", out couponId));
            Assert.True(couponId > 0);
            // Reusing order 7001 gives enumExistOrder; unknown user -5 gives enumNoExist.
            Assert.Equal((int)Code.enumExistOrder, mt.ApplyCoupon(userId, "138", 7001, "G1", 1, "m", "Tea", 1, "", "", "t", 1, "", "", "app", "sig", out other));
            Assert.Equal((int)Code.enumNoExist, mt.ApplyCoupon(-5, "138", 7002, "G1", 1, "m", "Tea", 1, "", "", "t", 1, "", "", "app", "sig", out other));

            DataSet ds;
            Assert.True(mt.GetCouponDetail(7001, couponId, out ds));
            string[] codes = Codes(ds);
            Assert.Equal(3, codes.Length);
            // Takes comma-separated codes and returns only those listed.
            Assert.True(mt.SearchCoupon(codes[0] + "," + codes[1], 7001, "app", out ds));
            Assert.Equal(new[] { codes[0], codes[1] }, Codes(ds));

            int error;
            Assert.True(mt.UseCouponVerifyCode(codes[0], "Li Lei", "138", "Road 1", out error));
            Assert.False(mt.UseCouponVerifyCode(codes[0], "Li Lei", "138", "Road 1", out error)); // used twice
            Assert.Equal((int)Code.enumUsed, error);
            Assert.False(mt.UseCouponVerifyCode("nosuchcode", "", "", "", out error));
            Assert.Equal((int)Code.enumNoExist, error);

            // One used code fails the whole list with enumUsed, and one unknown code gives
            // enumNoExist; the later single-code cancel of codes[1] still succeeds.
            Assert.Equal(Code.enumUsed, mt.CancelCoupon(codes[0] + "," + codes[1], 7001, "app"));
            Assert.Equal(Code.enumNoExist, mt.CancelCoupon(codes[1] + ",nosuchcode", 7001, "app"));
            Assert.Equal(Code.enumSuccess, mt.CancelCoupon(codes[1], 7001, "app"));
            Assert.False(mt.UseCouponVerifyCode(codes[1], "", "", "", out error));
            // A cancelled code cannot be used and reports enumNotFit.
            Assert.Equal((int)Code.enumNotFit, error);

            // Only the owner's token can send a code.
            Assert.True(mt.SendCouponVerifyCode(token, codes[2], out error));
            Assert.False(mt.SendCouponVerifyCode("other-token", codes[2], out error));
            Assert.True(mt.UpdateIncheckbyVerifyCode(codes[2], "desk 3"));
            Assert.True(mt.GetCouponVerifyCodeDetail(codes[2], out ds));
            Assert.Equal("desk 3", ds.Tables[0].Rows[0]["INCHECK"]);
            Assert.Equal((int)MTInterface.enumVerifyCodeStatus.enumSended, (int)ds.Tables[0].Rows[0]["STATUS"]);

            string key;
            // The key is the one given at registration, found through the codes' owner.
            Assert.True(mt.GetSignKeybyVerifyCode(codes[2] + "," + codes[1], out key));
            Assert.Equal("key1", key);
            // With -1 all three codes come back; with 1 only codes[0], the one used earlier.
            Assert.True(mt.GetCouponVerifyCodebyToken(token, 0, -1, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), out ds));
            Assert.Equal(codes, Codes(ds));
            Assert.True(mt.GetCouponVerifyCodebyToken(token, 0, 1, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), out ds));
            Assert.Equal(new[] { codes[0] }, Codes(ds));
        }

        [Fact]
        public void OutsideGoodsAndTestIPs()
        {
            int userId;
            string token = Register(out userId);
            Assert.True(mt.AddGoods(token, "G1", "Tea", 12));
            Assert.True(mt.AddGoods(token, "G2", "Cake", 30));
            DataSet ds;
            Assert.True(mt.GetGoodsList(token, 0, out ds));
            // Goods list in insertion order; id 0 lists all, a given id lists just that row.
            Assert.Equal(new[] { "Tea", "Cake" }, ds.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["NAME"]));
            int id = (int)ds.Tables[0].Rows[0]["ID"];
            Assert.True(mt.UpdateGoods(token, id, "G1", "Green tea", 15));
            Assert.True(mt.GetGoodsList(token, id, out ds));
            Assert.Equal("Green tea", ds.Tables[0].Rows[0]["NAME"]);
            Assert.True(mt.DeleteGoods(token, id));
            Assert.True(mt.GetGoodsList(token, 0, out ds));
            Assert.Equal(1, ds.Tables[0].Rows.Count);

            Assert.True(mt.IsTestIP("127.0.0.2"));
            Assert.False(mt.IsTestIP("127.0.0.3"));
            Assert.True(mt.GetTestIPList(out ds));
            Assert.Contains("127.0.0.2", ds.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["IP"]));
        }

        [Fact]
        public void SpellToolOnTheSite()
        {
            // The input goes through Site.Typed; with ignore 1 each character gets one reading,
            // while with 0 other readings follow in parentheses.
            Assert.Equal("wo men xue xi han yu pin yin", Site.Text(Site.Post("UUTools/Spell", "input", Site.Typed("我们学习汉语拼音"), "ignore", "1")));
            Assert.Equal("zhong guo chongqing A", Site.Text(Site.Post("UUTools/Spell", "input", Site.Typed("中国重庆A"), "ignore", "1"))); // a word row
            Assert.Equal("zhong(chong,tong) qing le(liao)", Site.Text(Site.Post("UUTools/Spell", "input", Site.Typed("重庆了"), "ignore", "0"))); // other readings
        }
    }
}
