/*
 * Wraps one BigInteger and forwards every operator to it, so arithmetic never overflows; only the
 * explicit cast to long can. Parse and Format handle the sign themselves, and FractionHex also
 * uses them for both sides of a fraction.
 */
using System;
using System.Globalization;
using System.Numerics;

namespace DaldaVex.Maths
{
	/// <summary>
	/// 长整数 (任意长度). 文本形式: Export(false)/ToString() 为十进制, Export(true) 为十六进制;
	/// 默认值为 0, 所以未赋值的数组元素也是 0.
	/// </summary>
	public struct LongHex
	{
		private readonly BigInteger value;

		public LongHex(long lValue) { value = lValue; }
		internal LongHex(BigInteger bValue) { value = bValue; }
		public LongHex(string strValue, bool bHex) { value = Parse(strValue, bHex); }

		internal BigInteger Value { get { return value; } }

		internal static BigInteger Parse(string strValue, bool bHex)
		{
			strValue = strValue.Trim();
			bool bMinus = strValue.StartsWith("-");
			if (bMinus) strValue = strValue.Substring(1);
			// The leading "0" matters because AllowHexSpecifier reads a top digit of 8 to F as a
			// negative two's-complement number: "FF" alone is -1, "0FF" is 255.
			BigInteger v = bHex ? BigInteger.Parse("0" + strValue, NumberStyles.AllowHexSpecifier) : BigInteger.Parse(strValue, CultureInfo.InvariantCulture);
			return bMinus ? -v : v;
		}

		internal static string Format(BigInteger v, bool bHex)
		{
			if (!bHex) return v.ToString(CultureInfo.InvariantCulture);
			// ToString("X") can lead with a 0 pad digit, as 255 gives "0FF". Trimming it, and
			// putting "0" back for zero, gives "FF" and "0".
			string strHex = BigInteger.Abs(v).ToString("X").TrimStart('0');
			return (v.Sign < 0 ? "-" : "") + (strHex.Length == 0 ? "0" : strHex);
		}

		public string Export(bool bHex) { return Format(value, bHex); }
		public override string ToString() { return Export(false); }
		/// <summary>显示用的简短形式</summary>
		public string SnapShot { get { return Export(false); } }
		/// <summary>十进制位数</summary>
		public int Length { get { return BigInteger.Abs(value).ToString(CultureInfo.InvariantCulture).Length; } }

		/// <summary>x 的 n 次方</summary>
		public static LongHex Xn(LongHex x, uint n) { return new LongHex(BigInteger.Pow(x.value, (int)n)); }

		/// <summary>组合数 C(n, m)</summary>
		public static LongHex Cmn(uint n, uint m)
		{
			// m greater than n has no combinations, and returning early also keeps n - m + i from
			// wrapping below zero in uint.
			if (m > n) return new LongHex(0);
			BigInteger c = BigInteger.One;
			for (uint i = 1; i <= m; i++)
				c = c * (n - m + i) / i;
			return new LongHex(c);
		}

		public static implicit operator LongHex(int nValue) { return new LongHex(nValue); }
		public static implicit operator LongHex(uint nValue) { return new LongHex(nValue); }
		public static implicit operator LongHex(long lValue) { return new LongHex(lValue); }
		public static explicit operator LongHex(string strValue) { return new LongHex(strValue, false); }
		public static explicit operator long(LongHex x) { return (long)x.value; }

		public static LongHex operator +(LongHex a, LongHex b) { return new LongHex(a.value + b.value); }
		public static LongHex operator -(LongHex a, LongHex b) { return new LongHex(a.value - b.value); }
		public static LongHex operator *(LongHex a, LongHex b) { return new LongHex(a.value * b.value); }
		/// <summary>
		/// BigInteger division truncates toward zero and throws DivideByZeroException on a zero
		/// divisor.
		/// </summary>
		public static LongHex operator /(LongHex a, LongHex b) { return new LongHex(a.value / b.value); }
		public static bool operator ==(LongHex a, LongHex b) { return a.value == b.value; }
		public static bool operator !=(LongHex a, LongHex b) { return a.value != b.value; }
		public override bool Equals(object obj) { return obj is LongHex && ((LongHex)obj).value == value; }
		public override int GetHashCode() { return value.GetHashCode(); }
	}
}
