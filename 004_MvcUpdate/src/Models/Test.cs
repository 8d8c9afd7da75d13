/*
 * Keeps a private list of ints that Init fills with 1, 3, 2, Sort orders ascending in place, and
 * FindIndex searches by binary halving. FindIndex only works on a sorted list, so the calls must
 * run in the order Init, Sort, FindIndex.
 */
using System.Collections.Generic;
using System.Web;

namespace MvcUpdate.Models
{
    public class Test
    {
        List<int> list = new List<int>();

        public Test()
        {
        }
        public void Init()
        {
            list.Add(1);
            list.Add(3);
            list.Add(2);
        }

        public void Sort()
        {
            int i, j;
            for(i=0; i < list.Count-1;i++)
            {
                for (j = (i+1); j < list.Count; j++)
                {
                    if (list[i] > list[j])
                    {
                        // Swaps list[i] and list[j] using sums and differences instead of a
                        // temporary variable. With 3 and 2, the pair goes from (3,2) to (5,2),
                        // then (5,3), then (2,3).
                        list[i] = list[i] + list[j];
                        list[j] = list[i] - list[j];
                        list[i] = list[i] - list[j];
                    }
                }
            }
        }

        /// <summary>
        /// 在数组序列中查找
        /// </summary>
        public int FindIndex(int nValue)
        {
            // An empty list gives the range 0 to -1, which returns -1 at once.
            return FindIndex(nValue,0,list.Count-1);
        }
        public int FindIndex(int nValue, int nStartPos,int nStopPos)
        {
            if (nStopPos < nStartPos) return -1;

            // For the sorted list [1,2,3] and the value 3, mid is 1 and holds 2, so the search
            // moves to the range 2..2, where mid 2 matches.
            int nMid = (nStartPos + nStopPos) / 2;
            if (list[nMid] == nValue) return nMid;
            else if (nValue < list[nMid]) return FindIndex(nValue, nStartPos, nMid - 1);
            else return FindIndex(nValue, nMid + 1, nStopPos);
        }
    }
}
