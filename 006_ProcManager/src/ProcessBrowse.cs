/*
 * Shows the running processes in a left-hand list and, for the current selection, their loaded
 * modules in a right-hand list, with keys to search, reload and end processes. LoadData fills the
 * shared proc array, and each process row stores its array index as its first-column text. The
 * module, search and kill code parse that text to reach proc, so rows stay linked to their
 * processes after a column sort reorders them. Selecting one process lists all its modules, while
 * selecting two to seven lists only the modules each has that the other selected ones lack.
 */
namespace ProcManager {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;   // use Process
    using System.Windows.Forms;

    public class ProcessBrowse : Form {
        /// <summary>
        /// Snapshot from the last LoadData. The first column of each lvProcList row is an index
        /// into it, so it must only be replaced together with the rows, as F5 does.
        /// </summary>
        private Process[] proc;
        private ListView lvProcList;
        private Splitter splitter1;
        private ListView lvModuleList;
        private Container components;

        /// <summary>
        /// Last text entered in the search dialog, offered again as its starting value the next
        /// time Search runs.
        /// </summary>
        private string strSearch = "";

        public ProcessBrowse() {
            InitializeComponent();
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on its UI thread.
        /// </summary>
        [STAThread]
        static void Main() {
            Application.Run(new ProcessBrowse());
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docking is laid out from the last added control to the first. So lvProcList takes the
        /// left edge, the splitter sits beside it, and lvModuleList, added first, fills what
        /// remains. Both lists share one ColumnClick handler.
        /// </summary>
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProcessBrowse));
            this.lvProcList = new System.Windows.Forms.ListView();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.lvModuleList = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            //
            // lvProcList
            //
            this.lvProcList.Dock = System.Windows.Forms.DockStyle.Left;
            this.lvProcList.FullRowSelect = true;
            this.lvProcList.Location = new System.Drawing.Point(0, 0);
            this.lvProcList.Name = "lvProcList";
            this.lvProcList.Size = new System.Drawing.Size(247, 442);
            this.lvProcList.TabIndex = 0;
            this.lvProcList.View = System.Windows.Forms.View.Details;
            this.lvProcList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvProcList_KeyDown);
            this.lvProcList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvProcList_ColumnClick);
            this.lvProcList.SelectedIndexChanged += new System.EventHandler(this.lvProcList_SelectedIndexChanged);
            //
            // splitter1
            //
            this.splitter1.Location = new System.Drawing.Point(247, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(2, 442);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            //
            // lvModuleList
            //
            this.lvModuleList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvModuleList.FullRowSelect = true;
            this.lvModuleList.Location = new System.Drawing.Point(249, 0);
            this.lvModuleList.Name = "lvModuleList";
            this.lvModuleList.Size = new System.Drawing.Size(290, 442);
            this.lvModuleList.TabIndex = 2;
            this.lvModuleList.View = System.Windows.Forms.View.Details;
            this.lvModuleList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvProcList_ColumnClick);
            //
            // ProcessBrowse
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(539, 442);
            this.Controls.Add(this.lvModuleList);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.lvProcList);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Name = "ProcessBrowse";
            this.Text = "Process Browse";
            this.Load += new System.EventHandler(this.ProcessBrowse_Load);
            this.ResumeLayout(false);
        }

        private void ProcessBrowse_Load(object sender, System.EventArgs e) {
            // The module list gets its columns now but stays empty until a process is selected.
            InitialProcessListView(lvProcList);
            InitialModuleListView(lvModuleList);

            LoadData();
        }

        private void LoadData() {
            proc = Process.GetProcesses();
            for (int a = 0; a < proc.Length; a++) {
                // The row keeps index a even when earlier processes were skipped, so the Order
                // numbers can have gaps but still point at the right proc entry.
                ListViewItem item = new ListViewItem(a.ToString());
                try {
                    item.SubItems.Add(string.Format("{0}({1})", proc[a].ProcessName, proc[a].Id));
                } catch (InvalidOperationException) { continue; }   // ended since GetProcesses: left out
                try
                {
                    // MainModule can throw for a process the caller may not inspect. The row then
                    // gets an empty FileName, which ShowModules and Search treat as nothing to
                    // show or match.
                    item.SubItems.Add(proc[a].MainModule.FileName);
                }
                catch
                { item.SubItems.Add(""); }
                lvProcList.Items.Add(item);
            }
        }

        private void InitialProcessListView(ListView view) {
            view.Columns.Add("Order", 50, HorizontalAlignment.Left);
            view.Columns.Add("Process", 100, HorizontalAlignment.Left);
            view.Columns.Add("FileName", 500, HorizontalAlignment.Left);
        }

        private void InitialModuleListView(ListView view) {
            view.Columns.Add("Order", 50, HorizontalAlignment.Left);
            view.Columns.Add("Module", 100, HorizontalAlignment.Left);
            view.Columns.Add("FileName", 500, HorizontalAlignment.Left);
        }

        private void lvProcList_ColumnClick(object sender, ColumnClickEventArgs e) {
            // Both lists have three columns, so any column is accepted. On a list that is not
            // sorted yet, the first click sets Ascending; later clicks alternate.
            if (e.Column < 3) {
                ListView list = (ListView)sender;
                if (list.Sorting == SortOrder.Ascending) {
                    list.Sorting = SortOrder.Descending;
                    list.ListViewItemSorter = new NormalCompare(e.Column, false, 0);
                } else {
                    list.Sorting = SortOrder.Ascending;
                    list.ListViewItemSorter = new NormalCompare(e.Column, true, 0);
                }
                list.Sort();
            }
        }

        private void lvProcList_SelectedIndexChanged(object sender, System.EventArgs e) {
            lvModuleList.Items.Clear();             // Module List Clear
            // Only InvalidOperationException is caught here; other errors from reading modules
            // still reach the caller.
            try { ShowModules(); } catch (InvalidOperationException) { }   // a selected process has ended since
        }

        private void ShowModules() {
            int nCount = lvProcList.SelectedItems.Count;
            // If the first selected row has an empty FileName, nothing is shown at all, whatever
            // else is selected.
            if (nCount > 0 && lvProcList.SelectedItems[0].SubItems[2].Text.Length > 0) {   // Fault Protection
                // Three to seven rows use the many-way comparison. Eight or more fall to the last
                // branch and show only the first selected row's modules, as does a pair whose
                // second row has no FileName.
                if (nCount > 2 && nCount < 8) {
                    AddDiffModuleItem(nCount);
                } else if (nCount == 2 && lvProcList.SelectedItems[1].SubItems[2].Text.Length > 0) {
                    int nId = int.Parse(lvProcList.SelectedItems[0].SubItems[0].Text);
                    int nId2 = int.Parse(lvProcList.SelectedItems[1].SubItems[0].Text);
                    // Each call lists the modules of one process that the other lacks, numbered
                    // from its own base. For example, module 5 of the second process, if missing
                    // from the first, appears as 2005.
                    AddDiffModuleItem(nId, nId2, 1000); // 1000 ~ 1999
                    AddDiffModuleItem(nId2, nId, 2000); // 2000 ~ 2999
                } else {
                    int nId = int.Parse(lvProcList.SelectedItems[0].SubItems[0].Text);
                    if (lvProcList.SelectedItems[0].SubItems.Count > 2) {
                        // Each module row's Order is its position in the process's module
                        // collection.
                        for (int a = 0; a < proc[nId].Modules.Count; a++) {
                            ListViewItem item = new ListViewItem(a.ToString());                 // Index
                            item.SubItems.Add(proc[nId].Modules[a].ModuleName);                 // Module Name
                            try {
                                item.SubItems.Add(proc[nId].Modules[a].FileName);
                            } catch {
                                item.SubItems.Add("");
                            }
                            lvModuleList.Items.Add(item);
                        }
                    }
                }
            }
        }

        private void AddDiffModuleItem(int nId1, int nId2, int nBaseId) {
            for (int a = 0; a < proc[nId1].Modules.Count; a++) {
                bool bComp = false;
                for (int b = 0; b < proc[nId2].Modules.Count; b++) {
                    // Names are matched without regard to case by upper-casing both sides.
                    if (proc[nId1].Modules[a].ModuleName.ToUpper().Equals(proc[nId2].Modules[b].ModuleName.ToUpper())) {
                        bComp = true;
                        break;
                    }
                }
                if (!bComp) {
                    ListViewItem item = new ListViewItem((nBaseId + a).ToString());      // Index
                    item.SubItems.Add(proc[nId1].Modules[a].ModuleName);                 // Module Name
                    try {
                        item.SubItems.Add(proc[nId1].Modules[a].FileName);
                    } catch {
                        item.SubItems.Add("");
                    }
                    lvModuleList.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Each selected row with a FileName gets a base of a thousand times its position plus one.
        /// So the first row's modules start at 1000 and the third's at 3000.
        /// </summary>
        private void AddDiffModuleItem(int nIdCount) {
            for (int a = 0; a < nIdCount; a++) {
                if (lvProcList.SelectedItems[a].SubItems[2].Text.Length > 0) {
                    AddDiffModuleItems(a, nIdCount, ((a + 1) * 1000));
                }
            }
        }

        private void AddDiffModuleItems(int nIndex, int nIdCount, int nBaseId) {
            int nId = int.Parse(lvProcList.SelectedItems[nIndex].SubItems[0].Text);
            for (int a = 0; a < proc[nId].Modules.Count; a++) {
                bool bComp = false;
                for (int b = 0; b < nIdCount; b++) {
                    // Other selected rows with no FileName are left out of the comparison, so they
                    // hide none of this process's modules.
                    if (b != nIndex && lvProcList.SelectedItems[b].SubItems[2].Text.Length > 0) {
                        int nId2 = int.Parse(lvProcList.SelectedItems[b].SubItems[0].Text);
                        if (ExistModule(proc[nId].Modules[a].ModuleName, proc[nId2])) {
                            bComp = true;
                            break;
                        }
                    }
                }
                if (!bComp) {
                    ListViewItem item = new ListViewItem((nBaseId + a).ToString());      // Index
                    item.SubItems.Add(proc[nId].Modules[a].ModuleName);                 // Module Name
                    try {
                        item.SubItems.Add(proc[nId].Modules[a].FileName);
                    } catch {
                        item.SubItems.Add("");
                    }
                    lvModuleList.Items.Add(item);
                }
            }
        }

        private bool ExistModule(string strModule, Process one) {
            // Upper-cased once here, so each module name in the loop only needs the same
            // upper-casing to compare without regard to case.
            strModule = strModule.ToUpper();
            for (int b = 0; b < one.Modules.Count; b++) {
                if (strModule.Equals(one.Modules[b].ModuleName.ToUpper())) {
                    return true;
                }
            }
            return false;
        }

        private void lvProcList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            switch (e.KeyCode) {
            case Keys.F3:       // Find
                Search();
                break;
            case Keys.F5:       // Reload
                // Rows are cleared before LoadData refills proc, so no old row keeps an index into
                // the new array.
                lvProcList.Items.Clear();
                LoadData();
                break;
            case Keys.Delete:   // Kill selected processes
                // This loop walks backwards because Remove shrinks SelectedItems. Going forwards
                // would skip every other item. A process that cannot be ended (a system process,
                // access denied, already exited) stays in the list, and the loop goes on.
                for (int a = lvProcList.SelectedItems.Count - 1; a >= 0; a--) {
                    try {
                        // The first column maps the row back to its proc entry. Remove runs only
                        // if Kill returns without throwing.
                        proc[int.Parse(lvProcList.SelectedItems[a].SubItems[0].Text)].Kill();
                        lvProcList.SelectedItems[a].Remove();
                    } catch (Exception) {
                    }
                }
                break;
            }
        }

        private void Search() {
            formSearch fs = new formSearch();
            fs.Result = strSearch;
            DialogResult dr = fs.ShowDialog();
            if (dr == DialogResult.OK) {
                strSearch = fs.Result;
                // The search begins at the first selected row in current display order and
                // rewrites the Selected state of that row and every row below it. Rows above keep
                // whatever selection they had.
                int nBeginOrder = 0;
                if (lvProcList.SelectedItems.Count > 0) {
                    nBeginOrder = lvProcList.SelectedItems[0].Index;
                } else {
                    nBeginOrder = 0;
                }
                for (int a = nBeginOrder; a < lvProcList.Items.Count; a++) {
                    if (lvProcList.Items[a].SubItems[2].Text.Length > 0) {
                        try {
                            // Items[a].Text is the first column, the proc index. Compare gets the
                            // search text upper-cased to match its own upper-casing.
                            lvProcList.Items[a].Selected = Compare(int.Parse(lvProcList.Items[a].Text), fs.Result.ToUpper());
                        } catch (InvalidOperationException) { lvProcList.Items[a].Selected = false; }   // ended since
                    } else {
                        lvProcList.Items[a].Selected = false;
                    }
                }
            }
        }

        private bool Compare(int nProc, string strCompare) {
            // A match anywhere in the main module path or the process name wins; otherwise each
            // module's path and name are checked. An empty search string matches at index 0, so
            // every row with a FileName is selected.
            if (proc[nProc].MainModule.FileName.ToUpper().IndexOf(strCompare) >= 0 ||
                proc[nProc].ProcessName.ToUpper().IndexOf(strCompare) >= 0) {
                return true;
            } else {
                for (int a = 0; a < proc[nProc].Modules.Count; a++) {
                    if (proc[nProc].Modules[a].FileName.ToUpper().IndexOf(strCompare) >= 0 ||
                        proc[nProc].Modules[a].ModuleName.ToUpper().IndexOf(strCompare) >= 0) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
