// Stand-ins for the cloud printers and the cloud speaker (stand-in code, not the project's):
// Feie (api.feieyun.cn), XPYun (open.xpyun.net), Trendit (iot-device.trenditiot.com),
// Sunmi (openapi.sunmi.com) and the HK504 speaker (speaker.17laimai.cn).
// Each ticket, voice message and printer binding is kept under DIR/<printer>/.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace LocalServers
{
    public static class Printers
    {
        /// <summary>Printers bound through each service's add call ("service|sn").</summary>
        static readonly ConcurrentDictionary<string, bool> Bound = new ConcurrentDictionary<string, bool>();

        static long Ms() => DateTimeOffset.Now.ToUnixTimeMilliseconds() % 1000;

        static string Field(JToken o, string name) => (o as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase)?.ToString();

        /// <summary>Feie: one form POST to /Api/Open/, the operation named by apiname.</summary>
        public static StubResponse Feie(StubRequest req)
        {
            var f = req.Form;
            var api = f["apiname"] ?? "";
            // Only checks that user, sig and stime are present; Feie verifies sig as the SHA-1 of
            // user, UKEY and stime and refuses a mismatch.
            if (string.IsNullOrEmpty(f["user"]) || string.IsNullOrEmpty(f["sig"]) || string.IsNullOrEmpty(f["stime"]))
                return StubResponse.Json(new { msg = "参数错误 : user、stime、sig不能为空", ret = -2, data = (string)null, serverExecutedTime = Ms() });
            switch (api)
            {
                case "Open_printMsg":
                    {
                        // Any non-empty sn is accepted, bound or not; Feie refuses to print on a
                        // printer that is not added to the account.
                        var sn = f["sn"];
                        if (string.IsNullOrEmpty(sn) || string.IsNullOrEmpty(f["content"]))
                            return StubResponse.Json(new { msg = "参数错误 : sn、content不能为空", ret = -2, data = (string)null, serverExecutedTime = Ms() });
                        var orderId = sn + "_" + Store.NewId();
                        Store.Keep("feie", "ticket", req, new { sn, copies = f["times"], content = f["content"], orderId });
                        return StubResponse.Json(new { msg = "ok", ret = 0, data = orderId, serverExecutedTime = Ms() });
                    }
                case "Open_printerAddlist":
                    {
                        var ok = new JArray();
                        var no = new JArray();
                        foreach (var line in (f["printerContent"] ?? "").Split('\n'))
                        {
                            var parts = line.Split('#').Select(p => p.Trim()).ToArray();
                            if (parts.Length >= 2 && parts[0].Length > 0 && parts[1].Length > 0)
                            {
                                Bound["feie|" + parts[0]] = true;
                                ok.Add(line.Trim());
                            }
                            else if (line.Trim().Length > 0) no.Add(line.Trim() + " (错误：识别码不正确)");
                        }
                        Store.Keep("feie", "printer-add", req, new { ok, no });
                        return StubResponse.Json(new { msg = "ok", ret = 0, data = new { ok, no }, serverExecutedTime = Ms() });
                    }
                case "Open_printerDelList":
                    {
                        var ok = new JArray();
                        var no = new JArray();
                        foreach (var sn in (f["snlist"] ?? "").Split('-').Where(s => s.Length > 0))
                        {
                            if (Bound.TryRemove("feie|" + sn, out _)) ok.Add(sn); else no.Add(sn + "用户UID不匹配");
                        }
                        Store.Keep("feie", "printer-del", req, new { ok, no });
                        return StubResponse.Json(new { msg = "ok", ret = 0, data = new { ok, no }, serverExecutedTime = Ms() });
                    }
                case "Open_queryPrinterStatus":
                    {
                        // Online here means only that the printer was bound through
                        // Open_printerAddlist; Feie reports the printer's actual connection, so a
                        // bound printer that is switched off reads offline there.
                        var online = Bound.ContainsKey("feie|" + f["sn"]);
                        return StubResponse.Json(new { msg = "ok", ret = 0, data = online ? "在线，工作状态正常。" : "离线。", serverExecutedTime = Ms() });
                    }
                default:
                    Store.Keep("feie", "call", req, new { apiname = api });
                    return StubResponse.Json(new { msg = "参数错误 : apiname不正确", ret = -2, data = (string)null, serverExecutedTime = Ms() });
            }
        }

        /// <summary>XPYun: JSON POSTs to /api/openapi/xprinter/&lt;operation&gt;.</summary>
        public static StubResponse XPYun(StubRequest req)
        {
            var o = req.Json;
            var op = req.Path.Substring(req.Path.LastIndexOf('/') + 1);
            // Only checks that user and sign are present; XPYun verifies sign against the user key
            // and timestamp and refuses a mismatch.
            if (o == null || string.IsNullOrEmpty(Field(o, "user")) || string.IsNullOrEmpty(Field(o, "sign")))
                return StubResponse.Json(new { code = -2, msg = "参数错误", data = (object)null, serverExecutedTime = Ms() });
            switch (op)
            {
                case "print":
                case "playVoice":
                    {
                        var sn = Field(o, "sn");
                        if (string.IsNullOrEmpty(sn))
                            return StubResponse.Json(new { code = -2, msg = "参数错误:sn", data = (object)null, serverExecutedTime = Ms() });
                        var orderId = "OM" + Store.NewId() + "_" + sn;
                        Store.Keep("xpyun", op == "print" ? "ticket" : "voice", req, new { sn, copies = Field(o, "copies"), content = Field(o, "content"), voice = Field(o, "voice"), orderId });
                        return StubResponse.Json(new { code = 0, msg = "ok", data = orderId, serverExecutedTime = Ms() });
                    }
                case "addPrinters":
                    {
                        var success = new JArray();
                        var fail = new JArray();
                        var failMsg = new JArray();
                        foreach (var item in ((o as JObject)?.GetValue("items", StringComparison.OrdinalIgnoreCase) as JArray) ?? new JArray())
                        {
                            var sn = Field(item, "sn");
                            if (string.IsNullOrEmpty(sn)) { fail.Add(""); failMsg.Add("sn不能为空"); continue; }
                            Bound["xpyun|" + sn] = true;
                            success.Add(sn);
                        }
                        if (success.Count == 0 && fail.Count == 0) { fail.Add(""); failMsg.Add("items不能为空"); }
                        Store.Keep("xpyun", "printer-add", req, new { success, fail });
                        return StubResponse.Json(new { code = 0, msg = "ok", data = new { success, fail, failMsg }, serverExecutedTime = Ms() });
                    }
                case "delPrinters":
                    {
                        var success = new JArray();
                        var fail = new JArray();
                        foreach (var sn in (((o as JObject)?.GetValue("snlist", StringComparison.OrdinalIgnoreCase) as JArray) ?? new JArray()).Select(t => t.ToString()))
                        {
                            if (Bound.TryRemove("xpyun|" + sn, out _)) success.Add(sn); else fail.Add(sn);
                        }
                        Store.Keep("xpyun", "printer-del", req, new { success, fail });
                        return StubResponse.Json(new { code = 0, msg = "ok", data = new { success, fail, failMsg = new JArray() }, serverExecutedTime = Ms() });
                    }
                case "queryPrinterStatus":
                    return StubResponse.Json(new { code = 0, msg = "ok", data = Bound.ContainsKey("xpyun|" + Field(o, "sn")) ? 1 : 0, serverExecutedTime = Ms() });
                default:
                    Store.Keep("xpyun", "call", req, null);
                    return StubResponse.Json(new { code = -1, msg = "unknown api " + op, data = (object)null, serverExecutedTime = Ms() });
            }
        }

        /// <summary>Trendit: JSON POSTs to /openapi/print, /openapi/addPrinter, /openapi/delPrinter, signed in headers.</summary>
        public static StubResponse Trendit(StubRequest req)
        {
            // Only checks that the appid, sign and stime headers are present, and never verifies
            // the signature as Trendit's service does.
            if (string.IsNullOrEmpty(req.Header("appid")) || string.IsNullOrEmpty(req.Header("sign")) || string.IsNullOrEmpty(req.Header("stime")))
                return StubResponse.Json(new { code = 10001, message = "签名参数缺失", data = (object)null });
            var o = req.Json;
            switch (req.Path)
            {
                case "/openapi/print":
                    {
                        var sn = Field(o, "sn");
                        if (string.IsNullOrEmpty(sn))
                            return StubResponse.Json(new { code = 10002, message = "sn不能为空", data = (object)null });
                        var orderId = Store.NewId();
                        Store.Keep("trendit", "ticket", req, new { sn, copies = Field(o, "copies"), content = Field(o, "content"), voice = Field(o, "voice"), orderId });
                        return StubResponse.Json(new { code = 0, message = "ok", data = new { orderId } });
                    }
                case "/openapi/addPrinter":
                    {
                        var added = new JArray();
                        foreach (var item in (o as JArray) ?? new JArray())
                        {
                            var sn = Field(item, "sn");
                            if (string.IsNullOrEmpty(sn) || string.IsNullOrEmpty(Field(item, "key")))
                                return StubResponse.Json(new { code = 10003, message = "设备编号或密钥不正确", data = (object)null });
                            Bound["trendit|" + sn] = true;
                            added.Add(sn);
                        }
                        Store.Keep("trendit", "printer-add", req, new { added });
                        return StubResponse.Json(new { code = 0, message = "ok", data = added });
                    }
                case "/openapi/delPrinter":
                    {
                        var removed = new JArray();
                        foreach (var sn in ((o as JArray) ?? new JArray()).Select(t => t.ToString()))
                        {
                            if (!Bound.TryRemove("trendit|" + sn, out _))
                                return StubResponse.Json(new { code = 10004, message = "设备未绑定：" + sn, data = (object)null });
                            removed.Add(sn);
                        }
                        Store.Keep("trendit", "printer-del", req, new { removed });
                        return StubResponse.Json(new { code = 0, message = "ok", data = removed });
                    }
                default:
                    Store.Keep("trendit", "call", req, null);
                    return StubResponse.Json(new { code = 404, message = "unknown api " + req.Path, data = (object)null });
            }
        }

        /// <summary>Sunmi: form POSTs to /v1/printer/&lt;operation&gt;; orderData is the ticket's bytes in hex.</summary>
        public static StubResponse Sunmi(StubRequest req)
        {
            var f = req.Form;
            var op = req.Path.Substring(req.Path.LastIndexOf('/') + 1);
            // app_id and sign are only checked for presence and never verified; Sunmi's open API
            // rejects a request whose sign does not match.
            if (string.IsNullOrEmpty(f["app_id"]) || string.IsNullOrEmpty(f["sign"]) || string.IsNullOrEmpty(f["msn"]))
                return StubResponse.Json(new { code = "10001", msg = "缺少参数 app_id、msn 或 sign", data = (object)null });
            var msn = f["msn"];
            switch (op)
            {
                case "pushContent":
                    Store.Keep("sunmi", "ticket", req, new { sn = msn, copies = f["orderCnt"], content = HexText(f["orderData"]), voice = f["voice"], pushId = f["pushId"] });
                    return StubResponse.Json(new { code = "10000", msg = "SUCCESS", data = (object)null });
                case "pushVoice":
                    Store.Keep("sunmi", "voice", req, new { sn = msn, voice = f["call_content"], cycle = f["cycle"] });
                    return StubResponse.Json(new { code = "10000", msg = "SUCCESS", data = (object)null });
                case "printerAdd":
                    Bound["sunmi|" + msn] = true;
                    Store.Keep("sunmi", "printer-add", req, new { sn = msn });
                    return StubResponse.Json(new { code = "10000", msg = "SUCCESS", data = (object)null });
                case "printerUnBind":
                    if (!Bound.TryRemove("sunmi|" + msn, out _))
                        return StubResponse.Json(new { code = "10000", msg = "SUCCESS", data = new { sub_code = "40004", sub_msg = "设备未绑定" } });
                    Store.Keep("sunmi", "printer-del", req, new { sn = msn });
                    return StubResponse.Json(new { code = "10000", msg = "SUCCESS", data = (object)null });
                default:
                    Store.Keep("sunmi", "call", req, null);
                    return StubResponse.Json(new { code = "40404", msg = "unknown api " + op, data = (object)null });
            }
        }

        /// <summary>The printable text of hex-coded ticket bytes (UTF-8 text among ESC/POS commands).</summary>
        static string HexText(string hex)
        {
            if (string.IsNullOrEmpty(hex) || hex.Length % 2 != 0 || !hex.All(Uri.IsHexDigit)) return hex;
            var bytes = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            var text = Encoding.UTF8.GetString(bytes);
            return new string(text.Where(c => c == '\n' || !char.IsControl(c)).ToArray());
        }

        /// <summary>HK504 cloud speaker: form POST to /notify.php with id, token, trace_no and message.</summary>
        public static StubResponse HK504(StubRequest req)
        {
            var f = req.Form;
            if (string.IsNullOrEmpty(f["id"]))
                return StubResponse.Json(new { errcode = 2, errmsg = "id不能为空" });
            if (string.IsNullOrEmpty(f["token"]))
                return StubResponse.Json(new { errcode = 3, errmsg = "token不能为空" });
            if (string.IsNullOrEmpty(f["message"]))
                return StubResponse.Json(new { errcode = 4, errmsg = "message不能为空" });
            Store.Keep("hk504", "voice", req, new { sn = f["id"], voice = f["message"], trace_no = f["trace_no"] });
            return StubResponse.Json(new { errcode = 0, errmsg = "ok" });
        }
    }
}
