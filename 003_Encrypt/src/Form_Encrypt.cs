/*
 * A Windows Forms dialog that encrypts or decrypts a file with a password through a SinDecodeFile
 * object, showing progress and the start and end times. The source path comes from the first
 * command-line argument, the text box or a browse dialog, and its suffix picks the mode. A name
 * ending in .PED is decrypted to the same name without it. Any other name is encrypted to name +
 * .PED, with a trailing .SED swapped for .PED. file_source_TextChanged can flip CheckEncrypt,
 * which runs CheckEncrypt_CheckedChanged before TextChanged writes file_dest itself. After a
 * successful decrypt, the registry's open command for the output's extension can launch the
 * result.
 */
namespace Encrypt
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
    using DaldaVex.Common;
    using Microsoft.Win32;

	/// <summary>
	/// Summary description for Form_Encrypt.
	/// </summary>
    public class Form_Encrypt : System.Windows.Forms.Form
    {
        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and the null check in Dispose
        /// is what keeps disposal from failing.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Button Execute;
        private System.Windows.Forms.TextBox file_source;
        private System.Windows.Forms.TextBox file_dest;
        private System.Windows.Forms.Button browse_source;
        private System.Windows.Forms.Button browse_dest;
        private System.Windows.Forms.CheckBox CheckEncrypt;
        private System.Windows.Forms.TextBox Password;
        private System.Windows.Forms.ProgressBar progressBar;
        /// <summary>
        /// First command-line argument, or empty when the program starts without one;
        /// Form_Encrypt_Load copies it into file_source.
        /// </summary>
        private string     strSource = "";
        private System.Windows.Forms.Label label_beg;
        private System.Windows.Forms.Label label_end;
        private System.Windows.Forms.Label label_to;
        /// <summary>
        /// A fresh instance is created on every Execute click, so no progress or callback state
        /// carries over between runs.
        /// </summary>
        private DaldaVex.Common.SinDecodeFile decode;
        private System.Windows.Forms.Button CloseMe;
        private System.Windows.Forms.Label label_from;
        private System.Windows.Forms.CheckBox CheckOpen;

        /// <summary>
        /// Only stores the argument here; the derived destination and mode are filled in later by
        /// the Load handler.
        /// </summary>
        public Form_Encrypt(string[] strArgv)
        {
            InitializeComponent();
            if (strArgv.Length > 0)
            {
                strSource = strArgv[0];
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region 代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器 
        /// 修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form_Encrypt));
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.Execute = new System.Windows.Forms.Button();
            this.file_source = new System.Windows.Forms.TextBox();
            this.file_dest = new System.Windows.Forms.TextBox();
            this.browse_source = new System.Windows.Forms.Button();
            this.browse_dest = new System.Windows.Forms.Button();
            this.CheckEncrypt = new System.Windows.Forms.CheckBox();
            this.Password = new System.Windows.Forms.TextBox();
            this.label_beg = new System.Windows.Forms.Label();
            this.label_end = new System.Windows.Forms.Label();
            this.label_to = new System.Windows.Forms.Label();
            this.CloseMe = new System.Windows.Forms.Button();
            this.label_from = new System.Windows.Forms.Label();
            this.CheckOpen = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(16, 128);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(272, 23);
            this.progressBar.Step = 1;
            this.progressBar.TabIndex = 0;
            // 
            // Execute
            // 
            this.Execute.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Execute.Location = new System.Drawing.Point(288, 128);
            this.Execute.Name = "Execute";
            this.Execute.TabIndex = 7;
            this.Execute.Text = "执行";
            this.Execute.Click += new System.EventHandler(this.Execute_Click);
            // 
            // file_source
            // 
            this.file_source.Location = new System.Drawing.Point(16, 32);
            this.file_source.Name = "file_source";
            this.file_source.Size = new System.Drawing.Size(272, 21);
            this.file_source.TabIndex = 1;
            this.file_source.Text = "";
            this.file_source.TextChanged += new System.EventHandler(this.file_source_TextChanged);
            // 
            // file_dest
            // 
            this.file_dest.Location = new System.Drawing.Point(16, 64);
            this.file_dest.Name = "file_dest";
            this.file_dest.Size = new System.Drawing.Size(272, 21);
            this.file_dest.TabIndex = 3;
            this.file_dest.Text = "";
            // 
            // browse_source
            // 
            this.browse_source.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.browse_source.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.browse_source.Location = new System.Drawing.Point(288, 32);
            this.browse_source.Name = "browse_source";
            this.browse_source.TabIndex = 2;
            this.browse_source.Text = "浏览...";
            this.browse_source.Click += new System.EventHandler(this.browse_source_Click);
            // 
            // browse_dest
            // 
            this.browse_dest.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.browse_dest.Location = new System.Drawing.Point(288, 64);
            this.browse_dest.Name = "browse_dest";
            this.browse_dest.TabIndex = 4;
            this.browse_dest.Text = "浏览...";
            this.browse_dest.Click += new System.EventHandler(this.browse_dest_Click);
            // 
            // CheckEncrypt
            // 
            this.CheckEncrypt.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CheckEncrypt.Location = new System.Drawing.Point(16, 96);
            this.CheckEncrypt.Name = "CheckEncrypt";
            this.CheckEncrypt.Size = new System.Drawing.Size(80, 24);
            this.CheckEncrypt.TabIndex = 5;
            this.CheckEncrypt.Text = "加密操作";
            this.CheckEncrypt.CheckedChanged += new System.EventHandler(this.CheckEncrypt_CheckedChanged);
            // 
            // Password
            // 
            this.Password.Location = new System.Drawing.Point(96, 96);
            this.Password.Name = "Password";
            this.Password.PasswordChar = '#';
            this.Password.Size = new System.Drawing.Size(192, 21);
            this.Password.TabIndex = 1;
            this.Password.Text = "";
            // 
            // label_beg
            // 
            this.label_beg.Location = new System.Drawing.Point(56, 160);
            this.label_beg.Name = "label_beg";
            this.label_beg.Size = new System.Drawing.Size(80, 23);
            this.label_beg.TabIndex = 0;
            this.label_beg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label_end
            // 
            this.label_end.Location = new System.Drawing.Point(176, 160);
            this.label_end.Name = "label_end";
            this.label_end.TabIndex = 0;
            this.label_end.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label_to
            // 
            this.label_to.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.label_to.Location = new System.Drawing.Point(144, 160);
            this.label_to.Name = "label_to";
            this.label_to.Size = new System.Drawing.Size(24, 23);
            this.label_to.TabIndex = 0;
            this.label_to.Text = "到";
            this.label_to.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // CloseMe
            // 
            this.CloseMe.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.CloseMe.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CloseMe.Location = new System.Drawing.Point(288, 160);
            this.CloseMe.Name = "CloseMe";
            this.CloseMe.TabIndex = 8;
            this.CloseMe.Text = "退出";
            this.CloseMe.Click += new System.EventHandler(this.CloseMe_Click);
            // 
            // label_from
            // 
            this.label_from.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.label_from.Location = new System.Drawing.Point(16, 160);
            this.label_from.Name = "label_from";
            this.label_from.Size = new System.Drawing.Size(24, 23);
            this.label_from.TabIndex = 0;
            this.label_from.Text = "从";
            this.label_from.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // CheckOpen
            // 
            this.CheckOpen.Checked = true;
            this.CheckOpen.CheckState = System.Windows.Forms.CheckState.Checked;
            this.CheckOpen.Location = new System.Drawing.Point(16, 186);
            this.CheckOpen.Name = "CheckOpen";
            this.CheckOpen.Size = new System.Drawing.Size(120, 24);
            this.CheckOpen.TabIndex = 9;
            this.CheckOpen.Text = "解密后打开文档";
            // 
            // Form_Encrypt
            // 
            this.AcceptButton = this.Execute;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.CancelButton = this.CloseMe;
            this.ClientSize = new System.Drawing.Size(384, 215);
            this.Controls.Add(this.CheckOpen);
            this.Controls.Add(this.label_from);
            this.Controls.Add(this.CloseMe);
            this.Controls.Add(this.label_to);
            this.Controls.Add(this.label_end);
            this.Controls.Add(this.label_beg);
            this.Controls.Add(this.Password);
            this.Controls.Add(this.CheckEncrypt);
            this.Controls.Add(this.browse_dest);
            this.Controls.Add(this.browse_source);
            this.Controls.Add(this.file_dest);
            this.Controls.Add(this.file_source);
            this.Controls.Add(this.Execute);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form_Encrypt";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "文件加解密";
            this.Load += new System.EventHandler(this.Form_Encrypt_Load);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] strArgv) 
        {
            // Passing the command-line arguments through lets a path given at launch prefill the
            // source box.
            Application.Run(new Form_Encrypt(strArgv));
        }
        private void Form_Encrypt_Load(object sender, System.EventArgs e)
        {
            // Setting the text already raises file_source_TextChanged, which derives the
            // destination; the checks below repeat the same suffix rules so the form is consistent
            // either way.
            if( strSource.Length > 0)
            {
                file_source.Text = strSource;
            }
            // EndsWith here is case-sensitive, so a lowercase ".ped" takes the encrypt branch.
            if (file_source.Text.EndsWith(".PED") == true)
            {
                // Strips the four characters of ".PED", e.g. "C:\a\report.doc.PED" becomes
                // "C:\a\report.doc".
                file_dest.Text = file_source.Text.Substring(0, file_source.Text.Length - 4);
                CheckEncrypt.Checked = false;
            }
            else if (file_source.Text.EndsWith(".SED") == true)
            {
                // Replaces ".SED" with ".PED", e.g. "x.doc.SED" becomes "x.doc.PED", and stays in
                // encrypt mode.
                file_dest.Text = file_source.Text.Substring(0, file_source.Text.Length - 4) + ".PED";
                CheckEncrypt.Checked = true;
            }
            else
            {
                if (file_source.Text.Length > 0)
                {
                    file_dest.Text = file_source.Text + ".PED";
                }
                else
                {
                    file_source.Focus();
                }
                CheckEncrypt.Checked = true;
            }
        }
        /// <summary>
        /// Shows the password string it receives in a message box; the decrypt path registers it as
        /// the object's Admin callback.
        /// </summary>
        private void AdminCallBack(string strPassword)
        {
            string   strInfo = "该加密文件的口令为:";

            strInfo += strPassword;
            MessageBox.Show(strInfo);
        }
        /// <summary>
        /// The position must stay within the bar's Minimum..Maximum, which the designer leaves at
        /// the default 0 to 100.
        /// </summary>
        private void ProgressCallBack(int nPos)
        {
            progressBar.Value = nPos;
        }
        private void Execute_Click(object sender, System.EventArgs e)
        {
            try {
                // Both paths must be non-empty; the password may be empty and is passed on as is.
                if (file_source.Text.Length == 0 || file_dest.Text.Length == 0)
                {
                    MessageBox.Show("请先选择文件,然后进行加解密操作!");
                    return;
                }
                // Local wall-clock time as HH:mm:ss, e.g. 14:05:09, shown left of the "到" label.
                label_beg.Text = DateTime.UtcNow.ToLocalTime().ToString("HH:mm:ss");
                if (CheckEncrypt.Checked)
                {
                    decode = new SinDecodeFile();
                    decode.CallBack = new SinDecodeFile.ProgressChanged(ProgressCallBack);
                    long lRet = decode.Encrypt(file_source.Text, file_dest.Text, Password.Text);
                    // Only the OK code counts as success; any other return keeps the form open so
                    // the user can retry.
                    if (lRet == SinDecodeFile.OK)
                    {
                        MessageBox.Show("Encrypt is OK.");
                        Close(); 
                    }
                    else
                    {
                        MessageBox.Show("Encrypt is Exception.");
                    }
                }
                else
                {
                    decode = new SinDecodeFile();
                    decode.CallBack = new SinDecodeFile.ProgressChanged(ProgressCallBack);
                    decode.Admin = new SinDecodeFile.AdminCallBack(AdminCallBack);
                    long lRet = decode.Decrypt(file_source.Text, file_dest.Text, Password.Text);
                    if (lRet == SinDecodeFile.OK)
                    {
                        // The extension includes its dot, e.g. "C:\a\report.doc" gives nPos at
                        // ".doc", and that string is the registry key looked up.
                        int nPos = file_dest.Text.LastIndexOf(".");
                        if (nPos > 0)
                        {
                            string strApp;

                            strApp = GetAppFilePath(file_dest.Text.Substring(nPos));
                            // An empty result means no open command was found, and the code falls
                            // back to a plain success message.
                            if (strApp.CompareTo("") != 0)
                            {
                                // A %1 placeholder is replaced by the decrypted path, e.g. a
                                // command "app.exe %1" becomes "app.exe C:\a\report.doc". Without
                                // a placeholder, the path is appended in quotes.
                                if (strApp.IndexOf("%1") > 0)
                                {
                                    strApp = strApp.Replace("%1", file_dest.Text);
                                }
                                else
                                {
                                    strApp = strApp + " \"" + file_dest.Text + "\"";
                                }
                                if (CheckOpen.Checked)
                                {
                                    // Wait is false, so the program is launched and this method
                                    // continues straight on to Close. Any exception from the
                                    // launch lands in the catch below and skips Close.
                                    Microsoft.VisualBasic.Interaction.Shell(strApp, Microsoft.VisualBasic.AppWinStyle.NormalFocus, false, 0);
                                }
                                else
                                {
                                    MessageBox.Show("Decrypt is OK.");
                                }
                            }
                            else
                            {
                                MessageBox.Show("Decrypt is OK.");
                            }
                        }
                        else
                        {
                            MessageBox.Show("Decrypt is OK.");
                        }
                        Close();
                    }
                    else
                    {
                        // Builds a message such as "Decrypt is wrong ,ret = 3." that shows the raw
                        // return code.
                        string strRet = "Decrypt is wrong ,ret = ";

                        strRet += lRet.ToString();
                        strRet += ".";
                        MessageBox.Show(strRet);
                    }

                }
                label_end.Text = DateTime.UtcNow.ToLocalTime().ToString("HH:mm:ss");
            }
            catch (Exception e2)
            {
                // Any failure, including a bad path or an out-of-range progress value, is shown to
                // the user.
                MessageBox.Show(e2.Message);
            }
        }
        /// <summary>
        /// Resolves the open command in HKEY_CLASSES_ROOT in three steps. The extension key's
        /// default value names a file type. That type's shell key's default value names the verb,
        /// or "open" when empty. The verb's command key's default value is returned. Any missing
        /// key or empty value along the way returns "".
        /// </summary>
        private string GetAppFilePath(string extName)
        {
            RegistryKey  keyExt;
            RegistryKey  keyChild;

            keyExt = Registry.ClassesRoot.OpenSubKey(extName);
            if (keyExt == null)
            {
                return "";
            }
            string strType = keyExt.GetValue("", "").ToString();
            if (strType.CompareTo("") == 0)
            {
                return "";
            }
            string strChild = strType;
            strChild += "\\shell";
            keyChild = Registry.ClassesRoot.OpenSubKey(strChild);
            // A shell key with no default value falls back to the "open" verb, giving
            // "<type>\shell\open\command".
            if (keyChild == null || keyChild.GetValue("", "").ToString().Length == 0)
            {
                strChild += "\\open\\command";
            }
            else
            {
                strChild += "\\";
                // A named default verb, e.g. "edit", gives "<type>\shell\edit\command".
                strChild += keyChild.GetValue("").ToString();
                strChild += "\\command";
            }
            keyChild = Registry.ClassesRoot.OpenSubKey(strChild);
            if (keyChild == null || keyChild.GetValue("", "").ToString().Length == 0)
            {
                return "";
            }
            strType = keyChild.GetValue("").ToString();

            return strType;
        }

        private void browse_source_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "All Files(*.*)|*.*||";
            DialogResult result = openFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                file_source.Text = openFileDialog.FileName ;
                // By now the TextChanged handler has already set CheckEncrypt from the new name's
                // suffix, so this branch sees the updated mode.
                if (CheckEncrypt.Checked)
                {
                    file_dest.Text = openFileDialog.FileName  + ".PED";
                }
                else
                {
                    int length = openFileDialog.FileName.Length ;
                    // A name longer than four characters ending in ".PED" has the suffix stripped;
                    // any other name gets ".SED" appended.
                    if (length > 4 && openFileDialog.FileName.Substring(length - 4, 4).CompareTo(".PED") == 0)
                    {
                        file_dest.Text = openFileDialog.FileName .Substring(0,length - 4);
                    }
                    else
                    {
                        file_dest.Text = openFileDialog.FileName  + ".SED";
                    }
                }

            }

        }

        /// <summary>
        /// Overrides the derived destination, but any later edit to the source text derives it
        /// again and replaces this choice.
        /// </summary>
        private void browse_dest_Click(object sender, System.EventArgs e)
        {
            SaveFileDialog saveFileDialog  = new SaveFileDialog();
            saveFileDialog.Filter = "All Files(*.*)|*.*||";
            DialogResult result = saveFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                file_dest.Text = saveFileDialog.FileName ;
            }
        }


        /// <summary>
        /// CloseMe is also the form's CancelButton, so pressing Esc routes here as well.
        /// </summary>
        private void CloseMe_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs on user clicks and also when file_source_TextChanged flips the box, in which case
        /// TextChanged then writes file_dest again.
        /// </summary>
        private void CheckEncrypt_CheckedChanged(object sender, System.EventArgs e)
        {
            // With no source yet, there is nothing to derive from, so focus moves to the source
            // box and the destination is left alone.
            if (file_source.Text.Length == 0)
            {
                file_source.Focus();
                return;
            }
            if (CheckEncrypt.Checked)
            {
                if (file_source.Text.EndsWith(".SED") == true)
                {
                    file_dest.Text = file_source.Text.Substring(0, file_source.Text.Length - 4) + ".PED";
                }
                else
                {
                    file_dest.Text = file_source.Text + ".PED";
                }
            }
            else
            {
                if (file_source.Text.EndsWith(".PED") == true)
                {
                    file_dest.Text = file_source.Text.Substring(0, file_source.Text.Length - 4);
                }
                else
                {
                    // Unchecking with a source that has no .PED suffix yields name + ".SED", e.g.
                    // "a.doc" becomes "a.doc.SED".
                    file_dest.Text = file_source.Text + ".SED";
                }
            }
            Password.Focus();
        }

        /// <summary>
        /// Runs on every keystroke and on programmatic sets, so the mode follows the suffix of
        /// whatever is typed at the moment.
        /// </summary>
        private void file_source_TextChanged(object sender, System.EventArgs e)
        {
            if (file_source.Text.EndsWith(".PED") == true)
            {
                if (CheckEncrypt.Checked)
                {
                    CheckEncrypt.Checked = false;
                    // Focus is moved back here because the CheckedChanged handler just moved it to
                    // the password box.
                    file_source.Focus();
                }
                file_dest.Text = file_source.Text.Substring(0, file_source.Text.Length - 4);
            }
            else
            {
                if (CheckEncrypt.Checked == false)
                {
                    CheckEncrypt.Checked = true;
                    file_source.Focus();
                }
                if (file_source.Text.EndsWith(".SED") == true)
                {
                    file_dest.Text = file_source.Text.Substring(0, file_source.Text.Length - 4) + ".PED";
                }
                else
                {
                    file_dest.Text = file_source.Text + ".PED";
                }
            }
        }
    }
}
