/*
 * Holds a product as a sign, a zero flag and a list of LongVarExpCollection factors that Insert
 * keeps sorted. Mul folds factors in: a zero absorbs everything, and each factor's sign moves into
 * bPositive. Add rewrites this + group as the factors common to both, times the sum of what
 * remains. The operators work on a copy of the left operand and then call Add or Mul. Explain and
 * PickOneExp search a collection's terms for shared parts and print what they find.
 */
using System;
using System.Collections;
namespace DaldaVex.Maths
{
	public class LongVarMulGroup : IEnumerable
	{
		protected bool bPositive = true;
		private ArrayList list = new ArrayList();
		/// <summary>
		/// True means the value is 0 and the factors are ignored; the parameterless constructor
		/// starts at zero, while new LongVarMulGroup(false) is the empty product 1.
		/// </summary>
		private bool bZero = true;
		public LongVarMulGroup()
		{
		}

		public LongVarMulGroup(bool zero)
		{
			bZero = zero;
		}

		public LongVarMulGroup(LongVarExpCollection exp)
		{
			bZero = exp.Zero;
			Mul(new LongVarExpCollection(exp));
		}

		/// <summary>
		/// A zero source yields a zero copy. Factors are copied one by one through Mul, and the
		/// sign with them.
		/// </summary>
		public LongVarMulGroup(LongVarMulGroup group)
		{
			if (group.Zero == false)
			{
				bZero = false;
				foreach(LongVarExpCollection exp in group)
					Mul(exp);
				bPositive = group.Positive;
			}
		}

		/// <summary>
		/// bZero is kept, so a cleared nonzero group stands for 1.
		/// </summary>
		public void Clear()
		{
			list.Clear();
			bPositive = true;
		}

		//  a+b+c+(d*e*f)+(g+h)
		public void Add(LongVarExp exp)
		{
			Add(new LongVarExpCollection(exp));
		}

		public void Add(LongVarExpCollection exp)
		{
			Add(new LongVarMulGroup(exp));
		}

		public void Add(LongVarMulGroup group)
		{
			// Two bare signs of opposite sign, such as 1 and -1, add up to 0.
			if (bZero == false && group.Zero == false && bPositive != group.Positive && list.Count == 0 && group.Count == 0)
			{
				bZero = true;
				return;
			}
			// Adding zero changes nothing. Common factors are removed from both this and the
			// argument group, so the argument is altered; e.g. (a)*(b) + (a)*(c) keeps (a) and
			// multiplies in a collection built from (b) and (c).
			if (group.Zero == false)
			{
				//先提取相同项，保证:同最大指数在一块,提到外面。
				LongVarMulGroup groupSame;
				PopAllSameVar(group, out groupSame);
				LongVarExpCollection exp = new LongVarExpCollection(this);
				exp.Add(group);

				this.list.Clear();
				this.bPositive = true;
				this.bZero = false;
				
				if (groupSame.Count > 0)
					Mul(groupSame);
				Mul(exp);
			}
		}

		//multip variable
		// a*b*c*(d+e+f)*(g+1)
		public void Mul(LongVarExp exp)
		{
			// A zero on either side makes the product 0 and drops every factor.
			if (bZero || exp.Zero)
			{
				bZero = true;
				list.Clear();
				return;
			}
			Insert(new LongVarExpCollection(exp));
		}

		public void Mul(LongVarExpCollection exp)
		{
			if (bZero || exp.Zero)
			{
				bZero = true;
				list.Clear();
				return;
			}
			// A copy, so the caller's operand keeps its sign and its terms.
			exp = new LongVarExpCollection(exp);
			LongVarExp allVar;
			// When a multi-term collection's PopAllSameVar succeeds, the part it returns becomes a
			// factor of its own, next to the remainder.
			if (exp.Count > 1 && exp.PopAllSameVar(out allVar))
				Insert(new LongVarExpCollection(allVar));	
			Insert(exp);
		}

		public void Mul(LongVarMulGroup group)
		{
			if (group.Zero)
			{
				bZero = true;
				list.Clear();
				return;
			}
			foreach(LongVarExpCollection exp in group)
				Mul(exp);
			// The group's overall sign is applied after its factors.
			if (group.Positive == false)
				ReversePositive();
		}

		//按照指数大小进行插入排序
		private void Insert(LongVarExpCollection exp)
		{
			// A negative factor is flipped and the flip moves to bPositive: inserting -(x) into a
			// positive group stores (x) and makes the group negative. This changes exp, so callers
			// pass in copies.
			if (exp.Positive == false)
			{
				exp.ReversePositive();
				bPositive = !bPositive;
			}
			for(int i=0; i<list.Count; i++)
			{
				LongVarExpCollection target = list[i] as LongVarExpCollection;
				// exp goes before the first factor it compares no greater than, with sign ignored;
				// this keeps factors ascending so that Equal can match them by position.
				if (exp.CompareToNoSymbol(target) <= 0)
				{
					list.Insert(i, new LongVarExpCollection(exp));
					return;
				}
			}
			list.Add(new LongVarExpCollection(exp));
		}

