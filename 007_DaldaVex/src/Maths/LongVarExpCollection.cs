/*
 * Keeps a sum of LongVarExp terms in an ArrayList, sorted by LongVarExp.CompareTo ignoring sign,
 * so that Combine can cancel equal, opposite-signed neighbours. The bZero flag tells the value
 * zero apart from an empty non-zero list, which stands for 1, and Add, Mul and the constructors
 * keep that apart when terms cancel or a factor is zero. The operators build a new collection with
 * the copy constructor and call Add or Mul on it. RemoveSameVar, PopAllSameVar, PopOneExp and
 * PopLast factor shared variables out of terms, and ToCombineString calls PopLast repeatedly to
 * print a factored form.
 */
using System;
using System.Collections;

namespace DaldaVex.Maths
{
    /// <summary>
    /// A sum of LongVarExp terms. bZero marks the value zero; a non-zero collection with no terms
    /// is printed as "1", the product identity.
    /// </summary>
    public class LongVarExpCollection : IEnumerable
    {
        /// <summary>
        /// A new collection starts as zero, and the first non-zero term added clears the flag.
        /// </summary>
        private bool bZero = true;
        /// <summary>
        /// Holds LongVarExp objects; the indexer and the enumerator cast them back.
        /// </summary>
        private ArrayList list = new ArrayList();

        public LongVarExpCollection()
        {

        }

        /// <summary>
        /// Passing false gives an empty non-zero collection, the value 1, which
        /// Add(LongVarMulGroup) uses as the start of a product.
        /// </summary>
        public LongVarExpCollection(bool zero)
        {
            bZero = zero;
        }

        /// <summary>
        /// If the term built from the name is zero, the collection stays zero with no terms.
        /// </summary>
        public LongVarExpCollection(string strVar)
        {
            LongVarExp exp = new LongVarExp(strVar);
            if (!exp.Zero)
            {
                list.Add(exp);
                bZero = false;
            }
        }

        public LongVarExpCollection(LongVarExp exp)
        {
            if (!exp.Zero)
            {
                list.Add(new LongVarExp(exp));
                bZero = false;
            }
        }

        /// <summary>
        /// A zero source gives a zero copy, while a non-zero source with no terms gives a non-zero
        /// empty copy, that is 1.
        /// </summary>
        public LongVarExpCollection(LongVarExpCollection exp)
        {
            if (!exp.Zero)
            {
                foreach (LongVarExp item in exp)
                {
                    list.Add(new LongVarExp(item));
                }
                bZero = false;
            }
        }

        /// <summary>
        /// Builds the product of the group's collections, starting from the empty non-zero
        /// collection, which acts as 1, then applies the group's sign.
        /// </summary>
        public LongVarExpCollection(LongVarMulGroup group)
        {
            if (!group.Zero)
            {
                // The flag is cleared before multiplying, so the empty list acts as 1 and the
                // first Mul just copies the first collection's terms.
                bZero = false;
                foreach (LongVarExpCollection item in group)
                {
                    this.Mul(item);
                }
                if (!group.Positive)
                {
                    this.ReversePositive();
                }
            }
        }

        /// <summary>
        /// Only the list is emptied; bZero keeps its value, so a non-zero collection cleared here
        /// prints as "1".
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Passing bZero to the constructor keeps a zero as zero and an empty non-zero collection
        /// as 1; Add with false inserts each clone in order without cancelling.
        /// </summary>
        public LongVarExpCollection Clone()
        {
            LongVarExpCollection exp = new LongVarExpCollection(bZero);
            if (!bZero)
            {
                foreach (LongVarExp item in this)
                {
                    exp.Add(item.Clone(), false);
                }
            }
            return exp;
        }

