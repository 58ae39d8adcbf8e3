// Stand-ins for the payment gateways (stand-in code, not the project's): the product's payment
// service behind LuckPaymentUrl (/api/Pay/...), the Alipay open gateway (openapi.alipay.com) and
// WeChat Pay v3 (api.mch.weixin.qq.com). Nobody pays here: every order stays unpaid (or is
// refused) until a test's own call marks it paid through /_stubs/pay/paid. Each call is kept
// under DIR/luckpay/, DIR/alipay/ or DIR/wxpay/.
using System;
using System.Collections.Concurrent;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LocalServers
{
    public static class Payments
    {
        class Order
        {
            public string OutTradeNo, TerminalTrace, TotalFee, PayType, Attach;
            public bool Paid, Refunded, Closed;
            /// <summary>The part refunded so far, in the unit of TotalFee.</summary>
            public decimal RefundedFee;
        }

        static readonly ConcurrentDictionary<string, Order> Orders = new ConcurrentDictionary<string, Order>();
        /// <summary>Traces (or order numbers) a test marked paid before the order reached the gateway.</summary>
        static readonly ConcurrentDictionary<string, bool> PaidAhead = new ConcurrentDictionary<string, bool>();

        /// <summary>POST /_stubs/pay/paid with out_trade_no or terminal_trace (query or JSON).</summary>
        public static StubResponse MarkPaid(StubRequest req)
        {
            var key = req.Arg("out_trade_no") ?? req.Arg("terminal_trace") ?? (string)req.Json?["out_trade_no"] ?? (string)req.Json?["terminal_trace"];
            if (string.IsNullOrEmpty(key)) return StubResponse.Text("out_trade_no or terminal_trace needed", "text/plain", 400);
            var order = Orders.Values.FirstOrDefault(o => o.OutTradeNo == key || o.TerminalTrace == key);
            if (order != null) order.Paid = true; else PaidAhead[key] = true;
            Store.Keep("luckpay", "marked-paid", req, new { key, known = order != null });
            return StubResponse.Json(new { paid = key, known = order != null });
        }

        static Order Find(string outTradeNo) => outTradeNo != null && Orders.TryGetValue(outTradeNo, out var o) ? o : null;

        static Order NewOrder(string trace, string fee, string payType, string attach)
        {
            var o = new Order { OutTradeNo = "300" + Store.NewId(), TerminalTrace = trace, TotalFee = fee, PayType = payType, Attach = attach };
            o.Paid = PaidAhead.TryRemove(trace ?? "", out _);
            Orders[o.OutTradeNo] = o;
            return o;
        }

        /// <summary>The product's payment service: JSON POSTs to /api/Pay/&lt;operation&gt;.</summary>
        public static StubResponse HandleLuckPay(StubRequest req)
        {
            var m = req.Json as JObject;
            var op = req.Path.Substring(req.Path.LastIndexOf('/') + 1);
            string F(string n) => m?[n]?.Type == JTokenType.Null ? null : m?[n]?.ToString();
            var common = new JObject
            {
                ["return_code"] = "01",
                ["merchant_no"] = F("merchant_no"),
                ["terminal_id"] = F("terminal_id"),
                ["terminal_trace"] = F("terminal_trace"),
                ["terminal_time"] = F("terminal_time"),
                ["pay_type"] = F("pay_type"),
            };
            StubResponse Answer(string resultCode, string msg, object extra = null)
            {
                var o = (JObject)common.DeepClone();
                o["result_code"] = resultCode;
                o["return_msg"] = msg;
                if (extra != null) o.Merge(JObject.FromObject(extra));
                Store.Keep("luckpay", op, req, o);
                return StubResponse.Json(o);
            }
            if (m == null) return Answer("02", "请求格式错误");
            if (op != "RestaurantOrderDataUpload" && (string.IsNullOrEmpty(F("key_sign")) || string.IsNullOrEmpty(F("merchant_no")) || string.IsNullOrEmpty(F("terminal_id"))))
            {
                common["return_code"] = "02";
                return Answer("02", "商户号、终端号或签名为空");
            }
            switch (op)
            {
                case "BarcodePay":
                case "ComboBarcodePay":
                    {
                        if (string.IsNullOrEmpty(F("auth_no"))) return Answer("02", "付款码为空");
                        var o = NewOrder(F("terminal_trace"), F("total_fee"), F("pay_type"), F("attach"));
                        var fields = new { out_trade_no = o.OutTradeNo, total_fee = o.TotalFee, attach = o.Attach, user_id = "" };
                        return o.Paid ? Answer("01", "支付成功", fields) : Answer("03", "等待用户付款", fields);
                    }
                case "PrePay":
                case "JsPay":
                case "MiniPay":
                    {
                        var o = NewOrder(F("terminal_trace"), F("total_fee"), F("pay_type"), F("attach"));
                        var nonce = Store.Id("nonce", o.OutTradeNo).Substring(0, 16);
                        var ts = DateTimeOffset.Now.ToUnixTimeSeconds().ToString();
                        return Answer("01", "下单成功", new
                        {
                            out_trade_no = o.OutTradeNo,
                            total_fee = o.TotalFee,
                            attach = o.Attach,
                            qr_code = op == "PrePay" ? "https://qr.local/pay/" + o.OutTradeNo : null,
                            appId = F("app_id"),
                            timeStamp = ts,
                            nonceStr = nonce,
                            package_str = "prepay_id=wx" + Store.Id("prepay", o.OutTradeNo),
                            signType = "MD5",
                            paySign = Store.Id("paysign", o.OutTradeNo, ts, nonce).ToUpperInvariant(),
                            ali_trade_no = o.OutTradeNo,
                        });
                    }
                case "Query":
                    {
                        var o = Find(F("out_trade_no"));
                        if (o == null) return Answer("02", "订单不存在");
                        var fields = new { out_trade_no = o.OutTradeNo, total_fee = o.TotalFee, attach = o.Attach, trade_state = o.Closed ? "CLOSED" : o.Refunded ? "REFUND" : o.Paid ? "SUCCESS" : "NOTPAY", channel_trade_no = "" };
                        if (o.Closed) return Answer("02", "订单已关闭", fields);
                        if (o.Refunded) return Answer("03", "订单已退款", fields);
                        return o.Paid ? Answer("01", "支付成功", fields) : Answer("02", "订单未支付", fields);
                    }
                case "RefundOrder":
                    {
                        var o = Find(F("out_trade_no"));
                        if (o == null) return Answer("02", "订单不存在");
                        if (!o.Paid) return Answer("02", "订单未支付，不能退款");
                        // refunded up to the order's amount, in parts or at once
                        decimal.TryParse(F("refund_fee"), out var fee);
                        decimal.TryParse(o.TotalFee, out var total);
                        if (fee <= 0 || o.RefundedFee + fee > total) return Answer("02", "退款金额超过可退金额");
                        o.RefundedFee += fee;
                        o.Refunded = true;
                        return Answer("01", "退款成功", new { out_trade_no = o.OutTradeNo, refund_fee = F("refund_fee") });
                    }
                case "Cancel":
                case "Close":
                    {
                        var o = Find(F("out_trade_no"));
                        if (o == null) return Answer("02", "订单不存在");
                        if (o.Paid && op == "Close") return Answer("02", "订单已支付，不能关闭");
                        // a cancelled payment is refunded in full when paid, closed when not
                        if (o.Paid)
                        {
                            decimal.TryParse(o.TotalFee, out var total);
                            o.RefundedFee = total;
                            o.Refunded = true;
                        }
                        else o.Closed = true;
                        return Answer("01", op == "Cancel" ? "撤销成功" : "关闭成功", new { out_trade_no = o.OutTradeNo });
                    }
                case "PubSigQry":
                    // No payment channel is configured for the merchant here.
                    return Answer("02", "未查询到渠道配置");
                case "RestaurantOrderDataUpload":
                    return Answer("01", "上报成功");
                default:
                    return Answer("02", "unknown operation " + op);
            }
        }

        /// <summary>Alipay open gateway: form POST (or query) to /gateway.do naming a method.</summary>
        public static StubResponse HandleAlipay(StubRequest req)
        {
            var method = req.Arg("method") ?? "";
            var key = method.Replace('.', '_') + "_response";
            JObject biz = null;
            try { biz = JObject.Parse(req.Arg("biz_content") ?? "{}"); } catch { biz = new JObject(); }
            JObject answer;
            // Only checks that app_id and sign are present and never verifies the sign, whereas
            // Alipay's gateway checks it against the app's public key and refuses a request that
            // does not match.
            if (string.IsNullOrEmpty(req.Arg("app_id")) || string.IsNullOrEmpty(req.Arg("sign")))
                answer = new JObject { ["code"] = "40001", ["msg"] = "Missing Required Arguments", ["sub_code"] = "isv.missing-signature" };
            else switch (method)
            {
                case "alipay.system.oauth.token":
                    {
                        // Any non-empty code or refresh_token yields a token, and grant_type is
                        // not read; Alipay refuses an authorization code that is unknown, expired
                        // or already used.
                        var code = req.Arg("code") ?? req.Arg("refresh_token");
                        answer = string.IsNullOrEmpty(code)
                            ? new JObject { ["code"] = "40002", ["msg"] = "Invalid Arguments", ["sub_code"] = "isv.code-invalid" }
                            : new JObject { ["code"] = "10000", ["msg"] = "Success", ["user_id"] = "2088" + Store.Id("aliuser", req.Arg("app_id"), code).Substring(0, 12).Select(c => (char)('0' + c % 10)).Aggregate("", (s, c) => s + c), ["access_token"] = "authusrB" + Store.Id("alitoken", code), ["expires_in"] = 1296000, ["refresh_token"] = "authusrB" + Store.Id("alirefresh", code), ["re_expires_in"] = 2592000 };
                        break;
                    }
                case "alipay.trade.pay":
                case "alipay.trade.precreate":
                case "alipay.trade.create":
                    {
                        var o = NewOrder((string)biz["out_trade_no"], (string)biz["total_amount"], "alipay", null);
                        Orders[(string)biz["out_trade_no"] ?? o.OutTradeNo] = o;
                        answer = method == "alipay.trade.pay" && !o.Paid
                            ? new JObject { ["code"] = "10003", ["msg"] = "等待用户付款", ["out_trade_no"] = biz["out_trade_no"], ["trade_no"] = o.OutTradeNo }
                            : new JObject { ["code"] = "10000", ["msg"] = "Success", ["out_trade_no"] = biz["out_trade_no"], ["trade_no"] = o.OutTradeNo, ["qr_code"] = "https://qr.alipay.com/" + o.OutTradeNo };
                        break;
                    }
                case "alipay.trade.query":
                    {
                        var o = Find((string)biz["out_trade_no"]);
                        // Any refund shows as TRADE_CLOSED here, whereas Alipay keeps a partly
                        // refunded trade at TRADE_SUCCESS and closes it only once it is refunded
                        // in full.
                        answer = o == null
                            ? new JObject { ["code"] = "40004", ["msg"] = "Business Failed", ["sub_code"] = "ACQ.TRADE_NOT_EXIST" }
                            : new JObject { ["code"] = "10000", ["msg"] = "Success", ["out_trade_no"] = biz["out_trade_no"], ["trade_no"] = o.OutTradeNo, ["trade_status"] = o.Refunded ? "TRADE_CLOSED" : o.Paid ? "TRADE_SUCCESS" : "WAIT_BUYER_PAY", ["total_amount"] = o.TotalFee };
                        break;
                    }
                case "alipay.trade.refund":
                    {
                        var o = Find((string)biz["out_trade_no"]);
                        // refund_amount is ignored and no refunded part is recorded, so every
                        // refund of a paid order succeeds and can repeat; Alipay refuses a refund
                        // larger than the amount still refundable.
                        answer = o == null || !o.Paid
                            ? new JObject { ["code"] = "40004", ["msg"] = "Business Failed", ["sub_code"] = "ACQ.TRADE_STATUS_ERROR" }
                            : new JObject { ["code"] = "10000", ["msg"] = "Success", ["out_trade_no"] = biz["out_trade_no"], ["refund_fee"] = biz["refund_amount"], ["fund_change"] = "Y" };
                        if (o != null && o.Paid) o.Refunded = true;
                        break;
                    }
                // Any other method name, known or not, answers Success with no fields; Alipay's
                // gateway rejects a method it does not know.
                default:
                    answer = new JObject { ["code"] = "10000", ["msg"] = "Success" };
                    break;
            }
            Store.Keep("alipay", method, req, new { biz, answer });
            return StubResponse.Json(new JObject { [key] = answer, ["sign"] = Store.Id("alisign", answer.ToString()) });
        }

        /// <summary>WeChat Pay API v3 (merchant marketing: coupon stocks, media, callbacks).</summary>
        public static StubResponse HandleWxPay(StubRequest req)
        {
            var auth = req.Header("Authorization") ?? "";
            // Only the scheme at the start of Authorization is checked; WeChat Pay v3 also
            // verifies the signature, serial number and timestamp it carries, and answers 401 when
            // they fail.
            if (!auth.StartsWith("WECHATPAY2-SHA256-RSA2048", StringComparison.OrdinalIgnoreCase))
                return StubResponse.Text(new JObject { ["code"] = "SIGN_ERROR", ["message"] = "Authorization 头缺失或格式不正确" }.ToString(), "application/json", 401);
            var body = req.Json as JObject;
            var p = req.Path;
            JObject answer;
            if (p.EndsWith("/media/image-upload"))
            {
                // Takes the first file part and ignores the meta part, whereas WeChat Pay requires
                // meta with the file's SHA-256 and checks it against the file.
                var part = Multipart.FirstFile(req);
                if (part == null) return StubResponse.Text("{\"code\":\"PARAM_ERROR\",\"message\":\"file 缺失\"}", "application/json", 400);
                var id = Store.Id("wxpaymedia", part.FileName, part.Data.Length, DateTime.Now.Ticks);
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(Store.Dir("wxpay/media"), id + System.IO.Path.GetExtension(part.FileName)), part.Data);
                answer = new JObject { ["media_url"] = "https://wxpaylogo.qpic.cn/wxpaylogo/" + id };
            }
            else if (req.Method == "POST" && p.EndsWith("/busifavor/stocks"))
            {
                if (string.IsNullOrEmpty((string)body?["stock_name"])) return StubResponse.Text("{\"code\":\"PARAM_ERROR\",\"message\":\"stock_name 缺失\"}", "application/json", 400);
                answer = new JObject { ["stock_id"] = Store.Id("stock", body.ToString()).Substring(0, 16).Select(c => (char)('0' + c % 10)).Aggregate("", (s, c) => s + c), ["create_time"] = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz") };
            }
            else if (p.Contains("/busifavor/users/"))
            {
                // Nobody received a coupon here.
                return StubResponse.Text("{\"code\":\"RESOURCE_NOT_EXISTS\",\"message\":\"券不存在\"}", "application/json", 404);
            }
            else if (p.EndsWith("/coupons/use") || p.EndsWith("/coupons/deactivate"))
            {
                return StubResponse.Text("{\"code\":\"RESOURCE_NOT_EXISTS\",\"message\":\"券不存在\"}", "application/json", 404);
            }
            else
            {
                // Every other path, whatever its method, echoes the request body with update_time
                // added. Calls that WeChat Pay would refuse, or answer with other fields, still
                // succeed here.
                answer = body ?? new JObject();
                answer["update_time"] = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
            }
            Store.Keep("wxpay", p.Substring(p.LastIndexOf('/') + 1), req, answer);
            return StubResponse.Json(answer);
        }
    }
}
