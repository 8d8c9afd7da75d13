/*
 * Splits mixed text, which may carry HTML tags and escaped characters, into words by character
 * class, and looks up spellings in the shp_spell table. GetCharType classes one character.
 * GetNextWord uses it with FindRightBracket and FindCodingEndPos to find the next run of
 * same-class characters, stepping over tags and treating each escape sequence as the character it
 * encodes. DelHtmlTag then strips tags and decodes escapes inside a run. GetAbbrContext drives
 * GetNextWord and DelHtmlTag over a whole text. Everything except the empty constructor is static,
 * and no state is shared between calls.
 */
using System.Text;
using System.Data.SqlClient;

namespace DaldaVex.Common
{
    public class TextBase
    {
        /// <summary>
        /// The order of the values matters: GetNextWord treats every value above enumSymbol as part
        /// of a word, and enumNull marks that no word has started.
        /// </summary>
        public enum enumCharType { enumNull, enumSymbol, enumNumeric, enumChar, enumLatin, enumGreece, enumCJK, enumChinese }

        public TextBase()
        {
        }

        /// <summary>
        /// 多個文本分析基本方法
        /// </summary>
        /// <param name="strContext">傳入文本</param>
        /// <returns>去掉標記後以空格分隔的文本</returns>
        public static string GetAbbrContext(string strContext)
        {
            int nPos = 0, nLen;
            string strOut = "";

            TextBase.enumCharType type, typeOut = TextBase.enumCharType.enumNull;
            string strWord;
            while (GetNextWord(strContext, ref nPos, out nLen, out type))
            {
                // A space goes between two words only when either side is enumChar or enumLatin,
                // so Chinese, digits and Greek join up. Example: "<b>ab</b>中文" yields the run
                // "ab</b>" as enumChar, then 中 and 文 singly, and the output is "ab 中文".
                if (typeOut == TextBase.enumCharType.enumChar || typeOut == TextBase.enumCharType.enumLatin ||
                    type == TextBase.enumCharType.enumChar || type == TextBase.enumCharType.enumLatin)
                {
                    if (strOut.Length > 0) strOut += " ";
                }

                // The run can still contain tags and escapes that GetNextWord stepped over, so
                // they are stripped and decoded here.
                strWord = DelHtmlTag(strContext.Substring(nPos, nLen));
                strOut += strWord;
                typeOut = type;
                nPos += nLen;
            }

            return strOut;
        }

        /// <summary>
        /// 將漢字變化爲拼音
        /// </summary>
        /// <param name="strOneChar">一個漢字</param>
        /// <param name="strSpell">輸出的拼音</param>
        /// <returns>有沒有找到要求的結果</returns>
        public static bool GetSpell(string strOneChar, out string strSpell, SqlConnection conn)
        {
            string strSql;
            // Input whose first character is above 'z' is looked up by the hz column, and anything
            // else, an empty string included, by py1. Only the first row returned is used, and
            // conn must already be open for ExecuteReader.
            if (strOneChar.Length > 0 && strOneChar[0] > 'z')
            {
                strSql = "select py2 from shp_spell where hz=@word";
            }
            else
            {
                strSql = "select py2 from shp_spell where py1=@word";
            }
            SqlCommand cmd = new SqlCommand(strSql, conn);
            cmd.Parameters.AddWithValue("@word", strOneChar);
            SqlDataReader reader = cmd.ExecuteReader();

            // With no row, the input itself is handed back as the spelling, so callers can use
            // strSpell either way.
            if (reader.HasRows && reader.Read())
            {
                strSpell = reader["py2"].ToString();
                reader.Close();
                return true;
            }
            reader.Close();
            strSpell = strOneChar;
            return false;
        }

