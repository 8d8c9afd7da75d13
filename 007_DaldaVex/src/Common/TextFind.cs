/*
 * Finds pattern words inside a text by comparing spellings word by word, records each hit as a
 * start and a length, and can wrap the hits in strike tags. Patterns come from SetPattern, either
 * as a '|'-separated string or from the wk_senseword table, and each becomes a SpellCell that
 * tracks its own partial match. Find walks the text with TextBase, passes each word's spelling to
 * every cell and stores a hit whenever a cell completes. Hits stay in listFind, which neither Find
 * nor Reset clears, so GetPosition, MakeStrike and Count report everything found so far.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
namespace DaldaVex.Common
{
    public class TextFind : ITextFind
    {
        private SqlConnection Conn;
        private char[] chSplitChar = { '|' };
        private string strOldWord = "";
        /// <summary>
        /// One SpellCell per pattern word, in the order the words were added.
        /// </summary>
        private ArrayList listSpell = new ArrayList();
        /// <summary>
        /// Each hit is packed as start * 100 + length, so a hit at 12 with length 4 is stored as
        /// 1204; a length must stay under 100 to decode correctly.
        /// </summary>
        private ArrayList listFind = new ArrayList();
        public TextFind(SqlConnection conn)
        {
            Conn = conn;
        }
        /// <summary>
        /// Finds the first hit at or after nBegPos: nBegPos becomes its start and nCount its
        /// length. Returns false when there is none.
        /// </summary>
        public bool Find(string strContext, ref int nBegPos, out int nCount)
        {
            // Runs a full scan from nBegPos, which appends to listFind, and then picks the first
            // stored hit that starts at or after nBegPos.
            Find(strContext, nBegPos);
            for (int i = 0; i < listFind.Count; i++)
            {
                int nPos;
                if (GetPosition(i, out nPos, out nCount) && nPos >= nBegPos)
                {
                    nBegPos = nPos;
                    return true;
                }
            }
            nCount = 0;
            return false;
        }
        public int Find(string strContext)
        {
            return Find(strContext, 0);
        }
        /// <summary>
        /// Strips HTML tags from each word before its spelling is looked up over Conn. Only cells
        /// that report a completed match produce a hit.
        /// </summary>
        public int Find(string strContext, int nBegPos)
        {
            int nWordLength;
            string strSpell;
            while (TextBase.GetNextWord(strContext, ref nBegPos, out nWordLength))
            {
                TextBase.GetSpell(TextBase.DelHtmlTag(strContext.Substring(nBegPos,
                    nWordLength)), out strSpell, Conn);
                if (!strSpell.Equals(strOldWord))
                {
                    for (int i = 0; i < listSpell.Count; i++)
                    {
                        SpellCell cell = (SpellCell)listSpell[i];
                        if (cell.CompareStep(strSpell, nBegPos))
                        {
                            // The hit runs from the start the cell recorded through the end of the
                            // current word, so it can cover several words.
                            listFind.Add(cell.RecStartPosition * 100 + nBegPos + nWordLength - cell.RecStartPosition);
                            // Rewritten so that nBegPos + nWordLength still points just past the
                            // current word after nBegPos moves back to the start of the match.
                            nWordLength = nBegPos + nWordLength - cell.RecStartPosition;
                            nBegPos = cell.RecStartPosition;
                            cell.Reset();
                        }
                    }
                }
                nBegPos += nWordLength;
            }
            // Hits are merged before the count is returned, so the count can be lower than the
            // number of completed matches.
            CombineFindValue();
            return listFind.Count;
        }
        /// <summary>
        /// Walks backwards and merges each hit with the next one when it reaches or overlaps that
        /// hit's start, so 1204 (12 to 16) and 1503 (15 to 18) become 1206 (12 to 18). Because the
        /// walk goes backwards, a merged entry can absorb its predecessor on the next step.
        /// </summary>
        private void CombineFindValue()
        {
            if (listFind.Count > 1)
            {
                for (int i = listFind.Count - 2; i >= 0; i--)
                {
                    if ((int)listFind[i] / 100 + (int)listFind[i] % 100 - (int)listFind[i + 1] / 100 >= 0)
                    {
                        listFind[i] = (int)listFind[i] / 100 * 100 + (int)listFind[i + 1] / 100 +
                            (int)listFind[i + 1] % 100 - (int)listFind[i] / 100;
                        listFind.RemoveAt(i + 1);
                    }
                }
            }
        }
        /// <summary>
        /// Each '|'-separated word becomes its own cell. Calls add to the existing patterns and do
        /// not replace them.
        /// </summary>
        public void SetPattern(string strPattern)
        {
            foreach (string strWord in strPattern.Split(chSplitChar))
            {
                SpellCell cell = new SpellCell(strWord, Conn);
                listSpell.Add(cell);
            }
        }
        /// <summary>
        /// Loads each pattern with its stored spelling from the word and spell columns. Conn must
        /// be open, and the rows are added to any patterns already set.
        /// </summary>
        public void SetPattern()
        {
            string strSelect = "select * from wk_senseword";
            SqlDataAdapter ada = new SqlDataAdapter(strSelect, Conn);
            SqlDataReader reader = ada.SelectCommand.ExecuteReader();
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    SpellCell cell = new SpellCell(reader["word"].ToString(),
                        reader["spell"].ToString());
                    listSpell.Add(cell);
                }
            }
            reader.Close();
        }
        /// <summary>
        /// Clears the partial progress in every cell but keeps the recorded hits.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < listSpell.Count; i++)
            {
                ((SpellCell)listSpell[i]).Reset();
            }
        }
        /// <summary>
        /// Unpacks a stored hit, so 1204 gives start 12 and length 4. An index out of range gives
        /// 0, 0 and false.
        /// </summary>
        public bool GetPosition(int nIndex, out int nBegPos, out int nCount)
        {
            if (nIndex < listFind.Count && nIndex >= 0)
            {
                nBegPos = (int)listFind[nIndex] / 100;
                nCount = (int)listFind[nIndex] % 100;
                return true;
            }
            nBegPos = 0; nCount = 0;
            return false;
        }
        /// <summary>
        /// Copies the text between hits unchanged and wraps each hit in strike tags, so start 2
        /// with length 3 on "abcdef" gives "ab&lt;strike&gt;cde&lt;/strike&gt;f". The hits must be
        /// in ascending, non-overlapping order, as CombineFindValue leaves them, and strText must
        /// be the text they were found in.
        /// </summary>
        public string MakeStrike(string strText)
        {
            string strReturn = "";
            int nPrePos = 0;
            for (int nIndex = 0; nIndex < listFind.Count; nIndex++)
            {
                int nBegPos, nCount;
                if (GetPosition(nIndex, out nBegPos, out nCount))
                {
                    strReturn += string.Format("{0}<strike>{1}</strike>",
                        strText.Substring(nPrePos, nBegPos - nPrePos),
                        strText.Substring(nBegPos, nCount));
                    nPrePos = nBegPos + nCount;
                }
            }
            strReturn += strText.Substring(nPrePos);
            return strReturn;
        }
        public int Count
        {
            get { return listFind.Count; }
        }
    }
}
