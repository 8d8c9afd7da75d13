/*
 * Diffs two strings character by character and scores how similar they are as a percentage. The
 * walk keeps one cursor per string and asks FindSection for the next shared run. Text skipped in
 * the source is marked as deleted (red, struck through), text skipped in the modified string as
 * inserted (green, bold), and the shared run is copied plain, with '<' and '>' escaped throughout
 * so the result can go into HTML. Every run starts from a three-character match and grows forward,
 * so shared stretches shorter than three characters never count. The private FindSection overloads
 * build from that raw three-character search up to a choice between candidate runs that weighs a
 * run's length against how much text must be skipped to reach it.
 */
using System;

namespace DaldaVex.Common.Wiki
{
    public class TextCompare
    {
        public TextCompare()
        {
        }
        /// <summary>
        /// Scores with the averaged form.
        /// </summary>
        public int GetCompareResult(string strSource, string strModify, out string strResult)
        {
            return this.GetCompareResult(strSource, strModify, out strResult, true);
        }
        /// <summary>
        /// When bAvg is set the score is nSame * 200 / (total length): 6 shared characters between
        /// a 10-character and a 6-character string give 1200 / 16 = 75. Otherwise it is the larger
        /// of the two per-string percentages, here 60 and 100, so 100. Two empty strings score 100
        /// with an empty result. When only one side is empty the score is 0, and the non-empty side
        /// is struck through or bolded without colour.
        /// </summary>
        public int GetCompareResult(string strSource, string strModify, out string strResult, bool bAvg)
        {
            if (strSource.Length > 0 && strModify.Length > 0)
            {
                int nPos1 = 0, nPos2 = 0, nBegPos1, nBegPos2, nCount, nSame = 0;
                strResult = "";
                // Each round writes the skipped source text, then the skipped modified text, then
                // the shared run, and moves both cursors just past the run.
                while (nPos1 < strSource.Length && nPos2 < strModify.Length
                    && FindSection(strSource, nPos1, strModify, nPos2,
                    out nBegPos1, out nBegPos2, out nCount))
                {
                    if (nBegPos1 > nPos1)
                    {
                        strResult += string.Format("<font style=\"TEXT-DECORATION: line-through\" color =red>{0}</font>",
                            strSource.Substring(nPos1, nBegPos1 - nPos1).Replace("<", "&lt;").Replace(">", "&gt;"));
                    }
                    if (nBegPos2 > nPos2)
                    {
                        strResult += string.Format("<font color =\"#00ff00\"><b>{0}</b></font>",
                            strModify.Substring(nPos2, nBegPos2 - nPos2).Replace("<", "&lt;").Replace(">", "&gt;"));
                    }
                    strResult += strSource.Substring(nBegPos1, nCount).Replace("<", "&lt;").Replace(">", "&gt;");
                    nSame += nCount;
                    nPos1 = nBegPos1 + nCount; nPos2 = nBegPos2 + nCount;
                }
                // Whatever is left after the last shared run is shown as deleted on the source
                // side or as inserted on the modified side.
                if (nPos1 < strSource.Length)
                {
                    strResult += string.Format("<font style=\"TEXT-DECORATION: line-through\" color =red>{0}</font>",
                        strSource.Substring(nPos1).Replace("<", "&lt;").Replace(">", "&gt;"));
                }
                if (nPos2 < strModify.Length)
                {
                    strResult += string.Format("<font color =\"#00ff00\"><b>{0}</b></font>",
                        strModify.Substring(nPos2).Replace("<", "&lt;").Replace(">", "&gt;"));
                }
                if (bAvg)
                {
                    return nSame * 200 / (strSource.Length + strModify.Length);
                }
                else
                {
                    return Math.Max(nSame * 100 / strSource.Length, nSame * 100 / strModify.Length);
                }
            }
            else if (strSource.Length == 0 && strModify.Length == 0)
            {
                strResult = strSource.Replace("<", "&lt;").Replace(">", "&gt;");
                return 100;
            }
            else
            {
                if (strSource.Length > 0)
                {
                    strResult = string.Format("<font style=\"TEXT-DECORATION: line-through\">{0}</font>",
                        strSource.Replace("<", "&lt;").Replace(">", "&gt;"));
                }
                else
                {
                    strResult = "";
                }
                if (strModify.Length > 0)
                {
                    strResult += string.Format("<b>{0}</b>", strModify.Replace(
                        "<", "&lt;").Replace(">", "&gt;"));
                }
            }
            return 0;
        }
        /// <summary>
        /// Makes the same walk as GetCompareResult without building HTML and always returns the
        /// larger of the two per-string percentages.
        /// </summary>
        public int GetSimulateRate(string strText1, string strText2)
        {
            if (strText1.Length > 0 && strText2.Length > 0)
            {
                int nPos1 = 0, nPos2 = 0, nBegPos1, nBegPos2, nCount, nSame = 0;
                while (nPos1 < strText1.Length && nPos2 < strText2.Length
                    && FindSection(strText1, nPos1, strText2, nPos2,
                    out nBegPos1, out nBegPos2, out nCount))
                {
                    nSame += nCount;
                    nPos1 = nBegPos1 + nCount; nPos2 = nBegPos2 + nCount;
                }
                return Math.Max(nSame * 100 / strText1.Length, nSame * 100 / strText2.Length);
            }
            else if (strText1.Length == 0 && strText2.Length == 0)
            {
                return 100;
            }
            return 0;
        }
        /// <summary>
        /// Searches twice, once taking three-character windows from strText2 and once from
        /// strText1, and keeps the run that gives more length per skipped character. The offset is
        /// the text skipped in both strings to reach a run. The first run wins when length1 /
        /// offset1 beats length2 / offset2, which is tested by cross-multiplying to stay in
        /// integers. With lengths 5 and 8 and offsets 2 and 4, 5 * 4 - 8 * 2 = 4 &gt; 0, so the
        /// first run is kept; on a tie the first wins if it is not shorter.
        /// </summary>
        private bool FindSection(string strText1, int nPos1, string strText2, int nPos2,
            out int nBegPos1, out int nBegPos2, out int nCount)
        {
            FindSectionSmart(strText1, nPos1, strText2, nPos2, out nBegPos1, out nBegPos2, out nCount);
            int nOffset1 = nBegPos1 - nPos1 + nBegPos2 - nPos2;
            int nLength1 = nCount;
            int nSave1 = nBegPos1; int nSave2 = nBegPos2;
            // The arguments and outs are swapped so that the reverse search still reports its
            // results in strText1/strText2 order. When this run wins, its values are already in
            // place.
            bool bResult2 = FindSectionSmart(strText2, nPos2, strText1, nPos1, out nBegPos2, out nBegPos1, out nCount);
            if (bResult2)
            {
                int nOffset2 = nBegPos1 - nPos1 + nBegPos2 - nPos2;
                int nLength2 = nCount;
                int nCompare = nLength1 * nOffset2 - nLength2 * nOffset1;
                if (nCompare > 0 || nCompare == 0 && nLength1 >= nLength2)
                {
                    nBegPos1 = nSave1;
                    nBegPos2 = nSave2;
                    nCount = nLength1;
                }
            }
            return nCount > 0;
        }
        /// <summary>
        /// Takes the first run found by sliding through strText2 and returns it at once if it
        /// starts at either cursor; every run is at least three long, so the length test always
        /// passes. Otherwise it checks up to three more runs, each searched from the end of the
        /// previous candidate in strText2. It switches to one that is at least as long and has a
        /// better length-to-skip ratio: length 6 after skipping 12 beats length 4 after skipping
        /// 10, since 6 * 10 - 4 * 12 = 12 &gt; 0.
        /// </summary>
        private bool FindSectionSmart(string strText1, int nPos1, string strText2, int nPos2,
            out int nBegPos1, out int nBegPos2, out int nCount)
        {
            if (FindSectionN(strText1, nPos1, strText2, nPos2, out nBegPos1, out nBegPos2, out nCount))
            {
                if ((nBegPos1 == nPos1 && nBegPos2 == nPos2) ||
                    ((nBegPos1 == nPos1 || nBegPos2 == nPos2) && nCount >= 3))
                {
                    return true;
                }
                int nNewBegPos1, nNewBegPos2, nNewCount;
                int nLength = nBegPos2 + nCount;
                int nPos1Save = 0; int nPos2Save = 0; int nCountSave = 0;
                for (int nFindTime = 0; nFindTime++ < 3 &&
                    FindSectionN(strText1, nPos1, strText2, nLength,
                    out nNewBegPos1, out nNewBegPos2, out nNewCount);
                    nLength = nNewBegPos2 + nNewCount)
                {
                    int nBestCompare = nNewCount * (nBegPos1 - nPos1 + nBegPos2 - nPos2)
                        - nCount * (nNewBegPos1 - nPos1 + nNewBegPos2 - nPos2);
                    if (nBestCompare > 0 && nNewCount >= nCount)
                    {
                        // A replaced run that lies before its replacement in both strings is
                        // saved, so the nearer run can be returned while the better one still lies
                        // ahead of both cursors.
                        if (nBegPos1 < nNewBegPos1 && nBegPos2 < nNewBegPos2)
                        {
                            nPos1Save = nBegPos1; nPos2Save = nBegPos2; nCountSave = nCount;
                        }
                        nBegPos1 = nNewBegPos1; nBegPos2 = nNewBegPos2; nCount = nNewCount;
                    }
                }
                // A saved run is always at least 3 long, so any save made in the loop wins here.
                if (nCountSave > 1)
                {
                    nBegPos1 = nPos1Save; nBegPos2 = nPos2Save; nCount = nCountSave;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Moves the start of the strText2 window forward one character at a time until its three
        /// characters occur in strText1 at or after nPos1; nBegPos2 is that window's start. Returns
        /// false once the window start passes the end of strText2.
        /// </summary>
        private bool FindSectionN(string strText1, int nPos1, string strText2, int nPos2,
            out int nBegPos1, out int nBegPos2, out int nCount1)
        {
            bool bResult1 = FindSection(strText1, nPos1, strText2, nPos2, out nBegPos1, out nCount1);
            while (!bResult1)
            {
                nPos2++;
                if (nPos2 >= strText2.Length)
                {
                    nBegPos2 = nPos2;
                    return false;
                }
                bResult1 = FindSection(strText1, nPos1, strText2, nPos2, out nBegPos1, out nCount1);
            }
            nBegPos2 = nPos2;
            return bResult1;
        }
        /// <summary>
        /// Needs at least three characters left in both strings from their cursors. It looks for
        /// the three characters of strText2 at nPos2 inside strText1 from nPos1, then extends the
        /// match one character at a time while both strings agree. nCount1 is the full run length,
        /// at least 3; nBegPos1 is where the run starts in strText1, and in strText2 it starts at
        /// nPos2.
        /// </summary>
        private bool FindSection(string strText1, int nPos1, string strText2, int nPos2,
            out int nBegPos1, out int nCount1)
        {
            if (nPos1 > strText1.Length - 3 || nPos2 > strText2.Length - 3)
            {
                nBegPos1 = 0; nCount1 = 0;
                return false;
            }
            nBegPos1 = strText1.IndexOf(strText2.Substring(nPos2, 3), nPos1);
            nCount1 = 0;
            if (nBegPos1 >= nPos1)
            {
                nPos1 = nBegPos1 + 3; nPos2 += 3;
                while (nPos1 < strText1.Length && nPos2 < strText2.Length
                    && strText1[nPos1] == strText2[nPos2])
                {
                    nPos1++; nPos2++;
                }
                nCount1 = nPos1 - nBegPos1;
                return true;
            }
            return false;
        }
        private bool FindSectionOld(string strText1, int nPos1, string strText2, int nPos2,
            out int nBegPos1, out int nBegPos2, out int nCount)
        {
            int nSrcPos1 = nPos1;
            int nSrcPos2 = nPos2;
            int nCount1, nCount2;
            bool bResult1, bResult2;
            bResult1 = FindSection(strText1, nSrcPos1, strText2, nPos2, out nBegPos1, out nCount1);
            nBegPos2 = nPos2;
            if (bResult1 && nBegPos1 == nPos1)
            {
                nCount = nCount1;
                return true;
            }
            nCount = 0;
            while (!bResult1)
            {
                nPos2++;
                if (nPos2 >= strText2.Length)
                {
                    return false;
                }
                bResult1 = FindSection(strText1, nSrcPos1, strText2, nPos2, out nBegPos1, out nCount1);
            }
            bResult2 = FindSection(strText2, nSrcPos2, strText1, nPos1, out nBegPos2, out nCount2);
            while (!bResult2)
            {
                nPos1++;
                if (nPos1 >= strText1.Length)
                {
                    return true;
                }
                bResult2 = FindSection(strText2, nSrcPos2, strText1, nPos1, out nBegPos2, out nCount2);
            }
            if (!bResult1 || !bResult2)
            {
                return false;
            }
            if (nBegPos1 != nPos1)
            {
                int nPosDistance1 = nBegPos1 - nSrcPos1 + nPos2 - nSrcPos2;
                int nPosDistance2 = nBegPos2 - nSrcPos2 + nPos1 - nSrcPos1;
                int nDistanceValue = nCount1 * nPosDistance2 - nCount2 * nPosDistance1;
                if (nDistanceValue > 0 || nDistanceValue == 0 && nCount1 >= nCount2)
                {
                    nCount = nCount1;
                    nBegPos2 = nPos2;
                }
                else
                {
                    nCount = nCount2;
                    nBegPos1 = nPos1;
                }
            }
            else
            {
                nCount = nCount1;
            }
            return true;
        }
    }
}
