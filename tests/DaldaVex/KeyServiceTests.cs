using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DaldaVex.Services;
using Xunit;

namespace Tests.DaldaVex
{
    // KeyService and KeyStorage on MariaDB through the SQL Server stand-in; MyServices through
    // the service control manager's stand-in (stubs/advapi32).
    public class KeyServiceTests
    {
        private readonly string key = Db.Unique();

        /// <summary>
        /// A missing key gives false and a value of 0. Inserting an existing key again makes
        /// GetKeyValue return the newer value.
        /// </summary>
        [Fact]
        public void ServiceKeepsKeyValuesInTheDatabase()
        {
            var service = new KeyService(Db.ConnectionString);
            double value;
            Assert.False(service.GetKeyValue(key, out value)); // missing
            Assert.Equal(0.0, value);
            Assert.True(service.InsertKeyValue(key, 2.5, "two and a half"));
            Assert.True(service.GetKeyValue(key, out value));
            Assert.Equal(2.5, value);
            Assert.True(service.InsertKeyValue(key, 3.5, "again"));
            Assert.True(service.IncreateKeyCount(key));
            Assert.True(service.IncreateKeyCount(key));
            Assert.Equal(2, (int)Db.Scalar("select keycount from kv_store where keyid=@p0", key));
            Assert.True(service.GetKeyValue(key, out value));
            Assert.Equal(3.5, value);
            Assert.True(service.ClearKey());
            Assert.False(service.GetKeyValue(key, out value));
            // Nothing listens on port 1, so the lookup fails and returns false instead of
            // throwing.
            Assert.False(new KeyService("Server=127.0.0.1;Port=1;Database=proofs").GetKeyValue(key, out value)); // no database
        }

        /// <summary>
        /// Without a connection string, KeyStorage keeps keys in memory by group, so a key stored
        /// under group 3 is not found under group 0. WriteSortListData writes one name=value line
        /// per key in name order, whatever order the keys were inserted in.
        /// </summary>
        [Fact]
        public void StorageInMemoryAndInTheDatabase()
        {
            var memory = new KeyStorage(2);
            memory.InsertKey("b", 2, "", 3);
            memory.InsertKey("a", 1, "", 3);
            double value;
            Assert.True(memory.GetValue("a", out value, 3));
            Assert.Equal(1.0, value);
            Assert.False(memory.GetValue("a", out value, 0)); // another group
            string file = Path.GetTempFileName();
            memory.WriteSortListData(file);
            Assert.Equal(new[] { "a=1", "b=2" }, File.ReadAllLines(file));
            File.Delete(file);
            memory.ClearKey();
            Assert.False(memory.GetValue("a", out value, 3));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", memory.CreateKey("abc"));

            // With a connection string, storage goes to kv_store and the group is ignored; a
            // single insert leaves keycount at 1.
            var stored = new KeyStorage(2, Db.ConnectionString);
            stored.InsertKey(key, 7, "seven", 0);
            Assert.True(stored.GetValue(key, out value, 3)); // the group is ignored
            Assert.Equal(7.0, value);
            Assert.Equal(1, (int)Db.Scalar("select keycount from kv_store where keyid=@p0", key));
            Assert.False(stored.GetValue(Db.Unique(), out value, 0));
            stored.CloseConnect();
        }

        [Fact]
        public void ServiceControlStartsAndStopsTheService()
        {
            var service = new KeyService(Db.ConnectionString);
            Assert.True(MyServices.InstallNeedService(service));
            var control = new MyServices();
            Assert.True(control.StartWindowsService(service));
            IntPtr svs = MyServices.OpenService(MyServices.OpenSCManager(null, null, 1), "KeyService", 0x24);
            SERVICE_STATUS status;
            Assert.Equal(1, MyServices.GetServiceStatus(svs, out status));
            Assert.Equal(ServiceState.SERVICE_RUNNING, status.dwCurrentState);
            Assert.True(control.StopWindowsService(service));
            MyServices.GetServiceStatus(svs, out status);
            Assert.Equal(ServiceState.SERVICE_STOPPED, status.dwCurrentState);
        }

        [Fact]
        public void RunsUnderMonoServiceAndStopsOnTerm()
        {
            string dir = Path.GetDirectoryName(typeof(KeyService).Assembly.Location);
            string lockFile = Path.Combine(Path.GetTempPath(), "keyservice-" + key + ".lock");
            // The launcher exits once the daemon has started, so the lock file that receives the
            // daemon's pid has to be polled for.
            Process.Start("mono-service", $"-l:{lockFile} -d:{dir} -n:KeyService KeyService.exe").WaitForExit();
            // Each wait loop polls up to 100 times at 100 ms, which is about 10 seconds.
            for (int i = 0; i < 100 && !File.Exists(lockFile); i++) System.Threading.Thread.Sleep(100);
            string pid = File.ReadAllText(lockFile).Trim();
            Assert.True(Directory.Exists("/proc/" + pid));
            // started once the host catches TERM (SigCgt bit 15)
            Func<bool> catchesTerm = () => File.ReadAllLines("/proc/" + pid + "/status").Any(l => l.StartsWith("SigCgt:") && (Convert.ToUInt64(l.Substring(7).Trim(), 16) & 0x4000) != 0);
            for (int i = 0; i < 100 && !catchesTerm(); i++) System.Threading.Thread.Sleep(100);
            // A TERM sent before the handler is in place would end the host by default, without
            // running its stop path or removing the lock file.
            Process.Start("kill", "-TERM " + pid).WaitForExit();
            // the host removes its lock file as it stops (it may stay a zombie of this process)
            for (int i = 0; i < 100 && File.Exists(lockFile); i++) System.Threading.Thread.Sleep(100);
            Assert.False(File.Exists(lockFile));
            System.Threading.Thread.Sleep(500);
            // In /proc/<pid>/stat the state letter follows the closing parenthesis of the command
            // name, so ') Z ' marks a zombie.
            Assert.True(!Directory.Exists("/proc/" + pid) || File.ReadAllText("/proc/" + pid + "/stat").Contains(") Z "));
        }
    }
}
