/*
 * Holds a fraction whose value is Numerator divided by Denominator, each a LongVarMulGroup, and
 * does addition, multiplication and division on it in place. The operators wrap those methods
 * around a new instance built from the left operand. Every arithmetic method forms the new groups
 * from cross products of the two fractions and then calls Combine, which cancels items found in
 * both the Numerator and the Denominator. Negation changes only the Numerator's sign, and Sort,
 * RemoveSameVar and the string methods are carried out on each group in turn.
 */
using System;

namespace DaldaVex.Maths
{
    public class FractionMulVarExp
    {
        private LongVarMulGroup liNumerator = new LongVarMulGroup(false);
        public LongVarMulGroup Numerator
        {
            get { return liNumerator; }
            set { liNumerator = value; }
        }
        private LongVarMulGroup liDenominator = new LongVarMulGroup(false);
        public LongVarMulGroup Denominator
        {
            get { return liDenominator; }
            set { liDenominator = value; }
        }

        /// <summary>
        /// Unlike the other constructors, this one builds the Numerator with the parameterless
        /// LongVarMulGroup constructor rather than with a false argument.
        /// </summary>
        public FractionMulVarExp()
        {
            liNumerator = new LongVarMulGroup();
            liDenominator = new LongVarMulGroup(false);
        }
        /// <summary>
        /// Only the Numerator is set here; the Denominator keeps the field initializer's
        /// LongVarMulGroup(false).
        /// </summary>
        public FractionMulVarExp(string strVar)
        {
            liNumerator = new LongVarMulGroup(new LongVarExpCollection(strVar));
        }
        public FractionMulVarExp(LongVarExp exp)
        {
            liNumerator = new LongVarMulGroup(new LongVarExpCollection(exp));
        }
        public FractionMulVarExp(LongVarExpCollection exp)
        {
            liNumerator = new LongVarMulGroup(new LongVarExpCollection(exp));
        }


        /// <summary>
        /// Builds fresh LongVarMulGroup objects from the source's two groups instead of sharing the
        /// source's group references.
        /// </summary>
        public FractionMulVarExp(FractionMulVarExp exp)
        {
            liNumerator = new LongVarMulGroup(exp.Numerator);
            liDenominator = new LongVarMulGroup(exp.Denominator);
        }
        /// <summary>
        /// Starts from the default constructor, then replaces both groups, so the result's groups
        /// come only from this instance.
        /// </summary>
        public FractionMulVarExp Clone()
        {
            FractionMulVarExp exp = new FractionMulVarExp();
            exp.Numerator = new LongVarMulGroup(this.liNumerator);
            exp.Denominator = new LongVarMulGroup( this.liDenominator );
            return exp;
        }
        public void Sort()
        {
            liNumerator.Sort();
            liDenominator.Sort();
        }
        /// <summary>
        /// The sign is carried by the Numerator alone, because negating both groups would leave the
        /// value unchanged.
        /// </summary>
        public void ReversePositive()
        {
            liNumerator.ReversePositive();
        }

        /// <summary>
        /// Uses a/b + c/d = (ad + bc)/(bd); for example, x/y + z/w gives (x·w + y·z)/(y·w) before
        /// Combine runs.
        /// </summary>
        public void Add(FractionMulVarExp fve)
        {
            //计算分子
            LongVarMulGroup mulM1 = new LongVarMulGroup(this.liNumerator);
            mulM1 *= fve.Denominator;
            // mulM2 must be built from the Denominator before the Denominator is multiplied
            // further down, or b·c would use the new b·d.
            LongVarMulGroup mulM2 = new LongVarMulGroup(this.liDenominator);
            mulM2 *= fve.Numerator;

            mulM1.Add(mulM2);
            //计算分母
            this.liDenominator *= fve.Denominator;
            this.liNumerator = new LongVarMulGroup( mulM1);
            //再度化简化简
            Combine();
        }

        public void Mul(FractionMulVarExp fve)
        {
            this.liNumerator *= fve.Numerator;
            this.liDenominator *= fve.Denominator;
            //再度化简化简
            Combine();
        }

