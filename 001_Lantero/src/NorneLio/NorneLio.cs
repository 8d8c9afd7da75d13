/*
 * A Page-derived holder of request-time utilities. For captchas, GenerateCheckCode builds a random
 * code and stores it in Session under SessionName. CreateCheckCodeImage draws that code with noise
 * lines, speckles and varying fonts into a GIF, and CreateImg writes the bytes to a page's
 * response; TwistImage separately offers a sine-wave distortion of a bitmap. Database helpers
 * approve or look up MAC values in sysmacpass and log visits through a stored procedure, each
 * taking a connection from DataBase.ReturnConn and returning it to db.Dispose. Static helpers
 * register startup script, pre-check CheckBoxList items, build the current URL and write text
 * files.
 */
#region NameSpace
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Web.Security;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Lantero.Common.DBAccess.DB;
using Lantero.Common.FilterString;
#endregion

namespace NorneLio
{
    /// <summary>
    /// 
    /// 功能描述 [NorneLio] 
    /// </summary>
    public class NorneLio : System.Web.UI.Page
    {
        private const double PI = 3.1415926535897932384626433832795;
        /// <summary>
        /// 2π, one full sine period, which TwistImage uses to map an axis length onto one wave.
        /// </summary>
        private const double PI2 = 6.283185307179586476925286766559;

        #region MAC验证是否通过的函数

        /// <summary>
        /// MAC验证是否通过
        /// </summary>
        /// <param name="ID">记录编号</param>
        /// <param name="flg">是否通过</param>
        public void Pass(string ID, string flg)
        {
            DataBase db = new DataBase();
            SafeRequest objstr = new SafeRequest();

            string sql = "update sysmacpass set Pass=@Pass where rowid=@RowId";

            // The connection comes from DataBase.ReturnConn and is handed back to db.Dispose after
            // the update. Both inputs are trimmed and bound as parameters.
            SqlConnection objconn = db.ReturnConn();
            SqlCommand mycmd = new SqlCommand();
            mycmd.Connection = objconn;
            mycmd.CommandText = sql;
            mycmd.Parameters.AddWithValue("@Pass", flg.Trim());
            mycmd.Parameters.AddWithValue("@RowId", ID.Trim());
            mycmd.ExecuteNonQuery();

            db.Dispose(objconn);
        }
        #endregion


        #region 验证码

        #region 属性
        /// <summary>
        /// Key under which GenerateCheckCode stores the code in Session. Using different names lets
        /// one session hold several codes at once.
        /// </summary>
        private string _SessionName;//如果是多个验证码

        /// <summary>
        /// 验证码的SessionName，一般默认
        /// </summary>
        public string SessionName
        {
            get { return _SessionName; }
            set { _SessionName = value; }
        }
        /// <summary>
        /// Used only together with a non-zero ImgHeight; if either is 0, the bitmap is sized from
        /// the code length instead.
        /// </summary>
        private int _ImgWidth;

        /// <summary>
        /// 图片宽度，默认根据ListFontNumber自动计算
        /// </summary>
        public int ImgWidth
        {
            get { return _ImgWidth; }
            set { _ImgWidth = value; }
        }
        private int _ImgHeight;

        /// <summary>
        /// 图片高度，默认22
        /// </summary>
        public int ImgHeight
        {
            get { return _ImgHeight; }
            set { _ImgHeight = value; }
        }
        /// <summary>
        /// A value of 0 is replaced by 5 on the first generation.
        /// </summary>
        private int _ListFontNumber;

        /// <summary>
        /// 验证码位数，默认5位
        /// </summary>
        public int ListFontNumber
        {
            get { return _ListFontNumber; }
            set { _ListFontNumber = value; }
        }
        private string _CheckCode;

        /// <summary>
        /// 验证码值
        /// </summary>
        public string CheckCode
        {
            get { return _CheckCode; }
            set { _CheckCode = value; }
        }
        /// <summary>
        /// The field starts at 0, so unless it is set every character is drawn at 12 point. Values
        /// above 12 add extra noise dots and let per-character sizes grow, with strikeout past 12.
        /// </summary>
        private int _CodeFontSize;

