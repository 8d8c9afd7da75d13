/*
 * Maps each account, coupon, sign-key, goods and spell operation onto one call inherited from
 * BaseInterface, passing a procedure name and a fresh SqlParameter array; only the two
 * GetSpellAccess overloads build SQL text and use ExecuteSQL_Accdb instead. Results come back in
 * three shapes: a bool with an optional DataSet, the int from ExecuteWithReturn, or values read
 * from Output parameters after Execute returns true. Many methods take a token id string, which
 * they send as TOKENID, the name Login and Register also read back as output. A password is sent
 * as a 32-character MD5 hex digest, and is hashed here first when the caller passes one of any
 * other length.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace MvcUpdate.Models
{
    /// <summary>
    /// Declares no fields and builds new SqlParameter objects on every call, so nothing carries
    /// over from one call to the next inside this class.
    /// </summary>
    public class MTInterface : BaseInterface
    {
        /// <summary>
        /// Sends all sixteen values to MT_COUPON_ADD and splits the one int that comes back:
        /// nCouponId always receives it, while the return value keeps it only when it is negative
        /// and is 0 otherwise. A result of 57 gives return 0 and nCouponId 57; a result of -11
        /// gives -11 for both. Callers therefore test the return first and treat nCouponId as a
        /// coupon id only when it is 0. The validity dates travel as strings, so their format is
        /// whatever the caller supplies.
        /// </summary>
        public int ApplyCoupon(int nUserId, string strMobile, int nOrderId, string strOuterGoodsId, int nNum, string strMethod,
            string strGoodsTitle, int nConSumeType, string strSMS, string strMMS, string strToken, int nTimeStamp, string strValidStart, 
            string strValidEnd, string strAppKey, string strSign, out int nCouponId)
        {
            nCouponId = ExecuteWithReturn("MT_COUPON_ADD", new SqlParameter[]{new SqlParameter("USERID", nUserId),
                            new SqlParameter("MOBILE", strMobile), new SqlParameter("ORDERID", nOrderId), new SqlParameter("OUTGOODSID", strOuterGoodsId),
                            new SqlParameter("NUM", nNum), new SqlParameter("METHOD", strMethod), new SqlParameter("GOODSTITLE", strGoodsTitle),
                            new SqlParameter("CONSUMETYPE", nConSumeType), new SqlParameter("SMS", strSMS), new SqlParameter("MMS",strMMS),
                            new SqlParameter("TOKEN", strToken), new SqlParameter("TIMESTAMP", nTimeStamp), new SqlParameter("STARTDATE", strValidStart),
                            new SqlParameter("ENDDATE", strValidEnd), new SqlParameter("APPKEY", strAppKey), new SqlParameter("SIGN", strSign)
            });
            if (nCouponId < 0) return (nCouponId);
            else return 0;
        }

        /// <summary>
        /// CancelCoupon casts the int from ExecuteWithReturn straight to this type. An int with no
        /// member here, such as -5, still comes through as an unnamed value. Only 0 maps to
        /// enumSuccess.
        /// </summary>
        public enum enumErrorCode
        {
            enumSuccess = 0,
            enumNoExist = -10,
            enumExistOrder = -11,
            enumUsed = -12,
            enumNotFit = -13,
            enumException = -99
        }

        /// <summary>
        /// Explicit values 0 to 3, so casting a member to int gives exactly that number.
        /// </summary>
        public enum enumVerifyCodeStatus
        {
            enumCreate = 0,
            enumUsed = 1,
            enumCancel = 2,
            enumSended = 3
        }

        /// <summary>
        /// 取消美团券
        /// </summary>
        /// <param name="strVerifyCode">Verify Codes, 验证码，以,分隔</param>
        /// <param name="nOrderId">Order ID,订单号，必须</param>
        /// <param name="strAppKey">美团上分配给商户的密钥，用来验证身份</param>
        public enumErrorCode CancelCoupon(string strVerifyCode, int nOrderId, string strAppKey)
        {
            // The comma-separated codes go down as one VERIFYCODE string; this method does no
            // splitting of its own.
            return (enumErrorCode)ExecuteWithReturn("MT_COUPON_CANCEL", new SqlParameter[]{
                    new SqlParameter("VERIFYCODE", strVerifyCode),
                    new SqlParameter("ORDERID", nOrderId),
                    new SqlParameter("APPKEY", strAppKey)
            });
        }
        /// <summary>
        /// 查询美团券
        /// </summary>
        /// <param name="strVerifyCodes">验证码,以,分隔</param>
        /// <param name="nOrderId">Order ID,订单号，必须</param>
        /// <param name="strAppKey">美团上分配给商户的密钥，用来验证身份</param>
        public bool SearchCoupon(string strVerifyCodes, int nOrderId, string strAppKey, out DataSet ds)
        {
            // The bool from Execute and the DataSet it fills are handed straight back to the
            // caller.
            return Execute("MT_COUPON_SEARCH", out ds, new SqlParameter[]{
                    new SqlParameter("VERIFYCODE", strVerifyCodes),
                    new SqlParameter("ORDERID", nOrderId),
                    new SqlParameter("APPKEY", strAppKey)
            });
        }
        /// <summary>
        /// 获取一个美团订单的券详情
        /// </summary>
        public bool GetCouponDetail(int nOrderId, int nCouponId, out DataSet ds)
        {
            return Execute("MT_COUPON_GETCODELIST", out ds, new SqlParameter[]{
                new SqlParameter("ORDERID", nOrderId),new SqlParameter("COUPONID",nCouponId)});
        }
        /// <summary>
        /// 根据tokench获取api登录用户的券码
        /// </summary>
        public bool GetCouponVerifyCodebyToken(string strTokenId, int nGoodsId, int nStatus, DateTime dtStart, DateTime dtStop, out DataSet ds)
        {
            // SqlParameter infers a DateTime type from dtStart and dtStop, so the time of day is
            // sent along with the date.
            return Execute("MT_VERIFYCODE_GETBYTOKENID", out ds, new SqlParameter[]{
                new SqlParameter("TOKENID", strTokenId),
                new SqlParameter("GOODSID",nGoodsId),
                new SqlParameter("STARTDATE",dtStart),
                new SqlParameter("STOPDATE",dtStop),
                new SqlParameter("STATUS",nStatus)});
        }

        public bool GetSignKeybyToken(string strTokenId, out string strSignKey)
        {
            // Output slot of 40 characters, whereas the other two sign-key reads allow 50. The key
            // is read from p only after Execute returns true; on failure strSignKey is set to
            // empty.
            SqlParameter p = new SqlParameter("SIGN_KEY", SqlDbType.VarChar, 40);
            p.Direction = ParameterDirection.Output;
            if (Execute("HR_SIGNKEY_GET", new SqlParameter[]{
                new SqlParameter("TOKENID", strTokenId),
                p}))
            {
                strSignKey = (string)p.Value;
                return true;
            }
            else
            {
                strSignKey = string.Empty;
                return false;
            }
        }

        public bool UpdateSignKeybyToken(string strTokenId, string strSignKey)
        {
            // The new key is sent exactly as given, with no hashing.
            return Execute("HR_SIGNKEY_UPDATE", new SqlParameter[]{
                new SqlParameter("TOKENID", strTokenId),
                new SqlParameter("SIGN_KEY", strSignKey)});
        }

        /// <summary>
        /// Both passwords follow the same rule. An input of exactly 32 characters is taken to be an
        /// MD5 hex digest already and is sent as is; any other length is hashed first. For example,
        /// "abc" (length 3) becomes its 32-character MD5 hex string, while a 32-character digest
        /// passes through unchanged.
        /// </summary>
        public bool UpdateLoginPassword(string strTokenId, string strPassword, string strNewPassword)
        {
            if (strPassword.Length != 32)
            {
                strPassword = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(strPassword, "md5");
            }
            if (strNewPassword.Length != 32)
            {
                strNewPassword = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(strNewPassword, "md5");
            }
            // The result is true only when Execute succeeds and RET comes back as 0. A non-zero
            // RET and a failed Execute both give false, and the caller cannot tell the two apart.
            SqlParameter p = new SqlParameter("RET", SqlDbType.Int);
            p.Direction = ParameterDirection.Output;

            if (Execute("HR_PASSWORD_UPDATE", new SqlParameter[]{
                new SqlParameter("TOKENID", strTokenId),
                new SqlParameter("PASSWORD", strPassword),
                new SqlParameter("NEWPASSWORD", strNewPassword),p}))
            {
                int nRet = (int)p.Value;

                return nRet == 0;
            }
            else
            {
                return false;
            }
        }

        public bool UseCouponVerifyCode(string strVerifyCode, string strRealName, string strMobile, string strAddr, out int nErrorCode)
        {
            // nErrorCode receives the int from MT_COUPON_USE unchanged, and the bool is true only
            // for 0.
            nErrorCode = ExecuteWithReturn("MT_COUPON_USE", new SqlParameter[]{
                new SqlParameter("VERIFYCODE", strVerifyCode),
                new SqlParameter("REALNAME", strRealName),
                new SqlParameter("MOBILE", strMobile),
                new SqlParameter("ADDR", strAddr)});
            return (nErrorCode == 0);
        }
        public bool SendCouponVerifyCode(string strTokenId, string strVerifyCode, out int nErrorCode)
        {
            // Follows the same pattern as UseCouponVerifyCode: the raw int goes to nErrorCode, and
            // true means 0.
            nErrorCode = ExecuteWithReturn("MT_COUPON_SENDDATE", new SqlParameter[]{
                new SqlParameter("TOKENID", strTokenId),
                new SqlParameter("VERIFYCODE", strVerifyCode)});
            return (nErrorCode == 0);
        }
        public bool IsTestIP(string strIP)
        {
            // The sign reads the other way from the coupon calls: a negative result means the IP
            // counts as a test IP, and 0 or a positive value means it does not.
            int ret = ExecuteWithReturn("SYS_IP_TEST", new SqlParameter[]{
                new SqlParameter("IP", strIP)});
            return (ret < 0);
        }
        public bool GetTestIPList(out DataSet ds)
        {
            // Passes null instead of a parameter array, because this call has no inputs.
            return Execute("SYS_TESTIP_GET", out ds, null);
        }
        public bool GetCouponVerifyCodeDetail(string strVerifyCode, out DataSet ds)
        {
            return Execute("MT_COUPONVERIFYCODE_GETDETAIL", out ds, new SqlParameter[]{
                new SqlParameter("VERIFYCODE", strVerifyCode)});
        }

        public bool GetSignKeybyVerifyCode(string strVerifyCode, out string strSignKey)
        {
            // Only the first code in a comma list is used to find the key, so "A1,B2" is cut to
            // "A1". Because the check is nPos > 0, a string with no comma, or one that starts with
            // a comma, is sent whole.
            int nPos = strVerifyCode.IndexOf(",");
            if(nPos > 0)
            {
                strVerifyCode = strVerifyCode.Substring(0, nPos);
            }
            SqlParameter p = new SqlParameter("SIGN_KEY", SqlDbType.VarChar, 50);
            p.Direction = ParameterDirection.Output;
            if (Execute("MT_SIGN_KEY_GET", new SqlParameter[]{
                new SqlParameter("VERIFYCODE", strVerifyCode),
                p}))
            {
                strSignKey = (string)p.Value;
                return true;
            }
            else
            {
                strSignKey = string.Empty;
                return false;
            }
        }

        public bool UpdateIncheckbyVerifyCode(string strVerifyCode, string strInCheck)
        {
            // INCHECK is sent as a string, exactly as the caller gives it.
            return Execute("MT_COUPON_UPDATEINCHECK", new SqlParameter[]{
                new SqlParameter("VERIFYCODE", strVerifyCode),
                new SqlParameter("INCHECK", strInCheck)});
        }

        public bool GetSpell(string strCell, bool bEnhanced, out DataSet ds)
        {
            // The bool is sent as the int 1 or 0.
            return Execute("SHP_SPELL_BASE_GET", out ds, new SqlParameter[]{
                new SqlParameter("SPELL", strCell),
                new SqlParameter("ENHANCED", bEnhanced ? 1 : 0)});
        }

        /// <summary>
        /// Doubles each single quote so that the value stays inside the '...' literal the
        /// GetSpellAccess queries wrap it in; O'Neil becomes O''Neil. Null is returned as null,
        /// which string.Format renders as nothing, so the query compares HZ with ''.
        /// </summary>
        private static string EscapeSqlLiteral(string strValue)
        {
            return strValue == null ? null : strValue.Replace("'", "''");
        }

        /// <summary>
        /// Enhanced mode keeps only the matching rows whose PY2 is null. Normal mode keeps every
        /// match but orders the rows by BASE, highest first.
        /// </summary>
        public bool GetSpellAccess(string strCell, bool bEnhanced, out DataSet ds)
        {
            string strSql;
            if(bEnhanced)
            {
                strSql = string.Format("SELECT PY1 FROM SHP_SPELL_BASE WHERE HZ='{0}' AND PY2 IS NULL", EscapeSqlLiteral(strCell));
            }
            else
            {
                strSql = string.Format("SELECT PY1 FROM SHP_SPELL_BASE WHERE HZ='{0}' ORDER BY BASE DESC", EscapeSqlLiteral(strCell));
            }
            return ExecuteSQL_Accdb(strSql, out ds);
        }

        public bool GetSpellAccess(string strCell, out DataSet ds)
        {
            // Matches by prefix, so a strCell of "ab" becomes LIKE 'ab%'. Only quotes are escaped,
            // which means a % or _ inside strCell still acts as a LIKE wildcard. Like the enhanced
            // mode above, it keeps only rows whose PY2 is null, and it returns HZ as well as PY1.
            string strSql = string.Format("SELECT PY1,HZ FROM SHP_SPELL_BASE WHERE HZ LIKE '{0}%' AND PY2 IS NULL", EscapeSqlLiteral(strCell));
            return ExecuteSQL_Accdb(strSql, out ds);
        }

        /// <summary>
        /// Uses the same 32-character password rule as UpdateLoginPassword. Returns the RET output
        /// when Execute succeeds, and -1 with an empty token when it fails, so a RET of -1 looks
        /// the same as a failed call. The token output allows 36 characters.
        /// </summary>
        public int Login(string strUserName, string strPassword, string strIP, int nPort, out string strTokenId)
        {
            if(strPassword.Length != 32)
            {
                strPassword = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(strPassword, "md5");
            }
            SqlParameter p = new SqlParameter("TOKENID", SqlDbType.VarChar, 36);
            p.Direction = ParameterDirection.Output;
            SqlParameter p2 = new SqlParameter("RET", SqlDbType.Int);
            p2.Direction = ParameterDirection.Output;

            if (Execute("SYS_LOGIN", new SqlParameter[]{
                new SqlParameter("USERNAME", strUserName),
                new SqlParameter("PASSWORD", strPassword),
                new SqlParameter("IP", strIP),
                new SqlParameter("PORT", nPort),
                p, p2}))
            {
                strTokenId = (string)p.Value;
                return (int)p2.Value;
            }
            else
            {
                strTokenId = string.Empty;
                return -1;
            }
        }

        /// <summary>
        /// Handles the password and the TOKENID and RET outputs exactly as Login does. The sign key
        /// is sent as given, without hashing.
        /// </summary>
        public int Register(string strUserName, string strRealName, string strPassword, string strSignKey, out string strTokenId)
        {
            if (strPassword.Length != 32)
            {
                strPassword = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(strPassword, "md5");
            }
            SqlParameter p = new SqlParameter("TOKENID", SqlDbType.VarChar, 36);
            p.Direction = ParameterDirection.Output;
            SqlParameter p2 = new SqlParameter("RET", SqlDbType.Int);
            p2.Direction = ParameterDirection.Output;

            if (Execute("HR_USER_REGISTER", new SqlParameter[]{
                new SqlParameter("USERNAME", strUserName),
                new SqlParameter("REALNAME", strRealName),
                new SqlParameter("PASSWORD", strPassword),
                new SqlParameter("SIGN_KEY", strSignKey),
                p, p2}))
            {
                strTokenId = (string)p.Value;
                return (int)p2.Value;
            }
            else
            {
                strTokenId = string.Empty;
                return -1;
            }
        }

        /// <summary>
        /// Returns 0 with the USERID output on success, and -1 in both the return value and nUserId
        /// when Execute fails. There is no RET output, so the outcome rests on Execute alone.
        /// </summary>
        public int GetUserId(string strTokenId,out int nUserId)
        {
            SqlParameter p = new SqlParameter("USERID", SqlDbType.Int);
            p.Direction = ParameterDirection.Output;

            if (Execute("HR_USERID_GET", new SqlParameter[]{
                new SqlParameter("TOKENID", strTokenId),
                p}))
            {
                nUserId = (int)p.Value;
                return 0;
            }
            else
            {
                nUserId = -1;
                return -1;
            }
        }

        /// <summary>
        /// Returns RET from the call rather than a fixed 0, so a non-zero code can come back even
        /// though a login name was read.
        /// </summary>
        public int GetLoginName(string strTokenId, out string strLoginName)
        {
            SqlParameter p = new SqlParameter("USERNAME", SqlDbType.VarChar, 50);
            p.Direction = ParameterDirection.Output;
            SqlParameter p2 = new SqlParameter("RET", SqlDbType.Int);
            p2.Direction = ParameterDirection.Output;
            if (Execute("HR_LOGINNAME_GET", new SqlParameter[]{
                new SqlParameter("TOKENID", strTokenId),
                p,p2}))
            {
                strLoginName = (string)p.Value;
                return (int)p2.Value;
            }
            else
            {
                strLoginName = string.Empty;
                return -1;
            }
        }

        /// <summary>
        /// Looks the key up by numeric user id rather than by token. Returns 0 on success, and -1
        /// with an empty key when Execute fails.
        /// </summary>
        public int GetUserSignKey(int nUserId, out string strSignKey)
        {
            SqlParameter p = new SqlParameter("SIGN_KEY", SqlDbType.VarChar, 50);
            p.Direction = ParameterDirection.Output;

            if (Execute("HR_USER_GETSIGN_KEY", new SqlParameter[]{
                new SqlParameter("USERID", nUserId),
                p}))
            {
                strSignKey = (string)p.Value;
                return 0;
            }
            else
            {
                strSignKey = string.Empty;
                return -1;
            }
        } 
        /// <summary>
        /// This method and the three writes below all send TOKENID. They differ only in the
        /// procedure name and in which of ID, CODE, NAME and PRICE they add.
        /// </summary>
        public bool GetGoodsList(string strToken,int nId, out DataSet ds)
        {
            return Execute("DIC_OUTGOODS_GET", out ds, new SqlParameter[]{
                new SqlParameter("TOKENID",strToken),
                new SqlParameter("ID", nId)});
        }

        /// <summary>
        /// Sends no ID, and the price travels as an int.
        /// </summary>
        public bool AddGoods(string strToken, string strCode, string strName, int nPrice)
        {
            return Execute("DIC_OUTGOODS_INSERT", new SqlParameter[]{
                new SqlParameter("TOKENID", strToken),
                new SqlParameter("CODE", strCode),
                new SqlParameter("NAME", strName),
                new SqlParameter("PRICE",nPrice)});
        }
        /// <summary>
        /// Identifies the row by ID and sends all three editable fields together.
        /// </summary>
        public bool UpdateGoods(string strToken, int nId, string strCode, string strName, int nPrice)
        {
            return Execute("DIC_OUTGOODS_UPDATE", new SqlParameter[]{
                new SqlParameter("TOKENID", strToken),
                new SqlParameter("ID", nId),
                new SqlParameter("CODE", strCode),
                new SqlParameter("NAME", strName),
                new SqlParameter("PRICE", nPrice)});
        }

        public bool DeleteGoods(string strToken, int nId)
        {
            // Only the token and ID are sent.
            return Execute("DIC_OUTGOODS_DELETE", new SqlParameter[]{
                new SqlParameter("TOKENID", strToken),
                new SqlParameter("ID", nId)});
        }
    }
}
