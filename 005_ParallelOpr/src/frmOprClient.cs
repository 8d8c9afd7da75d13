/*
 * Finds a calculation server, then on a background thread logs in as a calculation station. It
 * repeatedly applies for work, computes each item with VExpressHex, commits its SnapShot text, and
 * logs out when stopped. Run creates a new CalClient and worker thread. Stop and closing the form
 * only clear bRunning, which the loop checks before each request, so the current item finishes
 * before logout. The loop also ends when Station is empty. Log moves lines from the worker to the
 * UI thread and also writes them through Logging.
 */
namespace ParallelOpr {
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;
    using DaldaVex.Maths;
    using DaldaVex.Parallel;

    /// <summary>
    /// 计算工作站: 找到服务器, 以计算工作站登录, 申请计算, 用长分数算出结果并提交, 最后注销.
    /// </summary>
    public class frmOprClient : System.Windows.Forms.Form {
        private System.Windows.Forms.TextBox textServer;
        private System.Windows.Forms.Button btnFind;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.ListBox lbLog;
        private Thread threadCal;               // 计算线程
        /// <summary>
        /// The flag is volatile so that the worker thread sees the UI thread's change on its next
        /// loop check.
        /// </summary>
        private volatile bool bRunning;

        public frmOprClient() {
            this.textServer = new System.Windows.Forms.TextBox();
            this.btnFind = new System.Windows.Forms.Button();
            this.btnRun = new System.Windows.Forms.Button();
            this.lbLog = new System.Windows.Forms.ListBox();
            this.textServer.Location = new System.Drawing.Point(8, 8);
            this.textServer.Name = "textServer";
            this.textServer.Size = new System.Drawing.Size(160, 21);
            // The host:port form is what btnRun_Click splits on ':'.
            this.textServer.Text = "127.0.0.1:8888";
            this.btnFind.Location = new System.Drawing.Point(176, 7);
            this.btnFind.Name = "btnFind";
            this.btnFind.Text = "Find";
            this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
            this.btnRun.Location = new System.Drawing.Point(256, 7);
            this.btnRun.Name = "btnRun";
            this.btnRun.Text = "Run";
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            this.lbLog.Location = new System.Drawing.Point(8, 40);
            this.lbLog.Name = "lbLog";
            this.lbLog.Size = new System.Drawing.Size(400, 240);
            this.ClientSize = new System.Drawing.Size(416, 288);
            this.Controls.Add(this.textServer);
            this.Controls.Add(this.btnFind);
            this.Controls.Add(this.btnRun);
            this.Controls.Add(this.lbLog);
            this.Name = "frmOprClient";
            this.Text = "Parallel Calculate Client";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmOprClient_Closing);
        }
        // 找服务器: 服务器以 "地址:端口" 应答
        private void btnFind_Click(object sender, System.EventArgs e) {
            string strServers;
            // The reply may hold several entries separated by ';'. Only on OK does the first entry
            // replace the text box, but the reply is logged either way.
            if(CalClient.XUdpData("find", out strServers)==ParallelData.enumReturn.enumOK) {
                textServer.Text=strServers.Split(';')[0];
            }
            Log("Server: "+strServers);
        }
        private void btnRun_Click(object sender, System.EventArgs e) {
            if(btnRun.Text.Equals("Run")) {
                string[] strAddr=textServer.Text.Split(':');
                CalClient client=new CalClient(strAddr[0], strAddr.Length>1 ? int.Parse(strAddr[1]) : 0);
                bRunning=true;
                threadCal=new Thread(() => CalLoop(client));
                // A background thread does not keep the process alive after the form closes.
                threadCal.IsBackground=true;
                threadCal.Start();
                btnRun.Text="Stop";
            }
            else {
                // The thread is not joined: the loop ends on its next check and then logs out.
                bRunning=false;
                btnRun.Text="Run";
            }
        }
        private void frmOprClient_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            bRunning=false;
        }
        // 登录, 反复申请, 计算, 提交, 停止后注销
        private void CalLoop(CalClient client) {
            // The loop runs only while Station is non-empty, so an empty Station after Login goes
            // straight to Logout.
            Log("Login: "+client.Login(CalClient.enumStationType.enumCalClient)+" Station="+client.Station);
            HashSet<string> failed=new HashSet<string>();   // 算不出的表达式, 服务器仍会再分配
            while(bRunning && client.Station.Length>0) {
                string strNodeId, strData;
                // An item that failed before takes the else branch and waits 500 ms, the same as
                // an unsuccessful Apply, so neither case spins the CPU.
                if(client.Apply(out strNodeId, out strData)==ParallelData.enumReturn.enumOK && !failed.Contains(strNodeId)) {
                    string strResult;
                    try {
                        strResult=new VExpressHex(strData).SnapShot;
                    }
                    catch(Exception exp) {  // 算不出的表达式只记录, 不作为结果提交
                        failed.Add(strNodeId);
                        Log(String.Format("{0}: {1}: {2}", strNodeId, strData, exp.Message));
                        // continue goes back to the while check without sleeping.
                        continue;
                    }
                    // Commit runs while the format arguments are evaluated, so its return value
                    // appears in the logged line.
                    Log(String.Format("{0}: {1} = {2}, Commit {3}", strNodeId, strData, strResult, client.Commit(strNodeId, strResult)));
                }
                else {
                    Thread.Sleep(500);
                }
            }
            Log("Logout: "+client.Logout());
        }
        private void Log(string strLine) {
            if(lbLog.InvokeRequired) {
                // BeginInvoke posts the call without waiting, so the worker never blocks on the UI
                // thread. The re-entered Log then runs the branch below.
                lbLog.BeginInvoke(new Action<string>(Log), strLine);
                return;
            }
            lbLog.Items.Add(strLine);
            // Logging.WriteLine is therefore only ever called on the UI thread.
            Logging.WriteLine(strLine);
        }
    }
}