        /// <summary>
        /// Inserts a copy before the first term that compares greater or equal, so Combine only has
        /// to look at neighbouring terms.
        /// </summary>
        public void Add (LongVarExp exp, bool bNeedCombine)
        {
            if (!exp.Zero)
            {
                // The first term of a zero collection is simply appended, since there is nothing
                // to sort against.
                if (bZero)
                {
                    list.Add(new LongVarExp(exp));
                    bZero = false;
                }
                else
                {
                    bool bAdd = false;
                    for (int i = 0; i < list.Count; i++)
                    {
                        // For example, with terms ranking first and third already stored, a term
                        // ranking between them stops at index 1 and is inserted there.
                        if (exp.CompareTo(this[i], true) <= 0)
                        {
                            list.Insert(i, new LongVarExp(exp));
                            bAdd = true;
                            break;
                        }
                    }
                    // A term that ranks above every stored term goes at the end.
                    if (!bAdd)
                    {
                        list.Add(new LongVarExp(exp));
                    }
                    // If combining cancels every term, the collection becomes zero rather than an
                    // empty "1".
                    if (bNeedCombine && Combine() && list.Count == 0)
                        bZero = true;
                }
            }
        }

        /// <summary>
        /// Items go in uncombined and a single Combine runs at the end; a later pair may cancel
        /// only after all are inserted.
        /// </summary>
        public void Add(LongVarExpCollection exp, bool bNeedCombined)
        {
            // Adding a zero collection changes nothing, not even the zero flag of this one.
            if (!exp.Zero)
            {
                foreach (LongVarExp item in exp)
                {
                    Add(item, false);
                }
                if (bNeedCombined && Combine() && list.Count == 0)
                    bZero = true;
            }
        }

        public void Add(LongVarMulGroup group)
        {
            if (!group.Zero)
            {
                // The product starts from the empty non-zero collection, the value 1, and a
                // negative group is negated with unary minus before being added.
                LongVarExpCollection exp = new LongVarExpCollection(false);
                foreach (LongVarExpCollection item in group)
                {
                    exp.Mul(item);
                }
                if (!group.Positive)
                {
                    Add(-exp, false);
                }
                else
                {
                    Add(exp, false);
                }
                // Unlike the other Add overloads, this one always combines after adding.
                if (Combine() && list.Count == 0)
                    bZero = true;
            }
        }

        /// <summary>
        /// Flips each term in place, so an empty non-zero collection is left as it is.
        /// </summary>
        public void ReversePositive()
        {
            foreach (LongVarExp item in this)
            {
                item.ReversePositive();
            }
        }

        /// <summary>
        /// An empty variable name is treated as multiplying by zero.
        /// </summary>
        public void Mul(string strVar)
        {
            // A non-empty name is multiplied into every term in place; a zero collection stays
            // zero.
            if (strVar.Length > 0)
            {
                if (!bZero)
                {
                    foreach (LongVarExp item in this)
                    {
                        item.Mul(strVar);
                    }
                }
            }
            else
            {
                bZero = true;
                list.Clear();
            }
        }

        public void Mul(LongVarExp exp)
        {
            // Either factor being zero makes the result zero and drops all terms.
            if (bZero || exp.Zero)
            {
                bZero = true;
                list.Clear();
                return;
            }
            // An empty non-zero collection is the value 1: the product is the term itself.
            if (list.Count == 0)
            {
                list.Add(new LongVarExp(exp));
                return;
            }
            foreach (LongVarExp item in this)
            {
                item.Mul(exp);
            }
        }

        /// <summary>
        /// An empty non-zero collection is the value 1, so the product is simply a copy of the
        /// other operand's terms.
        /// </summary>
        public void Mul(LongVarExpCollection exp)
        {
            if (bZero || exp.Zero)
            {
                bZero = true;
                list.Clear();
                return;
            }
            // A non-zero operand with no terms is the value 1, so this collection is left
            // unchanged.
            if (exp.Count > 0)
            {
                if (list.Count == 0)
                {
                    foreach (LongVarExp item in exp)
                    {
                        LongVarExp itemBak = new LongVarExp(item);
                        list.Add(itemBak);
                    }
                }
                else
                {
                    // Every pairing of terms is multiplied, e.g. (a+b)*(c+d) gives four terms,
                    // then they are sorted, but like terms are not combined here.
                    ArrayList listBak = new ArrayList();
                    foreach (LongVarExp item in this)
                    {
                        foreach (LongVarExp item1 in exp)
                        {
                            LongVarExp itemBak = new LongVarExp(item);
                            itemBak *= item1;
                            listBak.Add(itemBak);
                        }
                    }
                    // The products replace the old terms and are re-sorted, since multiplying can
                    // upset their order.
                    list = listBak;
                    Sort(true);
                }
            }
        }

