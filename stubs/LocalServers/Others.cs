// Stand-ins for the other outside services (stand-in code, not the project's): Tuya IoT
// (openapi.tuyacn.com), Aliyun OSS (*.aliyuncs.com), JPush (bjapi.push.jiguang.cn), DingTalk
// (oapi.dingtalk.com, eco.taobao.com), the Couponsync callback (LuckCouponsyncUrl) and the map
// geocoder (apis.map.qq.com). What each is sent is kept under DIR/<service>/; OSS objects are
// kept as files under DIR/oss/<bucket>/<key>.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace LocalServers
{
    public static class Others
    {
        static long Now() => DateTimeOffset.Now.ToUnixTimeMilliseconds();

        /// <summary>Tuya devices as the commands sent to them left them: device id -> code -> value.</summary>
        static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, JToken>> Devices = new ConcurrentDictionary<string, ConcurrentDictionary<string, JToken>>();
        static readonly ConcurrentDictionary<string, string> TuyaTokens = new ConcurrentDictionary<string, string>();

        static StubResponse TuyaAnswer(object result) => StubResponse.Json(new { success = true, code = 0, msg = "", t = Now(), result });
        static StubResponse TuyaError(int code, string msg) => StubResponse.Json(new { success = false, code, msg, t = Now() });

        public static StubResponse Tuya(StubRequest req)
        {
            var clientId = req.Header("client_id");
            // Only the presence of client_id, sign and t is checked; the sign itself is never
            // verified, whereas Tuya's cloud API checks it as an HMAC-SHA256 signature.
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(req.Header("sign")) || string.IsNullOrEmpty(req.Header("t")))
                return TuyaError(1004, "sign invalid");
            var p = req.Path;
            if (p == "/v1.0/token" || p.StartsWith("/v1.0/token/"))
            {
                var access = Store.Id("tuya-access", clientId, Now());
                // Tokens stay valid for the life of the process and never expire, although the
                // answer gives expire_time 7200.
                TuyaTokens[access] = clientId;
                return TuyaAnswer(new { uid = "bay" + Store.Id("tuya-uid", clientId).Substring(0, 16), access_token = access, refresh_token = Store.Id("tuya-refresh", access), expire_time = 7200, expire = 7200 });
            }
            var token = req.Header("access_token");
            if (string.IsNullOrEmpty(token)) return TuyaError(1010, "token invalid");
            if (!TuyaTokens.ContainsKey(token)) return TuyaError(1010, "token invalid");
            var parts = p.Split('/');
            if (parts.Length < 4 || parts[2] != "devices") { Store.Keep("tuya", "call", req, null); return TuyaError(1108, "uri path invalid"); }
            var id = parts[3];
            var state = Devices.GetOrAdd(id, _ => new ConcurrentDictionary<string, JToken>());
            JArray Status() => new JArray(state.Select(kv => new JObject { ["code"] = kv.Key, ["value"] = kv.Value }));
            if (parts.Length == 4)
                return TuyaAnswer(new { id, name = id, uid = "", local_key = Store.Id("tuya-key", id).Substring(0, 16), category = "", product_id = "", product_name = "", sub = false, uuid = id, owner_id = "", online = true, status = Status(), active_time = 0, biz_type = 0, icon = "", ip = "127.0.0.1" });
            if (parts[4] == "status") return TuyaAnswer(Status());
            if (parts[4] == "commands" && req.Method == "POST")
            {
                var commands = req.Json?["commands"] as JArray;
                if (commands == null || commands.Count == 0) return TuyaError(1109, "param is illegal");
                foreach (var c in commands) state[(string)c["code"]] = c["value"];
                Store.Keep("tuya", "commands", req, new { device = id, commands, status = Status() });
                return TuyaAnswer(true);
            }
            Store.Keep("tuya", "call", req, null);
            return TuyaError(1108, "uri path invalid");
        }

        /// <summary>Aliyun OSS REST: objects by bucket (virtual host or first path segment) and key.</summary>
        public static StubResponse Oss(StubRequest req, string host)
        {
            string bucket, key;
            var region = host.IndexOf(".oss-", StringComparison.OrdinalIgnoreCase);
            if (region > 0)
            {
                bucket = host.Substring(0, region);
                key = Uri.UnescapeDataString(req.Path.TrimStart('/'));
            }
            else
            {
                var path = req.Path.TrimStart('/');
                int slash = path.IndexOf('/');
                bucket = slash < 0 ? path : path.Substring(0, slash);
                key = slash < 0 ? "" : Uri.UnescapeDataString(path.Substring(slash + 1));
            }
            if (string.IsNullOrEmpty(bucket) || bucket.Contains("..") || key.Contains(".."))
                return OssError(400, "InvalidBucketName", "bucket name is invalid");
            // Only the presence of an Authorization header is checked, and GET needs none at all;
            // OSS verifies the request signature and serves anonymous reads only where the bucket
            // allows them.
            if (req.Method != "GET" && string.IsNullOrEmpty(req.Header("Authorization")))
                return OssError(403, "AccessDenied", "anonymous access is forbidden for this operation");
            var root = Store.Dir("oss/" + bucket);
            var file = Path.Combine(root, key);
            if (key.Length == 0)
            {
                if (req.QueryArgs.AllKeys.Contains("acl") || req.Query == "acl")
                    return StubResponse.Text("<?xml version=\"1.0\" encoding=\"UTF-8\"?><AccessControlPolicy><Owner><ID>" + bucket + "</ID><DisplayName>" + bucket + "</DisplayName></Owner><AccessControlList><Grant>public-read</Grant></AccessControlList></AccessControlPolicy>", "application/xml");
                var prefix = req.QueryArgs["prefix"] ?? "";
                var keys = Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                    .Select(f => f.Substring(root.Length + 1).Replace('\\', '/'))
                    .Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).OrderBy(k => k, StringComparer.Ordinal).ToList();
                // Listing ignores marker, max-keys and delimiter and returns every matching key in
                // one page with IsTruncated false, whereas OSS pages its results.
                var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><ListBucketResult><Name>" + bucket + "</Name><Prefix>" + SecurityElement.Escape(prefix) + "</Prefix><Marker></Marker><MaxKeys>1000</MaxKeys><Delimiter></Delimiter><IsTruncated>false</IsTruncated>");
                foreach (var k in keys)
                {
                    var fi = new FileInfo(Path.Combine(root, k));
                    xml.Append("<Contents><Key>" + SecurityElement.Escape(k) + "</Key><LastModified>" + fi.LastWriteTimeUtc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + "</LastModified><ETag>\"" + Md5(File.ReadAllBytes(fi.FullName)) + "\"</ETag><Type>Normal</Type><Size>" + fi.Length + "</Size><StorageClass>Standard</StorageClass></Contents>");
                }
                xml.Append("</ListBucketResult>");
                return StubResponse.Text(xml.ToString(), "application/xml");
            }
            switch (req.Method)
            {
                case "PUT":
                case "POST":
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllBytes(file, req.Body);
                    Store.Keep("oss", "put", null, new { bucket, key, size = req.Body.Length, file, contentType = req.Header("Content-Type") });
                    // The upload answer carries no ETag header, which OSS returns for an uploaded
                    // object.
                    return new StubResponse { ContentType = "application/xml", Body = new byte[0] };
                case "DELETE":
                    if (File.Exists(file)) File.Delete(file);
                    Store.Keep("oss", "delete", null, new { bucket, key });
                    return new StubResponse { Status = 204, ContentType = "application/xml" };
                case "GET":
                case "HEAD":
                    if (!File.Exists(file)) return OssError(404, "NoSuchKey", "The specified key does not exist.");
                    // HEAD answers with Content-Length 0 and every object comes back as
                    // application/octet-stream, whereas OSS reports the object's size and its
                    // stored Content-Type.
                    return StubResponse.Bytes(req.Method == "HEAD" ? new byte[0] : File.ReadAllBytes(file), "application/octet-stream");
                default:
                    return OssError(405, "MethodNotAllowed", req.Method);
            }
        }

        static StubResponse OssError(int status, string code, string message)
            => StubResponse.Text("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>" + code + "</Code><Message>" + SecurityElement.Escape(message) + "</Message><RequestId>" + Store.NewId() + "</RequestId></Error>", "application/xml", status);

        static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "");
        }

        /// <summary>JPush: POST /v3/push with Basic authorization.</summary>
        public static StubResponse JPush(StubRequest req)
        {
            // Any Basic credentials pass here; JPush checks them against the app key and master
            // secret.
            if (!(req.Header("Authorization") ?? "").StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return StubResponse.Text("{\"error\":{\"code\":1004,\"message\":\"Authen failed\"}}", "application/json", 401);
            var body = req.Json;
            if (body?["platform"] == null || body["audience"] == null)
                return StubResponse.Text("{\"error\":{\"code\":1003,\"message\":\"Missing parameter!\"}}", "application/json", 400);
            var msg_id = Store.NewId();
            Store.Keep("jpush", "push", req, new { msg_id, audience = body["audience"], notification = body["notification"], message = body["message"] });
            return StubResponse.Json(new { sendno = (string)body["options"]?["sendno"] ?? "0", msg_id });
        }

        /// <summary>DingTalk: the token call and the corp message sent through the taobao router.</summary>
        public static StubResponse DingTalk(StubRequest req)
        {
            var q = req.QueryArgs;
            if (req.Path == "/gettoken")
            {
                // The corpsecret is not checked against anything, so any non-empty corpid and
                // corpsecret get a token.
                if (string.IsNullOrEmpty(q["corpid"]) || string.IsNullOrEmpty(q["corpsecret"])) return StubResponse.Json(new { errcode = 40089, errmsg = "不合法的corpid或corpsecret" });
                return StubResponse.Json(new { errcode = 0, errmsg = "ok", access_token = Store.Id("dingtalk", q["corpid"], Now()), expires_in = 7200 });
            }
            if (req.Path == "/router/rest")
            {
                if (string.IsNullOrEmpty(q["session"]))
                    return StubResponse.Json(new { error_response = new { code = 27, msg = "Invalid session", sub_msg = "session missing" } });
                var task = Now();
                Store.Keep("dingtalk", "message", req, new { method = q["method"], userid_list = q["userid_list"], msgtype = q["msgtype"], msgcontent = q["msgcontent"], task_id = task });
                return StubResponse.Json(new { result = new { ding_open_errcode = 0, task_id = task, success = true } });
            }
            Store.Keep("dingtalk", "call", req, null);
            return StubResponse.Json(new { errcode = 404, errmsg = "unknown api" });
        }

        /// <summary>The coupon write-off callback: JSON POST signed with MD5(body + timestamp + ak).</summary>
        public static StubResponse Couponsync(StubRequest req)
        {
            string ak = req.Header("ak"), ts = req.Header("timestamp"), sign = req.Header("sign");
            var body = req.BodyText;
            if (string.IsNullOrEmpty(ak) || string.IsNullOrEmpty(ts) || string.IsNullOrEmpty(sign))
                return StubResponse.Json(new { status = 0, msg = "缺少签名参数" });
            if (!string.Equals(Md5(Encoding.UTF8.GetBytes(body + ts + ak)), sign, StringComparison.OrdinalIgnoreCase))
                return StubResponse.Json(new { status = 0, msg = "签名错误" });
            var o = req.Json;
            if (string.IsNullOrEmpty((string)o?["coupon_no"])) return StubResponse.Json(new { status = 0, msg = "券码为空" });
            Store.Keep("couponsync", "write-off", req, o);
            return StubResponse.Json(new { status = 1, msg = "ok" });
        }

        /// <summary>Map geocoder: this machine holds no map data, so addresses find nothing and points get no address.</summary>
        /// <summary>
        /// Aliyun's API market (express tracking and carriers at wuliu, goods barcodes at barcode14):
        /// an AppCode is required; with no tracking or goods data here, every lookup finds nothing.
        /// </summary>
        public static StubResponse AliMarket(StubRequest req)
        {
            Store.Keep("alimarket", "lookup", req, null);
            if (string.IsNullOrEmpty(req.Header("Authorization"))) return StubResponse.Text("Invalid AppCode", "text/plain", 401);
            if (req.Host.StartsWith("barcode14.", StringComparison.OrdinalIgnoreCase))
                return StubResponse.Json(new { showapi_res_code = 0, showapi_res_error = "", showapi_res_body = new { flag = false, remark = "未查到条码信息" } });
            return StubResponse.Json(new { status = "205", msg = "没有信息" });
        }

        public static StubResponse Map(StubRequest req)
        {
            var q = req.QueryArgs;
            if (string.IsNullOrEmpty(q["key"])) return StubResponse.Json(new { status = 311, message = "key格式错误" });
            var location = q["location"];
            if (!string.IsNullOrEmpty(location))
            {
                var ll = location.Split(',');
                if (ll.Length != 2 || !double.TryParse(ll[0], out var lat) || !double.TryParse(ll[1], out var lng))
                    return StubResponse.Json(new { status = 310, message = "请求参数信息有误" });
                // Reverse geocoding echoes the point back with an empty address and empty
                // components, where the map service fills them in.
                return StubResponse.Json(new { status = 0, message = "query ok", result = new { location = new { lat, lng }, address = "", address_component = new { nation = "", province = "", city = "", district = "", street = "", street_number = "" } } });
            }
            if (!string.IsNullOrEmpty(q["address"])) return StubResponse.Json(new { status = 347, message = "查询无结果" });
            return StubResponse.Json(new { status = 310, message = "请求参数信息有误" });
        }
    }
}
