// Stand-in for the driver's licence server, which can't be had here. It always refuses: HTTP 403
// with status "key_required" when the request has no licence key, else "invalid". It never
// answers ok, "active" or "trial".
using System;
using System.IO;
using System.Net;
using System.Text;

namespace LicenceServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8787/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Licence server stand-in listening on " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string key = null;
                try
                {
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        key = (string)Newtonsoft.Json.Linq.JObject.Parse(reader.ReadToEnd())["key"];
                }
                catch (Exception)
                {
                    // A body that is not JSON carries no key.
                }
                string status = string.IsNullOrEmpty(key) ? "key_required" : "invalid";
                byte[] body = Encoding.UTF8.GetBytes("{\"ok\":false,\"status\":\"" + status + "\"}");
                context.Response.StatusCode = 403;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
