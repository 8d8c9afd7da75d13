/*
 * Converts between plain text and encoded sections framed by Begin and End. EncodeSection turns
 * the whole input into one section. DecodeSection copies the text between sections unchanged and
 * reverses each section, checking its length, escapes, checksum and end marker in that order.
 */
using System;
using System.Text;

namespace DaldaVex.ASP
{
	/// <summary>
	/// Script Encoder 格式 (#@~^长度==…校验和==^#~@) 的编码与解码. 每个字符按其位置 (模 64) 选用
	/// 三张代换表之一; \r \n &lt; &gt; @ 写成转义 @# @&amp; @! @* @$; 长度与校验和 (解码后字符之和)
	/// 各是一个小端 32 位数的 base64 (6 个字符加 "==").
	/// </summary>
	public class ASPDecode
	{
		private const string Begin = "#@~^";
		private const string End = "^#~@";
		private const string Escaped = "\r\n<>@";
		private const string Escapes = "#&!*$";
		// 第 i 个字符用的代换表
		private const string Pick = "1201202002021020102011200210200211020201011201021020112001120102";
		// 每张表: 编码字符 \t, ' ' .. '\x7f' 解码后的字符 (\0 表示不用)
		private static readonly string[] Decoded =
		{
			"{20!)[83=X:5e9\\VsfNEkbYx^}Jmq\0`\0S\0B'Hru17MR\"TjGd- \x7f.L]~loytC&v%$+(#A4\t*D?w;UiacPgQIOFh|6pnz/_KZ,W",
			"W.GzVBj/&IA42[vrC89pEhqO\tbD#u\0~\0^\0wJa]\"KoN;LPg*}tT+-,0nkf5%!dMRc?{x)(sY3\x7fmUS|:_eFX1ilZH'\\=$y7`Q 6",
			"n-uR`q^I\\b})6 |z\x7fkc3+hQfv1dTC\0:\0~\0E,*t'7DyY/o&rj9{?8wgSG4x]0#Z[lHUpi.L!$NP\tVs5aKX;W\"mM%(FJ2A=_OBe",
		};

		private static char DecodeChar(char ch, int nPos)
		{
			// '\t' takes slot 0, and ' ' through '\x7f' take slots 1 to 96. Any other character is
			// returned unchanged.
			int nIndex = ch == '\t' ? 0 : ch - 31;
			return ch == '\t' || (ch >= ' ' && ch < 128) ? Decoded[Pick[nPos % 64] - '0'][nIndex] : ch;
		}

		private static char EncodeChar(char ch, int nPos)
		{
			// This is the inverse of DecodeChar: the character is looked up in the table for this
			// position. '\0' is excluded because the tables use it for unused slots.
			int nIndex = ch == '\0' ? -1 : Decoded[Pick[nPos % 64] - '0'].IndexOf(ch);
			return nIndex < 0 ? ch : nIndex == 0 ? '\t' : (char)(nIndex + 31);
		}

		private static string EncodeNumber(uint nValue)
		{
			// For example, 3 is stored as bytes 03 00 00 00, whose base64 form is "AwAAAA==". Only
			// the first 6 characters carry data.
			return System.Convert.ToBase64String(BitConverter.GetBytes(nValue)).Substring(0, 6) + "==";
		}

		private static uint DecodeNumber(string strText, int nPos)
		{
			return BitConverter.ToUInt32(System.Convert.FromBase64String(strText.Substring(nPos, 6) + "=="), 0);
		}

		/// <summary>
		/// 解码文本中的每一段编码; 段外的文本不变. 长度、转义、校验和或结束标记不对时抛出 FormatException.
		/// </summary>
		public string DecodeSection(string strSection)
		{
			StringBuilder sb = new StringBuilder();
			int nPos = 0, nBegin;
			while ((nBegin = strSection.IndexOf(Begin, nPos, StringComparison.Ordinal)) >= 0)
			{
				sb.Append(strSection, nPos, nBegin - nPos);
				nPos = nBegin + Begin.Length;
				// The length counts encoded characters, and each '@' escape counts as two.
				int nLength = (int)DecodeNumber(strSection, nPos);
				nPos += 8;
				uint nSum = 0;
				int nDecoded = 0;
				// nDecoded counts output characters. It is the position that selects the table,
				// and it matches the plain-text index the encoder used.
				for (int i = nPos; i < nPos + nLength; i++, nDecoded++)
				{
					char ch = strSection[i];
					if (ch == '@')
					{
						// The pre-increment consumes the second character of the escape pair.
						int nEscape = Escapes.IndexOf(strSection[++i]);
						if (nEscape < 0)
							throw new FormatException("Unknown escape @" + strSection[i]);
						ch = Escaped[nEscape];
					}
					else
						ch = DecodeChar(ch, nDecoded);
					// The sum is unsigned and wraps on overflow, the same way as in EncodeSection.
					nSum += ch;
					sb.Append(ch);
				}
				nPos += nLength;
				// The checksum follows the body directly, and the End marker follows the checksum.
				if (DecodeNumber(strSection, nPos) != nSum || string.CompareOrdinal(strSection, nPos + 8, End, 0, End.Length) != 0)
					throw new FormatException("Wrong checksum or end of an encoded section");
				nPos += 8 + End.Length;
			}
			sb.Append(strSection, nPos, strSection.Length - nPos);
			return sb.ToString();
		}

		/// <summary>
		/// 把整段文本编码为一段
		/// </summary>
		public string EncodeSection(string strText)
		{
			StringBuilder sb = new StringBuilder();
			uint nSum = 0;
			for (int i = 0; i < strText.Length; i++)
			{
				char ch = strText[i];
				nSum += ch;
				int nEscape = Escaped.IndexOf(ch);
				if (nEscape >= 0)
					sb.Append('@').Append(Escapes[nEscape]);
				else
					sb.Append(EncodeChar(ch, i));
			}
			// The length written is that of the encoded body, so each escape counts twice, as
			// DecodeSection expects.
			return Begin + EncodeNumber((uint)sb.Length) + sb + EncodeNumber(nSum) + End;
		}
	}
}
