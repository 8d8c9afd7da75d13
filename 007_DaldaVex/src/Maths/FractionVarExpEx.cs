using System;
namespace DaldaVex.Maths
{
	/// <summary>
	/// A fraction whose numerator is a sum of terms and whose denominator is a product of factors.
	/// </summary>
	public class FractionVarExpEx
	{
		private LongVarExpCollection liMolecule = new LongVarExpCollection();
		private LongVarMulGroup liDenominator = new LongVarMulGroup(false);
		public LongVarExpCollection Molecule
		{
			get
			{
				return this.liMolecule;
			}
			set
			{
				this.liMolecule = value;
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
		public FractionVarExpEx(string strVar)
		{
			this.liMolecule = new LongVarExpCollection(strVar);
		}
		public FractionVarExpEx(DaldaVex.Maths.LongVarExp exp)
		{
			this.liMolecule = new LongVarExpCollection(exp);
		}
		public FractionVarExpEx(DaldaVex.Maths.LongVarExpCollection exp)
		{
			this.liMolecule = new LongVarExpCollection(exp);
		}
		public FractionVarExpEx(DaldaVex.Maths.FractionVarExpEx exp)
		{
			this.liMolecule = new LongVarExpCollection(exp.Molecule);
			this.liDenominator = new LongVarMulGroup(exp.Denominator);
		}
		public DaldaVex.Maths.FractionVarExpEx Clone()
		{
			return new DaldaVex.Maths.FractionVarExpEx
			{
				Molecule = new LongVarExpCollection(this.liMolecule) , 

				Denominator = new LongVarMulGroup(this.liDenominator)
			};
		}
		public void Sort()
		{
			this.liMolecule.Sort(true);
			this.liDenominator.Sort();
		}
		public void ReversePositive()
		{
			this.liMolecule.ReversePositive();
		}
		/// <summary>
		/// Cross-multiplies: a/b + c/d = (a*d + b*c)/(b*d), then cancels shared factors.
		/// </summary>
		public void Add(DaldaVex.Maths.FractionVarExpEx fve)
		{
			// Works on copies so that fve's parts are not changed.
			DaldaVex.Maths.LongVarExpCollection longVarExpCollection = new LongVarExpCollection(this.liMolecule);
			longVarExpCollection *= fve.Denominator;
			DaldaVex.Maths.LongVarMulGroup longVarMulGroup = new LongVarMulGroup(this.liDenominator);
			longVarMulGroup *= fve.Molecule;
			longVarExpCollection.Add(longVarMulGroup);
			this.liDenominator *= fve.Denominator;
			this.liMolecule = longVarExpCollection;
			this.Combine();
		}
		public void Mul(DaldaVex.Maths.FractionVarExpEx fve)
		{
			this.liMolecule *= fve.Molecule;
			this.liDenominator *= fve.Denominator;
			this.Combine();
		}
		public void Div(DaldaVex.Maths.FractionVarExpEx fve)
		{
			// When the denominators or numerators are equal, that pair cancels instead of being
			// multiplied; when both are equal, both parts are cleared.
			bool flag = this.liDenominator.Equal(fve.Denominator , true);
			bool flag2 = this.liMolecule.Equal(fve.Molecule);
			if (flag && flag2)
			{
				this.liMolecule.Clear();
				this.liDenominator.Clear();
			}
			else
			{
				if (flag)
				{
					this.liDenominator = new LongVarMulGroup(fve.Molecule);
				}
				else
				{
					if (flag2)
					{
						this.liMolecule = new LongVarExpCollection(fve.Denominator);
					}
					else
					{
						this.liMolecule *= fve.Denominator;
						this.liDenominator *= fve.Molecule;
					}
				}
			}
			this.Combine();
		}
		/// <summary>
		/// Negates a copy, so the operand is left unchanged.
		/// </summary>
		public static DaldaVex.Maths.FractionVarExpEx operator - (DaldaVex.Maths.FractionVarExpEx a)
		{
			DaldaVex.Maths.FractionVarExpEx fractionVarExpEx = new DaldaVex.Maths.FractionVarExpEx(a);
			fractionVarExpEx.ReversePositive();
			return fractionVarExpEx;
		}
		public static DaldaVex.Maths.FractionVarExpEx operator + (DaldaVex.Maths.FractionVarExpEx a , DaldaVex.Maths.FractionVarExpEx b)
		{
			DaldaVex.Maths.FractionVarExpEx fractionVarExpEx = new DaldaVex.Maths.FractionVarExpEx(a);
			fractionVarExpEx.Add(b);
			return fractionVarExpEx;
		}
		public static DaldaVex.Maths.FractionVarExpEx operator - (DaldaVex.Maths.FractionVarExpEx a , DaldaVex.Maths.FractionVarExpEx b)
		{
			DaldaVex.Maths.FractionVarExpEx fractionVarExpEx = new DaldaVex.Maths.FractionVarExpEx(a);
			fractionVarExpEx.Add(-b);
			return fractionVarExpEx;
		}
		public static DaldaVex.Maths.FractionVarExpEx operator * (DaldaVex.Maths.FractionVarExpEx a , DaldaVex.Maths.FractionVarExpEx b)
		{
			DaldaVex.Maths.FractionVarExpEx fractionVarExpEx = new DaldaVex.Maths.FractionVarExpEx(a);
			fractionVarExpEx.Mul(b);
			return fractionVarExpEx;
		}
		public static DaldaVex.Maths.FractionVarExpEx operator / (DaldaVex.Maths.FractionVarExpEx a , DaldaVex.Maths.FractionVarExpEx b)
		{
			DaldaVex.Maths.FractionVarExpEx fractionVarExpEx = new DaldaVex.Maths.FractionVarExpEx(a);
			fractionVarExpEx.Div(b);
			return fractionVarExpEx;
		}
		/// <summary>
		/// Walks the denominator backwards, so RemoveAt does not shift factors that are still to be
		/// checked. Returns true if anything cancelled.
		/// </summary>
		public bool Combine()
		{
			bool result = false;
			int count = this.liDenominator.Count;
			if (count > 0)
			{
				for (int i = count - 1; i >= 0; i--)
				{
					DaldaVex.Maths.LongVarExpCollection molecule;
					if (this.liMolecule.RemoveSameVar(this.liDenominator[i] , out molecule))
					{
						this.liDenominator.RemoveAt(i);
						this.liMolecule = molecule;
						result = true;
					}
				}
			}
			return result;
		}
		public override string ToString()
		{
			return string.Format("({0})/{1}" , this.liMolecule.ToString() , this.liDenominator.ToString());
		}
	}
}
