// Stand-in for WeChat's API (api.weixin.qq.com, file.api.weixin.qq.com) and the task portal
// (model.taskportal.example) that MvcUpdate's WexinSendBase and UUTools/WeiXinLogin call; both
// can't be had here. On 127.0.0.1 it issues access tokens for the app in data.json and checks them,
// answers callback IPs, followers (pages of `page` open ids), custom sends of text and images,
// media and image uploads (kept, and served back), the OAuth code exchange, and each open id's
// pending tasks from data.json. GET /standin/sent lists what was sent.
// Usage: WeChat.exe [port] [page]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

static class Program
{
    static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
    static readonly HashSet<string> Tokens = new HashSet<string>();
    static readonly Dictionary<string, byte[]> Media = new Dictionary<string, byte[]>();
    static readonly List<object> Sent = new List<object>();
    static Dictionary<string, object> data;
    static string root;
    static int page;

    static void Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : "8092";
        page = args.Length > 1 ? int.Parse(args[1]) : 2;
        root = "http://127.0.0.1:" + port;
        data = (Dictionary<string, object>)Json.DeserializeObject(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
        var listener = new HttpListener();
        listener.Prefixes.Add(root + "/");
        listener.Start();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            object answer;
            try { answer = Answer(context.Request); }
            catch (Exception e) { answer = Error(-1, e.Message); }
            byte[] body = answer as byte[] ?? Encoding.UTF8.GetBytes(Json.Serialize(answer));
            context.Response.ContentType = answer is byte[] ? "image/jpeg" : "application/json; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    static object Error(int code, string message) => new { errcode = code, errmsg = message };

    static string[] Followers => ((object[])data["followers"]).Cast<string>().ToArray();

    static object Answer(HttpListenerRequest request)
    {
        var q = request.QueryString;
        string path = request.Url.AbsolutePath;
        switch (path)
        {
            case "/cgi-bin/token":
                if (q["appid"] != (string)data["appid"] || q["secret"] != (string)data["secret"])
                    return Error(40001, "invalid appid or secret");
                string token = Guid.NewGuid().ToString("N");
                // Tokens never expire here, though expires_in says 7200 seconds; WeChat's own
                // lapse after that time.
                Tokens.Add(token);
                return new { access_token = token, expires_in = 7200 };
            case "/sns/oauth2/access_token":
                var codes = (Dictionary<string, object>)data["codes"];
                if (q["appid"] != (string)data["appid"] || q["secret"] != (string)data["secret"] || !codes.ContainsKey(q["code"] ?? ""))
                    return Error(40029, "invalid code");
                // A code can be exchanged any number of times here; WeChat takes each code once.
                return new { access_token = Guid.NewGuid().ToString("N"), expires_in = 7200, openid = codes[q["code"]], scope = "snsapi_base" };
            case "/Task/TaskPendingbyWeixin":
                var tasks = (Dictionary<string, object>)data["tasks"];
                return tasks.ContainsKey(q["openid"] ?? "")
                    ? (object)new { code = true, data = tasks[q["openid"]], err_msg = "" }
                    : new { code = false, data = new object[0], err_msg = "no such user" };
        }
        if (path.StartsWith("/mmbiz/") && Media.ContainsKey(path.Substring(7)))
            return Media[path.Substring(7)];
        if (path == "/standin/sent")
            return Sent;
        if (!Tokens.Contains(q["access_token"] ?? ""))
            return Error(40001, "invalid credential, access_token is invalid");
        switch (path)
        {
            case "/cgi-bin/getcallbackip":
                return new { ip_list = data["callbackips"] };
            case "/cgi-bin/user/get":
                string[] followers = Followers;
                int start = string.IsNullOrEmpty(q["next_openid"]) ? 0 : Array.IndexOf(followers, q["next_openid"]) + 1;
                string[] part = followers.Skip(start).Take(page).ToArray();
                return new { total = followers.Length, count = part.Length, data = new { openid = part }, next_openid = part.LastOrDefault() ?? "" };
            case "/cgi-bin/message/custom/send":
                var message = (Dictionary<string, object>)Json.DeserializeObject(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
                var to = message["touser"] is object[] list ? list.Cast<string>() : new[] { (string)message["touser"] };
                if (to.Any(t => !Followers.Contains(t)))
                    return Error(40003, "invalid openid");
                Sent.Add(message);
                return Error(0, "ok");
            case "/cgi-bin/media/upload":
            case "/cgi-bin/media/uploadimg":
                string id = "M" + (Media.Count + 1);
                Media[id] = FilePart(request);
                return path.EndsWith("uploadimg")
                    ? (object)new { url = root + "/mmbiz/" + id }
                    : new { type = q["type"], media_id = id, created_at = (DateTime.UtcNow - new DateTime(1970, 1, 1)).Ticks / TimeSpan.TicksPerSecond };
        }
        return Error(404, "no such call: " + path);
    }

    /// <summary>The bytes of the one file in a multipart/form-data body.</summary>
    static byte[] FilePart(HttpListenerRequest request)
    {
        var ms = new MemoryStream();
        request.InputStream.CopyTo(ms);
        byte[] body = ms.ToArray();
        string boundary = "--" + request.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1];
        string text = Encoding.GetEncoding(28591).GetString(body); // one char a byte
        int start = text.IndexOf("\r\n\r\n", text.IndexOf(boundary, StringComparison.Ordinal), StringComparison.Ordinal) + 4;
        int end = text.IndexOf("\r\n" + boundary, start, StringComparison.Ordinal);
        return body.Skip(start).Take(end - start).ToArray();
    }
}
