/*
 * Represents a signed product of named factors, such as -a*b*c, or zero, for symbolic algebra. The
 * factors are strings kept in list, the sign is in bPositive and zero is in bZero. Mul keeps the
 * factors in ascending order, which lets ToStringNoSynbol serve as the comparison key for Equal
 * and CompareTo. A term with no factors stands for 1 or -1. FindSameVar splits two terms into
 * their common factors and each side's leftovers, and the operators and Clone build new instances,
 * so their operands are left unchanged.
 */
namespace DaldaVex.Maths
{
    using System;
    using System.Collections;

    public class LongVarExp : IEnumerable
    {
        protected bool bPositive = true;
        protected ArrayList list = new ArrayList();
        /// <summary>
        /// Starts true, so an instance from the default constructor is zero. Mul leaves a zero term
        /// zero, so a product built by multiplying must start from an instance created with false,
        /// which is the value 1.
        /// </summary>
        private bool bZero = true;

        public LongVarExp()
        {
        }

        /// <summary>
        /// false gives the positive unit term 1 with no factors; true gives zero.
        /// </summary>
        public LongVarExp(bool zero)
        {
            this.bZero = zero;
        }

        /// <summary>
        /// A leading '-' makes the term negative and the rest becomes one factor, stored whole
        /// without splitting on '*'. So "-x" is -x, "-" alone is -1, and an empty string leaves the
        /// term zero.
        /// </summary>
        public LongVarExp(string strVar)
        {
            if (strVar.Length > 0)
            {
                if (strVar[0] == '-')
                {
                    this.bPositive = false;
                    strVar = strVar.Substring(1);
                }
                if (strVar.Length > 0)
                {
                    this.list.Add(strVar);
                }
                this.bZero = false;
            }
        }

        /// <summary>
        /// Copies the sign and the factors; a zero source gives a zero copy.
        /// </summary>
        public LongVarExp(LongVarExp exp)
        {
            if (!exp.Zero)
            {
                this.bZero = false;
                this.bPositive = exp.Positive;
                foreach (string str in exp)
                {
                    this.list.Add(str);
                }
            }
        }

        /// <summary>
        /// Rebuilds the factors through Mul, so the copy comes out in ascending order even if the
        /// original was reordered by Sort(false) or the indexer.
        /// </summary>
        public LongVarExp Clone()
        {
            LongVarExp exp = new LongVarExp(this.bZero);
            if (!this.bZero)
            {
                exp.Positive = this.bPositive;
                foreach (string str in this)
                {
                    exp.Mul(str);
                }
            }
            return exp;
        }

        /// <summary>
        /// Walks this term's factors from last to first. A factor still present in a copy of exp
        /// goes into the common result and removes one matching factor from the copy, so repeated
        /// factors are matched by count. For a*a*b against a*c this gives common a, expOwner a*b
        /// and expCompare c. The common part is positive, expOwner takes this term's sign and
        /// expCompare keeps exp's sign.
        /// </summary>
        public LongVarExp FindSameVar(LongVarExp exp, out LongVarExp expOwner, out LongVarExp expCompare)
        {
            LongVarExp expSame = new LongVarExp(false);
            expOwner = new LongVarExp(false);
            expOwner.Positive = this.bPositive;
            expCompare = new LongVarExp(exp);
            for (int i = this.list.Count - 1; i >= 0; i--)
            {
                string strVar = this.list[i] as string;
                if (expCompare.Exist(strVar))
                {
                    expSame.Mul(strVar);
                    expCompare.RemoveItem(strVar);
                }
                else
                {
                    expOwner.Mul(strVar);
                }
            }
            return expSame;
        }

        public bool RemoveAt(int nIndex)
        {
            if ((nIndex >= 0) && (nIndex < this.list.Count))
            {
                this.list.RemoveAt(nIndex);
                return true;
            }
            return false;
        }

        public bool RemoveItem(string strVar)
        {
            return (this.RemoveItem(strVar, 1) > 0);
        }

        /// <summary>
        /// Removes up to nTimes matches, working back from the end, and returns how many went. An
        /// nTimes of 0 or less still removes one match, because the count is checked only after a
        /// removal.
        /// </summary>
        public int RemoveItem(string strVar, int nTimes)
        {
            int nRemoved = 0;
            for (int i = this.list.Count - 1; i >= 0; i--)
            {
                if (this[i].Equals(strVar))
                {
                    this.list.RemoveAt(i);
                    nRemoved++;
                    if (--nTimes < 1)
                    {
                        return nRemoved;
                    }
                }
            }
            return nRemoved;
        }

        public void ReversePositive()
        {
            this.bPositive = !this.bPositive;
        }

        public void RemovePositive()
        {
            this.bPositive = true;
        }

        public void Mul(string strVar)
        {
            LongVarExp exp = new LongVarExp(strVar);
            this.Mul(exp);
        }

        /// <summary>
        /// A zero factor makes the result zero and clears the factors, and a zero term stays zero
        /// whatever is multiplied in. The new sign is positive when the two signs are equal, so two
        /// negatives give a positive. Each incoming factor is inserted before the first existing
        /// factor that is not smaller, keeping ascending order, so a*c times b gives a*b*c.
        /// </summary>
        public void Mul(LongVarExp exp)
        {
            if (exp.Zero)
            {
                this.bZero = true;
                this.list.Clear();
            }
            else if (!this.bZero)
            {
                this.bPositive = this.bPositive == exp.Positive;
                foreach (string str in exp)
                {
                    bool bInserted = false;
                    for (int i = 0; i < this.list.Count; i++)
                    {
                        if (str.CompareTo(this.list[i]) <= 0)
                        {
                            this.list.Insert(i, str);
                            bInserted = true;
                            break;
                        }
                    }
                    if (!bInserted)
                    {
                        this.list.Add(str);
                    }
                }
            }
        }

