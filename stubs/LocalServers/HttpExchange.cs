// Stand-in servers: the HTTP/1.x messages they read and write (stand-in code, not the project's).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace LocalServers
{
    /// <summary>One request as a stand-in received it.</summary>
    public class StubRequest
    {
        public string Method;
        public string Host;
        public string Path;
        public string Query = "";
        public string Version = "HTTP/1.1";
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];
        public bool Tls;

        public string Url => (Tls ? "https://" : "http://") + Host + Path + (Query.Length > 0 ? "?" + Query : "");

        public NameValueCollection QueryArgs => HttpUtility.ParseQueryString(Query);

        public string Arg(string name) => QueryArgs[name] ?? Form[name];

        public string Header(string name) => Headers.TryGetValue(name, out var v) ? v : null;

        public string BodyText
        {
            get
            {
                var ct = Header("Content-Type") ?? "";
                var enc = Encoding.UTF8;
                if (ct.IndexOf("charset=gbk", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // The project labels its JSON GBK but writes UTF-8: keep UTF-8 when it decodes cleanly.
                    var s = Encoding.UTF8.GetString(Body);
                    if (s.IndexOf('\uFFFD') < 0) return s;
                    enc = Encoding.GetEncoding("GBK");
                }
                return enc.GetString(Body);
            }
        }

        NameValueCollection _form;
        /// <summary>The body read as a form (the project writes form values without URL encoding).</summary>
        public NameValueCollection Form
        {
            get
            {
                if (_form != null) return _form;
                _form = new NameValueCollection();
                var ct = Header("Content-Type") ?? "";
                if (ct.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (var pair in BodyText.Split('&'))
                    {
                        if (pair.Length == 0) continue;
                        int eq = pair.IndexOf('=');
                        var k = eq < 0 ? pair : pair.Substring(0, eq);
                        var v = eq < 0 ? "" : pair.Substring(eq + 1);
                        _form[k] = HttpUtility.UrlDecode(v, ct.IndexOf("charset=gbk", StringComparison.OrdinalIgnoreCase) >= 0 ? Encoding.GetEncoding("GBK") : Encoding.UTF8);
                    }
                }
                return _form;
            }
        }

        /// <summary>The body as JSON, or null when it is not JSON.</summary>
        public JToken Json
        {
            get
            {
                var t = BodyText.Trim();
                if (!(t.StartsWith("{") || t.StartsWith("["))) return null;
                try { return JToken.Parse(t); } catch { return null; }
            }
        }

        /// <summary>Reads one request; null at the end of the stream.</summary>
        public static StubRequest Read(Stream s)
        {
            var line = ReadLine(s);
            while (line != null && line.Length == 0) line = ReadLine(s);
            if (line == null) return null;
            var parts = line.Split(' ');
            if (parts.Length < 3) throw new InvalidDataException("bad request line: " + line);
            // The method is upper-cased, so a lower-case method is taken as its upper-case form,
            // whereas HTTP methods are case-sensitive.
            var req = new StubRequest { Method = parts[0].ToUpperInvariant(), Version = parts[2] };
            string h;
            while (!string.IsNullOrEmpty(h = ReadLine(s)))
            {
                int c = h.IndexOf(':');
                // A repeated header name keeps only its last value here, whereas HTTP/1.1 lets
                // repeated fields be combined into one comma-separated list.
                if (c > 0) req.Headers[h.Substring(0, c).Trim()] = h.Substring(c + 1).Trim();
            }
            var target = parts[1];
            if (req.Method == "CONNECT")
            {
                req.Host = target;
                req.Path = "";
                return req;
            }
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var u = new Uri(target);
                req.Host = u.IsDefaultPort ? u.Host : u.Host + ":" + u.Port;
                target = u.PathAndQuery;
            }
            else
            {
                req.Host = req.Header("Host") ?? "";
            }
            int q = target.IndexOf('?');
            req.Path = q < 0 ? target : target.Substring(0, q);
            req.Query = q < 0 ? "" : target.Substring(q + 1);
            if (string.Equals(req.Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
            {
                var cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                s.Write(cont, 0, cont.Length);
                s.Flush();
            }
            if (string.Equals(req.Header("Transfer-Encoding"), "chunked", StringComparison.OrdinalIgnoreCase))
            {
                var ms = new MemoryStream();
                while (true)
                {
                    var size = Convert.ToInt32(ReadLine(s).Split(';')[0].Trim(), 16);
                    // Trailer fields after the last chunk are read and dropped rather than added
                    // to Headers.
                    if (size == 0) { while (!string.IsNullOrEmpty(ReadLine(s))) { } break; }
                    ms.Write(ReadExactly(s, size), 0, size);
                    ReadLine(s);
                }
                req.Body = ms.ToArray();
            }
            else if (int.TryParse(req.Header("Content-Length"), out var len) && len > 0)
            {
                req.Body = ReadExactly(s, len);
            }
            return req;
        }

        static byte[] ReadExactly(Stream s, int n)
        {
            var buf = new byte[n];
            int off = 0;
            while (off < n)
            {
                int r = s.Read(buf, off, n - off);
                if (r <= 0) throw new EndOfStreamException();
                off += r;
            }
            return buf;
        }

        static string ReadLine(Stream s)
        {
            var sb = new List<byte>();
            int b;
            while ((b = s.ReadByte()) >= 0)
            {
                if (b == '\n') break;
                if (b != '\r') sb.Add((byte)b);
            }
            if (b < 0 && sb.Count == 0) return null;
            // Request and header lines are decoded as UTF-8, and a carriage return anywhere in a
            // line is dropped, not only the one that ends it.
            return Encoding.UTF8.GetString(sb.ToArray());
        }
    }

    /// <summary>The answer a stand-in gives.</summary>
    public class StubResponse
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=utf-8";
        public byte[] Body = new byte[0];

        public static StubResponse Json(object o) => Text(o is string s ? s : JToken.FromObject(o).ToString(Newtonsoft.Json.Formatting.None));

        public static StubResponse Text(string text, string contentType = "application/json; charset=utf-8", int status = 200)
            => new StubResponse { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };

        public static StubResponse Bytes(byte[] body, string contentType) => new StubResponse { Body = body, ContentType = contentType };

        public static StubResponse NotFound(string why) => Text(why, "text/plain; charset=utf-8", 404);

        public void Write(Stream s, bool keepAlive)
        {
            var head = new StringBuilder();
            // Only 200 and 404 get their standard reason phrases; any other status, 204 or 401
            // among them, is sent with the phrase Error.
            head.Append("HTTP/1.1 ").Append(Status).Append(' ').Append(Status == 200 ? "OK" : Status == 404 ? "Not Found" : "Error").Append("\r\n");
            head.Append("Content-Type: ").Append(ContentType).Append("\r\n");
            head.Append("Content-Length: ").Append(Body.Length).Append("\r\n");
            head.Append("Connection: ").Append(keepAlive ? "keep-alive" : "close").Append("\r\n\r\n");
            var h = Encoding.ASCII.GetBytes(head.ToString());
            s.Write(h, 0, h.Length);
            s.Write(Body, 0, Body.Length);
            s.Flush();
        }
    }
}