        /// <summary>
        /// 验证码字体大小，默认12。
        /// 2013-05-29增加，如果>12字体加删除线，如果值大时字体和粗体间隔设置
        /// </summary>
        public int CodeFontSize
        {
            get { return _CodeFontSize; }
            set { _CodeFontSize = value; }
        }
        #endregion
        /// <summary>
        /// Image扭曲处理
        /// </summary>
        /// <param name="srcBmp">源image</param>
        /// <param name="bXDir">是否仅作X方向扭曲变换</param>
        /// <param name="dMultValue">波形的幅度倍数，越大扭曲的程度越高，一般为3</param>
        /// <param name="dPhase">波形的起始相位，取值区间[0-2*PI)</param>
        /// <returns>返回Bitmap</returns>
        public Bitmap TwistImage(Bitmap srcBmp, bool bXDir, double dMultValue, double dPhase)
        {
            Bitmap destBmp = new Bitmap(srcBmp.Width, srcBmp.Height);

            //将位图背景填充为白色
            System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(destBmp);
            graph.FillRectangle(new SolidBrush(Color.White), 0, 0, destBmp.Width, destBmp.Height);
            graph.Dispose();

            // When bXDir is true, the wave runs down the rows, one period per image height, and
            // shifts pixels horizontally; otherwise it runs across the columns and shifts pixels
            // vertically.
            double dBaseAxisLen = bXDir ? (double)destBmp.Height : (double)destBmp.Width;

            for (int i = 0; i < destBmp.Width; i++)
            {
                for (int j = 0; j < destBmp.Height; j++)
                {
                    double dx = 0;
                    dx = bXDir ? PI2 * j / dBaseAxisLen : PI2 * i / dBaseAxisLen;
                    dx += dPhase;
                    double dy = Math.Sin(dx);

                    //取得当前点得颜色
                    int nOldX = 0;
                    int nOldY = 0;
                    // Example with bXDir, height 22, dMultValue 3 and phase 0: row 5 gives 2π·5/22
                    // ≈ 1.43, sin ≈ 0.99, and (int)2.97 shifts that row 2 pixels right. The cast
                    // truncates toward zero, so shifts stay within ±dMultValue.
                    nOldX = bXDir ? i + (int)(dy * dMultValue) : i;
                    nOldY = bXDir ? j : j + (int)(dy * dMultValue);

                    Color color = srcBmp.GetPixel(i, j);
                    // Pixels pushed outside the bitmap are dropped, and destination pixels that no
                    // source pixel lands on keep the white fill.
                    if (nOldX >= 0 && nOldX < destBmp.Width
                       && nOldY >= 0 && nOldY < destBmp.Height)
                    {
                        destBmp.SetPixel(nOldX, nOldY, color);
                    }
                }
            }
            return destBmp;
        }

