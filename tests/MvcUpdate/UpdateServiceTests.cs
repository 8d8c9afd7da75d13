/*
 * Tests UpdateService in two ways. The SOAP client configured as UpdateServiceSoap calls the
 * running site, while direct UpdateService instances call the database. Tests create eight-digit
 * dated folders and zip files in the site folder, and Dispose deletes every such folder and zip
 * after each test, so each test starts without them. Within a test the calls depend on order: the
 * zip named by MakePacket is the one that RemovePacket, UploadPacket and UnPacket later act on.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using MvcUpdate;
using MvcUpdate.Models;
using MvcUpdate.RemoteClient;
using Xunit;

namespace Tests.MvcUpdate
{
    // UpdateService: through its SOAP client against the running site, and its other calls on MariaDB.
    public class UpdateServiceTests : IDisposable
    {
        /// <summary>
        /// Resolved four levels up from the test output folder, where the site folder is expected
        /// to sit beside the tests.
        /// </summary>
        private static readonly string SiteDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../004_MvcUpdate"));
        private readonly UpdateServiceSoapClient client = new UpdateServiceSoapClient("UpdateServiceSoap");
        /// <summary>
        /// The yyyyMMdd form matches the names of dated folders and of the packet zip made by
        /// MakePacket.
        /// </summary>
        private readonly string today = DateTime.Now.ToString("yyyyMMdd");

        /// <summary>
        /// Creates or reuses the dated folder and writes each name and content pair into it,
        /// returning the folder's full path.
        /// </summary>
        private string Dated(string date, params string[] files)
        {
            string dir = Directory.CreateDirectory(Path.Combine(SiteDir, date)).FullName;
            // Arguments are read as name, content pairs; an odd last argument is ignored.
            for (int i = 0; i + 1 < files.Length; i += 2) File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
            return dir;
        }

        public void Dispose()
        {
            // Only folders whose name is exactly eight digits are deleted, so folders such as
            // Update stay.
            foreach (string dir in Directory.GetDirectories(SiteDir).Where(d => System.Text.RegularExpressions.Regex.IsMatch(Path.GetFileName(d), @"^\d{8}$")))
                Directory.Delete(dir, true);
            // Zips left by the diff and packet tests are removed too.
            foreach (string zip in Directory.GetFiles(SiteDir, "*.zip")) File.Delete(zip);
        }

        [Fact]
        public void SoapRegistersServersAndHandsOutDatesAndSql()
        {
            // A unique name makes the new row identifiable among rows left by earlier runs.
            string name = "server-" + Db.Unique();
            Assert.True(client.RegistryServer(name));
            DataSet ds;
            Assert.True(new UpdateService().GetServerList(out ds));
            Assert.Contains(name, ds.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["NAME"]));

            // The last update date and file are set directly, then read back together through
            // SOAP.
            new UpdateService().UpdateLastUpdateDate(new DateTime(2026, 5, 6));
            new UpdateService().UpdateLastUpdateFile("20260506.zip");
            DateTime date;
            string file;
            Assert.True(client.GetLastUpdateDate(out date, out file));
            Assert.Equal((new DateTime(2026, 5, 6), "20260506.zip"), (date, file));
            // DownloadSQLFile returns the text of Update/Update.sql from the site folder.
            Assert.Equal(File.ReadAllText(Path.Combine(SiteDir, "Update/Update.sql")), client.DownloadSQLFile());
        }

        [Fact]
        public void DiffOfTwoDatedFoldersComesAsAZip()
        {
            // Between the two folders a.txt changes, b.txt is added and same.txt stays identical,
            // so only a.txt and b.txt belong in the diff.
            Dated("20260101", "a.txt", "old", "same.txt", "s");
            Dated("20260201", "a.txt", "new", "same.txt", "s", "b.txt", "added");
            string zip;
            // A return of 0 means a zip was built, named by joining the two folder dates.
            Assert.Equal(0, client.CreateLastDiffPair(new DateTime(2026, 1, 1), out zip));
            Assert.Equal("2026010120260201.zip", zip);
            using (var archive = ZipFile.OpenRead(Path.Combine(SiteDir, zip)))
                Assert.Equal(new[] { "a.txt", "b.txt" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n));
            // When -2 is returned, the out parameter carries a message instead of a file name.
            Assert.Equal(-2, client.CreateLastDiffPair(new DateTime(2026, 2, 1), out zip)); // already the newest
            Assert.Equal("没有可用于升级的版本！", zip);
            // A date later than every folder gives back the same zip as the first call.
            Assert.Equal(0, client.CreateLastDiffPair(new DateTime(2026, 3, 1), out zip)); // newer than the server's: from its oldest
            Assert.Equal("2026010120260201.zip", zip);
        }

        [Fact]
        public void PacketsAreMadeUploadedInChunksAndUnpacked()
        {
            Dated(today, "x.txt", "packed");
            string zip;
            // MakePacket returns 1 here and names the zip after today's date.
            Assert.Equal(1, client.MakePacket(out zip));
            Assert.Equal(today + ".zip", zip);
            Dated(today, "z.txt", "later");
            // After a file is added to today's folder, the second call returns 2 for the same day.
            Assert.Equal(2, client.MakePacket(out zip)); // made anew the same day
            // The packet is removed, and today's folder is deleted by hand so that UnPacket below
            // must create it again.
            client.RemovePacket();
            Assert.False(File.Exists(Path.Combine(SiteDir, zip)));
            Directory.Delete(Path.Combine(SiteDir, today), true);

            byte[] packet;
            using (var ms = new MemoryStream())
            {
                // leaveOpen keeps the memory stream usable once the archive is disposed; disposing
                // writes the zip's central directory, so ToArray must come after it.
                using (var archive = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    archive.CreateEntry("dir/"); // a folder entry, as zip -r writes
                    using (var w = new StreamWriter(archive.CreateEntry("dir/y.txt").Open())) w.Write(new string('y', 5000));
                }
                packet = ms.ToArray();
            }
            // The packet is sent in two chunks split at 1000 bytes, the first with false and the
            // last with true. The file joined on the server must equal the packet byte for byte.
            client.UploadPacket(packet.Take(1000).ToArray(), false);
            client.UploadPacket(packet.Skip(1000).ToArray(), true);
            Assert.Equal(packet, File.ReadAllBytes(Path.Combine(SiteDir, zip)));
            // UnPacket extracts into today's folder, creating dir from the folder entry, and
            // deletes the zip.
            client.UnPacket(true);
            Assert.Equal(new string('y', 5000), File.ReadAllText(Path.Combine(SiteDir, today, "dir", "y.txt")));
            Assert.False(File.Exists(Path.Combine(SiteDir, zip)));
        }

        [Fact]
        public void SystemParameters()
        {
            string value;
            Assert.True(new UpdateService().GetSystemParameter(UpdateService.enumSystemParameter.enumProgramVersion, out value));
            Assert.Equal("1.0.0", value);
            // An enum value that matches no parameter gives false.
            Assert.False(new UpdateService().GetSystemParameter((UpdateService.enumSystemParameter)8, out value)); // none
        }

        [Fact]
        public void TableDictionaryOnTheDatabase()
        {
            var svc = new UpdateService();
            // RefreshTable fills the table dictionary before it is listed and paged.
            Assert.True(svc.RefreshTable());
            DataSet ds;
            Assert.True(svc.GetTableList(out ds));
            DataRow table = ds.Tables[0].Rows.Cast<DataRow>().Single(r => (string)r["NAME"] == "uu_menu");
            int id = (int)table["ID"];
            // Page 0 with a page size of 2 returns exactly two rows.
            Assert.True(svc.GetTablePageList(0, 2, out ds));
            Assert.Equal(2, ds.Tables[0].Rows.Count);

            Assert.True(svc.UpdateTableInfo(id, "菜单", "Menu", 7));
            // The id -1 matches no table, so the update returns false.
            Assert.False(svc.UpdateTableInfo(-1, "x", "y", 7));
            string name, nameC, nameE;
            Assert.True(svc.GetTableInfo(id, out name, out nameC, out nameE));
            Assert.Equal(("uu_menu", "菜单", "Menu"), (name, nameC, nameE));

            Assert.True(svc.GetFieldList(id, out ds));
            // Fields come back in this order, so row index 2 is m_title.
            Assert.Equal(new[] { "m_id", "m_parent", "m_title", "m_url" }, ds.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["NAME"]));
            int field = (int)ds.Tables[0].Rows[2]["ID"];
            Assert.True(svc.UpdateFieldNameE(field, "Title", 2));
            // In the pattern, {0} takes the field name and {1} the English name just set.
            Assert.True(svc.GetTableCodeEdit(id, "{0} as {1}", out ds));
            Assert.Equal("m_title as Title", ds.Tables[0].Rows[2]["CODE"]);
            Assert.True(svc.GetTableCode(id, out ds));
            // The generated DDL starts with the table's first column and its int(11) type.
            Assert.StartsWith("CREATE TABLE uu_menu (m_id int(11)", (string)ds.Tables[0].Rows[0]["CODE"]);
            Assert.True(svc.GetFieldRangeDicList(out ds));
            Assert.Equal("text", ds.Tables[0].Rows[2]["NAME"]);

            Assert.True(svc.DeleteTable(id));
            // After deletion the lookup must either fail or return an empty name.
            Assert.False(svc.GetTableInfo(id, out name, out nameC, out nameE) && name.Length > 0);
        }

        [Fact]
        public void NewsMenuLogAndPlainSql()
        {
            var svc = new UpdateService();
            DataSet ds;
            Assert.True(svc.GetUUNewsListTop5(out ds));
            Assert.Equal(5, ds.Tables[0].Rows.Count);
            // The news title expected first is v2.0 released.
            Assert.Equal("v2.0 released", ds.Tables[0].Rows[0]["TITLE"]);
            Assert.True(svc.GetUUMenuList(out ds));
            Assert.Equal(3, ds.Tables[0].Rows.Count);

            const string memo = "memo-plain-sql"; // ExecuteSQL takes SQL text alone
            // Rows left by earlier runs are cleared so the count below is exactly one.
            Db.Scalar("delete from sys_log where l_memo=@p0", memo);
            Db.Request();
            Assert.True(svc.WriteLog(3, 9, memo, 0));
            Assert.Equal(1, (int)Db.Scalar("select count(*) from sys_log where l_memo=@p0", memo));

            // The memo is written inline as a literal, unlike the parameterised calls around it.
            Assert.True(svc.ExecuteSQL("update sys_log set l_ret = 5 where l_memo = 'memo-plain-sql'"));
            object ret;
            // ExecuteScalar takes SqlParameter values; the parameter is named without @.
            Assert.True(svc.ExecuteScalar("select l_ret from sys_log where l_memo = @memo", out ret, new[] { new System.Data.SqlClient.SqlParameter("memo", memo) }));
            Assert.Equal(5, ret);
            string error;
            Assert.True(svc.ConnectTest(out error));
            // A connection name that does not exist fails, and the error holds the missing
            // connection string message.
            Assert.False(svc.ConnectTest("NoSuchDB", out error));
            Assert.Equal("数据库连接串缺失！", error);
        }

    }
}