        /// <summary>
        /// A zero group is not checked here; its effect depends on its collections being zero.
        /// </summary>
        public void Mul(LongVarMulGroup group)
        {
            // A zero collection stays zero without looking at the group.
            if (!bZero)
            {
                foreach (LongVarExpCollection item in group)
                {
                    this.Mul(item);
                }
                if (!group.Positive)
                {
                    ReversePositive();
                }
            }
        }
        
        /// <summary>
        /// Each binary operator applies Add or Mul, with combining where Add takes a flag, to a
        /// copy of a made by the copy constructor.
        /// </summary>
        public static LongVarExpCollection operator + (LongVarExpCollection a,LongVarExp b)
        {
            LongVarExpCollection exp = new LongVarExpCollection(a);
            exp.Add(b, true);
            return exp;
        }

        public static LongVarExpCollection operator +(LongVarExpCollection a, LongVarExpCollection b)
        {
            LongVarExpCollection exp = new LongVarExpCollection(a);
            exp.Add(b, true);
            return exp;
        }

        /// <summary>
        /// Returns a copy of a with the sign of every term flipped.
        /// </summary>
        public static LongVarExpCollection operator - (LongVarExpCollection a)
        {
            LongVarExpCollection exp = new LongVarExpCollection(a);
            exp.ReversePositive();
            return exp;
        }

        /// <summary>
        /// Subtraction adds the negated right operand and combines.
        /// </summary>
        public static LongVarExpCollection operator - (LongVarExpCollection a, LongVarExp b)
        {
            LongVarExpCollection exp = new LongVarExpCollection(a);
            exp.Add(-b, true);
            return exp;
        }

        public static LongVarExpCollection operator - (LongVarExpCollection a, LongVarExpCollection b)
        {
            LongVarExpCollection exp = new LongVarExpCollection(a);
            exp.Add(-b, true);
            return exp;
        }

        public static LongVarExpCollection operator * (LongVarExpCollection a, LongVarExp b)
        {
            LongVarExpCollection exp = new LongVarExpCollection(a);
            exp.Mul(b);
            return exp;
        }

        public static LongVarExpCollection operator *(LongVarExpCollection a, LongVarExpCollection b)
        {
            LongVarExpCollection exp = new LongVarExpCollection(a);
            exp.Mul(b);
            return exp;
        }

        public static LongVarExpCollection operator * (LongVarExpCollection a, LongVarMulGroup b)
        {
            LongVarExpCollection exp = new LongVarExpCollection(a);
            exp.Mul(b);
            return exp;
        }

        /// <summary>
        /// 检测是否存在相同变量
        /// </summary>
        /// <returns>true = 存在，否则不存在相同的变量</returns>
        public bool ExistSameVar(string strVar)
        {
            // Stops at the first term that lacks strVar; e.g. for terms x·y and x·z, "x" gives
            // true and "y" gives false, and an empty list always gives false.
            foreach (LongVarExp exp in this)
            {
                if (!exp.Exist(strVar))
                    return false;
            }
            return list.Count > 0;
        }

        /// <summary>
        /// The result of RemoveItem for each term is not checked.
        /// </summary>
        public void RemoveSameVar(string strVar)
        {
            foreach (LongVarExp exp in this)
            {
                exp.RemoveItem(strVar);
            }
        }

        /// <summary>
        /// This collection itself is never changed: each pass works on a copy and only the local
        /// reference moves on. It returns true only when every term was used up, that is when this
        /// equals exp times the terms gathered in expOut; e.g. a·c+b·c+a·d+b·d with exp a+b can end
        /// with expOut c+d.
        /// </summary>
        public bool RemoveSameVar(LongVarExpCollection exp, out LongVarExpCollection expOut)
        {
            expOut = new LongVarExpCollection();
            if (exp.Count > 0)
            {
                LongVarExpCollection cur = this;
                LongVarExpCollection next = new LongVarExpCollection(cur);
                LongVarExp expOne;
                // Each pass works on a copy, so a pass that fails part way removes nothing.
                while (PopOneExp(next, exp, out expOne))
                {
                    expOut.Add(expOne, false);
                    cur = next;
                    next = new LongVarExpCollection(cur);
                }
                // The gathered factors are inserted without combining, so opposite pairs cancel
                // once at the end.
                expOut.Combine();
                return cur.Count == 0;
            }
            return false;
        }

