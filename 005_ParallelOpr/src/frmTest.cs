/*
 * A manual test window that sends one raw ASCII request to the server and shows the raw reply.
 * Each Exec opens a new TCP connection, writes the command code from the chosen list entry
 * followed by the head and payload text, reads one reply and closes the connection. Get IP fills
 * the server and port boxes from the answer to a UDP "find".
 */
namespace ParallelOpr {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
    using System.Net.Sockets;
    using System.Text;
    using DaldaVex.Parallel;

    public class frmTest : System.Windows.Forms.Form {
        private TcpClient           client;
        private NetworkStream       stream;
        private System.Windows.Forms.TextBox textServer;
        private System.Windows.Forms.TextBox textPort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbCommand;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnExec;
        private System.Windows.Forms.TextBox textHead;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textExpress;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textResult;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.CheckBox chkAsk;
        private System.Windows.Forms.Button btnGetIP;

		private System.ComponentModel.Container components = null;

		public frmTest() {
			InitializeComponent();
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.btnExec = new System.Windows.Forms.Button();
            this.textServer = new System.Windows.Forms.TextBox();
            this.textPort = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbCommand = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textHead = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textExpress = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.textResult = new System.Windows.Forms.TextBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.chkAsk = new System.Windows.Forms.CheckBox();
            this.btnGetIP = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnExec
            // 
            this.btnExec.Location = new System.Drawing.Point(224, 48);
            this.btnExec.Name = "btnExec";
            this.btnExec.Size = new System.Drawing.Size(72, 24);
            this.btnExec.TabIndex = 0;
            this.btnExec.Text = "Exec";
            this.btnExec.Click += new System.EventHandler(this.btnExec_Click);
            // 
            // textServer
            // 
            this.textServer.Location = new System.Drawing.Point(56, 16);
            this.textServer.Name = "textServer";
            this.textServer.Size = new System.Drawing.Size(112, 21);
            this.textServer.TabIndex = 1;
            this.textServer.Text = "localhost";
            this.textServer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textPort
            // 
            this.textPort.Location = new System.Drawing.Point(224, 16);
            this.textPort.Name = "textPort";
            this.textPort.Size = new System.Drawing.Size(72, 21);
            this.textPort.TabIndex = 2;
            this.textPort.Text = "8888";
            this.textPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 23);
            this.label1.TabIndex = 3;
            this.label1.Text = "服务器";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(176, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 23);
            this.label2.TabIndex = 4;
            this.label2.Text = "端口";
            // 
            // cmbCommand
            // 
            this.cmbCommand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCommand.Items.AddRange(new object[] {
            "00-注册",
            "01-注销",
            "02-请求",
            "03-询问结果",
            "04-申请运算",
            "05-提交运算",
            "06-有效性询问"});
            this.cmbCommand.Location = new System.Drawing.Point(56, 48);
            this.cmbCommand.Name = "cmbCommand";
            this.cmbCommand.Size = new System.Drawing.Size(112, 20);
            this.cmbCommand.TabIndex = 5;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 23);
            this.label3.TabIndex = 6;
            this.label3.Text = "命令";
            // 
            // textHead
            // 
            this.textHead.Location = new System.Drawing.Point(56, 80);
            this.textHead.Name = "textHead";
            this.textHead.Size = new System.Drawing.Size(112, 21);
            this.textHead.TabIndex = 7;
            this.textHead.Text = "1";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 80);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 23);
            this.label4.TabIndex = 8;
            this.label4.Text = "标识";
            // 
            // textExpress
            // 
            this.textExpress.Location = new System.Drawing.Point(8, 128);
            this.textExpress.Multiline = true;
            this.textExpress.Name = "textExpress";
            this.textExpress.Size = new System.Drawing.Size(504, 112);
            this.textExpress.TabIndex = 9;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 104);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 23);
            this.label5.TabIndex = 10;
            this.label5.Text = "提交内容";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 248);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(56, 23);
            this.label6.TabIndex = 11;
            this.label6.Text = "返回结果";
            // 
            // textResult
            // 
            this.textResult.Location = new System.Drawing.Point(8, 272);
            this.textResult.Multiline = true;
            this.textResult.Name = "textResult";
            this.textResult.Size = new System.Drawing.Size(504, 168);
            this.textResult.TabIndex = 12;
            this.textResult.Text = "/004D-0041*0023+0008 000300100120021C3677C82B400000015/0006007E90000600D9630003078" +
                "000602D1B4";
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(312, 16);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(75, 23);
            this.btnConnect.TabIndex = 14;
            this.btnConnect.Text = "Connect";
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // chkAsk
            // 
            this.chkAsk.Location = new System.Drawing.Point(312, 49);
            this.chkAsk.Name = "chkAsk";
            this.chkAsk.Size = new System.Drawing.Size(104, 24);
            this.chkAsk.TabIndex = 15;
            this.chkAsk.Text = "Asked";
            // 
            // btnGetIP
            // 
            this.btnGetIP.Location = new System.Drawing.Point(394, 16);
            this.btnGetIP.Name = "btnGetIP";
            this.btnGetIP.Size = new System.Drawing.Size(75, 23);
            this.btnGetIP.TabIndex = 16;
            this.btnGetIP.Text = "Get IP";
            this.btnGetIP.UseVisualStyleBackColor = true;
            this.btnGetIP.Click += new System.EventHandler(this.btnGetIP_Click);
            // 
            // frmTest
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(520, 445);
            this.Controls.Add(this.btnGetIP);
            this.Controls.Add(this.chkAsk);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.textResult);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textExpress);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textHead);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmbCommand);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textPort);
            this.Controls.Add(this.textServer);
            this.Controls.Add(this.btnExec);
            this.Name = "frmTest";
            this.Text = "测试服务器";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
        /// <summary>
        /// Opens a new connection into the client and stream fields; any failure is caught and
        /// reported as false.
        /// </summary>
        public bool InitializeNetwork(string strServer, int nPort) {
            try {
                client=new TcpClient(strServer, nPort);
                stream=client.GetStream();
                return true;
            }
            catch {
                return false;
            }
        }
        // 建立连接
        private void btnConnect_Click(object sender, System.EventArgs e) {
            InitializeNetwork(textServer.Text, int.Parse(textPort.Text));
        }
        // 执行交互行为
        private void btnExec_Click(object sender, System.EventArgs e) {
            if(cmbCommand.Text.Length < 2) // no command picked yet
                return;
            if(InitializeNetwork(textServer.Text, int.Parse(textPort.Text))) {
                byte[] writeBuffer;
                // The request is the first two characters of the chosen entry, then the head text,
                // then the payload; for example entry 04 with head "0001" and an empty payload
                // gives "040001".
                string strSend=string.Format("{0}{1}{2}",cmbCommand.Text.Substring(0,2), textHead.Text, textExpress.Text);
                writeBuffer = Encoding.ASCII.GetBytes(strSend); //发送请求串

                stream.Write(writeBuffer, 0, writeBuffer.Length);

                //接收服务器端的响应
                byte[] bytes = new Byte[32768];
                // A single Read returns whatever part of the reply has arrived, at most 32768
                // bytes, and that is what is shown.
                int bytesRead = stream.Read(bytes, 0, 32768);

                strSend = Encoding.ASCII.GetString(bytes, 0, bytesRead);
                textResult.Text=strSend;

                // Each Exec uses its own connection and closes it here.
                stream.Close();
                client.Close();
            }
        }
        // 找服务器: 服务器以 "地址:端口" 应答
        private void btnGetIP_Click(object sender, System.EventArgs e) {
            string strServers;
            if(CalClient.XUdpData("find", out strServers)==ParallelData.enumReturn.enumOK) {
                // Only the first ';'-separated entry is used, split at ':' into server and port;
                // for example "host:8888;other:9000" fills in host and 8888.
                string[] strAddr=strServers.Split(';')[0].Split(':');
                textServer.Text=strAddr[0];
                textPort.Text=strAddr[1];
            }
        }
    }
}
