// Stand-in servers for the outside services the API calls (stand-in code, not the project's).
// Usage: mono LocalServers.exe PORT CERT.pfx [API_WEB_CONFIG]
//   PORT          the local proxy / server port (scripts/stubs.sh: 18080)
//   CERT.pfx      the certificate (with key, empty password) it shows for every HTTPS host
//   API_WEB_CONFIG the API's Web.config, read for the server database (SMS gateway, management center)
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace LocalServers
{
    public static partial class Program
    {
        static readonly Dictionary<string, Func<StubRequest, StubResponse>> Hosts = new Dictionary<string, Func<StubRequest, StubResponse>>(StringComparer.OrdinalIgnoreCase)
        {
            ["api.weixin.qq.com"] = Weixin.Handle,
            ["file.api.weixin.qq.com"] = Weixin.Handle,
            ["qyapi.weixin.qq.com"] = Weixin.HandleQy,
            ["api.mch.weixin.qq.com"] = Payments.HandleWxPay,
            ["api.feieyun.cn"] = Printers.Feie,
            ["open.xpyun.net"] = Printers.XPYun,
            ["iot-device.trenditiot.com"] = Printers.Trendit,
            ["openapi.sunmi.com"] = Printers.Sunmi,
            ["speaker.17laimai.cn"] = Printers.HK504,
            ["openapi.tuyacn.com"] = Others.Tuya,
            ["openapi.alipay.com"] = Payments.HandleAlipay,
            ["bjapi.push.jiguang.cn"] = Others.JPush,
            ["api.jpush.cn"] = Others.JPush,
            ["oapi.dingtalk.com"] = Others.DingTalk,
            ["eco.taobao.com"] = Others.DingTalk,
            ["apis.map.qq.com"] = Others.Map,
            ["wuliu.market.alicloudapi.com"] = Others.AliMarket,
            ["barcode14.market.alicloudapi.com"] = Others.AliMarket,
            // the public address of the OSS bucket Web.config names (Bucket), where the mini program templates are read
            ["images.template-store.example"] = req => Others.Oss(req, "luck-local.oss-cn-hangzhou.aliyuncs.com"),
        };

        /// <summary>Direct calls to this machine, by the first segment of the path.</summary>
        static readonly Dictionary<string, Func<StubRequest, StubResponse>> Local = new Dictionary<string, Func<StubRequest, StubResponse>>(StringComparer.OrdinalIgnoreCase)
        {
            ["luckpay"] = Payments.HandleLuckPay,
            ["couponsync"] = Others.Couponsync,
            ["_stubs"] = Control,
        };

        public static string ApiWebConfig;

        /// <summary>Stand-ins built on the project's own classes (ManageCenter.cs) add their routes here.</summary>
        static partial void RegisterProjectServices();

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: LocalServers.exe PORT CERT.pfx [API_WEB_CONFIG]");
                return 2;
            }
            ApiWebConfig = args.Length > 2 ? System.IO.Path.GetFullPath(args[2]) : null;
            if (ApiWebConfig != null && System.IO.File.Exists(ApiWebConfig)
                && !string.Equals(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, ApiWebConfig, StringComparison.Ordinal))
            {
                // Run again as the API runs: its folder, its bin/ and its Web.config, so the project's
                // classes read the same settings and Configs/ files; this program's own libraries
                // come from its folder.
                var setup = new AppDomainSetup { ApplicationBase = System.IO.Path.GetDirectoryName(ApiWebConfig), PrivateBinPath = "bin", ConfigurationFile = ApiWebConfig };
                var domain = AppDomain.CreateDomain("LocalServers", null, setup);
                domain.SetData("LocalServersDir", AppDomain.CurrentDomain.BaseDirectory);
                return domain.ExecuteAssembly(typeof(Program).Assembly.Location, args);
            }
            if (AppDomain.CurrentDomain.GetData("LocalServersDir") is string own)
            {
                AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                {
                    var file = System.IO.Path.Combine(own, new System.Reflection.AssemblyName(e.Name).Name + ".dll");
                    return System.IO.File.Exists(file) ? System.Reflection.Assembly.LoadFrom(file) : null;
                };
            }
            var cert = new X509Certificate2(args[1], "", X509KeyStorageFlags.Exportable);
            RegisterProjectServices();
            new ProxyServer(int.Parse(args[0]), cert, Route).Start();
            SmsGateway.Start();
            Console.WriteLine(DateTime.Now.ToString("s") + " stand-ins listening on 127.0.0.1:" + args[0] + ", keeping what they are sent under " + Store.Root);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public static StubResponse Route(StubRequest req)
        {
            var host = req.Host;
            int colon = host.LastIndexOf(':');
            if (colon > 0 && host.IndexOf(']') < colon) host = host.Substring(0, colon);
            if (Hosts.TryGetValue(host, out var h)) return h(req);
            if (host.EndsWith(".aliyuncs.com", StringComparison.OrdinalIgnoreCase)) return Others.Oss(req, host);
            if (host == "127.0.0.1" || host == "localhost")
            {
                var path = req.Path.TrimStart('/');
                int slash = path.IndexOf('/');
                var first = slash < 0 ? path : path.Substring(0, slash);
                if (Local.TryGetValue(first, out var l))
                {
                    req.Path = slash < 0 ? "/" : path.Substring(slash);
                    return l(req);
                }
                // A call readdressed to this machine that names its real host in the Host header.
                var named = req.Header("Host");
                if (!string.IsNullOrEmpty(named) && !named.StartsWith("127.0.0.1") && !named.StartsWith("localhost"))
                {
                    req.Host = named;
                    return Route(req);
                }
            }
            Store.Keep("unknown", "call", req, null);
            return StubResponse.NotFound("no stand-in for " + req.Method + " " + req.Url);
        }

        /// <summary>
        /// /_stubs/ping answers "pong"; /_stubs/pay/paid marks a payment paid (what a payer would do):
        /// JSON or query with out_trade_no (or terminal_trace).
        /// </summary>
        static StubResponse Control(StubRequest req)
        {
            if (req.Path == "/ping") return StubResponse.Text("pong", "text/plain");
            if (req.Path == "/pay/paid") return Payments.MarkPaid(req);
            return StubResponse.NotFound("unknown control " + req.Path);
        }
    }
}
