// Stand-in for the WeChat servers (stand-in code, not the project's): the official-account,
// open-platform and mini-program APIs of api.weixin.qq.com / file.api.weixin.qq.com and the
// enterprise WeChat APIs of qyapi.weixin.qq.com. Tokens, openids and ids are computed from what
// was sent; every message, menu, card, media file and mini-program step is kept under DIR/weixin/
// (enterprise WeChat: DIR/qyweixin/).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using QRCoder;

namespace LocalServers
{
    public static class Weixin
    {
        /// <summary>Issued token -> the appid (or corp) it was issued for.</summary>
        static readonly ConcurrentDictionary<string, string> Tokens = new ConcurrentDictionary<string, string>();
        /// <summary>The last menu set, the last code committed and the last audit, per account.</summary>
        static readonly ConcurrentDictionary<string, JToken> Menus = new ConcurrentDictionary<string, JToken>();
        static readonly ConcurrentDictionary<string, JToken> Commits = new ConcurrentDictionary<string, JToken>();
        static readonly ConcurrentDictionary<string, long> Audits = new ConcurrentDictionary<string, long>();
        static long _msgId = DateTimeOffset.Now.ToUnixTimeSeconds() * 1000;

        static StubResponse Ok(object extra = null)
        {
            var o = new JObject { ["errcode"] = 0, ["errmsg"] = "ok" };
            if (extra != null) o.Merge(JObject.FromObject(extra));
            return StubResponse.Json(o);
        }

        static StubResponse Err(int code, string msg) => StubResponse.Json(new { errcode = code, errmsg = msg });

        static string Issue(string kind, string owner, params object[] parts)
        {
            var token = kind + "_" + Store.Id(new object[] { owner, DateTime.Now.Ticks }.Concat(parts).ToArray());
            Tokens[token] = owner;
            return token;
        }

        /// <summary>The account a call acts for: the owner of its access token.</summary>
        static string Account(StubRequest req)
        {
            var t = req.QueryArgs["access_token"] ?? req.QueryArgs["component_access_token"] ?? req.QueryArgs["suite_access_token"];
            if (string.IsNullOrEmpty(t)) return null;
            // A token this stub never issued passes as its own account, and issued tokens never
            // expire despite the expires_in of 7200 sent with them; WeChat rejects an unknown or
            // expired access_token with errcode 40001.
            return Tokens.TryGetValue(t, out var owner) ? owner : t;
        }

        static string J(JToken o, string name) => (o as JObject)?[name]?.ToString();

        public static string OpenId(string appid, string code) => "o" + (Store.Id("openid", appid, code) + Store.Id("openid", code, appid)).Substring(0, 27);