        /// <summary>
        /// 去掉所有的HTML標記
        /// </summary>
        /// <param name="strText">傳入文本</param>
        /// <returns>去掉HTML標記後的文本</returns>
        public static string DelHtmlTag(string strText)
        {
            int nBegPos = 0, nEndPos;
            string strOut = "";
            while (nBegPos < strText.Length)
            {
                // A '<' with a matching '>' drops the whole tag. An unmatched '<' is dropped
                // alone, and the text after it is kept.
                if (strText[nBegPos] == '<')
                {
                    if (FindRightBracket(strText, nBegPos + 1, out nEndPos))
                        nBegPos = nEndPos + 1;
                    else
                        nBegPos++;
                }
                else if (strText[nBegPos] == '\\' || strText[nBegPos] == '%' || strText[nBegPos] == '&')
                {
                    int nPos;
                    char ch;
                    if (FindCodingEndPos(strText, nBegPos, out nPos, out ch) != TextBase.enumCharType.enumNull)
                    {
                        nBegPos = nPos + 1;
                        strOut += ch;
                    }
                    else
                        strOut += strText[nBegPos++]; // no escape it knows: the character stays
                }
                else
                {
                    strOut += strText.Substring(nBegPos, 1);
                    nBegPos++;
                }
            }

            return strOut;
        }

        /// <summary>
        /// 獲得下一個所處的字符類型
        /// </summary>
        /// <param name="strText">傳入文本</param>
        /// <param name="nBegPos">開始檢測的位置</param>
        /// <param name="nCount">一個字符的長度</param>
        /// <returns>有沒有找到</returns>
        public static bool GetNextWord(string strText, ref int nBegPos, out int nCount)
        {
            TextBase.enumCharType type;
            return GetNextWord(strText, ref nBegPos, out nCount, out type);
        }

        /// <summary>
        /// 獲得下一個字符類型
        /// </summary>
        /// <param name="strText">傳入文本</param>
        /// <param name="nBegPos">開始檢測的位置</param>
        /// <param name="nCount">下一個字符類型字符的長度</param>
        /// <param name="enumType">輸出下一個字符的類型</param>
        /// <returns>有沒有找到</returns>
        public static bool GetNextWord(string strText, ref int nBegPos, out int nCount,
                                       out TextBase.enumCharType enumType)
        {
            // On success nBegPos is moved to the start of the run and nCount is the run's length
            // in source characters. On failure nBegPos is left unchanged.
            nCount = 0;

            int nPos = nBegPos;
            TextBase.enumCharType type = TextBase.enumCharType.enumNull, typeTemp;
            while (nPos < strText.Length)
            {
                int nPosInc;

                // A complete tag is skipped in either state, so a tag inside a run counts in its
                // length but never ends it.
                if (strText[nPos] == '<')
                {
                    int nPos2;
                    if (FindRightBracket(strText, nPos + 1, out nPos2))
                    {
                        nPos = nPos2 + 1;
                        continue;
                    }
                    else
                    {
                        nPosInc = 1;
                        typeTemp = TextBase.enumCharType.enumSymbol;
                    }
                }
                else if (strText[nPos] == '\\' || strText[nPos] == '%' || strText[nPos] == '&')
                {
                    int nPos2;
                    // An escape is one unit of the class of the character it decodes to and spans
                    // all its source characters. An unrecognised '\\', '%' or '&' counts as a
                    // one-character symbol.
                    typeTemp = FindCodingEndPos(strText, nPos, out nPos2);
                    if (typeTemp != TextBase.enumCharType.enumNull)
                    {
                        nPosInc = nPos2 - nPos + 1;
                    }
                    else
                    {
                        nPosInc = 1;
                        typeTemp = TextBase.enumCharType.enumSymbol;
                    }
                }
                else
                {
                    typeTemp = TextBase.GetCharType(strText[nPos]);
                    nPosInc = 1;
                }

                //判斷字符類型
                if (type == TextBase.enumCharType.enumNull)
                {
                    if (typeTemp == TextBase.enumCharType.enumChinese)
                    {
                        nBegPos = nPos;
                        nCount = nPosInc;
                        enumType = typeTemp;
                        return true;
                    }
                    else if (typeTemp > TextBase.enumCharType.enumSymbol)
                    {
                        nBegPos = nPos;
                        nPos += nPosInc;
                        type = typeTemp;
                    }
                    else
                        nPos += nPosInc;
                }
                else
                {
                    // A run ends at the first unit of another class, a symbol or a Chinese
                    // character included, and that unit is left for the next call.
                    if (typeTemp != type)
                    {
                        nCount = nPos - nBegPos;
                        enumType = type;
                        return true;
                    }
                    nPos += nPosInc;
                }
            }
            // Reaching the end inside a run returns what was gathered, including any tags after
            // its last character.
            nCount = type == TextBase.enumCharType.enumNull ? 0 : nPos - nBegPos;
            enumType = type;
            return (nCount > 0);
        }

