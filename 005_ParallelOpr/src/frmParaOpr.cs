/*
 * Runs the calculation server's window. Run starts a CalSrv listener thread and a status broadcast
 * thread on the chosen port. CalSrv hands each request back through CalDeal and CodePos, which
 * re-enter on the UI thread so that the lists and fields are updated there. Work units live in two
 * parallel stores, lvData rows and infoData entries, kept at the same index. Ask appends a unit,
 * Apply hands an unfinished one to a station, Commit swaps its expression for a result and Query
 * reads results back. DeleteObject or a station's logout removes units, and Stop ends both threads
 * through TCP and UDP quit messages.
 */
namespace ParallelOpr {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
    using System.Net.Sockets;
    using System.Threading;
    using DaldaVex.Maths;
    using DaldaVex.Parallel;

	public class frmParaOpr : System.Windows.Forms.Form {
        // 工作站类型
        private enum enumStationType{
            enumCalClient,
            enumAskClient,
        };
        // 数据列索引常量
        private enum enumDataColumn{
            enumId,
            enumAsk,
            enumPacket,
            enumBy,
        };
        // 数据类型
        private enum enumUnitType	{
            enumExpress=2,		
            enumResult=3,
        };
        /// <summary>
        /// Rolling decimal trace of CodePos values, kept below 10^16 so the next shift by ten
        /// cannot overflow a long.
        /// </summary>
        private long	lTrackNumber=0;
        /// <summary>
        /// Counts CodePos updates modulo 10 while the trace is shown, so that every tenth one is
        /// written to the log.
        /// </summary>
        private int	    nTrackCount=0;
        /// <summary>
        /// Row last handed out by Apply. FindNeedCalIndex starts its search on the row after it,
        /// and removing a row at or before it shifts it down so it keeps pointing at the same row;
        /// -1 makes the first search start at row 0.
        /// </summary>
        private int     nAllocIndex=-1;     // 最后一次分配的节点索引
        private Thread  threadCalDeal;      // 计算服务线程
        private Thread  threadLocation;     // 位置广播线程
        /// <summary>
        /// Highest station id issued so far; it only grows, so ids are not reused after logout, and
        /// the first one is 1.
        /// </summary>
        private int     nMaxStationId;      // 最大工作站空间
        /// <summary>
        /// Holds each unit's expression or result at the same index as its lvData row, so every add
        /// or remove must be done on both.
        /// </summary>
        private ValueCollection infoData=new ValueCollection();    // 用于计算的数据
		// 构造函数
		public frmParaOpr() {
			// Windows Form Designer required
			InitializeComponent();
		}
        // 初始化工作站视图
        private void InitializeStationView() {
            lvStation.Columns.Add("Id", 50, HorizontalAlignment.Left);
            lvStation.Columns.Add("From", 120, HorizontalAlignment.Left);
            lvStation.Columns.Add("Time", 50, HorizontalAlignment.Left);
            lvStation.Columns.Add("Exec", 60, HorizontalAlignment.Left);
        }
        // 初始化数据视图
        private void InitializeDataView() {
            // Order must stay Id, Ask, Packet, By because enumDataColumn indexes the subitems by
            // position.
            lvData.Columns.Add("Id", 100, HorizontalAlignment.Left);
            lvData.Columns.Add("Ask", 50, HorizontalAlignment.Left);
            lvData.Columns.Add("Packet", 80, HorizontalAlignment.Left);
            lvData.Columns.Add("By", 300, HorizontalAlignment.Left);
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textPort;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.Splitter splitterTop;
        private System.Windows.Forms.ListView lvStation;
        private System.Windows.Forms.ListView lvData;
        private System.Windows.Forms.Splitter splitterMid;
        private System.Windows.Forms.ImageList ilStation;
        private System.Windows.Forms.NotifyIcon notifyParallel;
        private System.Windows.Forms.CheckBox chkLogging;
		private System.Windows.Forms.TextBox textCodePos;
        private System.Windows.Forms.CheckBox chkCodePos;
		private System.ComponentModel.IContainer components;

		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmParaOpr));
            this.panelTop = new System.Windows.Forms.Panel();
            this.textCodePos = new System.Windows.Forms.TextBox();
            this.chkLogging = new System.Windows.Forms.CheckBox();
            this.btnRun = new System.Windows.Forms.Button();
            this.textPort = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.splitterTop = new System.Windows.Forms.Splitter();
            this.lvStation = new System.Windows.Forms.ListView();
            this.ilStation = new System.Windows.Forms.ImageList(this.components);
            this.splitterMid = new System.Windows.Forms.Splitter();
            this.lvData = new System.Windows.Forms.ListView();
            this.notifyParallel = new System.Windows.Forms.NotifyIcon(this.components);
            this.chkCodePos = new System.Windows.Forms.CheckBox();
            this.panelTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.chkCodePos);
            this.panelTop.Controls.Add(this.textCodePos);
            this.panelTop.Controls.Add(this.chkLogging);
            this.panelTop.Controls.Add(this.btnRun);
            this.panelTop.Controls.Add(this.textPort);
            this.panelTop.Controls.Add(this.label1);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(664, 40);
            this.panelTop.TabIndex = 0;
            // 
            // textCodePos
            // 
            this.textCodePos.Enabled = false;
            this.textCodePos.Location = new System.Drawing.Point(520, 8);
            this.textCodePos.Name = "textCodePos";
            this.textCodePos.Size = new System.Drawing.Size(136, 21);
            this.textCodePos.TabIndex = 5;
            this.textCodePos.Text = "";
            this.textCodePos.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // chkLogging
            // 
            this.chkLogging.Location = new System.Drawing.Point(272, 8);
            this.chkLogging.Name = "chkLogging";
            this.chkLogging.TabIndex = 3;
            this.chkLogging.Text = "Write logging";
            // 
            // btnRun
            // 
            this.btnRun.Location = new System.Drawing.Point(184, 8);
            this.btnRun.Name = "btnRun";
            this.btnRun.TabIndex = 2;
            this.btnRun.Text = "Run";
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // textPort
            // 
            this.textPort.Location = new System.Drawing.Point(80, 8);
            this.textPort.Name = "textPort";
            this.textPort.TabIndex = 1;
            this.textPort.Text = "8888";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Server Port";
            // 
            // splitterTop
            // 
            this.splitterTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitterTop.Enabled = false;
            this.splitterTop.Location = new System.Drawing.Point(0, 40);
            this.splitterTop.Name = "splitterTop";
            this.splitterTop.Size = new System.Drawing.Size(664, 3);
            this.splitterTop.TabIndex = 1;
            this.splitterTop.TabStop = false;
            // 
            // lvStation
            // 
            this.lvStation.Dock = System.Windows.Forms.DockStyle.Left;
            this.lvStation.FullRowSelect = true;
            this.lvStation.Location = new System.Drawing.Point(0, 43);
            this.lvStation.Name = "lvStation";
            this.lvStation.Size = new System.Drawing.Size(304, 482);
            this.lvStation.SmallImageList = this.ilStation;
            this.lvStation.TabIndex = 2;
            this.lvStation.View = System.Windows.Forms.View.Details;
            this.lvStation.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvStation_KeyDown);
            // 
            // ilStation
            // 
            this.ilStation.ImageSize = new System.Drawing.Size(16, 16);
            this.ilStation.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilStation.ImageStream")));
            this.ilStation.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // splitterMid
            // 
            this.splitterMid.Location = new System.Drawing.Point(304, 43);
            this.splitterMid.Name = "splitterMid";
            this.splitterMid.Size = new System.Drawing.Size(3, 482);
            this.splitterMid.TabIndex = 3;
            this.splitterMid.TabStop = false;
            // 
            // lvData
            // 
            this.lvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvData.FullRowSelect = true;
            this.lvData.Location = new System.Drawing.Point(307, 43);
            this.lvData.Name = "lvData";
            this.lvData.Size = new System.Drawing.Size(357, 482);
            this.lvData.SmallImageList = this.ilStation;
            this.lvData.TabIndex = 4;
            this.lvData.View = System.Windows.Forms.View.Details;
            this.lvData.DoubleClick += new System.EventHandler(this.lvData_DoubleClick);
            // 
            // notifyParallel
            // 
            this.notifyParallel.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyParallel.Icon")));
            this.notifyParallel.Text = "Parallel Running Server";
            this.notifyParallel.Visible = true;
            this.notifyParallel.DoubleClick += new System.EventHandler(this.notifyParallel_DoubleClick);
            this.notifyParallel.Click += new System.EventHandler(this.notifyParallel_Click);
            // 
            // chkCodePos
            // 
            this.chkCodePos.Location = new System.Drawing.Point(424, 8);
            this.chkCodePos.Name = "chkCodePos";
            this.chkCodePos.Size = new System.Drawing.Size(88, 24);
            this.chkCodePos.TabIndex = 6;
            this.chkCodePos.Text = "Code Pos";
            // 
            // frmParaOpr
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(664, 525);
            this.Controls.Add(this.lvData);
            this.Controls.Add(this.splitterMid);
            this.Controls.Add(this.lvStation);
            this.Controls.Add(this.splitterTop);
            this.Controls.Add(this.panelTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmParaOpr";
            this.Text = "Parallel Calculate Server";
            this.Resize += new System.EventHandler(this.frmParaOpr_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmParaOpr_Closing);
            this.Load += new System.EventHandler(this.frmParaOpr_Load);
            this.panelTop.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
        // 窗体载入
        private void frmParaOpr_Load(object sender, System.EventArgs e) {
            InitializeStationView();
            InitializeDataView();
        }
        // RUN按纽响应
        private void btnRun_Click(object sender, System.EventArgs e) {
            if(btnRun.Text.Equals("Run")) {
                CalSrv    srv;
                // int.Parse throws on a non-numeric port box before any thread is started.
                srv=new CalSrv(int.Parse(textPort.Text));
                srv.NeedLogging=chkLogging.Checked;
                srv.CalDeal=new CalSrv.CalDealCallBack(CalDeal);
                srv.CodePos=new CalSrv.CodePosCallBack(CodePos);
                // The listener and the UDP status broadcaster run on their own lowest-priority
                // threads and share srv, with the callbacks set just above.
                threadCalDeal=new Thread(new ThreadStart(srv.ListenThread));
                threadCalDeal.Priority=ThreadPriority.Lowest;
                threadCalDeal.Start();
                threadLocation=new Thread(new ThreadStart(srv.StatusBroadCastThread));
                threadLocation.Priority=ThreadPriority.Lowest;
                threadLocation.Start();
                // The port box is locked while running because Stop reconnects using its value.
                textPort.Enabled=false;
                btnRun.Text="Stop";
				notifyParallel.Text=String.Format("Running Port：{0}",textPort.Text);
            }
            else {
				Stop();
            }
        }
        // 停止处理线程
        private void Stop() {
            // The listen thread is stopped through its own socket by connecting over loopback to
            // the running port and sending enumQuit. The Run button and port box are reset by
            // CalDeal's enumQuit case rather than here.
            if(threadCalDeal!=null && threadCalDeal.IsAlive==true) {
                TcpClient           client=new TcpClient("127.0.0.1", int.Parse(textPort.Text));
                NetworkStream       stream=client.GetStream();
                ParallelData.Send(stream, ParallelData.enumCommand.enumQuit);
                stream.Close();
                client.Close();
            }
            StopLocation();
        }
        // 停止 UDP 应答线程
        private void StopLocation() {
			string		    response=null;
            // The broadcast thread is sent a UDP "quit" through CalClient.XUdpData, and the reply
            // is discarded.
            if(threadLocation!=null && threadLocation.IsAlive==true) {
				CalClient.XUdpData("quit",out response);
            }
        }

        // 窗体关闭
        private void frmParaOpr_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // Closing the form, including by double-clicking the tray icon, stops both threads
            // first.
            Stop();
        }
        // 得到操作时的事件
        public void CodePos(int nPos) {
            if(InvokeRequired) {    // 监听线程来的事件交给窗体线程处理
                Invoke(new CalSrv.CodePosCallBack(CodePos), nPos);
                return;
            }
			// Shifts the trace one decimal place and appends nPos; for example 1234 with nPos 5
			// becomes 12345, and the modulo drops digits beyond the sixteenth.
			lTrackNumber=lTrackNumber*10+nPos;
			lTrackNumber%=10000000000000000;
			if(chkCodePos.Checked==true) {
				nTrackCount=(nTrackCount+1)%10;
				// Pads with ten zeros and keeps the last ten characters: 12345 gives "0000012345",
				// while a longer trace shows only its last ten digits.
				string	strTrackNum=String.Format("0000000000{0}",lTrackNumber);
				strTrackNum=strTrackNum.Substring(strTrackNum.Length-10);
				textCodePos.Text=strTrackNum;
				if(nTrackCount==0) {
					Logging.WriteTrack(strTrackNum,"TrackPos.log");
				}
			}
        }
        // 处理计算服务请求
        public void CalDeal(NetworkStream stream, ParallelData.enumCommand cmd, string strData) {
            if(InvokeRequired) {    // 监听线程来的请求交给窗体线程处理
                // Invoke is synchronous, so the listener thread waits while the UI thread handles
                // the command and writes the reply to the stream.
                Invoke(new CalSrv.CalDealCallBack(CalDeal), stream, cmd, strData);
                return;
            }
            // Each handler writes its own reply to stream; the enumQuit and enumExitApp cases send
            // none.
            switch(cmd) {
                case ParallelData.enumCommand.enumLogin:
                    ExecLogin(stream, strData);
                    break;
                case ParallelData.enumCommand.enumLoginOut:
                    ExecLogout(stream, strData);
                    break;
                case ParallelData.enumCommand.enumAsk:
                    ExecAsk(stream, strData);
                    break;
                case ParallelData.enumCommand.enumQuery:
                    ExecQuery(stream, strData);
                    break;
                case ParallelData.enumCommand.enumApply:
                    ExecApply(stream, strData);
                    break;
                case ParallelData.enumCommand.enumCommit:
                    ExecCommit(stream, strData);
                    break;
                case ParallelData.enumCommand.enumDeleteObject:
                    ExecDeleteObject(stream, strData);
                    break;
                case ParallelData.enumCommand.enumVarInPhase:   // station id, then the start position
                    ParallelData.Send(stream, ParallelData.enumReturn.enumOK, infoData.Pack((int)ParallelData.Hex2Long(strData.Substring(4))));
                    break;
                case ParallelData.enumCommand.enumMaxKValue:
                    ParallelData.Send(stream, ParallelData.enumReturn.enumOK, ParallelData.Long2Hex4(infoData.KCount));
                    break;
                case ParallelData.enumCommand.enumExitApp:    // 客户端退出服务: 与 Stop 一样也结束 UDP 应答
                    StopLocation();
                    goto case ParallelData.enumCommand.enumQuit;
                case ParallelData.enumCommand.enumQuit:
                    // Resets the controls so that Run can start a new server, possibly on a
                    // different port.
                    textPort.Enabled=true;
				    notifyParallel.Text="Parallel Running Server";
                    btnRun.Text="Run";
                    break;
                default:
                    if(chkLogging.Checked==true) {
                        Logging.WriteLine(String.Format("Error Packet , Command = {0} , Length={1}", cmd, strData.Length));
                    }
                    ParallelData.Send(stream, ParallelData.enumReturn.enumValid);
                    break;
            }
        }
        // 命令：工作站申请登录
        public bool ExecLogin(NetworkStream stream, string strData) {
            ListViewItem    item;
            nMaxStationId++;
            string      strStationId=ParallelData.Long2Hex4(nMaxStationId);
            if(strData[0]=='0') {   // CalClient.enumStationType: 0 ask client, 1 calculation client
                item=lvStation.Items.Add(strStationId, (int)enumStationType.enumAskClient);
            }
            else {
                item=lvStation.Items.Add(strStationId, (int)enumStationType.enumCalClient);
            }
            // Everything after the station type character is shown in the From column.
            item.SubItems.Add(strData.Substring(1));
            item.SubItems.Add(DateTime.Now.ToShortTimeString());
            item.SubItems.Add("");
            if(chkLogging.Checked==true) {
                Logging.WriteLine(String.Format("Login OK , Station Id={0},{1}", strStationId, strData.Substring(1)));
            }
            // The new id goes back to the station; later Apply and Logout requests carry it as
            // their data.
            return ParallelData.Send(stream, ParallelData.enumReturn.enumOK, strStationId);
        }
        // 命令：工作站注销
        public bool ExecLogout(NetworkStream stream, string strData) {
            // Removes the station's row and, through DeleteCalNode, every unit whose id starts
            // with that station id; an unknown id still gets enumOK.
            for(int i=0;i<lvStation.Items.Count;i++) {
                if(lvStation.Items[i].Text.Equals(strData)==true) {
                    DeleteCalNode(strData);
                    lvStation.Items.RemoveAt(i);
                    break;
                }
            }
            if(chkLogging.Checked==true) {
                Logging.WriteLine(String.Format("LoginOut , Station Id = {0}", strData));
            }
            return ParallelData.Send(stream, ParallelData.enumReturn.enumOK);
        }
        // 命令：提交询问计算
        public bool ExecAsk(NetworkStream stream, string strData) {
            // Needs an 8-character unit id plus at least one character of expression. The unit is
            // appended to both stores in expression state, with the full message length in the
            // Packet column. Duplicate ids are not rejected; lookups take the first matching row
            // in the wanted state.
            if(strData.Length>8) {
                ListViewItem    item;
                string          strUnitId=strData.Substring(0, 8);
                infoData.Add(strUnitId, strData.Substring(8));
                item=lvData.Items.Add(strUnitId, (int)enumUnitType.enumExpress);
                item.SubItems.Add(DateTime.Now.ToShortTimeString());
                item.SubItems.Add(strData.Length.ToString());
                item.SubItems.Add("");
                if(chkLogging.Checked==true) {
                    Logging.WriteLine(String.Format("Ask to calculate , Length={0}", strData.Length));
                }
                return ParallelData.Send(stream, ParallelData.enumReturn.enumOK);
            }
            if(chkLogging.Checked==true) {
                Logging.WriteLine("Wrong to ask to calculate");
            }
            return ParallelData.Send(stream, ParallelData.enumReturn.enumCancel);
        }
        // 命令：查询结果
        public bool ExecQuery(NetworkStream stream, string strData) {
            // Only a unit already in result state is returned; a pending or unknown id gets
            // enumCancel, and nothing is removed.
            if(strData.Length==8) {
                int     nIndex=FindUnitIndex(lvData, strData, true);
                if(nIndex>=0) {
                    if(chkLogging.Checked==true) {
                        Logging.WriteLine(String.Format("Query Data , Length={0}", infoData[nIndex].Data.Length));
                    }
                    return ParallelData.Send(stream, ParallelData.enumReturn.enumOK, infoData[nIndex].Data);
                }
            }
            return ParallelData.Send(stream, ParallelData.enumReturn.enumCancel);
        }
        // 命令：删除对象
        public bool ExecDeleteObject(NetworkStream stream, string strData) {
            // Only units holding a result can be deleted, and the row is removed from both stores
            // at the same index.
            if(strData.Length==8) {
                string      strUnitId=strData.Substring(0, 8);
                int         nIndex=FindUnitIndex(lvData, strUnitId, true);
                if(nIndex>=0) {
                    infoData.RemoveAt(nIndex);
                    lvData.Items.RemoveAt(nIndex);
                    // Example: with nAllocIndex 3, deleting row 3 or any earlier row makes it 2,
                    // so the next search still begins at the row that followed the last
                    // allocation.
                    if(nAllocIndex>=nIndex) {
                        nAllocIndex--;
                    }
                    return ParallelData.Send(stream, ParallelData.enumReturn.enumOK);
                }
            }
            return ParallelData.Send(stream, ParallelData.enumReturn.enumCancel);
        }
        // 命令：申请计算
        public bool ExecApply(NetworkStream stream, string strData) {
            // strData is the requesting station id. Its four characters are recorded in the By
            // column, and the reply is the unit id followed by its expression.
            if(strData.Length==4) {
                int     nIndex=FindNeedCalIndex(lvData, strData);
                if(nIndex>=0) {
                    nAllocIndex=nIndex;
                    lvData.Items[nAllocIndex].SubItems[(int)enumDataColumn.enumBy].Text=strData;
                    if(chkLogging.Checked==true) {
                        Logging.WriteLine(String.Format("Apply , NodeId={0},Length={1}",lvData.Items[nAllocIndex].Text,infoData[nIndex].Data.Length));
                    }
                    return ParallelData.Send(stream, ParallelData.enumReturn.enumOK, lvData.Items[nAllocIndex].Text+infoData[nIndex].Data);
                }
            }
            return ParallelData.Send(stream, ParallelData.enumReturn.enumCancel);
        }
        // 命令：提交计算结果
        public bool ExecCommit(NetworkStream stream, string strData) {
            if(strData.Length>8) {
                // Looks up the unit still in expression state, so once a result is committed any
                // further commit for that id gets enumCancel.
                int     nIndex=FindUnitIndex(lvData, strData.Substring(0,8), false);
                if(nIndex>=0) {
                    if(lvData.Items[nIndex].ImageIndex==(int)enumUnitType.enumExpress) {
                        lvData.Items[nIndex].ImageIndex=(int)enumUnitType.enumResult;
                        // Packet now shows the result length, without the 8-character id.
                        lvData.Items[nIndex].SubItems[(int)enumDataColumn.enumPacket].Text=String.Format("{0}", strData.Length-8);
                        infoData[nIndex].Data=strData.Substring(8);
                        if(chkLogging.Checked==true) {
                            Logging.WriteLine(String.Format("Commit OK, NodeId={0},Length={1}",strData.Substring(0, 8), strData.Length-8));
                        }
                        return ParallelData.Send(stream, ParallelData.enumReturn.enumOK);
                    }
                }
            }
            if(chkLogging.Checked==true) {
                Logging.WriteLine("Wrong commit data.");
            }
            return ParallelData.Send(stream, ParallelData.enumReturn.enumCancel);
        }
        // 按键事件处理
        private void lvStation_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            // Removes the station and its units locally; nothing is sent to the station itself.
            if(e.KeyCode==Keys.Delete && lvStation.SelectedItems.Count>0) {
                DeleteCalNode(lvStation.SelectedItems[0].Text);
                lvStation.Items.Remove(lvStation.SelectedItems[0]);
            }
        }
        // 结果显示
        private void lvData_DoubleClick(object sender, System.EventArgs e) {
            if(lvData.SelectedItems.Count>0) {
                // The row index doubles as the infoData index. The stored string, which is the
                // expression or, after commit, the result, is parsed as a VExpressHex, and its
                // result is exported for display.
                VExpressHex vResult=new VExpressHex(infoData[lvData.SelectedItems[0].Index].Data);
                MessageBox.Show(vResult.Result().Export(false));
            }
        }
        // 任务栏事件处理函数
        private void notifyParallel_Click(object sender, System.EventArgs e) {
			// Clicking the tray icon toggles the window, and a minimized window is restored so
			// that it is actually seen.
			this.Visible=!this.Visible;
			if(this.Visible==true) {
				if(WindowState==FormWindowState.Minimized) {
					WindowState=FormWindowState.Normal;
				}
			    this.BringToFront();
			}
        }
        // 任务栏快捷鼠标事件处理函数(关闭服务器)
        private void notifyParallel_DoubleClick(object sender, System.EventArgs e) {
            Close();
        }
        //界面大小变化时的事件处理函数
        private void frmParaOpr_Resize(object sender, System.EventArgs e) {
			// Minimizing hides the window entirely, leaving the tray icon as the way to bring it
			// back.
			if(WindowState==FormWindowState.Minimized) {
				this.Visible=false;
			}
        }
        // 查询节点
        private int FindUnitIndex(ListView lv,string strId, bool bResult) {
            for(int i=0;i<lv.Items.Count;i++) {
                if(strId.Equals(lv.Items[i].Text)==true) {
                    if((bResult==true && lv.Items[i].ImageIndex==(int)enumUnitType.enumResult) || 
                       (bResult==false && lv.Items[i].ImageIndex==(int)enumUnitType.enumExpress)) {
                            return i;
                    }
                }
            }
            return -1;
        }
        // 在列表中找到需要计算的数据索引
        private int FindNeedCalIndex(ListView lv, string strStationId) {
            // 第一步：查询尚未分配的
            for(int i=0;i<lv.Items.Count;i++) {
                // Round-robin start after the last allocation: with nAllocIndex 2 and 5 rows the
                // order is 3, 4, 0, 1, 2. An empty list skips both loops, so the modulo never
                // divides by zero.
                int     nIndex=(i+nAllocIndex+1)%lv.Items.Count;
                // First choice is a unit never handed out, recognised by an empty By column.
                if(lv.Items[nIndex].SubItems[(int)enumDataColumn.enumBy].Text.Length==0) {
                    return nIndex;
                }
            }

            // 第二步：查询尚未计算的
            for(int i=0;i<lv.Items.Count;i++) {
                int     nIndex=(i+nAllocIndex+1)%lv.Items.Count;
                // Otherwise a unit already handed out but still without a result is reissued, and
                // ExecApply overwrites its By column with the new station.
                if(lv.Items[nIndex].ImageIndex==(int)enumUnitType.enumExpress) {
                    return nIndex;
                }
            }
            return -1;
        }
        // 删除在线站点中的计算数据
        private void DeleteCalNode(string strStationId) {
            int     nCount=lvData.Items.Count;
            // Walks backwards so that RemoveAt does not shift rows still to be checked; each unit
            // id's first four characters are compared with the station id.
            for(int i=nCount-1;i>=0;i--) {
                if(lvData.Items[i].Text.Substring(0, 4).Equals(strStationId)==true) {
                    // Adjusted before the removal, for the same reason as in ExecDeleteObject.
                    if(nAllocIndex>=i) {
                        nAllocIndex--;
                    }
                    lvData.Items.RemoveAt(i);
                    infoData.RemoveAt(i);
                }
            }
        }
    }
}