		public void ReversePositive()
		{
			bPositive = !bPositive;
		}
		
		/// <summary>
		/// Every operator copies a first, so a is left unchanged.
		/// </summary>
		public static LongVarMulGroup operator +(LongVarMulGroup a, LongVarExpCollection b)
		{
			LongVarMulGroup ret = new LongVarMulGroup(a);
			ret.Add(b);
			return ret;
		}

		public static LongVarMulGroup operator +(LongVarMulGroup a, LongVarMulGroup b)
		{
			LongVarMulGroup ret = new LongVarMulGroup(a);
			ret.Add(b);
			return ret;
		}

		public static LongVarMulGroup operator -(LongVarMulGroup a)
		{
			LongVarMulGroup ret = new LongVarMulGroup(a);
			ret.ReversePositive();
			return ret;
		}

		public static LongVarMulGroup operator -(LongVarMulGroup a, LongVarExpCollection b)
		{
			LongVarMulGroup ret = new LongVarMulGroup(a);
			ret.Add(-b);
			return ret;
		}

		public static LongVarMulGroup operator - (LongVarMulGroup a, LongVarMulGroup b)
		{
			LongVarMulGroup ret = new LongVarMulGroup(a);
			ret.Add(-b);
			return ret;
		}

		public static LongVarMulGroup operator *(LongVarMulGroup a, LongVarExpCollection b)
		{
			LongVarMulGroup ret = new LongVarMulGroup(a);
			ret.Mul(b);
			return ret;
		}

		public static LongVarMulGroup operator *(LongVarMulGroup a, LongVarMulGroup b)
		{
			LongVarMulGroup ret = new LongVarMulGroup(a);
			ret.Mul(b);
			return ret;
		}

		public void Sort()
		{
		}

		public bool PopAllSameVar(LongVarMulGroup expCur, out LongVarMulGroup expSame)
		{
			bool ret = false;
			expSame = new LongVarMulGroup(false);
			// Walks backwards so that removals don't shift factors not yet visited; each match is
			// removed once from both groups and multiplied into expSame, which starts as the
			// product 1.
			for(int i=Count-1; i>=0; i--)
			{
				int p = expCur.Find(this[i]);
				if (p >= 0)
				{
					expSame.Mul(this[i]);
					RemoveAt(i);
					expCur.RemoveAt(p);
					ret = true;
				}
			}
			return ret;
		}

		public bool PickSameVar(LongVarExpCollection exp)
		{
			if (RemoveSameVar(exp))
			{
				Mul(exp);
				return true;
			}
			return false;
		}

		public bool RemoveSameVar(LongVarExpCollection exp)
		{
			// Stops at the first factor that either equals exp, in which case it is removed, or
			// gives up part of itself through its own RemoveSameVar, in which case it is replaced
			// by the rest.
			for(int i=0; i<Count; i++)
			{
				LongVarExpCollection cur = this[i];
				if (cur.Equal(exp))
				{
					RemoveAt(i);
					return true;
				}
				LongVarExpCollection otherExp;
				if (cur.RemoveSameVar(exp, out otherExp))
				{
					this[i] = new LongVarExpCollection(otherExp);
					return true;
				}
			}
			return false;
		}

		public int Find(LongVarExpCollection exp)
		{
			for(int i=0; i<list.Count; i++)
				if (this[i].Equal(exp))
					return i;
			return -1;
		}

		public bool Equal(LongVarMulGroup group, bool bNoSynbol)
		{
			if (Count == group.Count && (bNoSynbol || (!bNoSynbol && Positive == group.Positive)))
			{
				for(int i=0; i<Count; i++)
					if (!this[i].Equal(group[i]))
						return false;
				return true;
			}
			return false;
		}

		public bool Positive
		{
			get{return bPositive;}
			set{bPositive = value;}
		}

		public bool Zero
		{
			get{return bZero;}
			set{bZero = value;}
		}

		public int Count
		{
			get{return list.Count;}
		}

		public void RemoveAt(int nIndex)
		{
			if (nIndex >= 0 && nIndex < list.Count)
				list.RemoveAt(nIndex);
		}

		public LongVarExpCollection this[int nIndex]
		{
			get
			{
				// Out-of-range reads give null and out-of-range writes are ignored, as in
				// RemoveAt.
				if (nIndex >= 0 && nIndex < list.Count)
					return list[nIndex] as LongVarExpCollection;
				return null;
			}
			set
			{
				if (nIndex >= 0 && nIndex < list.Count)
					list[nIndex] = value;
			}
		}