        /// <summary>
        /// 在文本中找到左尖括號'<'所對應的右尖括號'>'的位置
        /// </summary>
        /// <param name="strText">傳入文本</param>
        /// <param name="nBegPos">開始位置</param>
        /// <param name="nPos">對應右尖括號'>'的位置</param>
        /// <returns>有沒有找到</returns>
        private static bool FindRightBracket(string strText, int nBegPos, out int nPos)
        {
            int nStatus = 0; //0 new search, 1 single quote, 2 double quote
            // Scanning starts just after the '<'. Quoted text is passed over, so in <a
            // title='x>y'> the quoted '>' is ignored. An unquoted '<' first, or running off the
            // end even inside an open quote, means no match.
            while (nBegPos < strText.Length)
            {
                if (nStatus == 0)
                {
                    switch (strText[nBegPos])
                    {
                        case '<':
                            nPos = 0;
                            return false;
                        case '>':
                            nPos = nBegPos;
                            return true;
                        case '\'':
                            nStatus = 1;
                            break;
                        case '"':
                            nStatus = 2;
                            break;
                    }
                }
                else
                {
                    if ((nStatus == 1 && strText[nBegPos] == '\'') ||
                        (nStatus == 2 && strText[nBegPos] == '"'))
                        nStatus = 0;
                }

                nBegPos++;
            }
            nPos = 0;
            return false;
        }

        private static TextBase.enumCharType FindCodingEndPos(string strText, int nBegPos, out int nPos)
        {
            char ch;
            return FindCodingEndPos(strText, nBegPos, out nPos, out ch);
        }

