using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SyleTo.WebControls.Tests
{
    /// <summary>
    /// The test site served by xsp4 (the stand-in in stubs/xsp4) on 127.0.0.1 and read by headless
    /// Chromium: Dom(page) gives
    /// the DOM after the page's timers and requests (callbacks and postbacks included) have run.
    /// </summary>
    public static class Browser
    {
        private static readonly object _lock = new object();
        private static Process _xsp;
        private static int _port;

        private static string BaseUrl
        {
            get
            {
                lock (_lock)
                {
                    if (_xsp == null) Start();
                    return "http://127.0.0.1:" + _port + "/";
                }
            }
        }

        private static void Start()
        {
            // Port 0 lets the system pick a free port; it is released for xsp4 to bind.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            _port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string xsp4 = Path.Combine(Path.GetDirectoryName(typeof(Browser).Assembly.Location), "xsp4.exe");
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + xsp4 + "\" --root \"" + Site.Dir + "\" --address 127.0.0.1 --port " + _port + " --nonstop");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            _xsp = Process.Start(psi);
            // Both streams are read so the server never blocks on a full pipe.
            _xsp.OutputDataReceived += delegate { };
            _xsp.ErrorDataReceived += delegate { };
            _xsp.BeginOutputReadLine();
            _xsp.BeginErrorReadLine();
            EventHandler stop = delegate { try { _xsp.Kill(); } catch { } };
            AppDomain.CurrentDomain.DomainUnload += stop;
            AppDomain.CurrentDomain.ProcessExit += stop;
            // Up to 300 tries 100 ms apart, about 30 seconds.
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    using (TcpClient c = new TcpClient()) { c.Connect(IPAddress.Loopback, _port); return; }
                }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new Exception("xsp4 did not start on port " + _port);
        }

        /// <summary>The DOM of page?query after up to budgetMs of virtual time.</summary>
        public static string Dom(string page, string query = "", int budgetMs = 10000)
        {
            string url = BaseUrl + page + (query == "" ? "" : "?" + query);
            // A fresh profile per run so no cookies or cache carry over between pages.
            string profile = Path.Combine(Path.GetTempPath(), "syleto-chromium-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(profile);
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo("chromium",
                    "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking " +
                    "--disable-component-update --disable-sync --user-data-dir=\"" + profile + "\" " +
                    "--virtual-time-budget=" + budgetMs + " --dump-dom \"" + url + "\"");
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                using (Process p = Process.Start(psi))
                {
                    p.ErrorDataReceived += delegate { };
                    p.BeginErrorReadLine();
                    // Read before waiting: a full output pipe would stop Chromium from exiting.
                    System.Threading.Tasks.Task<string> dom = p.StandardOutput.ReadToEndAsync();
                    // A page left waiting (an alert, say) would keep Chromium open for good.
                    if (!p.WaitForExit(120000)) p.Kill();
                    // After a kill this holds whatever Chromium wrote before it.
                    return dom.Result;
                }
            }
            finally
            {
                try { Directory.Delete(profile, true); } catch { }
            }
        }
    }
}
