/*
 * Every constructor path funnels into the BigInteger one, which reduces by the gcd and moves the
 * sign to the numerator. All stored values are therefore canonical, and ==, Equals and GetHashCode
 * can compare fields directly. The arithmetic operators cross-multiply through Den, which reads a
 * zero denominator as 1, so default values behave as 0.
 */
using System;
using System.Numerics;

namespace DaldaVex.Maths
{
	/// <summary>
	/// 长分数, 总是约分, 分母为正. 文本形式 "分子/分母" (分母为 1 时只有分子), Export(true) 为十六进制;
	/// 默认值为 0, 所以未赋值的数组元素也是 0.
	/// </summary>
	public struct FractionHex
	{
		private readonly BigInteger num;
		private readonly BigInteger den; // 0 只出现在默认值中, 当作 1

		public FractionHex(long lValue) : this(lValue, BigInteger.One) { }
		public FractionHex(LongHex hex) : this(hex.Value, BigInteger.One) { }

		public FractionHex(string strValue, bool bHex)
		{
			string[] parts = strValue.Split('/');
			// Each side goes through LongHex.Parse and then the reducing constructor, so "-3/6"
			// and "3/-6" both become -1/2.
			FractionHex f = new FractionHex(LongHex.Parse(parts[0], bHex), parts.Length > 1 ? LongHex.Parse(parts[1], bHex) : BigInteger.One);
			num = f.num;
			den = f.den;
		}

		internal FractionHex(BigInteger numerator, BigInteger denominator)
		{
			if (denominator.IsZero) throw new DivideByZeroException();
			BigInteger gcd = BigInteger.GreatestCommonDivisor(numerator, denominator);
			// Flipping the gcd's sign makes the denominator positive: (2, -4) has gcd 2, which
			// becomes -2, giving -1/2. (0, 5) divides by 5 to give 0/1.
			if (denominator.Sign < 0) gcd = -gcd;
			num = numerator / gcd;
			den = denominator / gcd;
		}

		private BigInteger Den { get { return den.IsZero ? BigInteger.One : den; } }

		public LongHex Numerator { get { return new LongHex(num); } }
		public LongHex Denominator { get { return new LongHex(Den); } }

		public string Export(bool bHex)
		{
			string strNum = LongHex.Format(num, bHex);
			// Example: 255/16 exports as "FF/10" in hex and "255/16" in decimal; a whole number
			// has no slash.
			return Den.IsOne ? strNum : strNum + "/" + LongHex.Format(Den, bHex);
		}
		public override string ToString() { return Export(false); }
		/// <summary>显示用的简短形式</summary>
		public string SnapShot { get { return Export(false); } }
		/// <summary>文本形式的长度</summary>
		public int Length { get { return Export(false).Length; } }

		/// <summary>x 的 n 次方</summary>
		public static FractionHex Xn(FractionHex x, uint n) { return new FractionHex(BigInteger.Pow(x.num, (int)n), BigInteger.Pow(x.Den, (int)n)); }

		public static implicit operator FractionHex(int nValue) { return new FractionHex(nValue); }
		public static implicit operator FractionHex(uint nValue) { return new FractionHex(nValue); }
		public static implicit operator FractionHex(long lValue) { return new FractionHex(lValue); }
		public static implicit operator FractionHex(LongHex hex) { return new FractionHex(hex); }
		public static explicit operator FractionHex(string strValue) { return new FractionHex(strValue, false); }

		public static FractionHex operator +(FractionHex a, FractionHex b) { return new FractionHex(a.num * b.Den + b.num * a.Den, a.Den * b.Den); }
		public static FractionHex operator -(FractionHex a, FractionHex b) { return new FractionHex(a.num * b.Den - b.num * a.Den, a.Den * b.Den); }
		public static FractionHex operator *(FractionHex a, FractionHex b) { return new FractionHex(a.num * b.num, a.Den * b.Den); }
		/// <summary>
		/// Dividing by a zero fraction makes the new denominator zero, so the constructor throws
		/// DivideByZeroException.
		/// </summary>
		public static FractionHex operator /(FractionHex a, FractionHex b) { return new FractionHex(a.num * b.Den, a.Den * b.num); }
		/// <summary>
		/// Comparing fields is exact only because every value is reduced; a default value and new
		/// FractionHex(0) both read as 0/1 and are equal.
		/// </summary>
		public static bool operator ==(FractionHex a, FractionHex b) { return a.num == b.num && a.Den == b.Den; }
		public static bool operator !=(FractionHex a, FractionHex b) { return !(a == b); }
		public override bool Equals(object obj) { return obj is FractionHex && (FractionHex)obj == this; }
		public override int GetHashCode() { return num.GetHashCode() ^ Den.GetHashCode(); }
	}
}