        /// <summary>
        /// 檢測像'&#123;'或'&#L123;'這種編碼字符串，找到編碼字符的下一個非編碼位置
        /// </summary>
        /// <param name="strText">傳入文本</param>
        /// <param name="nBegPos">開始檢測的位置</param>
        /// <param name="nPos">找到的編碼字符的下一個非編碼位置</param>
        /// <param name="chOut">輸出解碼的字符</param>
        /// <returns>有沒有找到要求的結果</returns>
        private static TextBase.enumCharType FindCodingEndPos(string strText, int nBegPos, out int nPos, out char chOut)
        {
            // On success nPos is the index of the escape's last character, not the one after it,
            // so callers add one. Every failure returns enumNull with nPos 0 and chOut '\0'.
            if (nBegPos < strText.Length)
            {
                if (strText[nBegPos] == '\\') // 檢測像'\u123a'這樣的字符串
                {
                    if (strText.Length >= nBegPos + 6 &&
                        (strText[nBegPos + 1] == 'u' || strText[nBegPos + 1] == 'U'))
                    {
                        int nValue = 0;
                        for (int i = nBegPos + 2; i < nBegPos + 6; i++)
                        {
                            int nData;
                            if (TextBase.IsHexChar(strText[i], out nData))
                            {
                                nValue *= 16;
                                nValue += nData;
                            }
                            else
                            {
                                nPos = 0;
                                chOut = '\0';
                                return TextBase.enumCharType.enumNull;
                            }
                        }
                        nPos = nBegPos + 5;
                        chOut = (char)nValue;
                        return GetCharType(chOut);
                    }
                }
                else if (strText[nBegPos] == '%') // 檢測像'%e6%b5%8b' or '%ce%c4'這樣的字符串
                {
                    if (strText.Length >= nBegPos + 6)
                    {
                        // A first hex digit of e or E selects three UTF-8 bytes, and any other
                        // selects two bytes. The three-byte form needs nine characters, or it
                        // falls through to the failure below.
                        if (strText[nBegPos + 1] == 'e' || strText[nBegPos + 1] == 'E')
                        {
                            if (strText.Length >= nBegPos + 9)
                            {
                                int nData;
                                byte[] strOut = new byte[3];
                                // Offsets 3 and 6 must be '%'. Offsets 1, 4 and 7 give the high
                                // nibble and 2, 5 and 8 the low nibble of bytes i / 3. Example:
                                // %e4%b8%ad gives bytes E4 B8 AD, which UTF-8 decodes to 中.
                                for (int i = 1; i < 9; i++)
                                {
                                    if (i % 3 == 0) //是否是'%'
                                    {
                                        if (strText[i + nBegPos] != '%')
                                        {
                                            nPos = 0;
                                            chOut = '\0';
                                            return TextBase.enumCharType.enumNull;
                                        }
                                    }
                                    else if (IsHexChar(strText[i + nBegPos], out nData))
                                    {
                                        if (i % 3 == 1) // 離開頭'%'一個字符的是第一個，除以3改爲0了
                                            strOut[i / 3] = (byte)(nData * 16);
                                        else
                                            strOut[i / 3] += (byte)nData;
                                    }
                                    else
                                    {
                                        nPos = 0;
                                        chOut = '\0';
                                        return TextBase.enumCharType.enumNull;
                                    }
                                }
                                nPos = nBegPos + 8;
                                // Only the first decoded character is kept. Invalid UTF-8 becomes
                                // the replacement character, which GetCharType classes as
                                // enumSymbol.
                                chOut = Encoding.UTF8.GetString(strOut)[0];
                                return GetCharType(chOut);
                            }
                        }
                        else // '%'後面不是'e'，也就不是3個字符的漢字
                        {
                            int nData;
                            byte[] strOut = new byte[2];
                            for (int i = 1; i < 6; i++)
                            {
                                if (i % 3 == 0) //是否是'%'
                                {
                                    if (strText[i + nBegPos] != '%')
                                    {
                                        nPos = 0;
                                        chOut = '\0';
                                        return TextBase.enumCharType.enumNull;
                                    }
                                }
                                else if (IsHexChar(strText[i + nBegPos], out nData))
                                {
                                    if (i % 3 == 1) // 離開頭'%'一個字符的是第一個，除以3改爲0了
                                        strOut[i / 3] = (byte)(nData * 16);
                                    else
                                        strOut[i / 3] += (byte)nData;
                                }
                                else
                                {
                                    nPos = 0;
                                    chOut = '\0';
                                    return TextBase.enumCharType.enumNull;
                                }
                            }
                            nPos = nBegPos + 5;
                            // The two bytes are decoded with Encoding.Default, so the character
                            // depends on the platform's default encoding.
                            chOut = Encoding.Default.GetString(strOut)[0];
                            return GetCharType(chOut);
                        }
                    }
                    nPos = 0;
                    chOut = '\0';
                    return TextBase.enumCharType.enumNull;
                }
                else if (strText[nBegPos] == '&') // 檢測像'&#21345;'這樣的字符串
                {
                    // Two entities must come in a row, as &#NNN;&#NNN;, each giving one decimal
                    // byte, and the pair is decoded together with Encoding.Default. A single
                    // entity followed by anything but '&' fails.
                    byte[] ch = new byte[2];
                    int nStat = 0; //0 switch next, 1 position 1, 2 position 2
                    int nStat2 = 1; //0 switch next, 1 search number, 2 match number
                    // nCH counts the digits in the current entity, and a fourth digit fails the
                    // parse.
                    int nCH = 0;
                    int nPos2 = nBegPos + 1;
                    int nData;

                    while (nStat < 2 && nPos2 < strText.Length)
                    {
                        switch (nStat2)
                        {
                            case 0:
                                if (strText[nPos2] == '&')
                                    nStat2 = 1;
                                else
                                {
                                    nPos = 0;
                                    chOut = '\0';
                                    return TextBase.enumCharType.enumNull;
                                }
                                break;
                            case 1:
                                if (strText[nPos2] == '#')
                                    nStat2 = 2;
                                else
                                {
                                    nPos = 0;
                                    chOut = '\0';
                                    return TextBase.enumCharType.enumNull;
                                }
                                ch[nStat] = 0;
                                break;
                            case 2:
                                // In this state a character that is neither a digit nor ';' is
                                // passed over without ending the entity.
                                if (strText[nPos2] == ';')
                                {
                                    nCH = 0;
                                    nStat2 = 0;
                                    nStat++;
                                }
                                else if (IsDecChar(strText[nPos2], out nData))
                                {
                                    if (nCH == 3)
                                    {
                                        nPos = 0;
                                        chOut = '\0';
                                        return TextBase.enumCharType.enumNull;
                                    }
                                    // In the default unchecked context byte arithmetic wraps, so a
                                    // value above 255 keeps its remainder modulo 256. For example,
                                    // 300 becomes 44.
                                    ch[nStat] *= 10;
                                    ch[nStat] += (byte)nData;
                                    nCH++;
                                }
                                break;
                        }

                        nPos2++;
                    }
                    if (nStat < 2)
                    {
                        nPos = 0;
                        chOut = '\0';
                        return TextBase.enumCharType.enumNull;
                    }
                    // nPos2 has already moved past the second ';', so nPos lands on it. Example:
                    // &#214;&#208; at index 0 gives 11.
                    nPos = nPos2 - 1;
                    chOut = Encoding.Default.GetString(ch)[0];
                    return GetCharType(chOut);
                }
            }
            nPos = 0;
            chOut = '\0';
            return TextBase.enumCharType.enumNull;
        }