        /// <summary>
        /// 创建验证码图像
        /// </summary>
        /// <returns></returns>
        private MemoryStream CreateCheckCodeImage()
        {
            // An empty code ends the response immediately, and a null CheckCode throws here, so
            // GenerateCheckCode has to run first.
            if (CheckCode.Trim() == string.Empty)
            {
                HttpContext.Current.Response.End();
            }

            Bitmap SCheckCodeBitmap;
            if (ImgWidth != 0 && ImgHeight != 0)
            {
                SCheckCodeBitmap = new Bitmap(ImgWidth, ImgHeight);
            }
            else
            {
                // The default size is 12.5 pixels per character by 22 high, so five characters
                // give ceil(62.5) = 63 x 22.
                SCheckCodeBitmap = new Bitmap((int)Math.Ceiling(CheckCode.Length * 12.5), 22);
            }
            System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(SCheckCodeBitmap);
            MemoryStream ms = new MemoryStream();

            try
            {

                Random rand = new Random();

                //背景设定为白色
                graph.Clear(Color.White);

                //为图像增加验证噪点
                for (int i = 0; i < 5 * CheckCode.Length; i++)
                {
                    // Adds five silver lines per character, 25 for a five-character code.
                    int x1 = rand.Next(SCheckCodeBitmap.Width);
                    int x2 = rand.Next(SCheckCodeBitmap.Width);
                    int y1 = rand.Next(SCheckCodeBitmap.Height);
                    int y2 = rand.Next(SCheckCodeBitmap.Height);
                    graph.DrawLine(new Pen(Color.Silver), x1, y1, x2, y2);

                    //2013-05-29增加，当大于12时，要加密
                    if (CodeFontSize > 12)
                    {
                        int x3 = rand.Next(SCheckCodeBitmap.Height);
                        int y3 = rand.Next(SCheckCodeBitmap.Width);
                        graph.DrawLine(new Pen(Color.Silver), x3, y3, x3 - 1, y3 - 1);
                    }
                }
                // A random coin flip picks one of two drawing loops. Both draw the characters left
                // to right, but they scale font size in opposite directions along the string.
                if (rand.Next() % 2 == 0)
                {
                    //交叉，从前往后，再从后往前
                    //画图片的验证码
                    for (int nIndex = 0; nIndex < CheckCode.Length; nIndex++)
                    {
                        //设置验证码的大小
                        int nFontSize = CodeFontSize / 2 * (nIndex + 1);
                        // Size grows with position as CodeFontSize/2*(n+1), using integer
                        // division. CodeFontSize 12 gives 6, 12, 18, 24, 30, drawn at 12, 12, 17,
                        // 23, 29 point, with the last three struck out; the default 0 makes every
                        // character 12 point.
                        Font font = new Font("Arial", nFontSize > 12 ? nFontSize - 1 : 12, nFontSize > 12 ? FontStyle.Bold | FontStyle.Italic | FontStyle.Strikeout : FontStyle.Bold | FontStyle.Italic);
                        System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, SCheckCodeBitmap.Width, SCheckCodeBitmap.Height),
                         Color.Blue, Color.DarkRed, 1.2f, true);

                        int iSkew = rand.Next();

                        //设置x轴验证码的位置:验证码个数为5时：12,11,12,11,13
                        int iLeftPointX = CodeFontSize < 13 ? 10 * nIndex : CodeFontSize * nIndex + nIndex * 2;

                        //如果是偶数将文字向下偏移2象素、奇数向上偏移2象素，目的是为了防止截屏搜索
                        if (iSkew % 2 == 0)
                        {
                            graph.DrawString(CheckCode.Substring(nIndex, 1), font, brush, iLeftPointX, 2);
                        }
                        else
                        {
                            //最后几位特殊处理，因为手机屏幕较小
                            if (nIndex < CheckCode.Length - 3)
                            {
                                // Only characters with an index below Length-3 can be raised, so
                                // in a five-character code just the first two may sit at y=-2.
                                graph.DrawString(CheckCode.Substring(nIndex, 1), font, brush, iLeftPointX, -2);
                            }
                            else
                            {
                                graph.DrawString(CheckCode.Substring(nIndex, 1), font, brush, iLeftPointX, 2);
                            }
                        }

                        brush.Dispose();
                    }
                }
                else
                {
                    // nIndex counts down from Length to 1 while iMimusIndex counts up from 0, so
                    // characters still appear in order. The first one is the largest at
                    // CodeFontSize/2*Length, and each later one is smaller by CodeFontSize/2.
                    for (int nIndex = CheckCode.Length; nIndex > 0; nIndex--)
                    {
                        int nFontSize = CodeFontSize / 2 * (nIndex);
                        Font font = new Font("Arial", nFontSize > 12 ? nFontSize - 2 : 12, nFontSize > 12 ? FontStyle.Bold | FontStyle.Italic | FontStyle.Strikeout : FontStyle.Bold | FontStyle.Italic);
                        System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, SCheckCodeBitmap.Width, SCheckCodeBitmap.Height),
                         Color.Blue, Color.DarkRed, 1.2f, true);

                        int iSkew = rand.Next();

                        // For CodeFontSize 13 and above, x is CodeFontSize*k + 12*k, with later
                        // characters moved 10 left and the first pinned at -15; with 14, k=2 lands
                        // at 28+24-10 = 42. Below 13, x is simply 10*k.
                        int iMimusIndex = CheckCode.Length - nIndex;
                        //设置x轴验证码的位置:验证码个数为5时：12,11,12,11,13
                        int iLeftPointX = CodeFontSize < 13 ? 10 * iMimusIndex : CodeFontSize * iMimusIndex + iMimusIndex * 12;

