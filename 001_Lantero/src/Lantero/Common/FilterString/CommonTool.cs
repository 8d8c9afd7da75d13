/*
 * Static helpers for pages: null-or-empty defaults, DES encryption and decryption of strings as
 * Base64, a configured site address, and display formatting for areas and truncated text. The
 * parameterless-key Cryptor and Dcryptor read their key and IV from the "key" and "vi"
 * appSettings, while the overloads take them as arguments. Both pairs use the first 8 characters
 * of each, UTF-8 encoded, with the provider's default CBC mode and PKCS7 padding. Text is
 * encrypted from UTF-8 into Base64 and decryption reverses exactly that, so a value decrypts only
 * with the key and IV that produced it.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Configuration;

namespace Lantero.Common.FilterString
{
    public class CommonTool
    {
        /// <summary>
        /// 判断传入值是否null,如果为null则返回参数
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string IsNull(object obj, string val)
        {
            // An empty ToString result counts as missing too, so DBNull.Value, whose ToString is
            // "", also yields val.
            if (obj == null || obj.ToString().Length < 1)
            {
                return val;
            }
            return obj.ToString();
        }

        /// <summary>
        /// 判断传入值是否null,如果为null则返回参数
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static int IsNull(object obj, int val)
        {
            if (obj == null || obj.ToString().Length < 1)
            {
                return val;
            }
            // Convert.ToInt32 parses strings and converts numbers: "12" gives 12, "abc" or "3.7"
            // throws FormatException, and a double 3.7 rounds to 4.
            return Convert.ToInt32(obj);
        }

        /// <summary>
        /// 加密函数
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string Cryptor(string val)
        {
            //读取加密密钥
            string SqlKey = ConfigurationManager.AppSettings["key"];
            //建立iv(加密初始化向量)
            string SqlVi = ConfigurationManager.AppSettings["vi"];
            //1 声明内存流
            MemoryStream MyMemoryStream = new MemoryStream();
            //2 实例化DEC对象
            DESCryptoServiceProvider DESProvider = new DESCryptoServiceProvider();
            //3 初始化向量
            DESProvider.IV = Encoding.UTF8.GetBytes(SqlVi.Substring(0, 8));
            //4 设置密钥
            byte[] MyKey = Encoding.UTF8.GetBytes(SqlKey.Substring(0, 8));
            // DES needs exactly 8 key bytes. A setting shorter than 8 characters makes Substring
            // throw ArgumentOutOfRangeException, and non-ASCII characters encode to more than 8
            // UTF-8 bytes, which the Key setter rejects with CryptographicException. The IV above
            // follows the same rule.
            DESProvider.Key = MyKey;
            //5 声明加密流
            CryptoStream MyCryptoStream=new CryptoStream(MyMemoryStream,DESProvider.CreateEncryptor(),CryptoStreamMode.Write);
            //6 获得待加密数据
            byte[] MyUTF8Str = Encoding.UTF8.GetBytes(val);
            //7 加密数据
            MyCryptoStream.Write(MyUTF8Str, 0, MyUTF8Str.Length);
            // FlushFinalBlock writes the last padded block, so output is a whole number of 8-byte
            // blocks: 5 input bytes give 8 bytes (12 Base64 characters), and 8 input bytes give
            // 16, since a full padding block is added.
            MyCryptoStream.FlushFinalBlock();
            //8 获得加密结果
            string Result = Convert.ToBase64String(MyMemoryStream.ToArray());
            //9 返回结果
            return Result;
        }

        /// <summary>
        /// 解密函数
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string Dcryptor(string val)
        {
            //读取加密密钥
            string SqlKey = ConfigurationManager.AppSettings["key"];
            //建立iv(加密初始化向量)
            string SqlVi = ConfigurationManager.AppSettings["vi"];
            //1 声明内存流
            MemoryStream MyMemoryStream = new MemoryStream();
            //2 实例化DEC对象
            DESCryptoServiceProvider DESProvider = new DESCryptoServiceProvider();
            //3 初始化向量
            DESProvider.IV = Encoding.UTF8.GetBytes(SqlVi.Substring(0, 8));
            //4 设置密钥
            byte[] MyKey = Encoding.UTF8.GetBytes(SqlKey.Substring(0, 8));
            // Must match the key and IV used by Cryptor, with the same 8-character limits.
            DESProvider.Key = MyKey;
            //5 声明解密流
            CryptoStream MyCryptoStream = new CryptoStream(MyMemoryStream, DESProvider.CreateDecryptor(), CryptoStreamMode.Write);
            //6 获得待解密数据
            byte[] MyUTF8Str = Convert.FromBase64String(val);
            //7 解密数据
            MyCryptoStream.Write(MyUTF8Str, 0, MyUTF8Str.Length);
            // Padding is checked and stripped here, so a wrong key or IV usually surfaces as a
            // CryptographicException at this point; non-Base64 input has already failed in
            // FromBase64String with FormatException.
            MyCryptoStream.FlushFinalBlock();
            //8 获得解密結果
            string Result = Encoding.UTF8.GetString(MyMemoryStream.ToArray());
            //9 返回结果
            return Result;
        }

        /// <summary>
        /// 加密函数可以传入key和iv值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string Cryptor(string key,string iv,string val)
        {
            //1 声明内存流
            MemoryStream MyMemoryStream = new MemoryStream();
            //2 实例化DEC对象
            DESCryptoServiceProvider DESProvider = new DESCryptoServiceProvider();
            //3 初始化向量
            DESProvider.IV = Encoding.UTF8.GetBytes(iv.Substring(0, 8));
            //4 设置密钥
            byte[] MyKey = Encoding.UTF8.GetBytes(key.Substring(0, 8));
            // Same steps as the configuration-based Cryptor, with key and iv taken from the
            // arguments; each needs at least 8 characters, and null throws NullReferenceException
            // at Substring.
            DESProvider.Key = MyKey;
            //5 声明加密流
            CryptoStream MyCryptoStream = new CryptoStream(MyMemoryStream, DESProvider.CreateEncryptor(), CryptoStreamMode.Write);
            //6 获得待加密数据
            byte[] MyUTF8Str = Encoding.UTF8.GetBytes(val);
            //7 加密数据
            MyCryptoStream.Write(MyUTF8Str, 0, MyUTF8Str.Length);
            MyCryptoStream.FlushFinalBlock();
            //8 获得加密结果
            string Result = Convert.ToBase64String(MyMemoryStream.ToArray());
            //9 返回结果
            return Result;
        }

        /// <summary>
        /// 解密函数可以传入参数key和iv
        /// </summary>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string Dcryptor(string key,string iv,string val)
        {
            //1 声明内存流
            MemoryStream MyMemoryStream = new MemoryStream();
            //2 实例化DEC对象
            DESCryptoServiceProvider DESProvider = new DESCryptoServiceProvider();
            //3 初始化向量
            DESProvider.IV = Encoding.UTF8.GetBytes(iv.Substring(0, 8));
            //4 设置密钥
            byte[] MyKey = Encoding.UTF8.GetBytes(key.Substring(0, 8));
            // Reverses the three-argument Cryptor only when given the same key and iv.
            DESProvider.Key = MyKey;
            //5 声明解密流
            CryptoStream MyCryptoStream = new CryptoStream(MyMemoryStream, DESProvider.CreateDecryptor(), CryptoStreamMode.Write);
            //6 获得待解密数据
            byte[] MyUTF8Str = Convert.FromBase64String(val);
            //7 解密数据
            MyCryptoStream.Write(MyUTF8Str, 0, MyUTF8Str.Length);
            MyCryptoStream.FlushFinalBlock();
            //8 获得解密結果
            string Result = Encoding.UTF8.GetString(MyMemoryStream.ToArray());
            //9 返回结果
            return Result;
        }

        /// <summary>
        /// 获得域名
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentUrl()
        {
            // The AppSettings indexer returns null when CurrentUrl is not configured.
            return ConfigurationManager.AppSettings["CurrentUrl"];
        }

        /// <summary>
        /// 清晰显示建筑面积（面积格式化）
        /// </summary>
        /// <param name="area">建筑面积值</param>
        /// <returns></returns>
        public static string FormartBuilderArea(string area)
        {
            if (string.IsNullOrEmpty(area))
            {
                return area;
            }
            string strArea = area;
            // Only values with at least two characters after the first point go further: "120.5"
            // and "120" come back as given.
            if (strArea.IndexOf(".") < 0 || strArea.IndexOf(".") + 3 > strArea.Length)
            {
                return strArea;
            }
            // Only the first two decimals decide: "120.00" becomes "120", "120.50" becomes
            // "120.5", while "120.55" and "120.05" stay as they are. Digits past the second are
            // dropped whenever a cut applies, so "120.005" becomes "120".
            string strBaseString = strArea.Substring((strArea.IndexOf(".") + 1), 2);
            if (strBaseString.EndsWith("00"))
            {
                strArea = strArea.Substring(0, strArea.IndexOf("."));
            }
            else if (strBaseString.EndsWith("0"))
            {
                strArea = strArea.Substring(0, strArea.IndexOf(".") + 2);
            }
            return strArea;
        }

        /// <summary>
        /// 字符截取格式化
        /// </summary>
        /// <param name="meg"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string FormatShowMessage(object meg, int length)
        {
            if (meg == null || string.IsNullOrEmpty(meg.ToString()))
            {
                return "";
            }
            string data = meg.ToString();
            // The length test uses the trimmed text but the cut is taken from the untrimmed text:
            // "  abcdef" with length 4 gives "  ab…". Text within the limit is returned trimmed.
            if (data.Trim().Length> length) data = data.Substring(0, length) + "…";
            else data = meg.ToString().Trim();
            return data;
        }
    }
}