        public static StubResponse Handle(StubRequest req)
        {
            var q = req.QueryArgs;
            var body = req.Json;
            var p = req.Path.TrimEnd('/');
            switch (p)
            {
                case "/cgi-bin/token":
                    if (string.IsNullOrEmpty(q["appid"]) || string.IsNullOrEmpty(q["secret"])) return Err(40013, "invalid appid");
                    // Any non-empty appid and secret get a token, since the secret is never
                    // checked against an account, unlike WeChat, which rejects a wrong secret.
                    return StubResponse.Json(new { access_token = Issue("AT", q["appid"], q["secret"]), expires_in = 7200 });
                case "/cgi-bin/component/api_component_token":
                    if (string.IsNullOrEmpty(J(body, "component_appid")) || string.IsNullOrEmpty(J(body, "component_verify_ticket")))
                        return Err(61004, "component_verify_ticket missing");
                    return StubResponse.Json(new { component_access_token = Issue("CAT", J(body, "component_appid")), expires_in = 7200 });
                case "/sns/oauth2/access_token":
                case "/sns/oauth2/component/access_token":
                    // The same code can be exchanged any number of times and always gives the same
                    // openid, because OpenId is computed from appid and code; WeChat accepts each
                    // OAuth code once.
                    if (string.IsNullOrEmpty(q["appid"]) || string.IsNullOrEmpty(q["code"])) return Err(40029, "invalid code");
                    return StubResponse.Json(new
                    {
                        access_token = Issue("WAT", q["appid"], q["code"]),
                        expires_in = 7200,
                        refresh_token = "RT_" + Store.Id(q["appid"], q["code"]),
                        openid = OpenId(q["appid"], q["code"]),
                        scope = "snsapi_base",
                    });
                case "/sns/oauth2/component/refresh_token":
                    if (string.IsNullOrEmpty(q["appid"]) || string.IsNullOrEmpty(q["refresh_token"])) return Err(40030, "invalid refresh_token");
                    return StubResponse.Json(new { access_token = Issue("WAT", q["appid"], q["refresh_token"]), expires_in = 7200, refresh_token = q["refresh_token"], openid = OpenId(q["appid"], q["refresh_token"]), scope = "snsapi_userinfo" });
                case "/cgi-bin/showqrcode":
                    {
                        // the image of a parameter QR code's ticket: the code of the url the ticket was issued with
                        if (string.IsNullOrEmpty(q["ticket"])) return Err(40001, "invalid ticket");
                        var png = new PngByteQRCode(new QRCodeGenerator().CreateQrCode("http://weixin.qq.com/q/" + q["ticket"], QRCodeGenerator.ECCLevel.M)).GetGraphic(4);
                        return StubResponse.Bytes(png, "image/png");
                    }
                case "/sns/jscode2session":
                    if (string.IsNullOrEmpty(q["appid"]) || string.IsNullOrEmpty(q["js_code"])) return Err(40029, "invalid code");
                    // As with OAuth codes, a js_code is accepted again and again here, and the
                    // session_key comes from the code alone, so one code always gives one key;
                    // WeChat accepts each js_code once.
                    return StubResponse.Json(new { openid = OpenId(q["appid"], q["js_code"]), session_key = Convert.ToBase64String(Encoding.ASCII.GetBytes(Store.Id("session", q["js_code"]).Substring(0, 16))) });
            }
            var account = Account(req);
            if (account == null) return Err(41001, "access_token missing");
            switch (p)
            {
                case "/sns/userinfo":
                case "/cgi-bin/user/info":
                    {
                        var openid = q["openid"];
                        if (string.IsNullOrEmpty(openid)) return Err(40003, "invalid openid");
                        // Every user shows as subscribed, with the openid as nickname and empty
                        // location and avatar, for both userinfo paths alike; WeChat returns the
                        // user's own profile.
                        return StubResponse.Json(new { subscribe = 1, openid, nickname = openid, sex = 0, language = "zh_CN", city = "", province = "", country = "", headimgurl = "", subscribe_time = DateTimeOffset.Now.ToUnixTimeSeconds(), privilege = new string[0] });
                    }
                case "/cgi-bin/component/api_create_preauthcode":
                    return StubResponse.Json(new { pre_auth_code = "preauthcode@@@" + Store.Id(account, DateTime.Now.Ticks), expires_in = 600 });
                case "/cgi-bin/component/api_query_auth":
                    {
                        var code = J(body, "authorization_code");
                        if (string.IsNullOrEmpty(code)) return Err(61010, "authorization_code missing");
                        var appid = "wx" + Store.Id("authorizer", code).Substring(0, 16);
                        return StubResponse.Json(new { authorization_info = new { authorizer_appid = appid, authorizer_access_token = Issue("AAT", appid), expires_in = 7200, authorizer_refresh_token = "refreshtoken@@@" + Store.Id("refresh", appid), func_info = new object[0] } });
                    }
                case "/cgi-bin/component/api_authorizer_token":
                    {
                        var appid = J(body, "authorizer_appid");
                        if (string.IsNullOrEmpty(appid) || string.IsNullOrEmpty(J(body, "authorizer_refresh_token"))) return Err(61003, "component is not authorized by this account");
                        return StubResponse.Json(new { authorizer_access_token = Issue("AAT", appid), expires_in = 7200, authorizer_refresh_token = J(body, "authorizer_refresh_token") });
                    }
                case "/cgi-bin/component/api_get_authorizer_info":
                    {
                        var appid = J(body, "authorizer_appid");
                        if (string.IsNullOrEmpty(appid)) return Err(61003, "component is not authorized by this account");
                        return StubResponse.Json(new
                        {
                            authorizer_info = new { nick_name = appid, head_img = "", service_type_info = new { id = 2 }, verify_type_info = new { id = 0 }, user_name = "gh_" + Store.Id("gh", appid).Substring(0, 12), principal_name = appid, alias = "", business_info = new { open_store = 0, open_scan = 0, open_pay = 0, open_card = 0, open_shake = 0 }, qrcode_url = "" },
                            authorization_info = new { authorizer_appid = appid, authorizer_refresh_token = "refreshtoken@@@" + Store.Id("refresh", appid), func_info = new object[0] },
                        });
                    }
                case "/cgi-bin/ticket/getticket":
                    return Ok(new { ticket = Store.Id("ticket", account, q["type"], DateTime.Now.Ticks), expires_in = 7200 });
                case "/cgi-bin/menu/create":
                    // Only the presence of a button field is checked; WeChat also rejects menus
                    // with too many buttons or bad button fields.
                    if (J(body, "button") == null) return Err(40016, "invalid button size");
                    Menus[account] = body;
                    Store.Keep("weixin", "menu", req, new { account, menu = body });
                    return Ok();
                case "/cgi-bin/menu/get":
                    return Menus.TryGetValue(account, out var menu) ? StubResponse.Json(new { menu }) : Err(46003, "menu no exist");
                case "/cgi-bin/menu/delete":
                    Menus.TryRemove(account, out _);
                    Store.Keep("weixin", "menu-delete", req, new { account });
                    return Ok();
                case "/cgi-bin/message/custom/send":
                case "/cgi-bin/message/subscribe/send":
                case "/cgi-bin/message/wxopen/template/uniform_send":
                    if (string.IsNullOrEmpty(J(body, "touser"))) return Err(40003, "invalid openid");
                    Store.Keep("weixin", "message", req, new { account, touser = J(body, "touser"), message = body });
                    return Ok();
                case "/cgi-bin/message/template/send":
                    {
                        if (string.IsNullOrEmpty(J(body, "touser"))) return Err(40003, "invalid openid");
                        // A template_id is only checked for being non-empty here; WeChat rejects a
                        // template the account does not own.
                        if (string.IsNullOrEmpty(J(body, "template_id"))) return Err(40037, "invalid template_id");
                        var msgid = System.Threading.Interlocked.Increment(ref _msgId);
                        Store.Keep("weixin", "template-message", req, new { account, touser = J(body, "touser"), template_id = J(body, "template_id"), msgid, message = body });
                        return Ok(new { msgid });
                    }
                case "/cgi-bin/message/mass/sendall":
                case "/cgi-bin/message/mass/send":
                case "/cgi-bin/message/mass/preview":
                    {
                        var msg_id = System.Threading.Interlocked.Increment(ref _msgId);
                        Store.Keep("weixin", "mass-message", req, new { account, msg_id, message = body });
                        return StubResponse.Json(new { errcode = 0, errmsg = "send job submission success", msg_id, msg_data_id = msg_id });
                    }
                case "/cgi-bin/qrcode/create":
                    {
                        var ticket = "gQ" + Store.Id("qrcode", account, body?.ToString());
                        Store.Keep("weixin", "qrcode", req, new { account, ticket, request = body });
                        return StubResponse.Json(new { ticket, expire_seconds = (int?)body?["expire_seconds"] ?? 0, url = "http://weixin.qq.com/q/" + ticket });
                    }
                case "/cgi-bin/media/upload":
                case "/cgi-bin/media/uploadimg":
                case "/cgi-bin/material/add_material":
                case "/cgi-bin/media/uploadnews":
                case "/cgi-bin/material/add_news":
                    return Media(req, account, p);
                case "/cgi-bin/media/get":
                case "/cgi-bin/material/get_material":
                    {
                        var id = q["media_id"] ?? J(body, "media_id");
                        var file = string.IsNullOrEmpty(id) ? null : Directory.GetFiles(Store.Dir("weixin/media"), id + ".*").FirstOrDefault();
                        if (file == null) return Err(40007, "invalid media_id");
                        return StubResponse.Bytes(File.ReadAllBytes(file), "application/octet-stream");
                    }
                case "/card/create":
                    {
                        var card = body?["card"];
                        if (card == null) return Err(40053, "invalid card");
                        var card_id = "p" + (Store.Id("card", account, card.ToString()) + Store.Id("card", card.ToString(), account)).Substring(0, 27);
                        Store.Keep("weixin", "card", req, new { account, card_id, card });
                        return Ok(new { card_id });
                    }
                case "/card/qrcode/create":
                    {
                        var ticket = "gQ" + Store.Id("cardqr", account, body?.ToString());
                        Store.Keep("weixin", "card-qrcode", req, new { account, ticket, request = body });
                        return Ok(new { ticket, expire_seconds = 1800, url = "http://weixin.qq.com/q/" + ticket, show_qrcode_url = "https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket=" + ticket });
                    }
                case "/card/code/decrypt":
                    // The encrypt_code is returned unchanged as the card code, where WeChat
                    // decrypts it to the real code.
                    if (string.IsNullOrEmpty(J(body, "encrypt_code"))) return Err(40056, "invalid serial code");
                    return Ok(new { code = J(body, "encrypt_code") });
                case "/card/membercard/activate":
                case "/card/membercard/updateuser":
                case "/card/update":
                case "/card/delete":
                case "/card/code/consume":
                case "/card/membercard/activateuserform/set":
                case "/card/paycell/set":
                    Store.Keep("weixin", "card-" + p.Substring(p.LastIndexOf('/') + 1), req, new { account, request = body });
                    if (p == "/card/membercard/updateuser")
                        return Ok(new { result_bonus = (int?)body?["bonus"] ?? 0, result_balance = (int?)body?["balance"] ?? 0, openid = OpenId(account, J(body, "code")) });
                    if (p == "/card/code/consume")
                        return Ok(new { card = new { card_id = J(body, "card_id") }, openid = OpenId(account, J(body, "code")) });
                    return Ok();
                case "/wxa/getwxacodeunlimit":
                case "/wxa/getwxacode":
                case "/wxa/get_qrcode":
                case "/cgi-bin/wxaapp/createwxaqrcode":
                    {
                        // The image is a plain QR code of page?scene for every one of these paths,
                        // while WeChat's getwxacode calls draw a mini-program code that only
                        // WeChat scans.
                        var text = (J(body, "page") ?? J(body, "path") ?? q["path"] ?? "") + "?" + (J(body, "scene") ?? "");
                        Store.Keep("weixin", "wxacode", req, new { account, text });
                        var png = new PngByteQRCode(new QRCodeGenerator().CreateQrCode(text, QRCodeGenerator.ECCLevel.M)).GetGraphic(4);
                        return StubResponse.Bytes(png, "image/png");
                    }
                case "/wxa/commit":
                    if (string.IsNullOrEmpty(J(body, "template_id"))) return Err(85064, "template not found");
                    Commits[account] = body;
                    Store.Keep("weixin", "wxa-commit", req, new { account, request = body });
                    return Ok();
                case "/wxa/get_page":
                    {
                        Commits.TryGetValue(account, out var commit);
                        JToken ext = null;
                        try { ext = JToken.Parse(J(commit, "ext_json") ?? "{}"); } catch { }
                        var pages = (ext?["pages"] as JArray) ?? new JArray();
                        return Ok(new { page_list = pages });
                    }
                case "/wxa/submit_audit":
                    {
                        if (!Commits.ContainsKey(account)) return Err(85009, "已经有正在审核的版本或没有上传代码");
                        var auditid = System.Threading.Interlocked.Increment(ref _msgId);
                        Audits[account] = auditid;
                        Store.Keep("weixin", "wxa-audit", req, new { account, auditid, request = body });
                        return Ok(new { auditid });
                    }
                case "/wxa/get_latest_auditstatus":
                    // Nobody reviews here: a submitted version stays under review (status 2).
                    return Audits.TryGetValue(account, out var aid) ? Ok(new { auditid = aid, status = 2, reason = "", ScreenShot = "" }) : Err(85058, "no audit");
                case "/wxa/undocodeaudit":
                    if (!Audits.TryRemove(account, out _)) return Err(87013, "no audit to undo");
                    Store.Keep("weixin", "wxa-undo-audit", req, new { account });
                    return Ok();
                case "/wxa/release":
                    // A version is released only after it passed review, which nobody does here.
                    Store.Keep("weixin", "wxa-release", req, new { account });
                    return Err(85052, "app is already released or not audited");
                case "/wxa/modify_domain":
                    Store.Keep("weixin", "wxa-domain", req, new { account, request = body });
                    return Ok(new { requestdomain = body?["requestdomain"] ?? new JArray(), wsrequestdomain = body?["wsrequestdomain"] ?? new JArray(), uploaddomain = body?["uploaddomain"] ?? new JArray(), downloaddomain = body?["downloaddomain"] ?? new JArray() });
                case "/wxa/gettemplatelist":
                    // The templates are the code drafts a developer uploads to the platform: none here.
                    return Ok(new { template_list = new JArray() });
                case "/wxa/get_category":
                case "/cgi-bin/wxopen/getcategory":
                    return Ok(new { category_list = new JArray(), categories = new JArray() });
                default:
                    Store.Keep("weixin", "call", req, new { account, request = body });
                    return Ok();
            }
        }

