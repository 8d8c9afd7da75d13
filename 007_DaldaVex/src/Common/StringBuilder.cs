using System;
using System.Text;

namespace DaldaVex.Common
{
    public class StringBuilder : CommonFunction
    {
        public StringBuilder() { }

        public static string CombineCollection(string strCol1, string strCol2, char charSplit)
        {
            // Null input is not accepted, since Length is read on both. If either list is empty
            // the other is returned as is, without removing duplicates or empty items.
            if (strCol1.Length == 0 || strCol2.Length == 0)
                return strCol1 + strCol2;
            string strRet = strCol1 + charSplit + strCol2,
                strCol = strRet;
            string[] strArr = strCol.Split(charSplit);
            // The result starts and ends with the separator so each item can be matched whole:
            // ",a,b," holds "a" but not "ab". For "a,b" and "b,c" the result is ",a,b,c,", which
            // trims to "a,b,c".
            strRet = charSplit.ToString();
            for (int i = 0; i < strArr.Length; i++)
                if (strArr[i].Length > 0 && strRet.IndexOf(charSplit + strArr[i] + charSplit) < 0)
                    strRet += strArr[i] + charSplit;
            // If every item was empty the result is only the separator, which gives an empty string.
            if (strRet.Length > 1)
                return strRet.Substring(1, strRet.Length - 2);
            return "";
        }

        public static string CombineCollection(string strCol1, string strCol2)
        {
            return CombineCollection(strCol1, strCol2, ',');
        }

        public static string GetInterCollection(string strCol1, string strCol2, char charSplit)
        {
            if (strCol1.Length == 0 || strCol2.Length == 0)
                return "";
            string[] strArr = strCol1.Split(charSplit);
            // The second list is wrapped in separators so items match whole. Order follows
            // strCol1, and duplicates there are kept: "a,a,b" against "a" gives "a,a".
            strCol2 = charSplit + strCol2 + charSplit;
            string strRet = "";
            for (int i = 0; i < strArr.Length; i++)
                if (strCol2.IndexOf(charSplit + strArr[i] + charSplit) >= 0)
                {
                    if (strRet.Length > 0)
                        strRet += charSplit;
                    strRet += strArr[i];
                }
            return strRet;
        }

        public static string GetInterCollection(string strCol1, string strCol2)
        {
            return GetInterCollection(strCol1, strCol2, ',');
        }
    }
}