        /// <summary>
        /// Checks for equal groups first, so common cases avoid the full cross product (a/b)/(c/d)
        /// = (a·d)/(b·c).
        /// </summary>
        public void Div(FractionMulVarExp fve)
        {
            bool bIsSameDen = this.liDenominator.Equal(fve.Denominator, true);
            bool bIsSameNum = this.liNumerator.Equal(fve.Numerator, true);
            //如果两个分子和分母都是一样的
            if ( bIsSameDen && bIsSameNum != false)
            {
                // Equal fractions divide to one, and here both groups are emptied.
                this.liNumerator.Clear();
                this.liDenominator.Clear();
            }
            else if ( bIsSameDen )
            {
                // Computes (a/b)/(c/b) = a/c, so only the Denominator is replaced.
                this.liDenominator = new LongVarMulGroup(fve.Numerator);
            }
            else if ( bIsSameNum)
            {
                // Computes (a/b)/(a/d) = d/b, so only the Numerator is replaced.
                this.liNumerator = new LongVarMulGroup(fve.Denominator);
            }
            else
            {
                this.liNumerator *= fve.Denominator;
                this.liDenominator *= fve.Numerator;
            }

            //再度化简化简
            Combine();
        }

        /// <summary>
        /// Copies a and flips the copy's Numerator sign through ReversePositive.
        /// </summary>
        public static FractionMulVarExp operator -(FractionMulVarExp a)
        {
            FractionMulVarExp b = new FractionMulVarExp(a);
            b.ReversePositive();
            return b;
        }
        public static FractionMulVarExp operator +(FractionMulVarExp a, FractionMulVarExp b)
        {
            FractionMulVarExp c = new FractionMulVarExp(a);
            c.Add(b);
            return c;
        }
        /// <summary>
        /// Subtraction is done as a + (-b), reusing the addition path.
        /// </summary>
        public static FractionMulVarExp operator -(FractionMulVarExp a, FractionMulVarExp b)
        {
            FractionMulVarExp c = new FractionMulVarExp(a);
            c.Add(-b);
            return c;
        }
        public static FractionMulVarExp operator *(FractionMulVarExp a, FractionMulVarExp b)
        {
            FractionMulVarExp c = new FractionMulVarExp(a);
            c.Mul(b);
            return c;
        }
        public static FractionMulVarExp operator /(FractionMulVarExp a, FractionMulVarExp b)
        {
            FractionMulVarExp c = new FractionMulVarExp(a);
            c.Div(b);
            return c;
        }
        
        /// <summary>
        /// 主要实现分子和分母的化简
        /// </summary>
        public bool Combine()
        {
            bool bRet = false;
            // Walks the Numerator from the end so RemoveAt(i) never shifts an item still to be
            // visited. The break lets each Numerator item cancel at most one Denominator item. For
            // example, [x,y]/[y,z] becomes [x]/[z] and returns true.
            for ( int i = liNumerator.Count - 1; i >= 0; i--)
            {
                for ( int j = 0; j < liDenominator.Count; j++)
                {
                    if (liDenominator[j].Equal(liNumerator[i]))
                    {
                        liDenominator.RemoveAt(j);
                        liNumerator.RemoveAt(i);
                        bRet = true;
                        break;
                    }
                }
            }
            return bRet;
        }
        /// <summary>
        /// 移除指定变量的相同底数
        /// 除非是分数，否则不符合逻辑
        /// </summary>
        public bool RemoveSameVar(LongVarExpCollection exp)
        {
            // With &&, if the Numerator reports false, the Denominator is left untouched and false
            // is returned.
            return (this.liNumerator.RemoveSameVar(exp) 
                && this.liDenominator.RemoveSameVar(exp));
        }
        /// <summary>
        /// Gives the two groups in brackets, as "[numerator]/[denominator]".
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0}]/[{1}]", liNumerator.ToString(), liDenominator.ToString());
        }
        /// <summary>
        /// The Numerator is passed nLastValue plus 10000 and the Denominator nLastValue itself; for
        /// example, 5 yields 10005 and 5.
        /// </summary>
        public string ToCombineString( int nLastValue )
        {
            return string.Format("[{0}]/[{1}]", liNumerator.ToCombineString(nLastValue + 10000), liDenominator.ToCombineString( nLastValue));
        }
    }   
}
