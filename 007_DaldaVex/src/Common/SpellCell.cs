/*
 * Finds a fixed sequence of words inside a stream of words fed in one at a time, comparing the
 * spellings that TextBase.GetSpell returns, or the raw words when no connection is given. Each
 * constructor turns the pattern into a list of spellings. The first looks up each word of the
 * text; the second splits a ready-made space-separated string. Both then build the fallback table
 * with MakeReturnPos. Callers pass each incoming word to CompareStep in text order and read
 * RecStartPosition when it returns true.
 */
using System;
using System.Data.SqlClient;
using System.Collections;

namespace DaldaVex.Common
{
    public class SpellCell : TextBase
    {
        private string strPattern = "";
        private ArrayList listWord = new ArrayList();
        private ArrayList listSpell = new ArrayList();
        /// <summary>
        /// nReturnPos[i] is the pattern index matching resumes from after a mismatch at index i,
        /// with -1 at index 0.
        /// </summary>
        private int[] nReturnPos;
        /// <summary>
        /// nRecPos[i] holds the nRefPos passed with the word currently matched at pattern index i.
        /// </summary>
        private int[] nRecPos;
        private int nIndex;
        private bool bFinished;

        public SpellCell(string strText, SqlConnection conn)
        {
            strPattern = strText;
            string strWord;
            int nCount;
            int nOriginPos = 0;
            while (TextBase.GetNextWord(strText, ref nOriginPos, out nCount))
            {
                strWord = strText.Substring(nOriginPos, nCount);
                listWord.Add(strWord);
                string strSpell;
                // A word with no entry keeps its own text as its spelling.
                if (GetSpell(strWord, out strSpell, conn))
                {
                    listSpell.Add(strSpell);
                }
                else
                {
                    listSpell.Add(strWord);
                }
                // GetNextWord has moved nOriginPos to the start of the word it found, so adding
                // nCount steps past that word.
                nOriginPos += nCount;
            }

            MakeReturnPos();
        }

        public SpellCell(string strText, string strSpell)
        {
            strPattern = strText;
            char[] delimiters = new char[] { ' ' };
            // Splitting keeps empty entries, so doubled spaces give empty spellings and an empty
            // string gives a one-entry pattern.
            string[] words = strSpell.Split(delimiters);
            for (int i = 0; i < words.Length; i++)
            {
                listSpell.Add(words[i]);
            }
            MakeReturnPos();
        }

        public void Reset()
        {
            nIndex = 0;
            bFinished = false;
        }

        public bool CompareStep(string strWord)
        {
            return CompareStep(strWord, null, 0);
        }

        public bool CompareStep(string strWord, int nOriginPos)
        {
            return CompareStep(strWord, null, nOriginPos);
        }

        public bool CompareStep(string strWord, SqlConnection conn, int nRefPos)
        {
            string strSpell;
            if (conn != null)
                TextBase.GetSpell(strWord, out strSpell, conn);
            else
                strSpell = strWord;

            // A mismatch falls back along nReturnPos instead of rescanning, and a mismatch at
            // index 0 drops the word. Example: for pattern a b a c, fed a b a b, the last b fails
            // against c. It falls back to index 1, where the position of the third word moves to
            // nRecPos[0], and then matches b.
            while (nIndex < listSpell.Count && !strSpell.Equals((string)listSpell[nIndex]))
            {
                if (nIndex == 0)
                    return false;

                int nPos = nReturnPos[nIndex];
                if (nPos >= 0)
                {
                    for (int i = 0; i < nPos; i++)
                        nRecPos[i] = nRecPos[i + nIndex - nPos];
                    nIndex = nPos;
                }
                else
                {
                    nIndex = 0;
                    break;
                }
            }
            nRecPos[nIndex] = nRefPos;
            nIndex++;
            // After a full match the index restarts at 0 rather than at nReturnPos[Count], so a
            // match overlapping the one just reported is not found.
            if (nIndex >= listSpell.Count)
            {
                nIndex = 0;
                return true;
            }
            return false;
        }

        public string Spell
        {
            get { return GetFullSpell(); }
        }

        public int Index
        {
            get { return nIndex; }
        }

        public int Count
        {
            get { return listSpell.Count; }
        }

        public bool Finished
        {
            get { return bFinished; }
        }

        /// <summary>
        /// This is the position passed with the first word of the last full match, until a later
        /// CompareStep overwrites slot 0.
        /// </summary>
        public int RecStartPosition
        {
            get { return nRecPos[0]; }
        }

        private string GetFullSpell()
        {
            string strFull = "";
            for (int i = 0; i < listSpell.Count; i++)
            {
                if (i != 0)
                    strFull += " ";
                strFull += (string)listSpell[i];
            }
            return strFull;
        }

        /// <summary>
        /// This builds the Knuth–Morris–Pratt failure table over the spellings. Example: a b a c
        /// gives -1, 0, 0, 1, 0.
        /// </summary>
        private void MakeReturnPos()
        {
            nReturnPos = new int[listSpell.Count + 1];
            nRecPos = new int[listSpell.Count];
            for (int i = 0; i < listSpell.Count; i++)
                nReturnPos[i] = -1;

            int j = 0; //最後項
            int k = -1; //回退項
            while (j < listSpell.Count)
            {
                if (k == -1 || ((string)listSpell[j]).Equals(listSpell[k]))
                {
                    j++;
                    k++;
                    nReturnPos[j] = k;
                }
                else
                    k = nReturnPos[k];
            }
        }
    }
}
