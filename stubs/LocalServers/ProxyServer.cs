// Stand-in servers: one local HTTP proxy in front of them (stand-in code, not the project's).
// The API reaches the outside hosts it names (api.weixin.qq.com, api.feieyun.cn, ...) through
// Web.config's system.net/defaultProxy pointing here: plain HTTP comes as absolute-URI requests,
// HTTPS as CONNECT, which this proxy answers itself with a certificate of the local stand-in CA.
// Settings that hold a URL (WelrelixManageCenterAPIUrl, LuckPaymentUrl, ...) point here directly.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace LocalServers
{
    public class ProxyServer
    {
        readonly TcpListener _listener;
        readonly X509Certificate2 _cert;
        readonly Func<StubRequest, StubResponse> _route;

        public ProxyServer(int port, X509Certificate2 cert, Func<StubRequest, StubResponse> route)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _cert = cert;
            _route = route;
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream s = client.GetStream();
                    var first = StubRequest.Read(s);
                    if (first == null) return;
                    if (first.Method == "CONNECT")
                    {
                        var ok = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                        s.Write(ok, 0, ok.Length);
                        s.Flush();
                        var host = first.Host;
                        if (host.EndsWith(":443")) host = host.Substring(0, host.Length - 4);
                        var ssl = new SslStream(s, false);
                        ssl.AuthenticateAsServer(_cert, false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                        Loop(ssl, null, host);
                    }
                    else
                    {
                        Loop(s, first, null);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
                {
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(DateTime.Now.ToString("s") + " " + ex);
                }
            }
        }

        void Loop(Stream s, StubRequest req, string tlsHost)
        {
            while (true)
            {
                if (req == null) req = StubRequest.Read(s);
                if (req == null) return;
                if (tlsHost != null) { req.Host = tlsHost; req.Tls = true; }
                StubResponse resp;
                try
                {
                    resp = _route(req);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(DateTime.Now.ToString("s") + " " + req.Method + " " + req.Url + ": " + ex);
                    resp = StubResponse.Text(ex.Message, "text/plain; charset=utf-8", 500);
                }
                // Only an HTTP/1.1 request can keep the connection open here, and only when
                // neither Connection nor Proxy-Connection says close; an HTTP/1.0 client asking
                // for Connection: keep-alive is closed after one answer, where a real proxy may
                // keep it open.
                var keep = req.Version == "HTTP/1.1" && !string.Equals(req.Header("Connection") ?? req.Header("Proxy-Connection"), "close", StringComparison.OrdinalIgnoreCase);
                resp.Write(s, keep);
                if (!keep) return;
                req = null;
            }
        }
    }
}