        /// <summary>Uploads: the file part is kept as DIR/weixin/media/&lt;media_id&gt;.&lt;ext&gt;.</summary>
        static StubResponse Media(StubRequest req, string account, string p)
        {
            var part = Multipart.FirstFile(req);
            var isNews = p.EndsWith("news");
            if (part == null && !isNews) return Err(41005, "media data missing");
            var id = Store.Id("media", account, DateTime.Now.Ticks, part?.FileName);
            var ext = Path.GetExtension(part?.FileName ?? "");
            if (string.IsNullOrEmpty(ext)) ext = isNews ? ".json" : ".bin";
            File.WriteAllBytes(Path.Combine(Store.Dir("weixin/media"), id + ext), part?.Data ?? req.Body);
            var url = "http://mmbiz.qpic.cn/mmbiz/" + id + ext;
            Store.Keep("weixin", "media", req, new { account, media_id = id, file = part?.FileName, size = (part?.Data ?? req.Body).Length, type = req.QueryArgs["type"] });
            if (p.EndsWith("uploadimg")) return Ok(new { url });
            if (p == "/cgi-bin/media/upload" || isNews) return Ok(new { type = req.QueryArgs["type"] ?? "news", media_id = id, created_at = DateTimeOffset.Now.ToUnixTimeSeconds() });
            return Ok(new { media_id = id, url });
        }

