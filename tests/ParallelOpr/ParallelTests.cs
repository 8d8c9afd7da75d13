/*
 * Runs the ParallelOpr server form frmParaOpr in this process on its own port and reaches its
 * private controls, fields and handlers by reflection. The constructor starts the server and waits
 * until it answers. Dispose stops the server if it is running, waits for its calculation thread to
 * end, then closes the form. Off runs client calls on a pool task while Until keeps pumping this
 * thread's messages. The tests cover stations and work rows, results, shutdown, bad frames, UDP
 * discovery, the client form and the tester form.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DaldaVex.Maths;
using DaldaVex.Parallel;
using ParallelOpr;
using Xunit;
using Return = DaldaVex.Parallel.ParallelData.enumReturn;

namespace Tests.ParallelOpr
{
    // The server form, the client form and the tester under Xvfb, against each other on this machine.
    [Collection("WinForms")]
    public class ParallelTests : IDisposable
    {
        /// <summary>
        /// Each instance takes the next port after a random base between 18800 and 19799.
        /// Interlocked keeps two instances from taking the same one.
        /// </summary>
        private static int nextPort = 18800 + new Random().Next(1000);
        private readonly int port = Interlocked.Increment(ref nextPort);
        private readonly frmParaOpr server = new frmParaOpr();

        /// <summary>
        /// Reads a private instance field by name; a wrong name fails, because GetField then
        /// returns null.
        /// </summary>
        private static T Field<T>(Form form, string name) =>
            (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>
        /// Calls a private event handler with a null sender and empty arguments, as a click would.
        /// </summary>
        private static void Click(Form form, string handler) =>
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });

        private static bool Until(Func<bool> done)
        {
            // Polls up to 500 times with 10 ms sleeps, about five seconds, processing form
            // messages each time. The final check decides the result.
            for (int i = 0; i < 500 && !done(); i++) { Application.DoEvents(); Thread.Sleep(10); }
            return done();
        }

        // a client's calls run off the form's thread, as from another program, while the form answers them
        private static T Off<T>(Func<T> calls)
        {
            Task<T> task = Task.Run(calls);
            // The assert fails if the task has not finished within Until's limit. Result rethrows
            // any exception from the calls.
            Assert.True(Until(() => task.IsCompleted));
            return task.Result;
        }

        public ParallelTests()
        {
            server.Show();
            Field<TextBox>(server, "textPort").Text = port.ToString();
            Click(server, "btnRun_Click");
            Assert.True(Until(Answers)); // the listener thread has started
        }

        private bool Answers()
        {
            string data;
            // Once the listener is up, a query for an unknown id returns Cancel.
            return Off(() => new CalClient("127.0.0.1", port).QueryResult("nosuchid", out data)) == Return.enumCancel;
        }

        public void Dispose()
        {
            // The server is stopped only if the button still reads Stop, since a test may already
            // have stopped it.
            if (Field<Button>(server, "btnRun").Text == "Stop") Click(server, "btnRun_Click");
            Until(() => !Field<Thread>(server, "threadCalDeal").IsAlive);
            server.Close();
        }

        // what the server's double-click on the first data row shows in Mono's message box
        private string ShownOnDoubleClick()
        {
            // The message box is modal, so this timer ticks inside the box's own message loop. It
            // reads the text from Mono's private msgbox_text field and closes the box, which lets
            // the double-click call return.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            string shown = null;
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList())
                {
                    shown = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                    f.Close();
                }
            };
            timer.Start();
            Data.Items[0].Selected = true;
            server.GetType().GetMethod("lvData_DoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(server, new object[] { null, EventArgs.Empty });
            timer.Stop();
            return shown;
        }

        private ListView Stations => Field<ListView>(server, "lvStation");
        private ListView Data => Field<ListView>(server, "lvData");

        [Fact]
        public void ServerKeepsStationsAndWorkForItsClients()
        {
            var asker = new CalClient("127.0.0.1", port);
            Assert.Equal(Return.enumOK, Off(() => asker.Login(CalClient.enumStationType.enumAskClient)));
            // Stations are numbered in login order as four-digit ids, so the asker is 0001 and the
            // worker 0002.
            Assert.Equal("0001", asker.Station);
            var worker = new CalClient("127.0.0.1", port);
            Assert.Equal(Return.enumOK, Off(() => worker.Login(CalClient.enumStationType.enumCalClient)));
            Assert.Equal(new[] { "0001", "0002" }, Stations.Items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.Equal(1, Stations.Items[0].ImageIndex); // ask client
            Assert.Equal(0, Stations.Items[1].ImageIndex); // calculation client

            Assert.Equal(Return.enumOK, Off(() => asker.Ask("00010001", "1/3-1/2")));
            Assert.Equal(Return.enumCancel, Off(() => asker.Ask("0001", ""))); // too short

            Assert.Equal("-1/6", ShownOnDoubleClick()); // the value of a row not computed yet
            string nodeId = null, work = null;
            // Apply hands the worker the row's id and expression, and the row's fourth column then
            // shows the worker's station.
            Assert.Equal(Return.enumOK, Off(() => worker.Apply(out nodeId, out work)));
            Assert.Equal(("00010001", "1/3-1/2"), (nodeId, work));
            Assert.Equal("0002", Data.Items[0].SubItems[3].Text);
            // The worker commits the expression's computed snapshot as the row's result.
            Assert.Equal(Return.enumOK, Off(() => worker.Commit(nodeId, new VExpressHex(work).SnapShot)));
            string result = null;
            Assert.Equal(Return.enumOK, Off(() => asker.QueryResult(nodeId, out result)));
            Assert.Equal("-1/6", result);
            Assert.Equal("-1/6", ShownOnDoubleClick()); // and of a result
            Assert.Equal(Return.enumCancel, Off(() => worker.Commit(nodeId, "again"))); // already a result

            Assert.Equal(Return.enumOK, Off(() => worker.SynchronVariable(0, out result)));
            Assert.Equal("0004-1/6", result); // ValueCollection.Pack from the first entry
            // Values at indices 2 to 55 are added, giving 55 values with the first one. Solving k
            // (k + 1) / 2 = 55 gives k = 10.
            Off(() => Enumerable.Range(2, 54).Select(i => asker.PrivateAsk(i, "1")).ToList());
            int k = 0;
            Assert.Equal(Return.enumOK, Off(() => worker.GetMaxKValue(out k)));
            Assert.Equal(10, k); // 55 values: k (k + 1) / 2

            Assert.Equal(Return.enumOK, Off(() => asker.DeleteObject(nodeId)));
            Assert.DoesNotContain(Data.Items.Cast<ListViewItem>(), i => i.Text == nodeId);
            // Logout does not wait for an answer, so the removal of the station is awaited by
            // polling.
            Assert.Equal(Return.enumOK, Off(() => worker.Logout())); // returns without the server's answer
            Assert.True(Until(() => Stations.Items.Count == 1));
            Assert.Equal("0001", Stations.Items[0].Text);
        }

        [Fact]
        public void StopOrAClientsExitAppEndsTheServerAndItsStatusResponder()
        {
            Assert.Equal(Return.enumOK, Off(() => new CalClient("127.0.0.1", port).Shutdown())); // ExitApp
            // Both the calculation thread and the status responder thread must end, and the button
            // goes back to Run.
            Assert.True(Until(() => !Field<Thread>(server, "threadCalDeal").IsAlive && !Field<Thread>(server, "threadLocation").IsAlive));
            Assert.Equal("Run", Field<Button>(server, "btnRun").Text);
            Click(server, "btnRun_Click"); // runs again
            Assert.True(Until(Answers));
            Assert.True(Field<Thread>(server, "threadLocation").IsAlive);
            Click(server, "btnRun_Click");
            Assert.True(Until(() => !Field<Thread>(server, "threadCalDeal").IsAlive && !Field<Thread>(server, "threadLocation").IsAlive));
            Assert.Equal("Run", Field<Button>(server, "btnRun").Text);
        }

        [Fact]
        public void UnknownCommandsAndBadFramesAreRefused()
        {
            // Each malformed frame is answered with 020000 and registers no station.
            foreach (string frame in new[] { "000001ab", "060000" }) // a wrong length; ValidQuery, which nothing answers
                using (var tcp = new TcpClient("127.0.0.1", port))
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(frame);
                    tcp.GetStream().Write(bytes, 0, bytes.Length);
                    var reply = new byte[64];
                    Assert.Equal("020000", Encoding.ASCII.GetString(reply, 0, Off(() => tcp.GetStream().Read(reply, 0, reply.Length))));
                }
            Assert.Empty(Stations.Items);
            // The two writes, sent 200 ms apart, must be read as one login frame, whose reply
            // starts with 000004.
            using (var tcp = new TcpClient("127.0.0.1", port)) // a login frame that comes in two parts
            {
                var reply = new byte[64];
                Assert.StartsWith("000004", Encoding.ASCII.GetString(reply, 0, Off(() =>
                {
                    tcp.GetStream().Write(Encoding.ASCII.GetBytes("000003"), 0, 6);
                    Thread.Sleep(200);
                    tcp.GetStream().Write(Encoding.ASCII.GetBytes("1pc"), 0, 3);
                    return tcp.GetStream().Read(reply, 0, reply.Length);
                })));
            }
        }

        [Fact]
        public void ClientFormFindsTheServerAndComputesItsWork()
        {
            string found;
            // XUdpData finds the server over UDP, and the address it returns ends with this
            // server's port.
            Assert.Equal(Return.enumOK, CalClient.XUdpData("find", out found));
            Assert.EndsWith(":" + port, found);
            var asker = new CalClient("127.0.0.1", port);
            // Four rows are queued; the client form fails to compute two of them, 1/0 and 2^(1/2).
            Off(() => new[] { asker.Login(CalClient.enumStationType.enumAskClient), asker.PrivateAsk(1, "(1+2)^2/4"),
                asker.Ask("00010002", "1-1/2"), asker.Ask("00010003", "1/0"), asker.Ask("00010004", "2^(1/2)") });

            var client = new frmOprClient();
            client.Show();
            Click(client, "btnFind_Click");
            Assert.EndsWith(":" + port, Field<TextBox>(client, "textServer").Text);
            Click(client, "btnRun_Click");
            ListBox log = Field<ListBox>(client, "lbLog");
            // Waits for four log lines, one for each node id starting 0001000.
            Assert.True(Until(() => log.Items.Cast<string>().Count(l => l.StartsWith("0001000")) == 4));
            Assert.Equal(new[] { 3, 3, 2, 2 }, Data.Items.Cast<ListViewItem>().Select(i => i.ImageIndex)); // the failed two stay expressions
            Assert.Contains(log.Items.Cast<string>(), l => l.StartsWith("00010003: 1/0: "));
            string result = null;
            Off(() => asker.QueryResult("00010002", out result));
            Assert.Equal("1/2", result);
            // A second Run click stops the client form, which logs its station out.
            Click(client, "btnRun_Click");
            Assert.True(Until(() => Stations.Items.Count == 1)); // logged out
            // The private value (1+2)^2/4 is logged as 9/4.
            Assert.Contains(log.Items.Cast<string>(), l => l.Contains("= 9/4"));
            client.Close();
        }

        [Fact]
        public void TesterSendsTheTypedFrameAndShowsTheReply()
        {
            // The tester shows the raw reply: 000004 followed by the new station 0001.
            Assert.Equal("0000040001", Off(() => // the tester is its own program, on its own thread here
            {
                using (var tester = new frmTest())
                {
                    Field<TextBox>(tester, "textServer").Text = "127.0.0.1";
                    Field<TextBox>(tester, "textPort").Text = port.ToString();
                    // No command is selected yet, so this click sends nothing.
                    Click(tester, "btnExec_Click"); // no command picked yet: nothing is sent
                    Field<ComboBox>(tester, "cmbCommand").SelectedIndex = 0; // "00-注册", login
                    Field<TextBox>(tester, "textHead").Text = "0003";
                    Field<TextBox>(tester, "textExpress").Text = "1pc";
                    Click(tester, "btnExec_Click");
                    return Field<TextBox>(tester, "textResult").Text;
                }
            }));
        }
    }
}
