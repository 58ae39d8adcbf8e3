/*
 * Runs the self-service recharge flow for a company's SMS top-up through a single shared instance.
 * SelfRechargePayByPublic checks that the company may recharge, stores an in-progress row in
 * tbl_order_temp through SaveOrderTemp, starts a JS payment, then either records the trade number
 * with UpdateOrderTemp or expires the temp row with DeleteOrderTemp. DeleteOrderTemp can also look
 * up a temp order by trade number, ask the payment service whether it was paid, and only mark it
 * expired when not. Helper methods read a company's SMS balance and swap OAuth codes from WeChat
 * or Alipay for the payer's user id. All database access uses one Dapper helper field shared by
 * every caller of the singleton.
 */
using System;
using System.Linq;
using System.Text;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.SMS;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Dapper;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    public class SelfRechargeService
    {
        #region 单例获取当前类实例
        private SelfRechargeService() { }

        /// <summary>
        /// Created lazily by Instance(); the private constructor means this is the only instance.
        /// </summary>
        private static SelfRechargeService uniqueInstance;
        private static readonly object currlock = new object();
        /// <summary>
        /// Double-checked locking: the lock is only taken while no instance exists, and the second
        /// null check inside it stops two threads that both saw null from each creating one.
        /// </summary>
        public static SelfRechargeService Instance()
        {
            if (uniqueInstance == null)
            {
                lock (currlock)
                {
                    if (uniqueInstance == null)
                    {
                        uniqueInstance = new SelfRechargeService();
                    }
                }
            }
            return uniqueInstance;
        }
        #endregion

        #region 属性
        /// <summary>
        /// DapperHelper
        /// </summary>
        ServerDapperHelper _ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);
        #endregion

        #region 公众号支付--->方法

        /// <summary>
        /// The caller supplies orderTemp; this method fills in the payment fields, and
        /// SaveOrderTemp assigns its Id and state before the payment request is sent.
        /// </summary>
        public ToResultJson SelfRechargePayByPublic(SelfRechargePayInfo inputDto, OrderTempForSms orderTemp)
        {
            ToResultJson result = new ToResultJson();

            var _CompService = new Luck.Server.Application.CompService();
            var compInfo = _CompService.GetCompInfoByCode(inputDto.CompCode);

            // Recharge is refused unless both SMS account strings are set, CompType is 0 and the
            // company is not flagged as test (IsTest 1).
            if (string.IsNullOrWhiteSpace(compInfo.SmsEvent) || string.IsNullOrWhiteSpace(compInfo.SmsAd) || compInfo.CompType != 0 || compInfo.IsTest == 1)
            {
                return new ToResultJson((int)ResultJsonStatus.Error, "009902", "当前企业未开启自助充值");
            }

            // A 32-character hex GUID that serves as attach, terminal trace and the BillCode in
            // the notify URL, tying the payment callback back to this request.
            var billCode = Guid.NewGuid().ToString("N");

            LuckJsPay LuckJsPay = new LuckJsPay();
            // The app id is only set when PayType is "010"; for any other pay type it stays unset.
            if (inputDto.PayType == "010")
            {
                LuckJsPay.app_id = Configs.AppSettingsValue("SelfRechargeWxAppid", "");
            }
            LuckJsPay.merchant_no = Configs.AppSettingsValue("SelfRecharge_merchant_no", "");
            LuckJsPay.terminal_id = Configs.AppSettingsValue("SelfRecharge_terminal_id", "");
            LuckJsPay.key = Configs.AppSettingsValue("SelfRecharge_key", "");
            LuckJsPay.open_id = inputDto.OpenID;
            // Converts the price string to whole cents: "12.50" becomes 1250.00, formatted with
            // "F0" as "1250". A fractional cent is rounded, so "9.999" gives "1000". A non-numeric
            // price throws here.
            LuckJsPay.total_fee = long.Parse((decimal.Parse(inputDto.Product.Price) * 100).ToString("F0")).ToString();//单位：分
            LuckJsPay.order_body = "自助充值短信支付-" + compInfo.CompCode;
            LuckJsPay.attach = billCode;
            LuckJsPay.terminal_trace = billCode;
            LuckJsPay.pay_type = inputDto.PayType;
            LuckJsPay.channel_type = "01";
            LuckJsPay.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            // The callback URL carries the company code and bill code as query parameters.
            LuckJsPay.notify_url = Configs.AppSettingsValue("SelfRechargeDomain", "") + "/PayReturn.ashx?CompCode=" + compInfo.CompCode + "&BillCode=" + billCode;
            LuckJsPay.ShopID = compInfo.ID.ToString();
            LuckJsPay.ShopName = compInfo.CompName;
            LuckJsPay.CompID = compInfo.ID;
            LuckJsPay.CompCode = compInfo.CompCode;

            // Copies the merchant credentials and trace into the temp order so DeleteOrderTemp can
            // later build a payment query from the stored row alone.
            orderTemp.KeyMain = LuckJsPay.key;
            orderTemp.Terminalid = LuckJsPay.terminal_id;
            orderTemp.MerchantNo = LuckJsPay.merchant_no;
            orderTemp.ChannelType = LuckJsPay.channel_type;
            orderTemp.TerminalTrace = LuckJsPay.terminal_trace;
            orderTemp.CompID = compInfo.ID.ToString();

            //保存临时订单数据
            ToResultJson resultTmp = this.SaveOrderTemp(orderTemp, orderTemp.OrderType, orderTemp.OrderInfoJson, orderTemp.Source);

            // If the temp row cannot be saved, the payment is never started and the save result is
            // returned as is.
            if (resultTmp.status != (int)ResultJsonStatus.Success)
            {
                return resultTmp;
            }

            // Reset to empty first; only an agent account with a non-blank org number from
            // FindAgentOrgNoInfo replaces it.
            LuckJsPay.orgNo = string.Empty;
            if (!string.IsNullOrWhiteSpace(compInfo.AgentAccount))
            {
                var agentOrgNoInfo = _CompService.FindAgentOrgNoInfo(compInfo.AgentAccount, LuckJsPay.channel_type);
                if (agentOrgNoInfo != null && !string.IsNullOrWhiteSpace(agentOrgNoInfo.OrgNo))
                {
                    LuckJsPay.orgNo = agentOrgNoInfo.OrgNo;
                }
            }

            LuckJsPayResult resultEntiy = LuckPayUtility.JsPay(LuckJsPay);

            // Only return_code "01" counts as started; every other value is reported as an error
            // carrying return_msg.
            if (resultEntiy.return_code == "01")
            {
                result.status = (int)ResultJsonStatus.Success;
                result.data = resultEntiy;

                #region 记录支付日志

                PrePaymentLog log = new PrePaymentLog();
                log.CompID = compInfo.ID;
                log.OutTradeNo = resultEntiy.out_trade_no;
                log.BillCode = billCode;
                log.OpenID = inputDto.OpenID;
                log.PayMoney = inputDto.Product.Price;
                log.Detail = JsonConvert.SerializeObject(inputDto);
                // BillType 905 is the value written for these prepayment log rows; the full input
                // is serialized into Detail.
                log.BillType = 905;
                _CompService.SetPrePaymentLog(log);

                #endregion

                // Stores the trade number the payment service returned, which is what lets
                // DeleteOrderTemp find this row by OutTradeNo later.
                orderTemp.OutTradeNo = log.OutTradeNo;
                orderTemp.PayType = resultEntiy.pay_type;
                //更新临时订单支付编号及支付类型信息
                this.UpdateOrderTemp(orderTemp);
            }
            else
            {
                result.status = (int)ResultJsonStatus.Error;
                result.msg = resultEntiy.return_msg;

                // Cleanup failures are only logged, so the caller still gets the payment error
                // rather than an exception.
                try 
                {
                    ToResultJson resultDel = this.DeleteOrderTemp(orderTemp.Id);
                    if (resultDel.status != (int)ResultJsonStatus.Success) 
                    {
                        LoggerHelper.Redis("SelfRechargePayByPublic--发起支付失败，删除临时订单失败:" + resultDel.msg);
                    } 
                } 
                catch (Exception ex) 
                {
                    LoggerHelper.Error("SelfRechargePayByPublic--发起支付失败，删除临时订单异常:" + ex.Message, ex);
                }
            }

            return result;
        }

        /// <summary>
        /// 更新订单临时表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson UpdateOrderTemp(OrderTempForSms model)
        {
            int Result = (int)ResultJsonStatus.Success;
            //短信临时表
            string sqlOrderTemp = @"update tbl_order_temp set OutTradeNo=@OutTradeNo,PayType=@PayType where Id=@Id";

            // Success when the update touches at least one row; an Id that matches nothing gives
            // code "999999".
            Result = _ServerDapperHelper.Instance.Update(sqlOrderTemp, new { model.OutTradeNo, model.PayType, model.Id }) > 0 ? (int)ResultJsonStatus.Success : (int)ResultJsonStatus.Error;

            ToResultJson _ToResultJson = new ToResultJson(Result, "000000", "");
            if (Result == (int)ResultJsonStatus.Error)
            {
                _ToResultJson = new ToResultJson(Result, "999999", "");
            }
            return _ToResultJson;
        }

        /// <summary>
        /// Despite the name, no row is removed: the matching in-progress temp order is set to the
        /// expired state. With type 0 the argument is treated as the row Id.
        /// </summary>
        public ToResultJson DeleteOrderTemp(string orderTempId, int type = 0)
        {
            ToResultJson result = new ToResultJson();

            var _CompService = new Luck.Server.Application.CompService();

            string safeOrderTempId = (orderTempId ?? string.Empty).Replace("'", "''");

            // Only rows still in the in-progress state are found, so an order already expired or
            // finished leaves result untouched.
            string sql = "SELECT * FROM tbl_order_temp WHERE Id ='{0}' and State=" + (int)SysCusRechargeDepositState.进行中;
            if (type == (int)ResultJsonStatus.Success)
            {
                // When type equals the Success status value, the argument is matched against
                // OutTradeNo instead of Id.
                sql = "SELECT * FROM tbl_order_temp WHERE OutTradeNo='{0}' and State=" + (int)SysCusRechargeDepositState.进行中;
            }
            var orderTempInfo = _ServerDapperHelper.Instance.Single<OrderTempForSms>(string.Format(sql, safeOrderTempId));
            // Fallback for that trade-number lookup: if nothing matched and the value is 17
            // characters long, it is tried again as a row Id.
            if (type == (int)ResultJsonStatus.Success && orderTempId.Length == 17 && orderTempInfo == null)
            {
                sql = "SELECT * FROM tbl_order_temp WHERE Id ='{0}' and State=" + (int)SysCusRechargeDepositState.进行中;
                orderTempInfo = _ServerDapperHelper.Instance.Single<OrderTempForSms>(string.Format(sql, safeOrderTempId));
            }
            if (orderTempInfo != null)
            {
                //支付编号存在，先查询，该订单是否已经支付
                if (!string.IsNullOrWhiteSpace(orderTempInfo.OutTradeNo) && orderTempInfo.Source != (int)SysSmsSource.自助充值B端_会员卡充值)
                {
                    LuckOrderQuery query = new LuckOrderQuery();
                    query.pay_type = orderTempInfo.PayType;
                    query.channel_type = orderTempInfo.ChannelType;
                    query.merchant_no = orderTempInfo.MerchantNo;
                    query.terminal_id = orderTempInfo.Terminalid;
                    query.terminal_trace = orderTempInfo.TerminalTrace;
                    query.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
                    query.key = orderTempInfo.KeyMain;
                    query.out_trade_no = orderTempInfo.OutTradeNo;

                    var compInfo = _CompService.GetCompInfoByCode(orderTempInfo.CompCode);

                    query.orgNo = string.Empty;
                    if (!string.IsNullOrWhiteSpace(compInfo.AgentAccount))
                    {
                        var agentOrgNoInfo = _CompService.FindAgentOrgNoInfo(compInfo.AgentAccount, query.channel_type);
                        if (agentOrgNoInfo != null && !string.IsNullOrWhiteSpace(agentOrgNoInfo.OrgNo))
                        {
                            query.orgNo = agentOrgNoInfo.OrgNo;
                        }
                    }

                    LuckOrderQueryResult resultModel = LuckPayUtility.Query(query);

                    // Any query result whose result_code is not "02" is taken as paid, so the row
                    // is left in progress and Success is returned; rows from source 自助充值B端_开卡 skip
                    // this shortcut and are expired.
                    if (resultModel != null && resultModel.result_code != "02" && orderTempInfo.Source != (int)SysSmsSource.自助充值B端_开卡)
                    {
                        //支付成功
                        result.status = (int)ResultJsonStatus.Success;
                        return result;
                    }
                }
                // Status reflects whether the state update changed a row; when no temp row was
                // found, the result object is returned as freshly constructed.
                string sqlOrderTemp = "UPDATE tbl_order_temp SET State=" + (int)SysCusRechargeDepositState.已过期 + " WHERE Id=@Id";
                result.status = _ServerDapperHelper.Instance.Update(sqlOrderTemp, new { orderTempInfo.Id }) > 0 ? (int)ResultJsonStatus.Success : (int)ResultJsonStatus.Error;
            }
            return result;
        }

        /// <summary>
        /// 保存历史消费临时表
        /// </summary>
        /// <param name="orderTemp"></param>
        /// <param name="orderType"></param>
        /// <param name="payDetail"></param>
        /// <param name="source"></param>
        /// <param name="paymoney"></param>
        /// <returns></returns>
        public ToResultJson SaveOrderTemp(OrderTempForSms orderTemp, int orderType, string payDetail, int source, decimal paymoney = 0M)
        {
            ToResultJson result = new ToResultJson();
          
            int Result = (int)ResultJsonStatus.Success;
          
            #region 记录临时表
            orderTemp.CreateTime = DateTime.Now.ToLongValue();
            #region //短信临时表

            // Every save gets a fresh Id and starts in the in-progress state, overwriting whatever
            // the caller had set on these fields.
            orderTemp.Id = IdWorker.Current.nextId();
            orderTemp.State = (int)SysCusRechargeDepositState.进行中;
            orderTemp.CreateTime = DateTime.Now.ToLongValue();
            // The Add return value is tested as an affected-row count; a value of 0 or less
            // becomes an error with code "999999".
            Result = _ServerDapperHelper.Instance.Add(orderTemp, "tbl_order_temp") > 0 ? (int)ResultJsonStatus.Success : (int)ResultJsonStatus.Error;
            #endregion

            // On success the new Id is returned as the result's data value and is also left on
            // orderTemp.Id for later updates.
            result = new ToResultJson(Result, "000000", "", orderTemp.Id);
            if (Result == (int)ResultJsonStatus.Error)
            {
                result = new ToResultJson(Result, "999999", "");
            }
            #endregion

            return result;
        }

        public int GetSmsBalance(string compcode)
        {
            var _CompService = new Luck.Server.Application.CompService();
            var compInfo = _CompService.GetCompInfoByCode(compcode);
            int balance = 0;
            // A company that is missing or whose SmsState is 0 or less gets a balance of 0 without
            // any SMS call.
            if (compInfo != null && compInfo.SmsState > 0)
            {
                string[] SmsAd = new string[2];//短信账号
                // SmsEvent is preferred over SmsAd; the chosen value is split on '|' and its first
                // two parts are passed to the SMS gallery lookup, e.g. "x|y" gives "x" and "y".
                if (!string.IsNullOrEmpty(compInfo.SmsEvent))
                {
                    SmsAd = compInfo.SmsEvent.Split('|');
                }
                else
                {
                    SmsAd = compInfo.SmsAd.Split('|');
                }
                // A null reply from the SMS service leaves the balance at 0.
                var smsinfo = AppSMSService.GetSmsInfoGallery(SmsAd[0], SmsAd[1]);
                if (smsinfo != null)
                {
                    balance = smsinfo.Balance;
                }
            }
            return balance;
        }

        public string GetWxWebAccessToken(string code)
        {
            string openId = string.Empty;

            string api = "https://api.weixin.qq.com/sns/oauth2/access_token?appid={0}&secret={1}&code={2}&grant_type=authorization_code";

            string appid = Configs.AppSettingsValue("SelfRechargeWxAppid", "");
            string secret = Configs.AppSettingsValue("SelfRechargeWxSecret", "");

            // The OAuth code and the configured app id and secret are put into the query string;
            // the request body itself is empty.
            string postUrl = string.Format(api, appid, secret, code);
            string getRes = HttpPostForApi(postUrl, "");

            // An empty response or one that deserializes to null yields an empty string instead of
            // an open id.
            if (!string.IsNullOrWhiteSpace(getRes))
            {
                WebAccessToken webAccessToken = JsonConvert.DeserializeObject<WebAccessToken>(getRes);
                if (webAccessToken != null)
                {
                    openId = webAccessToken.openid;
                }
            }
            return openId;
        }

        public string GetAliWebAccessToken(string code)
        {
            string gatewayUrl = "https://openapi.alipay.com/gateway.do";
            string appid = Configs.AppSettingsValue("SelfRechargeAliAppid", "");
            string signType = Configs.AppSettingsValue("SelfRechargeAliSignType", "");
            string appPublicKey = Configs.AppSettingsValue("SelfRechargeAliAppPublicKey", "");
            string publicKey = Configs.AppSettingsValue("SelfRechargeAliPublicKey", "");
            string privateKey = Configs.AppSettingsValue("SelfRechargeAliPriveteKey", "");

            // The client is built with the configured app id and keys, JSON format, RSA2 signing
            // and GBK charset; the configured sign type and app public key are read but not passed
            // here.
            Aop.Api.DefaultAopClient client = new Aop.Api.DefaultAopClient(gatewayUrl, appid, privateKey, "json", "1.0", "RSA2", publicKey, "GBK", false);

            Aop.Api.Request.AlipaySystemOauthTokenRequest request = new Aop.Api.Request.AlipaySystemOauthTokenRequest();

            request.GrantType = "authorization_code";
            request.Code = code;
            request.RefreshToken = "";

            Aop.Api.Response.AlipaySystemOauthTokenResponse response = client.Execute(request);

            LoggerHelper.Info("网页支付授权支付宝response：" + response.Code + "-" + response.SubMsg + "-" + response.UserId);
            // The response code and sub-message are only logged; whatever UserId the response
            // holds, possibly null, is returned.
            return response.UserId;
        }

        private string HttpPostForApi(string url, string postDataStr)
        {
            // Sends a form-encoded POST with a UTF-8 body and reads the whole reply as UTF-8 text.
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
            byte[] postData = encoding.GetBytes(postDataStr);
            request.ContentLength = postData.Length;
            System.IO.Stream myRequestStream = request.GetRequestStream();
            myRequestStream.Write(postData, 0, postData.Length);
            myRequestStream.Close();
            // GetResponse throws a WebException for failed requests and error statuses, and it
            // propagates to the caller because there is no catch here.
            System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
            System.IO.Stream myResponseStream = response.GetResponseStream();
            System.IO.StreamReader myStreamReader = new System.IO.StreamReader(myResponseStream, encoding);
            string retString = myStreamReader.ReadToEnd();
            myStreamReader.Close();
            myResponseStream.Close();

            return retString;
        }
        #endregion
    }
}
