/*
 * Runs the ProcessBrowse form's private handlers through reflection and checks what they leave in
 * the process and module lists. xUnit builds a new instance for each test, so each test gets a
 * freshly shown form and its own `sleep 120` child, and Dispose kills that child and closes the
 * form. Key, Select and Row are the helpers: they drive keys and selection and find rows.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ProcManager;
using Xunit;

namespace Tests.ProcManager
{
    // The real ProcessBrowse form, shown under Xvfb; its handlers are called as the ListView would call them.
    [Collection("WinForms")]
    public class ProcessBrowseTests : IDisposable
    {
        private readonly ProcessBrowse form = new ProcessBrowse();
        private readonly Process sleeper = Process.Start("sleep", "120");
        private ListView Procs => Field("lvProcList");
        private ListView Modules => Field("lvModuleList");

        /// <summary>
        /// Reads a private field by name; a wrong name makes GetField return null and the cast line
        /// throws.
        /// </summary>
        private ListView Field(string name) =>
            (ListView)typeof(ProcessBrowse).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        public ProcessBrowseTests()
        {
            form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            if (!sleeper.HasExited) sleeper.Kill();
            form.Close();
        }

        /// <summary>
        /// Any exception from the handler reaches the test wrapped in a TargetInvocationException.
        /// </summary>
        private void Call(string name, params object[] args) =>
            typeof(ProcessBrowse).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);

        private void Key(Keys key) => Call("lvProcList_KeyDown", Procs, new KeyEventArgs(key));

        /// <summary>
        /// Finds a row by the second column ending in "(pid)". It returns null when no row matches,
        /// so Select on a missing pid throws.
        /// </summary>
        private ListViewItem Row(int pid) =>
            Procs.Items.Cast<ListViewItem>().FirstOrDefault(i => i.SubItems[1].Text.EndsWith("(" + pid + ")"));

        /// <summary>
        /// The selection handler is called once, after every wanted row is selected, so the module
        /// list is built for the whole selection.
        /// </summary>
        private void Select(params int[] pids)
        {
            Procs.SelectedItems.Clear();
            foreach (int pid in pids) Row(pid).Selected = true;
            Call("lvProcList_SelectedIndexChanged", Procs, EventArgs.Empty);
        }

        [Fact]
        public void ListsProcessesWithOrderNameAndFile()
        {
            // short processes come and go while the list loads: those that end are left out
            using (Process.Start("sh", "-c 'for i in $(seq 100); do sleep 0.$((i % 10))2 & done; wait'"))
            {
                System.Threading.Thread.Sleep(100);
                // Several refreshes while children start and end check that a vanished process
                // does not break loading.
                for (int i = 0; i < 5; i++) Key(Keys.F5); // the sleeper started after the form loaded
            }
            ListViewItem me = Row(Process.GetCurrentProcess().Id);
            Assert.NotNull(me);
            // The third column holds the full path of the process's main module.
            Assert.Equal(Process.GetCurrentProcess().MainModule.FileName, me.SubItems[2].Text);
            var orders = Procs.Items.Cast<ListViewItem>().Select(i => int.Parse(i.Text)).ToList();
            // Sorted-and-distinct equal to the list means the first column strictly increases:
            // 0,1,3 passes, 0,1,1 fails.
            Assert.Equal(orders.OrderBy(o => o).Distinct(), orders); // each row's index into the processes
            Assert.NotNull(Row(sleeper.Id));
        }

        [Fact]
        public void OneSelectionListsItsModules_TwoListWhatEachLacks()
        {
            Key(Keys.F5);
            Select(sleeper.Id);
            var own = Modules.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToList();
            // With one process selected, the module list has exactly one row per module of that
            // process.
            Assert.Equal(sleeper.Modules.Count, own.Count);
            Assert.Contains(own, m => m.StartsWith("libc"));

            Select(sleeper.Id, Process.GetCurrentProcess().Id);
            var rows = Modules.Items.Cast<ListViewItem>().ToList();
            Assert.NotEmpty(rows);
            var first = rows.Where(r => int.Parse(r.Text) < 2000).Select(r => r.SubItems[1].Text.ToUpper()).ToList();
            var second = rows.Where(r => int.Parse(r.Text) >= 2000).Select(r => r.SubItems[1].Text.ToUpper()).ToList();
            // With two processes selected, each row names a module that only one of them has, so
            // the two halves share nothing.
            Assert.Empty(first.Intersect(second));
            Assert.DoesNotContain("LIBC.SO.6", first.Concat(second)); // both have libc
        }

        [Fact]
        public void ColumnClickSortsAndSecondClickReverses()
        {
            Call("lvProcList_ColumnClick", Procs, new ColumnClickEventArgs(0));
            var orders = Procs.Items.Cast<ListViewItem>().Select(i => int.Parse(i.Text)).ToList();
            Assert.Equal(orders.OrderBy(o => o), orders); // numbers, not text: 2 before 10
            Call("lvProcList_ColumnClick", Procs, new ColumnClickEventArgs(0));
            orders = Procs.Items.Cast<ListViewItem>().Select(i => int.Parse(i.Text)).ToList();
            Assert.Equal(orders.OrderByDescending(o => o), orders);
        }

        [Fact]
        public void SortRuleComparesNumbersByValueAndTextIgnoringCase()
        {
            var a = new ListViewItem("10"); a.SubItems.Add("abc");
            var b = new ListViewItem("9"); b.SubItems.Add("ABD");
            // Column 0 compares by value, so "10" sorts after "9". A false second argument flips
            // the sign, and column 1 compares "abc" before "ABD" regardless of case.
            Assert.True(new NormalCompare(0, true, 0).Compare(a, b) > 0);
            Assert.True(new NormalCompare(0, false, 0).Compare(a, b) < 0);
            Assert.True(new NormalCompare(1, true, 0).Compare(a, b) < 0);
        }

        [Fact]
        public void F3SearchSelectsMatchingProcesses()
        {
            Key(Keys.F5);
            // The WinForms timer ticks on the UI thread while the search dialog runs. Once it
            // finds the open formSearch, it stops itself, enters "sleep" and closes the dialog
            // with OK.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var dlg = Application.OpenForms.OfType<formSearch>().FirstOrDefault();
                if (dlg == null) return;
                timer.Stop();
                dlg.Result = "sleep";
                dlg.DialogResult = DialogResult.OK;
            };
            timer.Start();
            Key(Keys.F3);
            Assert.True(Row(sleeper.Id).Selected);
            Assert.False(Row(Process.GetCurrentProcess().Id).Selected);
        }

        [Fact]
        public void DeleteKillsTheSelectedProcess()
        {
            var gone = Process.Start("sleep", "120");
            Key(Keys.F5);
            Row(sleeper.Id).Selected = true;
            Row(gone.Id).Selected = true;
            // No refresh follows, so the ended process keeps its row and is still selected when
            // Delete is pressed.
            gone.Kill();
            gone.WaitForExit();
            Key(Keys.Delete); // one that can't be ended stays, and the others still end
            Assert.True(sleeper.WaitForExit(5000));
            Assert.Null(Row(sleeper.Id));
            Assert.NotNull(Row(gone.Id));
        }
    }
}
