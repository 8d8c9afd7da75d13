/*
 * Holds a fraction whose numerator is a LongVarExpCollection and whose denominator is a
 * LongVarMulGroup, and does arithmetic on it by cross-multiplying. Add, Mul and Div change the
 * instance, then call Combine to cancel denominator factors that the numerator shares. The
 * operators build a new instance with the copy constructor and run the matching method on it.
 * Subtraction negates a copy of the right operand with ReversePositive and then adds it.
 */
using System;
namespace DaldaVex.Maths
{
	public class FractionVarExpEx
	{
		private LongVarExpCollection liNumerator = new LongVarExpCollection();
		private LongVarMulGroup liDenominator = new LongVarMulGroup(false);
		public LongVarExpCollection Numerator
		{
			get
			{
				return this.liNumerator;
			}
			set
			{
				this.liNumerator = value;
			}
		}
		public LongVarMulGroup Denominator
		{
			get
			{
				return this.liDenominator;
			}
			set
			{
				this.liDenominator = value;
			}
		}
		public FractionVarExpEx()
		{
		}
		/// <summary>
		/// These constructors set only the numerator; the denominator keeps its default group.
		/// </summary>
		public FractionVarExpEx(string strVar)
		{
			this.liNumerator = new LongVarExpCollection(strVar);
		}
		public FractionVarExpEx(LongVarExp exp)
		{
			this.liNumerator = new LongVarExpCollection(exp);
		}
		public FractionVarExpEx(LongVarExpCollection exp)
		{
			this.liNumerator = new LongVarExpCollection(exp);
		}
		public FractionVarExpEx(FractionVarExpEx exp)
		{
			this.liNumerator = new LongVarExpCollection(exp.Numerator);
			this.liDenominator = new LongVarMulGroup(exp.Denominator);
		}
		public FractionVarExpEx Clone()
		{
			return new FractionVarExpEx
			{
				Numerator = new LongVarExpCollection(this.liNumerator) , 

				Denominator = new LongVarMulGroup(this.liDenominator)
			};
		}
		public void Sort()
		{
			this.liNumerator.Sort(true);
			this.liDenominator.Sort();
		}
		public void ReversePositive()
		{
			this.liNumerator.ReversePositive();
		}
		/// <summary>
		/// Computes a/b + c/d as (a·d + b·c)/(b·d). The copy of the old denominator is taken before
		/// the denominator is multiplied, so both products use the old value.
		/// </summary>
		public void Add(FractionVarExpEx fve)
		{
			LongVarExpCollection expM1 = new LongVarExpCollection(this.liNumerator);
			expM1 *= fve.Denominator;
			LongVarMulGroup mulM2 = new LongVarMulGroup(this.liDenominator);
			mulM2 *= fve.Numerator;
			expM1.Add(mulM2);
			this.liDenominator *= fve.Denominator;
			this.liNumerator = expM1;
			this.Combine();
		}
		public void Mul(FractionVarExpEx fve)
		{
			this.liNumerator *= fve.Numerator;
			this.liDenominator *= fve.Denominator;
			this.Combine();
		}
		/// <summary>
		/// Computes a/b ÷ c/d as (a·d)/(b·c), with shortcuts. Equal denominators leave a/c, equal
		/// numerators leave d/b, and when both are equal both parts are cleared.
		/// </summary>
		public void Div(FractionVarExpEx fve)
		{
			bool bIsSameDen = this.liDenominator.Equal(fve.Denominator , true);
			bool bIsSameNum = this.liNumerator.Equal(fve.Numerator);
			if (bIsSameDen && bIsSameNum)
			{
				this.liNumerator.Clear();
				this.liDenominator.Clear();
			}
			else
			{
				if (bIsSameDen)
				{
					this.liDenominator = new LongVarMulGroup(fve.Numerator);
				}
				else
				{
					if (bIsSameNum)
					{
						this.liNumerator = new LongVarExpCollection(fve.Denominator);
					}
					else
					{
						this.liNumerator *= fve.Denominator;
						this.liDenominator *= fve.Numerator;
					}
				}
			}
			this.Combine();
		}
		public static FractionVarExpEx operator - (FractionVarExpEx a)
		{
			FractionVarExpEx b = new FractionVarExpEx(a);
			b.ReversePositive();
			return b;
		}
		public static FractionVarExpEx operator + (FractionVarExpEx a , FractionVarExpEx b)
		{
			FractionVarExpEx c = new FractionVarExpEx(a);
			c.Add(b);
			return c;
		}
		public static FractionVarExpEx operator - (FractionVarExpEx a , FractionVarExpEx b)
		{
			FractionVarExpEx c = new FractionVarExpEx(a);
			c.Add(-b);
			return c;
		}
		public static FractionVarExpEx operator * (FractionVarExpEx a , FractionVarExpEx b)
		{
			FractionVarExpEx c = new FractionVarExpEx(a);
			c.Mul(b);
			return c;
		}
		public static FractionVarExpEx operator / (FractionVarExpEx a , FractionVarExpEx b)
		{
			FractionVarExpEx c = new FractionVarExpEx(a);
			c.Div(b);
			return c;
		}
		/// <summary>
		/// Walks the denominator factors from last to first so RemoveAt does not shift factors
		/// still to be visited. Each factor that RemoveSameVar can take out of the numerator is
		/// dropped, and the returned numerator is adopted. Returns true if at least one factor
		/// cancelled.
		/// </summary>
		public bool Combine()
		{
			bool result = false;
			int count = this.liDenominator.Count;
			if (count > 0)
			{
				for (int i = count - 1; i >= 0; i--)
				{
					LongVarExpCollection numerator;
					if (this.liNumerator.RemoveSameVar(this.liDenominator[i] , out numerator))
					{
						this.liDenominator.RemoveAt(i);
						this.liNumerator = numerator;
						result = true;
					}
				}
			}
			return result;
		}
		public override string ToString()
		{
			return string.Format("({0})/{1}" , this.liNumerator.ToString() , this.liDenominator.ToString());
		}
	}
}