        /// <summary>Enterprise WeChat (qyapi.weixin.qq.com): third-party suite calls.</summary>
        public static StubResponse HandleQy(StubRequest req)
        {
            var q = req.QueryArgs;
            var body = req.Json;
            var p = req.Path.TrimEnd('/');
            if (p == "/cgi-bin/service/get_suite_token")
            {
                if (string.IsNullOrEmpty(J(body, "suite_id")) || string.IsNullOrEmpty(J(body, "suite_ticket"))) return Err(40085, "invalid suite_ticket");
                return Ok(new { suite_access_token = Issue("SAT", J(body, "suite_id")), expires_in = 7200 });
            }
            if (p == "/cgi-bin/gettoken")
            {
                if (string.IsNullOrEmpty(q["corpid"]) || string.IsNullOrEmpty(q["corpsecret"])) return Err(40013, "invalid corpid");
                return Ok(new { access_token = Issue("QAT", q["corpid"]), expires_in = 7200 });
            }
            var account = Account(req);
            if (account == null) return Err(41001, "access_token missing");
            switch (p)
            {
                case "/cgi-bin/service/miniprogram/jscode2session":
                    {
                        var code = q["js_code"];
                        if (string.IsNullOrEmpty(code)) return Err(40029, "invalid code");
                        return Ok(new { corpid = "ww" + Store.Id("corp", code).Substring(0, 16), userid = "u" + Store.Id("user", code).Substring(0, 12), session_key = Store.Id("qsession", code) });
                    }
                case "/cgi-bin/service/get_permanent_code":
                    {
                        var code = J(body, "auth_code");
                        if (string.IsNullOrEmpty(code)) return Err(40029, "invalid code");
                        var corpid = "ww" + Store.Id("corp", code).Substring(0, 16);
                        Store.Keep("qyweixin", "authorize", req, new { corpid });
                        return Ok(new
                        {
                            access_token = Issue("QAT", corpid),
                            expires_in = 7200,
                            permanent_code = "PC_" + Store.Id("permanent", corpid),
                            auth_corp_info = new { corpid, corp_name = corpid },
                            auth_info = new { agent = new[] { new { agentid = "1", name = account } } },
                            auth_user_info = new { userid = "u" + Store.Id("user", code).Substring(0, 12), name = "", avatar = "" },
                        });
                    }
                case "/cgi-bin/service/get_corp_token":
                    if (string.IsNullOrEmpty(J(body, "auth_corpid")) || string.IsNullOrEmpty(J(body, "permanent_code"))) return Err(40084, "invalid permanent_code");
                    return Ok(new { access_token = Issue("QAT", J(body, "auth_corpid")), expires_in = 7200 });
                case "/cgi-bin/user/convert_to_openid":
                    if (string.IsNullOrEmpty(J(body, "userid"))) return Err(60111, "invalid userid");
                    return Ok(new { openid = OpenId(account, J(body, "userid")) });
                case "/cgi-bin/externalcontact/list":
                    // Nobody has added the member as a contact here.
                    return Ok(new { external_userid = new string[0] });
                case "/cgi-bin/externalcontact/get":
                    // Every lookup fails as not an external contact; WeChat returns the contact's
                    // details for a known external_userid.
                    return Err(84061, "not external contact");
                default:
                    Store.Keep("qyweixin", "call", req, new { account, request = body });
                    return Ok();
            }
        }
    }

    /// <summary>The first file part of a multipart/form-data body.</summary>
    public class Multipart
    {
        public string FileName;
        public byte[] Data;

        public static Multipart FirstFile(StubRequest req)
        {
            var ct = req.Header("Content-Type") ?? "";
            int b = ct.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0) return null;
            var boundary = Encoding.ASCII.GetBytes("--" + ct.Substring(b + 9).Trim('"', ' '));
            var body = req.Body;
            int start = IndexOf(body, boundary, 0);
            while (start >= 0)
            {
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headEnd < 0) return null;
                var head = Encoding.UTF8.GetString(body, start, headEnd - start);
                int next = IndexOf(body, boundary, headEnd);
                if (next < 0) return null;
                int fn = head.IndexOf("filename=\"", StringComparison.OrdinalIgnoreCase);
                if (fn >= 0)
                {
                    var name = head.Substring(fn + 10);
                    name = name.Substring(0, name.IndexOf('"'));
                    int dataStart = headEnd + 4, dataEnd = next - 2;
                    var data = new byte[Math.Max(0, dataEnd - dataStart)];
                    Array.Copy(body, dataStart, data, 0, data.Length);
                    return new Multipart { FileName = name, Data = data };
                }
                start = next;
            }
            return null;
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
