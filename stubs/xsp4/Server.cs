// Stand-in for xsp4, Mono's small ASP.NET web server. Debian 12's mono-xsp4 (4.2) does not start
// on its Mono 6.8: xsp4.exe needs Mono.Security TLS types that Mono 6 no longer has. This program
// takes the same options (--root, --address, --port, --nonstop) and serves the site folder through
// ASP.NET's own HttpRuntime, so pages, postbacks, callbacks and WebResource.axd work as under xsp4.
// It copies itself into the site's bin/ folder, where ASP.NET loads the host class from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Stubs.Xsp4
{
    public static class Server
    {
        public static int Main(string[] args)
        {
            string root = ".", address = "0.0.0.0", port = "8080";
            bool nonstop = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--root" && i + 1 < args.Length) root = args[++i];
                else if (args[i] == "--address" && i + 1 < args.Length) address = args[++i];
                else if (args[i] == "--port" && i + 1 < args.Length) port = args[++i];
                else if (args[i] == "--nonstop") nonstop = true;
            }
            root = Path.GetFullPath(root);
            string self = typeof(Server).Assembly.Location;
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(bin);
            File.Copy(self, Path.Combine(bin, Path.GetFileName(self)), true);

            Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://" + (address == "0.0.0.0" ? "+" : address) + ":" + port + "/");
            listener.Start();
            Console.WriteLine("Listening on address: " + address + ", port: " + port + ", root: " + root);
            new Thread(delegate ()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch { break; }
                    ThreadPool.QueueUserWorkItem(delegate { Serve(host, context); });
                }
            }) { IsBackground = true }.Start();
            if (nonstop) Thread.Sleep(Timeout.Infinite);
            Console.WriteLine("Hit Return to stop the server.");
            Console.ReadLine();
            listener.Stop();
            return 0;
        }

        private static void Serve(Host host, HttpListenerContext context)
        {
            HttpListenerRequest rq = context.Request;
            try
            {
                List<string> headers = new List<string>();
                foreach (string name in rq.Headers.AllKeys) { headers.Add(name); headers.Add(rq.Headers[name]); }
                byte[] body = new byte[0];
                if (rq.HasEntityBody)
                {
                    MemoryStream ms = new MemoryStream();
                    rq.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                string query = rq.Url.Query.Length > 0 ? rq.Url.Query.Substring(1) : "";
                Answer a = host.Process(rq.HttpMethod, rq.Url.AbsolutePath, query, headers.ToArray(), body,
                    rq.RemoteEndPoint.Address.ToString(), rq.LocalEndPoint.Port);
                HttpListenerResponse rs = context.Response;
                rs.StatusCode = a.Status;
                for (int i = 0; i + 1 < a.Headers.Length; i += 2)
                {
                    if (string.Equals(a.Headers[i], "Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                    if (string.Equals(a.Headers[i], "Transfer-Encoding", StringComparison.OrdinalIgnoreCase)) continue;
                    rs.Headers.Add(a.Headers[i], a.Headers[i + 1]);
                }
                rs.ContentLength64 = a.Body.Length;
                rs.OutputStream.Write(a.Body, 0, a.Body.Length);
                rs.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(rq.Url + ": " + ex.Message);
                try { context.Response.StatusCode = 500; context.Response.Close(); } catch { }
            }
        }
    }

    [Serializable]
    public class Answer
    {
        public int Status = 200;
        public string[] Headers;
        public byte[] Body;
    }

    /// <summary>Runs in the site's application domain.</summary>
    public class Host : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public Answer Process(string verb, string path, string query, string[] headers, byte[] body, string remote, int port)
        {
            WorkerRequest wr = new WorkerRequest(verb, path, query, headers, body, remote, port);
            HttpRuntime.ProcessRequest(wr);
            // The whole response is collected and handed back only after EndOfRequest or two
            // minutes, so nothing reaches the client while a page runs, unlike xsp4, which sends
            // output as ASP.NET flushes it.
            wr.Done.WaitOne(TimeSpan.FromMinutes(2));
            Answer a = new Answer();
            a.Status = wr.Status;
            a.Headers = wr.ResponseHeaders.ToArray();
            a.Body = wr.Output.ToArray();
            return a;
        }
    }

    internal class WorkerRequest : SimpleWorkerRequest
    {
        private readonly string _verb, _path, _query, _remote;
        private readonly string[] _headers;
        private readonly byte[] _body;
        private readonly int _port;
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public readonly MemoryStream Output = new MemoryStream();
        public readonly List<string> ResponseHeaders = new List<string>();
        public int Status = 200;

        public WorkerRequest(string verb, string path, string query, string[] headers, byte[] body, string remote, int port)
            : base(path.TrimStart('/'), query, TextWriter.Null)
        {
            _verb = verb; _path = path; _query = query; _headers = headers; _body = body; _remote = remote; _port = port;
        }

        private string Header(string name)
        {
            for (int i = 0; i + 1 < _headers.Length; i += 2)
                if (string.Equals(_headers[i], name, StringComparison.OrdinalIgnoreCase)) return _headers[i + 1];
            return null;
        }

        public override string GetHttpVerbName() { return _verb; }
        public override string GetUriPath() { return _path; }
        public override string GetFilePath() { return _path; }
        /// <summary>
        /// Path info is always empty here, so "/Page.aspx/extra" is treated as one file path; xsp4
        /// splits the trailing part off as PathInfo.
        /// </summary>
        public override string GetPathInfo() { return ""; }
        public override string GetFilePathTranslated() { return Path.Combine(HttpRuntime.AppDomainAppPath, _path.TrimStart('/')); }
        public override string GetQueryString() { return _query; }
        public override string GetRawUrl() { return _query == "" ? _path : _path + "?" + _query; }
        public override string GetRemoteAddress() { return _remote; }
        public override int GetLocalPort() { return _port; }
        public override string GetKnownRequestHeader(int index) { return Header(GetKnownRequestHeaderName(index)); }
        public override string GetUnknownRequestHeader(string name) { return Header(name); }

        public override string[][] GetUnknownRequestHeaders()
        {
            List<string[]> list = new List<string[]>();
            for (int i = 0; i + 1 < _headers.Length; i += 2)
                if (GetKnownRequestHeaderIndex(_headers[i]) < 0) list.Add(new string[] { _headers[i], _headers[i + 1] });
            return list.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return _body; }
        public override int GetPreloadedEntityBodyLength() { return _body.Length; }
        public override int GetTotalEntityBodyLength() { return _body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        /// <summary>
        /// The status description is dropped, so clients get HttpListener's standard reason phrase
        /// instead of the text the page set, which xsp4 passes on.
        /// </summary>
        public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
        public override void SendKnownResponseHeader(int index, string value) { ResponseHeaders.Add(GetKnownResponseHeaderName(index)); ResponseHeaders.Add(value); }
        public override void SendUnknownResponseHeader(string name, string value) { ResponseHeaders.Add(name); ResponseHeaders.Add(value); }
        public override void SendResponseFromMemory(byte[] data, int length) { if (!_closed) Output.Write(data, 0, length); }

        // Response.Close(): what the page writes afterwards never reaches the client.
        private bool _closed;
        public override void CloseConnection() { _closed = true; }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream fs = File.OpenRead(filename))
            {
                fs.Seek(offset, SeekOrigin.Begin);
                byte[] buffer = new byte[length < 0 ? fs.Length - offset : length];
                int read = fs.Read(buffer, 0, buffer.Length);
                Output.Write(buffer, 0, read);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest() { Done.Set(); }
    }
}
