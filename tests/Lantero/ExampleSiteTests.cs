/*
 * Drives the example site over HTTP and checks the HTML, script, images and files its pages
 * return. Get and Post prefix Root and hand off to the shared Site helpers, so the site must
 * already be listening on that port. The upload theory builds its own multipart body and deletes
 * the files it creates under ImageDir. The paging test empties and refills tb_houseinfo through
 * Db, so its expected rows hold only while nothing else writes that table at the same time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

namespace Tests.Lantero
{
    // Lantero's pages in its example site (001_Lantero/example/start-site.sh, 127.0.0.1:8095).
    public class ExampleSiteTests
    {
        private const string Root = "http://127.0.0.1:8095/";
        /// <summary>
        /// Four levels above the test binary folder, so this reaches the example site's images
        /// folder only when the build output sits at that depth; the upload theory reads and
        /// deletes files here.
        /// </summary>
        private static readonly string ImageDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../001_Lantero/example/images"));

        /// <summary>
        /// Fields alternate name, value, name, value, as Check shows.
        /// </summary>
        private static string Post(string page, params string[] fields) => Site.Post(Root + page, fields);

        private static string Get(string page) => Site.Get(Root + page);

        /// <summary>
        /// Every call posts all four fields, with tel and email empty unless given, so each check
        /// also shows that empty optional fields are accepted.
        /// </summary>
        private static string Check(string uname, string age, string tel = "", string email = "") =>
            Post("Check.aspx", "uname", uname, "age", age, "tel", tel, "email", email);

        [Fact]
        public void FormCheckingPassesAGoodFormAndFocusesTheFirstBadField()
        {
            // A valid form must redirect to List.aspx with no alert; the next call shows an empty
            // tel together with a hyphenated, multi-dot email domain also passes.
            string good = Check("Li", "20", "010-1234567", "li@mail.cn");
            Assert.Contains("window.location.href=\"List.aspx\";", good);
            Assert.DoesNotContain("alert(", good);
            Assert.DoesNotContain("alert(", Check("Li", "20", "", "li.lei@my-mail.info"));
            Assert.Contains("['age','年龄',',null,num','']", good); // createClientCheckObjectArray

            // An empty name fails first, so the page alerts and moves focus to uname.
            string empty = Check("", "20");
            Assert.Contains("alert(\"姓名不能是空。\\n\");", empty);
            Assert.Contains("getElementX('uname').focus();", empty);
            Assert.Contains("alert(\"姓名输入非法字符。\\n\");", Check("Li<b>", "20"));
            Assert.Contains("alert(\"年龄输入非数字内容。\\n\");", Check("Li", "2x"));
            // With a valid name and a bad age, focus moves to age, so focus follows the first
            // field that fails.
            Assert.Contains("getElementX('age').focus();", Check("Li", "2x"));
            Assert.Contains("alert(\"电话电话号码输入错误。\\n\");", Check("Li", "20", "12-34"));
            Assert.Contains("alert(\"邮箱格式错误。\\n\");", Check("Li", "20", "", "li@"));
            // These GET requests carry no form fields; close and notice each produce their script
            // directly.
            Assert.Contains("window.close();", Get("Check.aspx?close=1"));
            Assert.Contains("alert(\"请先登录\");", Get("Check.aspx?notice=请先登录"));
        }

        [Fact]
        public void CaptchaImageAndItsCodeInTheSession()
        {
            // Both requests share this container, so Code.aspx sees the session cookie set by
            // Captcha.aspx and reads the code drawn for that session; separate containers would
            // give separate sessions.
            var cookies = new CookieContainer();
            var request = (HttpWebRequest)WebRequest.Create(Root + "Captcha.aspx");
            request.CookieContainer = cookies;
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                Assert.Equal("image/jpeg", response.ContentType);
                // Loading the body into a Bitmap shows it is a readable image, not only labelled
                // as one.
                Assert.True(new Bitmap(response.GetResponseStream()).Width > 0);
            }
            request = (HttpWebRequest)WebRequest.Create(Root + "Code.aspx");
            request.CookieContainer = cookies;
            using (var response = (HttpWebResponse)request.GetResponse())
                Assert.Matches("^[0-9A-Z]{5}$", new StreamReader(response.GetResponseStream()).ReadToEnd().Trim());
        }

        /// <summary>
        /// Builds a multipart/form-data body by hand: an empty __EVENTTARGET part, then one file
        /// part named by field with the given content type and a freshly drawn 80 by 60 JPEG, then
        /// the closing delimiter. It returns the reply decoded as UTF-8.
        /// </summary>
        private static string Upload(string page, string field, string contentType, string fileName = "photo.jpg")
        {
            // A random GUID makes it unlikely that the boundary text also appears inside the JPEG
            // bytes.
            string boundary = "----" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            // Writes straight into body, so the parts land in the order they are written.
            void Text(string s) { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
            Text($"--{boundary}\r\nContent-Disposition: form-data; name=\"__EVENTTARGET\"\r\n\r\n\r\n"); // a postback
            Text($"--{boundary}\r\nContent-Disposition: form-data; name=\"{field}\"; filename=\"{fileName}\"\r\nContent-Type: {contentType}\r\n\r\n");
            using (var image = new Bitmap(80, 60))
            {
                using (var g = Graphics.FromImage(image)) g.Clear(Color.Orange);
                image.Save(body, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            // The leading CRLF ends the file data; the trailing two hyphens mark this as the last
            // boundary.
            Text($"\r\n--{boundary}--\r\n");
            using (var web = new WebClient())
            {
                // The header must repeat the boundary used in the body, or the server cannot split
                // the parts.
                web.Headers["Content-Type"] = "multipart/form-data; boundary=" + boundary;
                return Encoding.UTF8.GetString(web.UploadData(Root + page, body.ToArray()));
            }
        }

        [Theory]
        [InlineData("Upload.aspx", "fu", "house", "image/pjpeg", ".jpg")]   // UpImg with a FileUpload control
        [InlineData("Upload.aspx?crop=1", "file", "News", "image/jpeg", ".jpeg")] // UpImgPostFiles with a posted file
        public void UploadStoresAWatermarkedPictureAndAThumbnail(string page, string field, string folder, string contentType, string extension)
        {
            // The reply is two file names joined by a comma: the stored picture, then its
            // thumbnail, which ends in _sml plus the extension.
            string[] names = Upload(page, field, contentType, "photo" + extension).Split(',');
            Assert.Equal(2, names.Length);
            try
            {
                using (var picture = new Bitmap(Path.Combine(ImageDir, folder, names[0])))
                    Assert.Equal(80, picture.Width);
                // 0xFF is the first byte of a JPEG start marker; a GIF file begins with the letter
                // G instead.
                Assert.Equal(0xFF, File.ReadAllBytes(Path.Combine(ImageDir, folder, names[0]))[0]); // JPEG, not GIF
                Assert.EndsWith("_sml" + extension, names[1]);
                Assert.True(File.Exists(Path.Combine(ImageDir, folder, names[1])));
            }
            finally
            {
                // Runs even when an assertion fails, so reruns do not find leftover files; the
                // refused-type check comes after this cleanup.
                foreach (string name in names) File.Delete(Path.Combine(ImageDir, folder, name));
            }
            // A bare "image" content type gets an empty reply.
            Assert.Equal("", Upload(page, field, "image")); // a refused type
        }

        [Fact]
        public void PagingBarOverRowsReadThroughDBAction()
        {
            // Twenty rows titled house 1 to house 20 fix what each page must show.
            Db.Scalar("delete from tb_houseinfo");
            for (int i = 1; i <= 20; i++) Db.Scalar("insert into tb_houseinfo(V_shopid, title) values(@p0, @p1)", "example", "house " + i);
            string page2 = Get("List.aspx?syspage=2");
            // Page 2 holds houses 4 to 6, so the list shows three rows per page: page n starts at
            // row 3(n-1)+1, giving house 16 on page 6.
            Assert.Contains("<div class='row'>house 4</div>\n<div class='row'>house 5</div>\n<div class='row'>house 6</div>\n<div class='pages'>", page2);
            // The current page number is drawn bold and coloured.
            Assert.Contains("<b><font color='#CC0033'>2</font></b>", page2);
            Assert.Contains("syspage=3&sysob=0&sysld=3", page2);
            // Without syspage the first page is shown.
            Assert.Contains("<div class='row'>house 1</div>", Get("List.aspx"));
            string page6 = Get("List.aspx?syspage=6"); // past the fifth: the previous-ten button shows
            Assert.Contains("<div class='row'>house 16</div>", page6);
            Assert.Contains("display:block;cursor:pointer;float:left;padding: 5px;width:15px;BACKGROUND:url('/images/btn/pagebtn.gif')", page6);
            using (var web = new WebClient())
                Assert.Equal("GIF89a", Encoding.ASCII.GetString(web.DownloadData(Root + "images/btn/pagebtn.gif"), 0, 6));
        }

        [Fact]
        public void ClientScriptHelpers()
        {
            // checked=1,3 must mark boxes 1 and 3 and leave box 2 unmarked.
            string alert = Get("Script.aspx?checked=1,3");
            Assert.Contains("alert('已保存')", alert);
            Assert.Contains("checked=\"checked\" value=\"1\"", alert);
            Assert.Contains("checked=\"checked\" value=\"3\"", alert);
            Assert.DoesNotContain("checked=\"checked\" value=\"2\"", alert);
            Assert.Contains("document.title='event';", Get("Script.aspx?show=event"));
            Assert.Contains("window.status='shown';", Get("Script.aspx?show=msg"));
        }
    }
}
