using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Luck.Tests.Stubs
{
    /// <summary>
    /// Reaches the local stand-ins (scripts/stubs.sh) as the API does: through the proxy its
    /// Web.config names, and reads back what they kept under /tmp/luck-stubs/&lt;service&gt;/.
    /// </summary>
    public static class StandIns
    {
        /// <summary>The stand-ins' address (scripts/stubs.sh: port LUCK_STUBS_PORT, default 18080).</summary>
        public static readonly string Proxy = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("LUCK_STUBS_PORT") is string p && p.Length > 0 ? p : "18080");
        static readonly string Root = Environment.GetEnvironmentVariable("LUCK_STUBS_DIR") is string d && d.Length > 0 ? d : "/tmp/luck-stubs";
        static readonly object Gate = new object();
        static bool _started;

        /// <summary>Starts the stand-ins if they are not running and routes this process's HTTP calls through them.</summary>
        public static void Use()
        {
            WebRequest.DefaultWebProxy = new WebProxy(Proxy, true);
            // Every outside host shares the proxy's connections; the default two would be held by
            // the responses the project's code leaves open (Web.config: connectionManagement).
            ServicePointManager.DefaultConnectionLimit = 100;
            ServicePointManager.FindServicePoint(new Uri(Proxy)).ConnectionLimit = 100;
            lock (Gate)
            {
                if (!_started) Start();
            }
        }

        static void Start()
        {
            var repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
            var start = Process.Start(new ProcessStartInfo("bash", "scripts/stubs.sh start") { WorkingDirectory = repo, UseShellExecute = false });
            start.WaitForExit();
            if (start.ExitCode != 0) throw new InvalidOperationException("scripts/stubs.sh start failed");
            _started = true;
        }

        /// <summary>The newest item a service kept whose file mentions the text, waiting up to the given time.</summary>
        public static JObject Find(string service, string text, int seconds = 10)
        {
            var dir = Path.Combine(Root, service);
            var until = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                if (Directory.Exists(dir))
                {
                    var hit = Directory.GetFiles(dir, "*.json").OrderByDescending(f => f)
                        .Select(File.ReadAllText).FirstOrDefault(t => t.Contains(text));
                    if (hit != null) return JObject.Parse(hit);
                }
                if (DateTime.Now > until) return null;
                Thread.Sleep(200);
            }
        }
    }
}
