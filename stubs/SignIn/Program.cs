// Stand-in for the outside sign-in service (login.example) that UUToolsController.GetClientIP
// calls: GET /Phone/Login?username=U&password=P on 127.0.0.1. Sign-in services are not rebuilt:
// any user with a password is signed in, and the answer names the user and the caller's address.
using System;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

static class Program
{
    static void Main(string[] args)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", args.Length > 0 ? args[0] : "8091"));
        listener.Start();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string user = context.Request.QueryString["username"], password = context.Request.QueryString["password"];
            object answer;
            if (context.Request.Url.AbsolutePath != "/Phone/Login")
            {
                context.Response.StatusCode = 404;
                answer = new { res = -1, text = "not found" };
            }
            else if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
                answer = new { res = -1, text = "username and password are required" };
            else
                answer = new { res = 0, username = user, ip = context.Request.RemoteEndPoint.Address.ToString() };
            byte[] body = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(answer));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