        public static LongVarExp operator -(LongVarExp a)
        {
            LongVarExp exp = new LongVarExp(a);
            exp.ReversePositive();
            return exp;
        }

        public static LongVarExp operator *(LongVarExp a, LongVarExp b)
        {
            LongVarExp exp = new LongVarExp(a);
            exp.Mul(b);
            return exp;
        }

        public bool Exist(string strVar)
        {
            foreach (string str in this.list)
            {
                if (str.Equals(strVar))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first factor, in list order, that ends with strLast.
        /// </summary>
        public bool ExistLastChar(string strLast, out string strVar)
        {
            foreach (string str in this.list)
            {
                if (str.EndsWith(strLast))
                {
                    strVar = str;
                    return true;
                }
            }
            strVar = "";
            return false;
        }

        /// <summary>
        /// Two zeros compare equal. Unless bNoSynbol is set, differing signs decide first, with
        /// positive ranked higher; otherwise the unsigned texts are compared as strings, so the
        /// order is textual, not numeric.
        /// </summary>
        public int CompareTo(LongVarExp exp, bool bNoSynbol)
        {
            if (this.bZero && exp.Zero)
            {
                return 0;
            }
            if (!(bNoSynbol || (this.bPositive == exp.Positive)))
            {
                if (this.bPositive)
                {
                    return 1;
                }
                return -1;
            }
            return this.ToStringNoSynbol().CompareTo(exp.ToStringNoSynbol());
        }

        /// <summary>
        /// Uses the same sign rule as CompareTo and checks the factor count before comparing the
        /// text.
        /// </summary>
        public bool Equal(LongVarExp exp, bool bNoSynbol)
        {
            if (this.bZero && exp.Zero)
            {
                return true;
            }
            if (!(bNoSynbol || (this.bPositive == exp.Positive)))
            {
                return false;
            }
            if (this.list.Count != exp.Count)
            {
                return false;
            }
            return this.ToStringNoSynbol().Equals(exp.ToStringNoSynbol());
        }

        public void Sort()
        {
            this.Sort(true);
        }

        /// <summary>
        /// An exchange sort that compares every pair and swaps any that are out of order. Mul
        /// already keeps ascending order, so this matters for descending order or after the indexer
        /// has changed factors.
        /// </summary>
        public void Sort(bool bAsc)
        {
            int count = this.list.Count;
            if (count > 1)
            {
                for (int i = 0; i < (count - 1); i++)
                {
                    for (int j = i + 1; j < count; j++)
                    {
                        if ((((this[i].CompareTo(this[j]) > 0) && bAsc) || ((this[i].CompareTo(this[j]) < 0) && !bAsc)))
                        {
                            string str = this[i];
                            this[i] = this[j];
                            this[j] = str;
                        }
                    }
                }
            }
        }

        public bool Positive
        {
            get
            {
                return this.bPositive;
            }
            set
            {
                this.bPositive = value;
            }
        }

        /// <summary>
        /// Setting this does not touch the factor list.
        /// </summary>
        public bool Zero
        {
            get
            {
                return this.bZero;
            }
            set
            {
                this.bZero = value;
            }
        }

        public int Count
        {
            get
            {
                return this.list.Count;
            }
        }

        /// <summary>
        /// Reads out of range give null and writes out of range are ignored; a write does not
        /// re-sort the factors.
        /// </summary>
        public string this[int nIndex]
        {
            get
            {
                if ((nIndex >= 0) && (nIndex < this.list.Count))
                {
                    return (this.list[nIndex] as string);
                }
                return null;
            }
            set
            {
                if ((nIndex >= 0) && (nIndex < this.list.Count))
                {
                    this.list[nIndex] = value;
                }
            }
        }

        /// <summary>
        /// Zero prints "0" and a term with no factors prints "1" or "-1". Otherwise the factors are
        /// joined by '*', with a leading '-' when negative, as in "-a*b".
        /// </summary>
        public override string ToString()
        {
            if (this.bZero)
            {
                return "0";
            }
            string strSign = this.bPositive ? "" : "-";
            string strVar = string.Empty;
            foreach (string strFactor in this)
            {
                if (strVar.Length > 0)
                {
                    strVar = strVar + "*";
                }
                strVar = strVar + strFactor;
            }
            return string.Format("{0}{1}", strSign, (strVar.Length == 0) ? "1" : strVar);
        }

        /// <summary>
        /// Gives the same text as ToString without the sign, for use as the comparison key in
        /// CompareTo and Equal.
        /// </summary>
        public string ToStringNoSynbol()
        {
            if (this.bZero)
            {
                return "0";
            }
            string strVar = string.Empty;
            foreach (string strFactor in this)
            {
                if (strVar.Length > 0)
                {
                    strVar = strVar + "*";
                }
                strVar = strVar + strFactor;
            }
            if (strVar.Length != 0)
            {
                return strVar;
            }
            return "1";
        }

        public IEnumerator GetEnumerator()
        {
            foreach (object obj in this.list)
            {
                yield return (string)obj;
            }
        }

    }
}
