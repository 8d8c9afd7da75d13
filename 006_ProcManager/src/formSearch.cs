/*
 * A fixed-size dialog with a single text box. Setting Result before ShowDialog fills the box, and
 * reading it afterwards gives what the user typed. The OK and Cancel buttons carry their
 * DialogResult values, and AcceptButton and CancelButton map Enter and Esc to them. ShowDialog
 * therefore returns OK or Cancel without any click handlers.
 */
namespace ProcManager {
    using System.Windows.Forms;

    /// <summary>
    /// The F3 search dialog: the text to look for, shown on open and handed back on OK.
    /// </summary>
    public class formSearch : Form {
        private TextBox txtSearch;
        private Button btnOK;
        private Button btnCancel;

        public formSearch() {
            this.txtSearch = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.txtSearch.Location = new System.Drawing.Point(12, 12);
            this.txtSearch.Size = new System.Drawing.Size(268, 20);
            this.btnOK.Location = new System.Drawing.Point(124, 42);
            this.btnOK.Text = "OK";
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnCancel.Location = new System.Drawing.Point(205, 42);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(292, 76);
            this.Controls.Add(this.txtSearch);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Search";
        }

        /// <summary>
        /// The getter returns the text even after Cancel, so callers must check the dialog result
        /// first.
        /// </summary>
        public string Result {
            get { return txtSearch.Text; }
            set { txtSearch.Text = value; }
        }
    }
}
