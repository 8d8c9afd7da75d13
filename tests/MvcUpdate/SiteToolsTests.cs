/*
 * Requests UUTools actions from the running site and checks the bytes they return: QR and captcha
 * images, photos, a MAC address file, project file lists and a client IP answer. Request gives
 * each call a fresh cookie container and an optional Referer, and Body copies the whole response.
 * The tests also read and write files under SiteDir and read /sys/class/net, so they expect to run
 * on the same Linux machine as the site.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using MvcCom;
using MvcUpdate.Models;
using Xunit;
using static Tests.Site;

namespace Tests.MvcUpdate
{
    // QR code, captcha, photos, MAC file, project file check and outside sign-in on the running site.
    public class SiteToolsTests
    {
        /// <summary>
        /// Four levels above the test binary folder, reaching the site's project folder.
        /// </summary>
        private static readonly string SiteDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../004_MvcUpdate"));

        private static HttpWebResponse Request(string path, string referer = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(Root + path);
            request.Referer = referer;
            // A new container per request means no session carries over between calls.
            request.CookieContainer = new CookieContainer();
            return (HttpWebResponse)request.GetResponse();
        }

        private static byte[] Body(HttpWebResponse response)
        {
            using (var ms = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Decode returns null when it finds no code, so a missing QR gives null text.
        /// </summary>
        private static string DecodeQR(Bitmap image) => new ZXing.BarcodeReader().Decode(image)?.Text;

        [Fact]
        public void QRCodeHoldsTheReferringPage()
        {
            const string page = "http://127.0.0.1:8090/UUTools/Index?from=test";
            using (var response = Request("UUTools/QRCode", page))
            {
                Assert.Equal("image/Gif", response.ContentType);
                var image = new Bitmap(new MemoryStream(Body(response)));
                // The QR code must hold the Referer exactly.
                Assert.Equal(page, DecodeQR(image));
            }
            using (var response = Request("UUTools/QRCode"))
                Assert.Empty(Body(response)); // no referring page
        }

        [Fact]
        public void CheckCodeImageAndItsCookie()
        {
            using (var response = Request("UUTools/CheckCode"))
            {
                Assert.Equal("image/Gif", response.ContentType);
                // No cookie by that name means the answer is not handed to the client.
                Assert.Null(response.Cookies["CheckCode"]); // the answer stays in the session
                Assert.Equal(63, new Bitmap(new MemoryStream(Body(response))).Width); // 5 characters * 12.5
            }
        }

        [Fact]
        public void PhotosAndFilesUnderTheSite()
        {
            byte[] logo = File.ReadAllBytes(Path.Combine(SiteDir, "Images/galnevik_log.jpg"));
            using (var response = Request("UUTools/ShowPhoto2?photo=/Images/galnevik_log.jpg"))
                Assert.Equal(logo, Body(response));
            using (var response = Request("UUTools/ShowPhoto?photo=/Images/galnevik_log.jpg"))
            {
                Assert.Equal("image/jpg", response.ContentType);
                Assert.Equal(60, new Bitmap(new MemoryStream(Body(response))).Width);
            }
            // Non-image paths are refused: ShowPhoto2 returns nothing and ShowPhoto a message.
            using (var response = Request("UUTools/ShowPhoto2?photo=/Web.config"))
                Assert.Empty(Body(response));
            using (var response = Request("UUTools/ShowPhoto?photo=/Web.config"))
                Assert.Contains("不支持的文件：/Web.config", new StreamReader(response.GetResponseStream()).ReadToEnd());
        }

        [Fact]
        public void MachineKeyListsThisMachinesMacAddresses()
        {
            using (var response = Request("UUTools/DownloadMacInfo"))
            {
                Assert.Contains("machine.key", response.Headers["Content-Disposition"]);
                string key = System.Text.Encoding.Default.GetString(Body(response));
                Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?><macinfo><mac>", key);
                // Each non-loopback interface's address, such as aa:bb:cc:dd:ee:ff, must appear as
                // AA-BB-CC-DD-EE-FF.
                foreach (string dir in Directory.GetDirectories("/sys/class/net").Where(d => Path.GetFileName(d) != "lo"))
                    Assert.Contains(File.ReadAllText(Path.Combine(dir, "address")).Trim().ToUpper().Replace(':', '-'), key);
            }
        }

        [Fact]
        public void ProjectFileCheckFindsLostAndUnincludedFiles()
        {
            // Precondition: the site project starts with every listed file present and none
            // unincluded.
            Assert.Contains("项目没有缺失文件！", Get("UUTools/LostFileJson"));
            string stray = Path.Combine(SiteDir, "stray-" + Db.Unique() + ".txt");
            File.WriteAllText(stray, "x");
            try
            {
                string list = Get("UUTools/LostFileJson");
                Assert.StartsWith("未在项目中包含的文件清单：", list);
                Assert.Contains(Path.GetFileName(stray), list);
            }
            finally { File.Delete(stray); }

            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pfc-" + Db.Unique())).FullName;
            // A.cs matches the wildcard, Gone.cs does not exist and b.log is listed nowhere;
            // p.csproj itself is not reported.
            File.WriteAllText(Path.Combine(dir, "p.csproj"), "<Project><ItemGroup><Compile Include=\"src\\**\\*.cs;Gone.cs\" /><Content Include=\"a.txt\" /></ItemGroup></Project>");
            Directory.CreateDirectory(Path.Combine(dir, "src", "x"));
            File.WriteAllText(Path.Combine(dir, "src", "x", "A.cs"), "");
            File.WriteAllText(Path.Combine(dir, "a.txt"), "");
            File.WriteAllText(Path.Combine(dir, "b.log"), "");
            var check = new ProjectFileCheck(Path.Combine(dir, "p.csproj"));
            Assert.Equal(new[] { "Gone.cs" }, check.CheckLostFile());
            Assert.Equal(new[] { "b.log" }, check.CheckUnIncludeFile());
            // Removes the matching files, after which no unincluded file remains.
            check.DeleteFoldFile(dir, "*.log");
            Assert.Empty(check.CheckUnIncludeFile());
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ClientIPAsksTheSignInService()
        {
            // Input is a user name and password split by a space; the JSON comes back inside a
            // string, hence the escaped quotes.
            string answer = Post("UUTools/GetClientIP", "input", Typed("alice secret"));
            Assert.Contains("\\\"username\\\":\\\"alice\\\"", answer);
            Assert.Contains("\\\"ip\\\":\\\"127.0.0.1\\\"", answer);
            // A single word gets the usage message instead.
            Assert.Equal("输入用户名及口令，并以空格分隔！", Text(Post("UUTools/GetClientIP", "input", Typed("alice"))));
        }
    }
}
