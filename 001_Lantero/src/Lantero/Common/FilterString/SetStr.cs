/*
 * Reversible text encoding: EndSetStr encodes and GetEndStr decodes, as DataBase does for its
 * connection string. Encoding pair-swaps the characters, writes each byte of the default encoding
 * as decimal digits followed by one or two random letters, then pair-swaps that result. Decoding
 * swaps back, splits on the letters, turns each number into a character and swaps once more. The
 * random letters make each encoded output vary, but decoding discards them.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Lantero.Common.FilterString
{
    public class SetStr
    {
        public SetStr()
        {
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        public string EndSetStr(string Str)
        {
            return GetByte(GetStr(Str));
        }

        /// <summary>
        /// 奇偶位字符互换
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        private string GetStr(string Str)
        {
            // Swaps each pair of neighbours: "abcd" gives "badc". For odd length the last
            // character is paired with an added space, so "abc" gives "ba c", and applying it
            // again gives "abc " with a trailing space.
            string NewStr = "";
            string NewEverStr;
            StringBuilder StrB = new StringBuilder();
            StringBuilder StrA = new StringBuilder();
            
            for (int i = 0; i < Str.Length; i++)
            {
                NewEverStr = Str.Substring(i, 1);
                if (i % 2 == 1)
                {
                    StrA.Append(NewEverStr);
                }
                else
                {
                    StrB.Append(NewEverStr);
                }
            }

            string BStr = StrB.ToString();
            string AStr = StrA.ToString();

            if (BStr.Length > AStr.Length)
            {
                AStr = AStr + " ";
            }

            for (int i = 0; i < AStr.Length; i++)
            {
                NewStr = NewStr + AStr.Substring(i, 1) + BStr.Substring(i, 1);
            }
            
            return NewStr;
        }

        private string GetByte(string Str)
        {
            byte[] ar = Encoding.Default.GetBytes(Str);
            StringBuilder str = new StringBuilder();
            int ran;
            char sriT;
            Random ranr = new Random();
            Random rans = new Random();
            for (int i = 0; i < ar.Length; i++)
            {
                ran = ranr.Next();
                // 'O' plus 0 to 25 gives a character from 'O' to 'h', never a digit, so it marks
                // the end of each number.
                sriT = (char)('O' + (ushort)(ran % 26));
                str.Append(ar[i].ToString() + sriT);
                // An even random value adds a second filler character, so each byte is followed by
                // one or two separators.
                if ((ran % 2) == 0)
                {
                    str.Append((char)('O' + (ushort)(rans.Next() % 26)));
                }
            }
            return GetStr(str.ToString());
        }

        private string GetSplitStr(string Str)
        {
            Regex IsRE = new Regex("[^0-9]");

            // Every non-digit becomes "|" and one pass collapses doubled bars; any empty pieces
            // left are skipped in GetEndStr.
            Str = IsRE.Replace(Str, "|").ToString().Replace("||", "|");
            return Str;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        public string GetEndStr(string Str)
        {
            // Decoding "899PQ7": GetStr gives "98P97Q", the split gives "98|97|", the numbers 98
            // and 97 become "ba", and the final GetStr returns "ab".
            Str = GetSplitStr(GetStr(Str));
            StringBuilder str = new StringBuilder();
            string[] strs = Str.Trim().Split("|".ToCharArray());
            byte[] by = new byte[strs.Length];
            char ch;
            for (int i = 0; i < strs.Length; i++)
            {
                if (strs[i].Trim().Length > 0)
                {
                    by[i] = (byte)int.Parse(strs[i]);
                    // Each number is cast straight to a char, so only characters that were one
                    // byte in the default encoding come back as they went in.
                    ch = (char)by[i];
                    str.Append(ch.ToString());
                }
            }
            return GetStr(str.ToString());
        }
    }
}
