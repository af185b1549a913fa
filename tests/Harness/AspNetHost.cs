using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;

namespace SyleTo.WebControls.Tests
{
    /// <summary>What one request gave: the response body and what the page captured.</summary>
    [Serializable]
    public class Response
    {
        public int Status;
        public string Body = "";
        public Dictionary<string, string> Captured = new Dictionary<string, string>();

        public string this[string key]
        {
            // A key the page did not capture gives null rather than throwing.
            get { string v; return Captured.TryGetValue(key, out v) ? v : null; }
        }

        /// <summary>The hidden inputs of the page, as a browser would post them back.</summary>
        public Dictionary<string, string> HiddenFields()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Name and value may stand in any order; an input without a value posts "", and a
            // repeated name keeps the last.
            foreach (Match m in Regex.Matches(Body, "<input[^>]*type=\"hidden\"[^>]*>", RegexOptions.IgnoreCase))
            {
                Match name = Regex.Match(m.Value, "name=\"([^\"]*)\"");
                Match value = Regex.Match(m.Value, "value=\"([^\"]*)\"");
                // Decoded so the posted value is the raw one and not its HTML form.
                if (name.Success) fields[name.Groups[1].Value] = HttpUtility.HtmlDecode(value.Success ? value.Groups[1].Value : "");
            }
            return fields;
        }
    }

    /// <summary>
    /// ASP.NET hosted in this process: one application over a site folder that holds the library,
    /// this assembly and the test pages (registered by class name as "Name.aspx").
    /// </summary>
    public static class Site
    {
        private static readonly object _lock = new object();
        private static AspNetHost _host;
        private static string _dir;

        public static string Dir
        {
            // The site folder is built once per application domain, on first use.
            get { lock (_lock) { if (_dir == null) _dir = Make(); return _dir; } }
        }

        private static string Make()
        {
            // A random suffix keeps concurrent runs apart.
            string dir = Path.Combine(Path.GetTempPath(), "syleto-site-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            string bin = Path.Combine(dir, "bin");
            Directory.CreateDirectory(bin);
            string from = Path.GetDirectoryName(typeof(Site).Assembly.Location);
            // Every DLL next to the test assembly goes into bin, so the ASP.NET domain can load
            // the library and the pages.
            foreach (string f in Directory.GetFiles(from, "*.dll")) File.Copy(f, Path.Combine(bin, Path.GetFileName(f)));
            string content = Path.Combine(from, "Site");
            if (Directory.Exists(content))
            {
                foreach (string f in Directory.GetFiles(content, "*", SearchOption.AllDirectories))
                {
                    // The path relative to Site keeps the folder layout, e.g. DataGrid/people.db.
                    string to = Path.Combine(dir, f.Substring(content.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(to));
                    File.Copy(f, to);
                }
            }
            StringBuilder handlers = new StringBuilder();
            foreach (Type t in typeof(Site).Assembly.GetTypes())
            {
                // Each concrete page class becomes a handler at "ClassName.aspx", so no .aspx
                // files are needed.
                if (t.IsSubclassOf(typeof(Page)) && !t.IsAbstract)
                    handlers.AppendFormat("<add verb=\"*\" path=\"{0}.aspx\" type=\"{1}, {2}\"/>\n", t.Name, t.FullName, t.Assembly.GetName().Name);
            }
            File.WriteAllText(Path.Combine(dir, "web.config"),
                "<?xml version=\"1.0\"?>\n<configuration>\n<system.web>\n<compilation debug=\"true\"/>\n<customErrors mode=\"Off\"/>\n" +
                "<httpHandlers>\n" + handlers + "</httpHandlers>\n</system.web>\n</configuration>\n");
            // Failures are ignored: a file may still be held open at exit.
            EventHandler remove = delegate { try { Directory.Delete(dir, true); } catch { } };
            AppDomain.CurrentDomain.DomainUnload += remove;
            AppDomain.CurrentDomain.ProcessExit += remove;
            return dir;
        }

        private static AspNetHost Host
        {
            get
            {
                lock (_lock)
                {
                    if (_host == null)
                        _host = (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", Dir);
                    return _host;
                }
            }
        }

        /// <summary>GET page?query.</summary>
        public static Response Get(string page, string query = "")
        {
            // Requests run one at a time: TestPage.Captured is static and cleared per request.
            lock (_lock) return Host.Run(page, query, null);
        }

        /// <summary>POST the form fields to page?query.</summary>
        public static Response Post(string page, string query, IDictionary<string, string> fields)
        {
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> f in fields)
            {
                if (body.Length > 0) body.Append('&');
                // A null value is posted as an empty field.
                body.Append(HttpUtility.UrlEncode(f.Key)).Append('=').Append(HttpUtility.UrlEncode(f.Value ?? ""));
            }
            lock (_lock) return Host.Run(page, query, body.ToString());
        }

        /// <summary>
        /// A postback as __doPostBack(target, argument) makes it: the page is fetched, then its
        /// hidden fields are posted back with the changes given.
        /// </summary>
        public static Response PostBack(string page, string query, string target, string argument, IDictionary<string, string> changes = null)
        {
            // The page is fetched first so view state and grid state fields match what it
            // rendered; changes then override them.
            Dictionary<string, string> fields = Get(page, query).HiddenFields();
            fields["__EVENTTARGET"] = target;
            fields["__EVENTARGUMENT"] = argument;
            if (changes != null) foreach (KeyValuePair<string, string> c in changes) fields[c.Key] = c.Value;
            return Post(page, query, fields);
        }

        /// <summary>A callback as WebForm_DoCallback(target, argument) makes it.</summary>
        public static Response Callback(string page, string query, string target, string argument, IDictionary<string, string> changes = null)
        {
            Dictionary<string, string> fields = Get(page, query).HiddenFields();
            fields["__CALLBACKID"] = target;
            fields["__CALLBACKPARAM"] = argument;
            if (changes != null) foreach (KeyValuePair<string, string> c in changes) fields[c.Key] = c.Value;
            return Post(page, query, fields);
        }
    }

    /// <summary>Runs inside the ASP.NET application domain.</summary>
    public class AspNetHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            // A null lease keeps the cross-domain host from being disconnected between requests.
            return null;
        }

        public Response Run(string page, string query, string postBody)
        {
            TestPage.Captured.Clear();
            StringWriter writer = new StringWriter();
            Request request = new Request(page, query, writer, postBody);
            HttpRuntime.ProcessRequest(request);
            // Processing may end on another thread; after 60 seconds whatever was written is
            // returned.
            request.Done.WaitOne(TimeSpan.FromSeconds(60));
            Response r = new Response();
            r.Status = request.Status;
            r.Body = writer.ToString();
            foreach (KeyValuePair<string, string> c in TestPage.Captured) r.Captured[c.Key] = c.Value;
            return r;
        }

        private class Request : SimpleWorkerRequest
        {
            private readonly byte[] _body;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public int Status = 200;

            public Request(string page, string query, TextWriter output, string postBody)
                : base(page, query, output)
            {
                // UTF-8 to match the charset in the Content-Type header.
                _body = postBody == null ? null : Encoding.UTF8.GetBytes(postBody);
            }

            /// <summary>
            /// Any body, even an empty one, makes the request a POST.
            /// </summary>
            public override string GetHttpVerbName() { return _body == null ? "GET" : "POST"; }

            public override string GetKnownRequestHeader(int index)
            {
                // Without the form content type ASP.NET would not parse the posted fields.
                if (_body != null && index == HeaderContentType) return "application/x-www-form-urlencoded; charset=utf-8";
                if (_body != null && index == HeaderContentLength) return _body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody() { return _body; }
            public override int GetPreloadedEntityBodyLength() { return _body == null ? 0 : _body.Length; }
            public override int GetTotalEntityBodyLength() { return GetPreloadedEntityBodyLength(); }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }

            public override void SendStatus(int statusCode, string statusDescription)
            {
                Status = statusCode;
                base.SendStatus(statusCode, statusDescription);
            }

            // Response.Close(): what the page writes afterwards never reaches the client.
            private bool _closed;
            public override void CloseConnection() { _closed = true; }

            public override void SendResponseFromMemory(byte[] data, int length)
            {
                if (!_closed) base.SendResponseFromMemory(data, length);
            }

            public override void EndOfRequest()
            {
                base.EndOfRequest();
                // Signalled after the base call, once everything has been sent.
                Done.Set();
            }
        }
    }
}
