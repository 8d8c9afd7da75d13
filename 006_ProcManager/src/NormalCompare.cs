namespace ProcManager {
    using System;
    using System.Collections;
    using System.Windows.Forms;

    /// <summary>
    /// Orders ListView rows by the text of one column, for ListViewItemSorter.
    /// Mode 0 compares two whole numbers (the Order column) by value and any other text
    /// case-insensitively; other modes compare the text only.
    /// </summary>
    public class NormalCompare : IComparer {
        private int nColumn;
        private bool bAscending;
        private int nMode;

        public NormalCompare(int nColumn, bool bAscending, int nMode) {
            this.nColumn = nColumn;
            this.bAscending = bAscending;
            this.nMode = nMode;
        }

        public int Compare(object x, object y) {
            string strX = ((ListViewItem)x).SubItems[nColumn].Text;
            string strY = ((ListViewItem)y).SubItems[nColumn].Text;
            long nX, nY;
            int nRet;
            if (nMode == 0 && long.TryParse(strX, out nX) && long.TryParse(strY, out nY)) {
                nRet = nX.CompareTo(nY);
            } else {
                nRet = string.Compare(strX, strY, StringComparison.OrdinalIgnoreCase);
            }
            return bAscending ? nRet : -nRet;
        }
    }
}