        /// <summary>
        /// 判斷是否是十進制的字符
        /// </summary>
        /// <param name="ch">要檢測的字符</param>
        /// <param name="nValue">十進制數字</param>
        /// <returns>有沒有檢測到</returns>
        private static bool IsDecChar(char ch, out int nValue)
        {
            if (ch >= '0' && ch <= '9')
            {
                nValue = ch - '0';
                return true;
            }
            nValue = 0;
            return false;
        }

        /// <summary>
        /// 判斷是否是十六進制的字符
        /// </summary>
        /// <param name="ch">要檢測的字符</param>
        /// <param name="nValue">十六進制數字</param>
        /// <returns>有沒有檢測到</returns>
        private static bool IsHexChar(char ch, out int nValue)
        {
            // Both letter cases are accepted, and nValue is 0 when the character is not a hex
            // digit.
            if (ch >= '0' && ch <= '9')
            {
                nValue = ch - '0';
                return true;
            }
            if (ch >= 'a' && ch <= 'f')
            {
                nValue = ch - 'a' + 10;
                return true;
            }
            if (ch >= 'A' && ch <= 'F')
            {
                nValue = ch - 'A' + 10;
                return true;
            }

            nValue = 0;
            return false;
        }

        /// <summary>
        /// 判斷是否是SCRIPT開始段
        /// </summary>
        /// <param name="strText">傳入文本</param>
        /// <returns>是不是這段SCRIPT文本</returns>
        private static bool IsScriptSection(string strText)
        {
            if (strText.Length >= 6)
            {
                int i = 0;
                for (; i < strText.Length; i++)
                {
                    if (strText[0] != ' ' && strText[0] != '\r' && strText[0] != '\n' &&
                        strText[0] != '\t' && strText[0] != '/')
                        break;
                }

                if (i <= strText.Length - 6)
                {
                    int nPos = i + 6;
                    // The keyword must be followed by whitespace or by the end of the text.
                    if (strText.Length > i + 6 &&
                        strText[nPos] != ' ' && strText[nPos] != '\r' &&
                        strText[nPos] != '\n' && strText[nPos] != '\t'
                       )
                        return false;

                    string strKey = "script";
                    for (int j = i; j < i + 6; j++)
                    {
                        // Subtracting 32 gives the upper-case letter, so each of the six letters
                        // matches in either case.
                        if (strText[j] != strKey[j - i] && strText[j] != strKey[j - i] - 32)
                            return false;
                    }
                    return true;
                }
            }
            return false;
        }

