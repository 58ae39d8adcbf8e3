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
        public const string Proxy = "http://127.0.0.1:18080";
        static readonly string Root = Environment.GetEnvironmentVariable("LUCK_STUBS_DIR") is string d && d.Length > 0 ? d : "/tmp/luck-stubs";
        static bool _started;

        /// <summary>Starts the stand-ins if they are not running and routes this process's HTTP calls through them.</summary>
        public static void Use()
        {
            WebRequest.DefaultWebProxy = new WebProxy(Proxy, true);
            if (_started) return;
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