                        //这几段是：大字体纵向力量不均修正
                        if (nIndex < CheckCode.Length)
                        {
                            if (CodeFontSize > 12)
                            {
                                iLeftPointX -= 10;
                            }
                        }
                        else
                        {
                            if (CodeFontSize > 12)
                            {
                                iLeftPointX = -15;
                            }
                        }

                        //如果是偶数将文字向下偏移2象素、奇数向上偏移2象素，目的是为了防止截屏搜索
                        if (iSkew % 2 == 0)
                        {
                            graph.DrawString(CheckCode.Substring(iMimusIndex, 1), font, brush, iLeftPointX, 2);
                        }
                        else
                        {
                            //最后几位特殊处理，因为手机屏幕较小
                            if (iMimusIndex < CheckCode.Length - 3)
                            {
                                graph.DrawString(CheckCode.Substring(iMimusIndex, 1), font, brush, iLeftPointX, -2);
                            }
                            else
                            {
                                graph.DrawString(CheckCode.Substring(iMimusIndex, 1), font, brush, iLeftPointX, 2);
                            }

                        }
                        brush.Dispose();
                    }
                }

                //为图像增加干扰噪线条
                for (int i = 0; i < 10 * CheckCode.Length * 2; i++)
                {
                    int x = rand.Next(SCheckCodeBitmap.Width);
                    int y = rand.Next(SCheckCodeBitmap.Height);
                    // rand.Next() is non-negative, so each speckle's alpha byte is 0–127 while its
                    // RGB bytes vary fully. Twenty speckles per character are set directly,
                    // without blending.
                    SCheckCodeBitmap.SetPixel(x, y, Color.FromArgb(rand.Next()));
                }
                // Using Width-1 and Height-1 keeps the one-pixel border inside the bitmap.
                graph.DrawRectangle(new Pen(Color.Silver), 0, 0, SCheckCodeBitmap.Width - 1, SCheckCodeBitmap.Height - 1);
                // The stream is left positioned at its end, which does not matter because
                // CreateImg reads it with ToArray.
                SCheckCodeBitmap.Save(ms, ImageFormat.Gif);
            }
            finally
            {
                graph.Dispose();
                // The bitmap and Graphics are disposed even when drawing throws, while the
                // MemoryStream goes back to the caller.
                SCheckCodeBitmap.Dispose();
            }
            return ms;
        }

        /// <summary>
        /// 颜色处理（这样看起来把颜色调柔和了）
        /// </summary>
        /// <returns></returns>
        private Color FontColor()
        {
            int intRed;
            int intGreen;
            int intBlue;

            Random random = new Random((int)DateTime.Now.Ticks);
            // Next(255) yields 0–254, and %128 then +128 maps that to 128–255 per channel: 200
            // becomes 72+128 = 200 and 100 becomes 228, so colors stay light.
            intRed = random.Next(255) % 128 + 128;
            intGreen = random.Next(255) % 128 + 128;
            intBlue = random.Next(255) % 128 + 128;

            return Color.FromArgb(intRed, intGreen, intBlue);
        }

        /// <summary>
        /// 页面上添加验证码img标签
        /// </summary>
        /// <param name="OutPage">输入页</param>
        public void CreateImg(Page OutPage)
        {
            // Clear discards any buffered page output, so that only the image bytes are sent.
            OutPage.Response.Clear();
            OutPage.Response.ContentType = "image/jpeg";

            // GenerateCheckCode must run before CreateCheckCodeImage, because the image draws
            // CheckCode and the session value has to match what is shown.
            MemoryStream ms = new MemoryStream();

            //生成验证码字符串
            GenerateCheckCode();

            //创建图像
            ms = CreateCheckCodeImage();

            //写图片文件流
            OutPage.Response.BinaryWrite(ms.ToArray());
        }

        /// <summary>
        /// 生成验证字符串
        /// </summary>
        private void GenerateCheckCode()
        {
            SetStr objstr = new SetStr();

            CheckCode = string.Empty;
            int number;
            char code;

            // Characters are drawn from a cryptographic generator, reading four bytes per
            // character as an Int32.
            System.Security.Cryptography.RNGCryptoServiceProvider random = new System.Security.Cryptography.RNGCryptoServiceProvider();
            byte[] randomBytes = new byte[4];

            // A zero length is replaced with 5, and the property keeps that value for later calls.
            if (ListFontNumber == 0) ListFontNumber = 5;
            for (int i = 0; i < ListFontNumber; i++)
            {
                random.GetBytes(randomBytes);
                // Masking with int.MaxValue clears the sign bit, so the modulo results below are
                // never negative.
                number = BitConverter.ToInt32(randomBytes, 0) & int.MaxValue;

                // Even values become digits and odd ones become letters: 42 gives '2', and 37
                // gives 'A'+11 = 'L'.
                if (number % 2 == 0)
                {
                    code = (char)('0' + (char)(number % 10));
                }
                else
                {
                    code = (char)('A' + (char)(number % 26));
                }

                CheckCode += code.ToString();
            }

            //将验证码值存储到session变量中
            Session[SessionName] = CheckCode;
        }

        #endregion

        #region 临时影响力记录

        /// <summary>
        /// 临时影响力记录
        /// </summary>
        public static void RecordViewer()
        {
            string sip = "";
            string surl = "";
            string sreferurl = "";

            // When a proxy header with a forwarded-for value is present, that value is used as the address.
            if (HttpContext.Current.Request.ServerVariables["HTTP_VIA"] != null && HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null)
            {
                sip = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString();
            }
            else
            {
                sip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"].ToString();
            }

            surl = HttpContext.Current.Request.Url.ToString();
            sreferurl = HttpContext.Current.Request.ServerVariables["HTTP_REFERER"];

            DataBase db = new DataBase();
            SqlConnection objconn = db.ReturnConn();
            SqlCommand mycmd = new SqlCommand();
            mycmd.Connection = objconn;
            // Calls ReordViewer with the address, the full URL, the referrer and a literal 0 as
            // the fourth argument. A missing referrer is bound as "".
            mycmd.CommandText = "exec ReordViewer @Ip,@Url,@ReferUrl,0";
            mycmd.Parameters.AddWithValue("@Ip", sip);
            mycmd.Parameters.AddWithValue("@Url", surl);
            mycmd.Parameters.AddWithValue("@ReferUrl", sreferurl ?? "");
            mycmd.ExecuteNonQuery();

            db.Dispose(objconn);
        }
        #endregion

        #region MAC验证是否通过的函数

        /// <summary>
        /// MAC验证是否通过
        /// </summary>
        /// <param name="MAC">MAC地址</param>
        /// <param name="uname">用户姓名</param>
        /// <param name="IsEncrypt"></param>
        /// <returns></returns>
        public static bool MACIsPass(string MAC, string uname, bool IsEncrypt)
        {
            bool blpass;
            DataBase db = new DataBase();
            SafeRequest objstr = new SafeRequest();

            string val = MAC ?? "";
            if (IsEncrypt)
            {
                // With IsEncrypt, the MAC is MD5-hashed twice, each time as the uppercase hex
                // string that HashPasswordForStoringInConfigFile returns, so the lookup uses the
                // double hash rather than the raw value.
                val = FormsAuthentication.HashPasswordForStoringInConfigFile(FormsAuthentication.HashPasswordForStoringInConfigFile(MAC, "md5"), "md5");
            }

            string sql = "select rowid from sysmacpass where MAC=@MAC and Pass=1"; //如果有找到并且为通过
            SqlConnection objconn = db.ReturnConn();
            SqlCommand mycmd = new SqlCommand();
            mycmd.Connection = objconn;
            mycmd.CommandText = sql;
            mycmd.Parameters.AddWithValue("@MAC", val);
            // The result is true only if a row with Pass=1 exists for this value. Each reader is
            // closed before the next command runs on the same connection.
            SqlDataReader dr = mycmd.ExecuteReader();
            blpass = dr.HasRows; // 判断返回的值
            dr.Close();

            sql = "select rowid from sysmacpass where MAC=@MAC";
            SqlCommand emycmd = new SqlCommand();
            emycmd.Connection = objconn;
            emycmd.CommandText = sql;
            emycmd.Parameters.AddWithValue("@MAC", val);
            SqlDataReader edr = emycmd.ExecuteReader();
            bool blexist = edr.HasRows;
            edr.Close();
            // An unknown value is inserted together with the filtered user name, so a first-time
            // MAC is stored and this call returns false; its approval is later set through Pass.
            if (!blexist)//如果在库中不存在，那么插入。
            {
                string iSql = "insert into sysmacpass(MAC,Name) values(@MAC,@Name)";
                SqlCommand imycmd = new SqlCommand();
                imycmd.Connection = objconn;
                imycmd.CommandText = iSql;
                imycmd.Parameters.AddWithValue("@MAC", val);
                imycmd.Parameters.AddWithValue("@Name", objstr.SafeRequestFilterStr(uname.Trim()));
                imycmd.ExecuteNonQuery();

            }
            db.Dispose(objconn);

            return blpass;
        }
        #endregion

        #region 显示信息

        /// <summary>
        /// 显示信息
        /// </summary>
        /// <param name="OutPage">输出对象</param>
        /// <param name="Msg">提示信息</param>
        public static void MsgShow(Page OutPage, string Msg)
        {
            // Msg is raw script, and passing true wraps it in script tags. Because the key is
            // always "" for the page type, only the first MsgShow per request is registered.
            OutPage.ClientScript.RegisterStartupScript(OutPage.GetType(), "", Msg, true);
        }
        #endregion

        #region 多选框勾选

        /// <summary>
        /// 多选框勾选
        /// </summary>
        /// <param name="cb">选项对象（多选框的ID）</param>
        /// <param name="CheckedInfo">选中项的值(逗号分割)</param>
        public static void CheckBoxChecked(CheckBoxList cb, string CheckedInfo)
        {
            // Padding with commas makes each item match only as a whole entry: "1,12" becomes
            // ",1,12,", so item "2" looks for ",2," and is not selected. Selected is only ever
            // set, never cleared.
            CheckedInfo = "," + CheckedInfo + ",";

            //当前的选项列表
            for (int i = 0; i < cb.Items.Count; i++)
            {
                if (CheckedInfo.IndexOf("," + cb.Items[i].Value.Trim() + ",") > -1)
                {
                    cb.Items[i].Selected = true;
                }
            }
        }
        #endregion

        #region 取得当前页面URL
        /// <summary>
        /// 取得当前页面URL
        /// </summary>
        public static string GetFullURL()
        {
            // Request["url"] searches QueryString, Form, Cookies and then ServerVariables, so it
            // normally reaches the URL server variable. "?" is always appended, so a request
            // without a query string yields something like "/page.aspx?".
            return HttpContext.Current.Request["url"].ToString() + "?" + HttpContext.Current.Request.ServerVariables["Query_String"].ToString();
        }
        #endregion

        #region 用于创建文件

        /// <summary>
        /// 用于创建文件
        /// </summary>
        /// <param name="Path">路径（绝对路径）</param>
        /// <param name="WriteStr">写入内容</param>
        /// <param name="Append">如果为false，那么生成之前一定先判断是否存在，要不然会覆盖原有文件。如果为真，那么都是追加</param>
        public static void CreateFile(string Path, string WriteStr, bool Append)
        {
            try
            {
                // With Append false the file is created or overwritten; with true the text is
                // added to the end, and the file is created if it is missing. The text is written
                // as UTF-8.
                StreamWriter var = new StreamWriter(Path, Append, System.Text.Encoding.UTF8);
                var.Write(WriteStr);
                var.Close();
                var.Dispose();
            }
            catch(Exception ex)
            {
                // The message is copied to ToolsPropertyVO.ErrorInfo before the exception is
                // rethrown with throw, which keeps the original stack trace.
                ToolsPropertyVO.ErrorInfo = ex.Message.ToString();
                throw;
            }
        }
        #endregion

    }
}