        public static TextBase.enumCharType GetCharType(char ch)
        {
            // nChar holds ascending boundaries, and eChar[i] is the class of characters from
            // nChar[i-1] up to but not including nChar[i]. Every gap is enumSymbol, as is anything
            // at or above the last boundary.
            int[] nChar = new int[]{  48,58,
                                      65,91,
                                      97,123,
                                      0xc0,506,
                                      913,1106,
                                      12324,12586,
                                      13383,65070,
                                      0xff10,0xff1a,
                                      0xff21,0xff3b,
                                      0xff41,0xff5b
                                   };

            TextBase.enumCharType[] eChar = new TextBase.enumCharType[]
                                   { TextBase.enumCharType.enumSymbol,TextBase.enumCharType.enumNumeric,
                                     TextBase.enumCharType.enumSymbol,TextBase.enumCharType.enumChar,
                                     TextBase.enumCharType.enumSymbol,TextBase.enumCharType.enumChar,
                                     TextBase.enumCharType.enumSymbol,TextBase.enumCharType.enumLatin,
                                     TextBase.enumCharType.enumSymbol,TextBase.enumCharType.enumGreece,
                                     TextBase.enumCharType.enumSymbol,TextBase.enumCharType.enumCJK,
                                     TextBase.enumCharType.enumSymbol,TextBase.enumCharType.enumChinese,
                                     TextBase.enumCharType.enumSymbol,TextBase.enumCharType.enumNumeric,
                                     TextBase.enumCharType.enumSymbol,TextBase.enumCharType.enumChar,
                                     TextBase.enumCharType.enumSymbol,TextBase.enumCharType.enumChar,
                                     TextBase.enumCharType.enumSymbol
                                   };

            // Each branch searches only its slice of the table. Example: 'k' (107) is below
            // nChar[6] and first falls below 123, giving eChar[5], enumChar. 0x4E2D lies from
            // 13383 up to 65070, giving eChar[13], enumChinese.
            if (ch >= nChar[12]) // enumChinese/enumNumeric/enumChar
            {
                for (int i= 13; i < nChar.Length; i++)
                { 
                    if (ch < nChar[i])
                        return eChar[i];
                }
                return TextBase.enumCharType.enumSymbol;
            }
            else if (ch < nChar[6]) // enumSymbol/enumNumeric/enumChar
            {
                for (int i = 0; i < 6; i++)
                {
                    if (ch < nChar[i])
                        return eChar[i];
                }
            }
            else // enumLatin/enumGreece/enumCJK
            {
                for (int i = 7; i < 12; i++)
                {
                    if (ch < nChar[i])
                        return eChar[i];
                }
            }

            // This is reached when a branch finds no boundary above ch, as for 123 up to 0xBF or
            // for 12586 up to 13382.
            return TextBase.enumCharType.enumSymbol;
        }

    }
}