		public override string ToString()
		{
			// A negative product of two factors prints as -(..)*(..), and an empty nonzero product
			// prints as 1 or -1.
			if (bZero)
				return "0";

			string ret = string.Empty;
			
			foreach(LongVarExpCollection exp in list)
			{
				if (ret.Length > 0)
					ret += "*";
				ret += string.Format("({0})", exp.ToString());
			}

			if (bPositive)
				return ret.Length > 0 ? ret : "1";
			else
				return string.Format("-{0}", ret.Length > 0 ? ret : "1");
		}

		public string ToCombineString(int nLastValue)
		{
			if (bZero)
				return "0";

			string ret = string.Empty;
			
			foreach(LongVarExpCollection exp in list)
			{
				if (ret.Length > 0)
					ret += "*";
				ret += string.Format("({0})", exp.ToCombineString(nLastValue));
			}

			if (bPositive)
				return ret.Length > 0 ? ret : "1";
			else
				return string.Format("-{0}", ret.Length > 0 ? ret : "1");
		}

		public IEnumerator GetEnumerator()
		{
			foreach(object obj in list)
				yield return obj as LongVarExpCollection;
		}

		//x^n*2+2*x^n*y+x^n*3 = x^n*(2+2y+3)
		public void Explain(LongVarExpCollection exp)
		{
			LongVarMulGroup ret = new LongVarMulGroup();
			LongVarExpCollection explainTarget = new LongVarExpCollection(exp);
			bool explainSucc = true;
			// The first term is paired with a later one whose shared part has count 2 and an 'R'
			// past its first character; the sum of the remainders and the shared part go into ret,
			// and both terms are removed, index i first. The loop stops once the first term finds
			// no partner.
			while(explainSucc && explainTarget.Count > 0)
			{
				explainSucc = false;
				LongVarExp temp1, temp2;
				for(int i=1; i<explainTarget.Count; i++)
				{
					LongVarExp ex = explainTarget[i].FindSameVar(explainTarget[0], out temp1, out temp2);
					if (ex.Count == 2 && ex.ToString().IndexOf('R') > 0)
					{
						LongVarExpCollection e2 = new LongVarExpCollection(temp1);
						e2 += temp2;
						ret.Mul(e2);
						ret.Mul(ex);
						explainTarget.RemoveAt(i);
						explainTarget.RemoveAt(0);
						explainSucc = true;
						break;
					}
				}
			}

			LongVarExp a, b, c, d;
			// Each hit removes at least two terms and needs four or more, so the loop ends.
			while(PickOneExp(explainTarget, out a, out b, out c, out d))
			{
				Console.WriteLine(a.ToString());
				Console.WriteLine(b.ToString());
				Console.WriteLine(c.ToString());
				Console.WriteLine(d.ToString());
			}
		}

		//x^n*a += (ax + by) + (cx - dy)
		// ax + by
		// cx - dy
		private bool PickOneExp(LongVarExpCollection expCur, out LongVarExp a, out LongVarExp b, out LongVarExp c, out LongVarExp d)
		{
			if (expCur.Count >= 4)
			{
				a = expCur[0].FindSameVar(expCur[1], out c, out d);
				int n = c.Count;
				// With c empty, the first two terms alone form the hit and b is empty.
				if (n == 0)
				{
					b = new LongVarExp();
					Console.WriteLine(expCur[0].ToString());
					Console.WriteLine(expCur[1].ToString());
					expCur.RemoveAt(1);
					expCur.RemoveAt(0);
					return true;
				}
				for(int i=2; i<expCur.Count; i++)
				{
					LongVarExp x1, x2;
					LongVarExp x = expCur[i].FindSameVar(c, out x1, out x2);
					// x1's sign becomes true when x1 and x2 had equal signs; y1 follows the same
					// rule.
					x1.Positive = (x1.Positive && x2.Positive) || (!x1.Positive && !x2.Positive);
					if (x.Count == n)
					{
						for(int j=2; j<expCur.Count; j++)
						{
							if (j != i)
							{
								LongVarExp y1, y2;
								LongVarExp y = expCur[j].FindSameVar(d, out y1, out y2);
								y1.Positive = (y1.Positive && y2.Positive) || (!y1.Positive && !y2.Positive);
								// A hit needs a term i sharing n items with c and a term j sharing
								// n items with d, with equal signed leftovers; i and j are removed
								// larger first, then 1 and 0, so every index stays valid.
								if (y.Count == n && x1.Equal(y1, false))
								{
									b = new LongVarExp(x1);
									expCur.RemoveAt(Math.Max(i, j));
									expCur.RemoveAt(Math.Min(i, j));
									expCur.RemoveAt(1);
									expCur.RemoveAt(0);
									return true;
								}
							}
						}
					}
				}
			}
			// No hit: all four outputs are empty and no term is removed.
			a = new LongVarExp();
			b = new LongVarExp();
			c = new LongVarExp();
			d = new LongVarExp();
			return false;
		}
	}
}
