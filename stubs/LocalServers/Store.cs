// Stand-in servers: where they keep what they were sent (stand-in code, not the project's).
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LocalServers
{
    /// <summary>
    /// Each service writes what it receives as one JSON file per call under
    /// DIR/&lt;service&gt;/&lt;time&gt;-&lt;seq&gt;-&lt;what&gt;.json (DIR: LUCK_STUBS_DIR, default /tmp/luck-stubs).
    /// </summary>
    public static class Store
    {
        public static string Root = Environment.GetEnvironmentVariable("LUCK_STUBS_DIR") is string d && d.Length > 0 ? d : "/tmp/luck-stubs";
        static int _seq;

        public static string Dir(string service)
        {
            var dir = Path.Combine(Root, service);
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Keeps one received item: what (e.g. "sms", "ticket", "menu") and its fields.</summary>
        public static string Keep(string service, string what, StubRequest req, object fields)
        {
            var o = new JObject
            {
                ["service"] = service,
                ["what"] = what,
                ["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
            };
            if (req != null)
            {
                o["method"] = req.Method;
                o["url"] = req.Url;
                o["body"] = req.BodyText;
                if (req.Form.Count > 0)
                {
                    var form = new JObject();
                    foreach (string k in req.Form) if (k != null) form[k] = req.Form[k];
                    o["form"] = form;
                }
            }
            if (fields != null) o["fields"] = JToken.FromObject(fields);
            var name = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Interlocked.Increment(ref _seq).ToString("D6") + "-" + Safe(what) + ".json";
            var path = Path.Combine(Dir(service), name);
            File.WriteAllText(path, o.ToString(Formatting.Indented), new UTF8Encoding(false));
            return path;
        }

        static string Safe(string s) => new string(s.Select(c => char.IsLetterOrDigit(c) || c == '_' || c == '-' ? c : '_').ToArray());

        /// <summary>A short id computed from the given parts (stable for the same input).</summary>
        public static string Id(params object[] parts)
        {
            using (var sha = System.Security.Cryptography.SHA1.Create())
            {
                var h = sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join("|", parts)));
                return BitConverter.ToString(h).Replace("-", "").Substring(0, 24).ToLowerInvariant();
            }
        }

        /// <summary>A new unique id for one received item.</summary>
        public static string NewId() => DateTime.Now.ToString("yyyyMMddHHmmss") + Interlocked.Increment(ref _seq).ToString("D6");
    }
}