        /// <summary>
        /// Pulls out of all terms the variables that the first term shares with every term,
        /// multiplying them into exp.
        /// </summary>
        public bool PopAllSameVar(out LongVarExp exp)
        {
            // The variables pulled out are multiplied into this term, and the method returns true
            // only if at least one was found.
            exp = new LongVarExp(false);
            if (list.Count > 0)
            {
                LongVarExp item = this[0];
                int nLoop = 0;
                // The index is not moved on after a removal, because RemoveSameVar also takes the
                // variable out of this[0] so the next one moves into the same slot.
                while (nLoop < item.Count)
                {
                    string strVar = item[nLoop];
                    if (ExistSameVar(strVar))
                    {
                        RemoveSameVar(strVar);
                        exp.Mul(strVar);
                    }
                    else
                    {
                        nLoop++;
                    }
                }
                
                return exp.Count > 0;
            }
            return false;
        }

        /// <summary>
        /// Succeeds only when, for each term of exp, a term of expCur contains all of its variables
        /// and the remaining factor (sign-adjusted) matches the one from the first term; matched
        /// terms are removed from expCur.
        /// </summary>
        public bool PopOneExp(LongVarExpCollection expCur,LongVarExpCollection exp, out LongVarExp expOne)
        {
            expOne = new LongVarExp(false);
            if (exp.Count > 0)
            {
                for (int nm = 0; nm < exp.Count; nm++)
                {
                    bool bExistSame = false;
                    // Searches expCur for a term holding all of exp[nm]'s variables, leaving the
                    // remaining factor in expBak.
                    for (int i = 0; i < expCur.Count; i++)
                    {
                        LongVarExp expBak, expSame;
                        expCur[i].FindSameVar(exp[nm], out expBak, out expSame);
                        if (expSame.Count == 0)
                        {
                            // The remainder's sign is flipped for a negative divisor term, so the
                            // quotient takes account of that sign.
                            if (!exp[nm].Positive)
                            {
                                expBak.ReversePositive();
                            }
                            // The first term of exp fixes expOne, and every later term must leave
                            // a remainder equal to it.
                            if (nm == 0)
                            {
                                expOne = new LongVarExp(expBak);
                                expCur.RemoveAt(i);
                                bExistSame = true;
                                break;
                            }
                            else if (expBak.Equal(expOne, false))
                            {
                                expCur.RemoveAt(i);
                                bExistSame = true;
                                break;
                            }
                        }
                    }
                    // If any term of exp has no match the pass fails, and terms already removed
                    // from expCur stay removed, which is why RemoveSameVar passes a copy.
                    if (!bExistSame)
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <param name="nLastValue">最后一次进行优化化简的数值，不能为 0。</param>
        public bool PopLast(int nLastValue, out LongVarExpCollection exp, out string strLast)
        {
            exp = new LongVarExpCollection();
            strLast = "";
            int n = list.Count;
            if ( n> 1)
            {
                // The marker given to ExistLastChar is "R" when nLastValue is over 10000 and its
                // decimal text otherwise, e.g. 10005 gives "R" and 3 gives "3".
                LongVarExp expLast = new LongVarExp(this[n-1]);
                //取得最后的没有被简化的变量。

                if (expLast.ExistLastChar(nLastValue > 10000 ? "R" : nLastValue.ToString(),out strLast))
                {
                    // Only a last term with more than one variable can give up strLast; what is
                    // left of it starts exp.
                    int nCoutLast = expLast.Count;
                    if (nCoutLast > 1)
                    {
                        expLast.RemoveItem(strLast);
                        exp.Add(expLast, false);   //去掉进行贡献的变量，剩下的进行合并。
                        // 遍历所表达式，取出最后的变量，进行合并。
                        for (int nm = n - 2; nm >= 0; nm--)
                        {
                            // Walking backwards keeps the lower indices valid while matching terms
                            // are summed into exp and removed.
                            if (this[nm].RemoveItem(strLast))
                            {
                                exp = exp + this[nm];
                                this.RemoveAt(nm);
                            }
                        }
                        // Fewer than two collected terms means nothing was factored out; the
                        // method then returns false even though matching terms may already have
                        // been changed or removed.
                        if (exp.Count > 1)
                        {
                            exp.Combine();
                            // The last term is still at Count-1, because only lower indices were
                            // removed.
                            this.RemoveAt(this.Count - 1);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool Equal(LongVarExpCollection exp)
        {
            // Terms are compared pairwise in their stored order, so two equal sums give true only
            // when sorted alike.
            if (list.Count == exp.Count)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    LongVarExp expThis = list[i] as LongVarExp;
                    if (!expThis.Equal(exp[i], false))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares term by term ignoring sign, then by length; e.g. 2 terms against 3 with the
        /// first two equal gives -1.
        /// </summary>
        public int CompareToNoSymbol(LongVarExpCollection exp)
        {
            int thisCount = list.Count;
            int expCount = exp.Count;
            int count = Math.Min(thisCount, expCount);
            for (int i = 0; i < count; i++)
            {
                int nNode = this[i].CompareTo(exp[i], true);
                if ( nNode != 0)
                    return nNode;
            }
            if (thisCount == expCount)
                return 0;
            if (thisCount > expCount)
                return 1;
            return -1;
        }

        /// <summary>
        /// Simple exchange sort, quadratic in the number of terms, ordering by CompareTo while
        /// ignoring sign.
        /// </summary>
        public void Sort(bool bAsc)
        {
            int nCount = list.Count;
            if (nCount > 1)
            {
                for (int i = 0; i < nCount - 1; i++)
                {
                    for (int j = i + 1; j < nCount; j++)
                    {
                        // Swaps whenever a pair is out of order for the requested direction; Add
                        // and Mul use ascending order.
                        if (((this[i].CompareTo(this[j], true) > 0) && (bAsc == true))
                            || ((this[i].CompareTo(this[j], true) < 0) && (!bAsc)))
                        {
                            LongVarExp itemBak;
                            itemBak = this[i];
                            this[i] = this[j];
                            this[j] = itemBak;
                        }
                    }
                }
            }
        }

        public bool CombineEx()
        {
            bool bCombined = false;
            if (list.Count > 1)
            {
                // Cancels pairs that are equal apart from sign anywhere in the list. The later
                // index i is removed first so j still points at the same term.
                for (int i = list.Count -1; i >= 0; i--)
                {
                    bool bCur = false;
                    for (int j = 0; j < i; j++)
                    {
                        if (this[i].Equal(this[j], true) && (this[i].Positive != this[j].Positive))
                        {
                            list.RemoveAt(i);
                            list.RemoveAt(j);
                            bCur = true;
                            bCombined = true;
                            break;
                        }
                    }
                    // The extra decrement moves to the term that was at i-1 and now sits at i-2
                    // after two removals; e.g. with 5 terms, removing 4 and 1 makes the next check
                    // start at index 2, the old index 3.
                    if (bCur)
                        i --;
                }
            }
            return bCombined;
        }

        /// <summary>
        /// Only adjacent opposite-signed equal terms cancel, so the list must already be sorted.
        /// After a removal the index steps back one so the new neighbours get checked.
        /// </summary>
        public bool Combine()
        {
            bool bCombined = false;
            int i = 0;
            // For example, a, b, -b, -a: b and -b cancel at i=1, i steps back to 0, and a and -a
            // then cancel, leaving no terms and returning true.
            while (i < list.Count - 1)
            {
                if (this[i].Equal(this[i + 1], true) && (this[i].Positive != this[i + 1].Positive))
                {
                    list.RemoveAt(i + 1);
                    list.RemoveAt(i);
                    bCombined = true;
                    if (i > 0)
                        i--;
                }
                else
                    i++;
            }
            return bCombined;
        }

        /// <summary>
        /// Always returns 0; the values it computes are not used.
        /// </summary>
        public int FindMaxSameCount()
        {
            ArrayList arrIndex = new ArrayList();
            if (list.Count > 1)
            {
                int i, j;
                LongVarExp itemI = list[0] as LongVarExp;
                LongVarExp itemJ = list[1] as LongVarExp;
                LongVarExp itemSame, itemINo, itemJNo;
                itemSame = itemI.FindSameVar(itemJ, out itemINo, out itemJNo);
                int nSameCount = itemINo.Count;
                for (j = 2; j < list.Count; j++)
                {
                    LongVarExp itemK = list[j] as LongVarExp;
                    LongVarExp itemKNo, item1;
                    LongVarExp itemTemp = itemK.FindSameVar(itemINo, out itemKNo, out item1);
                    itemKNo.Positive = (itemKNo.Positive && item1.Positive) || (!itemKNo.Positive && !item1.Positive);
                    if (itemTemp.Count == nSameCount)
                    {
                        for (int k = 2; k < list.Count; k++)
                        {
                            if (k != j)
                            {
                                LongVarExp itemR = list[k] as LongVarExp;
                                LongVarExp itemRNo, itemJNo1;
                                LongVarExp itemTemp1 = itemR.FindSameVar(itemJNo, out itemRNo, out itemJNo1);
                                itemRNo.Positive = (itemRNo.Positive && itemJNo1.Positive) || (!itemRNo.Positive && !itemJNo1.Positive);
                                if (itemTemp1.Count == nSameCount && itemKNo.Equal(itemRNo, false))
                                {
                                    arrIndex.Add(j * 10 + k);
                                }

                            }
                        }

                    }
                }

                int nCombine = arrIndex.Count;

                for (i = 1; i < list.Count; i++)
                {
                    LongVarExp itemTemp = list[i] as LongVarExp;
                    int n = itemSame.Count;
                    if (n > nCombine)
                        nCombine = n;
                }
                return 0;
            }
            return 0;
        }

        public bool Positive
        {
            // The sign of the first term stands for the whole collection; an empty one counts as
            // positive.
            get { return list.Count > 0 ? this[0].Positive : true; }
        }

        /// <summary>
        /// The setter changes only the flag; the terms stay in the list.
        /// </summary>
        public bool Zero
        {
            get { return bZero; }
            set { bZero = value; }
        }

        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Out-of-range indexes are ignored instead of throwing.
        /// </summary>
        public void RemoveAt(int nIndex)
        {
            if (nIndex >= 0 && nIndex < list.Count)
            {
                list.RemoveAt(nIndex);
            }
        }

        public LongVarExp this[int nIndex]
        {
            // Out-of-range reads return null and out-of-range writes are ignored instead of
            // throwing.
            get { return (nIndex >= 0 && nIndex < list.Count) ? list[nIndex] as LongVarExp : null; }
            set
            {
                if (nIndex >= 0 && nIndex < list.Count)
                {
                    list[nIndex] = value;
                }
            }
        }

        /// <summary>
        /// A zero collection prints "0" and an empty non-zero one prints "1"; "+" goes only before
        /// positive terms that follow another term.
        /// </summary>
        public override string ToString()
        {
            if (bZero)
                return "0";
            string strRet = string.Empty;
            foreach (LongVarExp item in list)
            {
                if (strRet.Length > 0 && item.Positive)
                    strRet += "+";
                strRet += item.ToString();
            }
            if (strRet.Length == 0)
                return "1";
            return strRet;
        }

        /// <param name="nLastValue">最后一次进行优化化简的数值，不能为 0。</param>
        public string ToCombineString(int nLastValue)
        {
            string strRet = string.Empty;
            LongVarExpCollection exp;
            string strLast;
            // Each successful PopLast removes the factored terms from this collection and adds
            // "strLast*(…)", formed by recursing on the collected terms.
            while (PopLast(nLastValue, out exp, out strLast))
            {
                if (strRet.Length > 0)
                    strRet += "+";
                // Recursion continues while PopLast succeeds, so the marker value must not be
                // driven to a point where a search never ends.
                strRet += string.Format("{0}*({1})", strLast, exp.ToCombineString(nLastValue > 10000 ? nLastValue - 10001 : nLastValue - 1));
            }
            // Terms that are left after factoring are appended in the form ToString gives them.
            if (Count > 0)
            {
                strRet += ToString();
            }
            return strRet;
        }

        /// <summary>
        /// Yields the stored term objects themselves, which is how ReversePositive and Mul change
        /// terms in place.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (LongVarExp curPerson in list)
                yield  return  curPerson ;
        }
    }
}
