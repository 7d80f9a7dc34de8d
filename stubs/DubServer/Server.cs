// The stand-in server's core: an HttpListener on 127.0.0.1, routes by path, a JSON data file
// (data.json beside the program) and speech made from text by espeak-ng (ffmpeg converts).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DubServer
{
    public partial class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Action<Exchange>> routes = new Dictionary<string, Action<Exchange>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<KeyValuePair<string, Action<Exchange>>> prefixRoutes = new List<KeyValuePair<string, Action<Exchange>>>();

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
        /// <summary>The WebSocket stand-in's address (set by the vendor routes).</summary>
        public string WsUrl { get; protected set; }
        /// <summary>data.json beside the program: lists and the vendor credentials it accepts.</summary>
        public JObject Data { get; private set; }

        public Server(int port)
        {
            Port = port == 0 ? FreePort() : port;
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            Data = File.Exists(file) ? JObject.Parse(File.ReadAllText(file, Encoding.UTF8)) : new JObject();
            listener.Prefixes.Add(BaseUrl + "/");
        }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Map(string path, Action<Exchange> handler) { routes[path] = handler; }

        public void MapPrefix(string prefix, Action<Exchange> handler) { prefixRoutes.Add(new KeyValuePair<string, Action<Exchange>>(prefix, handler)); }

        public void Start()
        {
            RegisterAppRoutes();
            RegisterVendorRoutes();
            listener.Start();
            Thread thread = new Thread(Loop) { IsBackground = true };
            thread.Start();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            Exchange ex = new Exchange(ctx);
            try
            {
                Action<Exchange> handler;
                if (!routes.TryGetValue(ex.Path, out handler))
                {
                    foreach (var p in prefixRoutes)
                    {
                        if (ex.Path.StartsWith(p.Key, StringComparison.OrdinalIgnoreCase)) { handler = p.Value; break; }
                    }
                }
                if (handler == null) ex.Reply("not found", "text/plain", 404);
                else handler(ex);
            }
            catch (Exception e)
            {
                try { ex.Reply(e.Message, "text/plain", 500); } catch { }
            }
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch { }
            StopVendor();
        }

        partial void StopVendor();
    }

    /// <summary>One request and its reply.</summary>
    public class Exchange
    {
        public HttpListenerContext Context { get; private set; }
        public string Path { get; private set; }
        public NameValueCollection Query { get; private set; }
        public byte[] Body { get; private set; }
        public string BodyText { get { return Encoding.UTF8.GetString(Body); } }
        /// <summary>The url-encoded form of the body, with the query's fields after it.</summary>
        public NameValueCollection Form { get; private set; }

        public Exchange(HttpListenerContext ctx)
        {
            Context = ctx;
            Path = ctx.Request.Url.AbsolutePath;
            Query = HttpUtility.ParseQueryString(ctx.Request.Url.Query, Encoding.UTF8);
            using (MemoryStream ms = new MemoryStream())
            {
                ctx.Request.InputStream.CopyTo(ms);
                Body = ms.ToArray();
            }
            string type = ctx.Request.ContentType ?? "";
            Form = type.Contains("json") || type.Contains("xml") ? new NameValueCollection() : HttpUtility.ParseQueryString(BodyText, Encoding.UTF8);
            Form.Add(Query);
        }

        public string Header(string name) { return Context.Request.Headers[name]; }

        public JObject Json() { return JObject.Parse(BodyText); }

        public void Reply(byte[] data, string contentType, int status = 200)
        {
            HttpListenerResponse r = Context.Response;
            r.StatusCode = status;
            r.ContentType = contentType;
            r.ContentLength64 = data.Length;
            r.OutputStream.Write(data, 0, data.Length);
            r.OutputStream.Close();
        }

        public void Reply(string text, string contentType = "text/plain; charset=utf-8", int status = 200)
        {
            Reply(Encoding.UTF8.GetBytes(text ?? ""), contentType, status);
        }

        public void ReplyJson(object value, int status = 200)
        {
            Reply(value is string ? (string)value : JsonConvert.SerializeObject(value), "application/json; charset=utf-8", status);
        }
    }

    /// <summary>Speech made from text by Debian's espeak-ng, converted by ffmpeg.</summary>
    public static class Speech
    {
        /// <summary>format: "wav" (16 kHz mono), "mp3", or "pcm" (raw 16 kHz 16-bit mono).</summary>
        public static byte[] Synthesize(string text, string format)
        {
            return Synthesize(text, format, "-v cmn");
        }

        /// <summary>voice: espeak-ng's voice, speed, pitch and amplitude arguments, e.g. "-v cmn+f3 -s 175 -p 50 -a 100".</summary>
        public static byte[] Synthesize(string text, string format, string voice)
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dubserver");
            Directory.CreateDirectory(dir);
            string name = System.IO.Path.Combine(dir, Guid.NewGuid().ToString("N"));
            string textFile = name + ".txt";
            File.WriteAllText(textFile, string.IsNullOrWhiteSpace(text) ? "," : text, new UTF8Encoding(false));
            Run("espeak-ng", voice + " -f \"" + textFile + "\" -w \"" + name + ".raw.wav\"");
            string output = name + "." + format;
            string codec = format == "pcm" ? "-f s16le -acodec pcm_s16le" : format == "mp3" ? "-f mp3" : "-f wav";
            // Every format comes out at 16 kHz mono whatever rate was asked for, while the real
            // services honour a requested sample rate, such as Tencent's SampleRate or Aliyun's
            // sample_rate.
            Run("ffmpeg", "-y -loglevel error -i \"" + name + ".raw.wav\" -ar 16000 -ac 1 " + codec + " \"" + output + "\"");
            byte[] data = File.ReadAllBytes(output);
            foreach (string f in new[] { textFile, name + ".raw.wav", output }) File.Delete(f);
            return data;
        }

        private static void Run(string program, string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true, CreateNoWindow = true };
            using (Process p = Process.Start(psi))
            {
                p.StandardOutput.ReadToEnd();
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new Exception(program + " failed: " + err);
            }
        }
    }
}
