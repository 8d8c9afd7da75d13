using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace Tests
{
    /// <summary>Requests to the MvcUpdate site that 004_MvcUpdate/start-site.sh runs on this machine
    /// (a path), or to another site on it (a whole address).</summary>
    static class Site
    {
        public const string Root = "http://127.0.0.1:8090/";

        public static string Post(string action, params string[] fields)
        {
            var form = new NameValueCollection();
            for (int i = 0; i + 1 < fields.Length; i += 2) form.Add(fields[i], fields[i + 1]);
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
                return Encoding.UTF8.GetString(web.UploadValues(new System.Uri(new System.Uri(Root), action), form));
        }

        public static string Get(string path)
        {
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
                return web.DownloadString(new System.Uri(new System.Uri(Root), path));
        }

        /// <summary>A UUTools text area's text as the page posts it: URL-encoded.</summary>
        public static string Typed(string text) => System.Uri.EscapeDataString(text);

        /// <summary>The "text" of a tool's JSON answer.</summary>
        public static string Text(string json) =>
            (string)((System.Collections.Generic.Dictionary<string, object>)new System.Web.Script.Serialization.JavaScriptSerializer().DeserializeObject(json))["text"];
    }
}
