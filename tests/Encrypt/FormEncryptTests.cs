/*
 * Drives the encryption form end to end. It encrypts a file, then decrypts it and checks that the
 * result is opened with the program registered for its extension. Private controls are reached by
 * reflection. Execute calls the form's click handler directly while a timer closes any message
 * box, so modal dialogs do not stall the test. Each instance works in its own temporary folder,
 * which Dispose removes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Encrypt;
using Microsoft.Win32;
using Xunit;

namespace Tests.Encrypt
{
    // The real Form_Encrypt under Xvfb; its message boxes are answered by a timer.
    [Collection("WinForms")]
    public class FormEncryptTests : IDisposable
    {
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "encform-" + Db.Unique())).FullName;
        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>
        /// Reads a private field of Form_Encrypt by name, cast to the control type the caller
        /// expects.
        /// </summary>
        private static T Field<T>(Form form, string name) =>
            (T)typeof(Form_Encrypt).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        private static void Execute(Form_Encrypt form)
        {
            // A WinForms timer ticks on the UI thread, and a message box's modal loop keeps it
            // ticking, so it can close boxes that Execute_Click opens and waits on.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList()) f.Close();
            };
            timer.Start();
            // The handler is invoked with a null sender, and the timer is stopped only after it
            // returns.
            typeof(Form_Encrypt).GetMethod("Execute_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            timer.Stop();
        }

        [Fact]
        public void ExecuteEncryptsThenDecryptsAndOpensWithTheRegisteredProgram()
        {
            string plain = Path.Combine(dir, "note.enctest");
            File.WriteAllText(plain, "hello");
            var form = new Form_Encrypt(new[] { plain });
            form.Show();
            // Opening a plain file proposes the .PED name and ticks encryption.
            Assert.Equal(plain + ".PED", Field<TextBox>(form, "file_dest").Text);
            Assert.True(Field<CheckBox>(form, "CheckEncrypt").Checked);
            Field<TextBox>(form, "Password").Text = "pw";
            Execute(form);
            // The progress bar reaches 100 once encryption finishes.
            Assert.Equal(100, Field<ProgressBar>(form, "progressBar").Value);
            Assert.True(File.Exists(plain + ".PED"));

            File.Delete(plain);
            // The extension is mapped to a file class whose open command copies the opened file
            // (%1) to a .opened file, so the opening can be observed.
            using (RegistryKey ext = Registry.ClassesRoot.CreateSubKey(".enctest")) ext.SetValue("", "enctestfile");
            using (RegistryKey cmd = Registry.ClassesRoot.CreateSubKey(@"enctestfile\shell\open\command")) cmd.SetValue("", "cp %1 " + plain + ".opened");
            try
            {
                form = new Form_Encrypt(new[] { plain + ".PED" });
                form.Show();
                // Opening a .PED file proposes the name without it and leaves encryption unticked.
                Assert.Equal(plain, Field<TextBox>(form, "file_dest").Text);
                Assert.False(Field<CheckBox>(form, "CheckEncrypt").Checked);
                Execute(form); // no password: the stored one is shown, nothing is written
                Assert.False(File.Exists(plain));
                Field<TextBox>(form, "Password").Text = "pw";
                Execute(form);
                Assert.Equal("hello", File.ReadAllText(plain));
                // Opening runs apart from the test, so the test waits up to 50 × 100 ms for the
                // copy.
                for (int i = 0; i < 50 && !File.Exists(plain + ".opened"); i++) System.Threading.Thread.Sleep(100);
                Assert.Equal("hello", File.ReadAllText(plain + ".opened"));
            }
            finally
            {
                // The cleanup runs in finally, so the registry keys are removed even when an
                // assertion fails.
                Registry.ClassesRoot.DeleteSubKeyTree(".enctest");
                Registry.ClassesRoot.DeleteSubKeyTree("enctestfile");
            }
        }
    }
}
