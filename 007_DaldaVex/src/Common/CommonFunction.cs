/*
 * Static helpers for document handling: they map a file extension to a numeric document type and
 * that type to a display name, split a Windows-style path into folder, title and extension, format
 * a byte count as B, K or M text, fetch a new GUID from SQL Server, and convert strings to and
 * from Base64. GetDocType and GetDocTypeDesc share one set of codes (1 to 9, 11 and 12, with 99
 * for anything else), so a new type has to be added to both. The methods keep no state and can be
 * called in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
namespace DaldaVex.Common
{
    public class CommonFunction
	{
		public CommonFunction()
		{
		}
        /// <summary>
        /// Accepts digits, a minus sign only in the first position and at most one decimal point;
        /// any other character, a second point or a later minus gives false. An empty string, a
        /// lone "-" or a lone "." still return true, because only bad characters are rejected.
        /// </summary>
        protected static bool IsValidNumberString(string strNumber)
        {
            bool bPoint = false;
            for (int i = 0; i < strNumber.Length; i++)
            {
                if ((strNumber[i] == '-' && i > 0) || (strNumber[i] == '.' && bPoint)
                    || ((strNumber[i] < '0' || strNumber[i] > '9') && strNumber[i] != '-' && strNumber[i] != '.'))
                {
                    return false;
                }
                if (strNumber[i] == '.')
                {
                    bPoint = true;
                }
            }
            return true;
        }
        /// <summary>
        /// Matching ignores case because the extension is upper-cased first. The extension must
        /// come without its leading dot, which is how SplitFileName returns it. Code 10 is never
        /// produced, and unknown extensions give 99.
        /// </summary>
        public static int GetDocType(string strExt)
        {
            string strUpExt = strExt.ToUpper();
            if (strUpExt.Equals("DOC"))
            {
                return 1;
            }
            else if (strUpExt.Equals("XLS"))
            {
                return 2;
            }
            else if (strUpExt.Equals("PPT"))
            {
                return 3;
            }
            else if (strUpExt.Equals("TXT"))
            {
                return 4;
            }
            else if (strUpExt.Equals("PDF"))
            {
                return 5;
            }
            else if (strUpExt.Equals("HTM") || strUpExt.Equals("HTML"))
            {
                return 6;
            }
            else if (strUpExt.Equals("MPP"))
            {
                return 7;
            }
            else if (strUpExt.Equals("JPG") || strUpExt.Equals("GIF")
                || strUpExt.Equals("BMP"))
            {
                return 8;
            }
            else if (strUpExt.Equals("RAR") || strUpExt.Equals("ZIP"))
            {
                return 9;
            }
            else if (strUpExt.Equals("EXE"))
            {
                return 11;
            }
            else if (strUpExt.Equals("MSI"))
            {
                return 12;
            }
            return 99;
        }

        /// <summary>
        /// Asks the server for NEWID() over the caller's connection, which must already be open
        /// because ExecuteReader is called directly. Returns the GUID text, or an empty string if
        /// no row comes back.
        /// </summary>
        public static string CreateGUID(SqlConnection conn)
        {
            string strReturn = "";
            string strSQL = "SELECT NEWID()";
            SqlDataAdapter ada = new SqlDataAdapter(strSQL, conn);
            SqlDataReader reader = ada.SelectCommand.ExecuteReader();
            if (reader.HasRows && reader.Read())
            {
                strReturn = reader[0].ToString();
            }
            reader.Close();
            return strReturn;
        }

        /// <summary>
        /// Splits at the last dot first and then at the last backslash of what remains, so
        /// "C:\dir\a.txt" gives path "C:\dir", title "a" and ext "txt". With no dot the extension
        /// defaults to "DAT", and with no backslash the path is empty. Always returns true.
        /// </summary>
        public static bool SplitFileName(string strFullFileName,
            out string strPath, out string strTitle, out string strExt)
        {
            int nPos = strFullFileName.LastIndexOf(".");
            if (nPos >= 0)
            {
                strExt = strFullFileName.Substring(nPos + 1);
                strFullFileName = strFullFileName.Substring(0, nPos);
            }
            else
            {
                strExt = "DAT";
            }
            nPos = strFullFileName.LastIndexOf("\\");
            if (nPos >= 0)
            {
                strTitle = strFullFileName.Substring(nPos + 1);
                strPath = strFullFileName.Substring(0, nPos);
            }
            else
            {
                strTitle = strFullFileName;
                strPath = "";
            }
            return true;
        }

        /// <summary>
        /// Before parsing, drops everything from the first '.' and then from the first ',';
        /// int.Parse throws if what remains is not a plain integer. The two-digit fraction is
        /// remainder * 100 / 1024, zero-padded below 10: 1536 gives "1.50K", 1100 gives "1.07K" and
        /// 1572864 gives "1.50M". The thresholds are strict, so 1024 prints "1024B" and 1048576
        /// prints "1024.00K".
        /// </summary>
        public static string GetSizeDesc(string strDocSize)
        {
            int nPos = strDocSize.IndexOf('.');
            if (nPos > 0)
            {
                strDocSize = strDocSize.Substring(0, nPos);
            }
            nPos = strDocSize.IndexOf(',');
            if (nPos > 0)
            {
                strDocSize = strDocSize.Substring(0, nPos);
            }
            int nSize = int.Parse(strDocSize);
            if (nSize > 1048576)
            {
                nSize /= 1024;
                int nReset = nSize % 1024 * 100 / 1024;
                if (nReset > 9)
                {
                    return string.Format("{0}.{1}M", nSize / 1024, nReset);
                }
                else
                {
                    return string.Format("{0}.0{1}M", nSize / 1024, nReset);
                }
            }
            else if (nSize > 1024)
            {
                int nReset = nSize % 1024 * 100 / 1024;
                if (nReset > 9)
                {
                    return string.Format("{0}.{1}K", nSize / 1024, nReset);
                }
                else
                {
                    return string.Format("{0}.0{1}K", nSize / 1024, nReset);
                }
            }
            else
            {
                return string.Format("{0}B", nSize);
            }
        }

        /// <summary>
        /// Uses the same codes as GetDocType; 99, 10 or any other value gives the unknown-format
        /// text.
        /// </summary>
        public static string GetDocTypeDesc(int nDocType)
        {
            switch (nDocType)
            {
                case 1: return "Microsoft Word文档";
                case 2: return "Microsoft Excel工作表";
                case 3: return "PowerPoint演示文档";
                case 4: return "Txt文档";
                case 5: return "Adobe Acrobat文档";
                case 6: return "HTML文档";
                case 7: return "Microsoft Project文档";
                case 8: return "ACDSee 图像文档";
                case 9: return "ZIP/RAR压缩文件";
                case 11: return "应用程序";
                case 12: return "安装程序";
            }
            return "未知格式文档";
        }

        /// <summary>
        /// Reads the decoded bytes as UTF-16 little-endian (Encoding.Unicode), so it reverses
        /// String2Base64 but not Base64 made from UTF-8 text.
        /// </summary>
        public static string Base642String(string strBase64)
        {
            byte[] bytes = System.Convert.FromBase64String(strBase64);
            return System.Text.Encoding.Unicode.GetString(bytes);
        }

        public static string String2Base64(string str)
        {
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(str);
            return System.Convert.ToBase64String(bytes);
        }
	}
}
