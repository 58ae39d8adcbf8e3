/*
 * Builds and sends SMS messages for a shop: template-based system notices, per-recipient batches,
 * promotional group sends and verification codes. Most paths follow the same steps. They fetch the
 * account and signature through GetSmsSign, append the signature and count billable segments with
 * AppSMSService.ProcessContentZT. They then check the shop's MessageNumber in tbl_shop, send
 * through AppSMSService, subtract the count on a "1" reply and write a flow log. Template sends
 * turn [name] wildcards into numbered format placeholders through ReplaceTemplate, then hand the
 * filled text to a background thread. That thread reads it from the _Content, mobiles or mc
 * fields, which are set under _SendLock right before the worker runs.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain;
using Luck.Garvetra.SMS;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Repository;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Common.Utility;
using Luck.Common.Log4Net;
using Luck.Server.DTO;
using Newtonsoft.Json;
using System.Threading;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The send paths read company, shop, account and connection details from the inherited
    /// _WorkContext.
    /// </summary>
    public class SmsSendHelper :ServiceBase
    {
        /// <summary>
        /// Recipients for SendSysSMSThread; assigned by the worker thread started in the
        /// single-message SendSysSMS while that thread holds _SendLock.
        /// </summary>
        private string[] mobiles;
        private readonly ISMSMsgTemplateRepository _SMSMsgTemplateRepository;
        /// <summary>
        /// Message text for SendSysSMSThread, assigned under _SendLock; the worker appends the
        /// signature to this field in place.
        /// </summary>
        private string _Content = "";
        /// <summary>
        /// Mobile-to-text map read by SendSysSMSByMCThread; replaced as a whole by the batch built
        /// in the dictionary overload of SendSysSMS.
        /// </summary>
        private Dictionary<string, string> mc = new Dictionary<string, string>();
        /// <summary>
        /// Serializes the background workers, so that each thread's field assignment and its send
        /// finish before another thread assigns its own values.
        /// </summary>
        private readonly object _SendLock = new object();

        /// <summary>
        /// 
        /// </summary>
        /// <param name="workContext"></param>
        public SmsSendHelper(ChainWorkContext workContext) : base(workContext)
        {
            // Built over both the write and read contexts of the unit of work; both SendSysSMS
            // template overloads use it to look up templates.
            _SMSMsgTemplateRepository = new SMSMsgTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        /// <summary>
        /// 分店短信账户信息
        /// </summary>
        /// <returns></returns>
        public SMSMsg GetSmsSign(string shopid)
        {
            // A blank account string means no SMS account is set. The method then returns null,
            // and every caller here checks for null before sending.
            if (!string.IsNullOrWhiteSpace(_WorkContext.SmsEvent))
            {
                SMSMsg sms = new SMSMsg();
                string strall = "【】";
                // SmsEvent holds the account as serial and password separated by '|'; "A|B" gives
                // serialNumber A and serialPassword B. A string without '|' makes strarr[1] throw
                // IndexOutOfRangeException.
                string[] strarr = _WorkContext.SmsEvent.Split('|');
                sms.serialNumber = strarr[0];
                sms.serialPassword = strarr[1];
                if (strall.Trim() == "【】")
                {
                    // The shop's own signature takes precedence; when it is empty, the gallery
                    // account's UserSign is used instead.
                    ShopInfo shop = new ShopInfoService(_WorkContext).GetByID(shopid);
                    var smsGJ = AppSMSService.GetSmsInfoGallery(sms.serialNumber, sms.serialPassword);
                    if (!string.IsNullOrEmpty(shop.SmsSign))
                    {
                        sms.SmsSign = shop.SmsSign;
                    }
                    else if (smsGJ == null)
                    {
                        // Neither source supplies a signature, so an empty SMSMsg is returned. It
                        // is not null, so callers go on, but its serial fields and signature are
                        // null.
                        return new SMSMsg();
                    }
                    else
                    {
                        sms.SmsSign = smsGJ.UserSign;
                    }
                    //会员短信广告通配符
                    sms.Gallery_AD = smsGJ == null ? null : smsGJ.Gallery_AD_10086;
                }
                return sms;
            }
            return null;
        }

        /// <summary>
        /// 转义 SQL 字符串中的特殊字符
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles backslashes and single quotes so that a shop id can sit inside a quoted
            // Id='...' clause; for example, O'B\ becomes O''B\\. Null stays null.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }
        
        /// <summary>
        /// SmsSendHelper - SendSysSMS
        /// </summary>
        /// <param name="tempKey"></param>
        /// <param name="parameters"></param>
        /// <param name="mobile"></param>
        public void SendSysSMS(string tempKey, IDictionary<string, string> parameters, string mobile)
        {
            // The send is skipped without any report when State is 1, when no account string is
            // set, or when the mobile fails IsMobile.
            if (_WorkContext.State == 1) return;
            if (string.IsNullOrEmpty(_WorkContext.SmsEvent))
                return;
            if (!mobile.IsMobile())
                return;

            // 设置通配符
            SMSMsgTemplate template =
                _SMSMsgTemplateRepository.Single(
                    p => (p.CompID == _WorkContext.CompID) && (p.TempType == 1) && (p.TempKey == tempKey), false);
            // Only a template of the current company with TempType 1 and the given key is used; if
            // none exists, nothing is sent.
            if (template == null) return;
            try
            {
                // The allowed wildcard names come from configuration for the template's key.
                // Brackets that name anything else stay in the text as written.
                List<string> key = GetSMSWildCardKeys(template);
                string result = template.TempContent;

                // After this call, result holds {0}, {1}, … in place of the matched [name]
                // wildcards, and the loop below fills values[i] from the i-th returned name.
                List<string> parametersValue = ReplaceTemplate(key, ref result);

                object[] values = new object[parametersValue.Count];


                for (int i = 0; i < parametersValue.Count; i++)
                {
                    string paramValue = "";
                    // A missing parameter leaves paramValue null. string.Format prints a null
                    // argument as empty, but the card-number branch reads Length, which throws
                    // into the catch below.
                    parameters.TryGetValue(parametersValue[i], out paramValue);

                    switch (parametersValue[i])
                    {
                        // Name and level values pass through HandleSubstring with a length of 4.
                        case "姓名":
                        case "级别":
                        case "推荐人姓名":
                        case "旧等级":
                        case "新等级":
                            paramValue = paramValue.HandleSubstring(4);
                            break;
                        // Amount and point values pass through GetSubDecmail, except the literal
                        // 不限额, which is kept unchanged.
                        case "可获得积分":
                        case "兑换总积分":
                        case "初始余额":
                        case "充值金额":
                        case "账户余额":
                        case "折前金额":
                        case "折后金额":
                        case "剩余额度":
                        case "续次金额":
                        case "赠送金额":
                        case "会员账户余额":
                        case "会员账户积分":
                        case "变动积分数量":
                        case "消费获得积分":
                        case "消费折后金额":
                        case "推荐人可获得积分":
                        case "会员油品账户余额":
                            paramValue = paramValue == "不限额" ? paramValue : paramValue.GetSubDecmail();
                            break;
                        // Only the last three characters are kept: 6225881234 becomes 234. A value
                        // of three characters or fewer is unchanged.
                        case "卡号":
                        case "推荐人卡号":
                            paramValue = paramValue.Length > 3 ? paramValue.Substring(paramValue.Length - 3) : paramValue;
                            break;
                        // Shop name and shop address wildcards are always sent as empty text.
                        case "店面":
                        case "店面地址":// 修改地址参数
                            paramValue = string.Empty;
                            break;
                        // Adds a dash after each run of four digits unless the run ends the
                        // string: 1234567890 gives 1234-5678-90, and 12345678 gives 1234-5678.
                        // m.Index and paramValue inside the lambda both refer to the text before
                        // replacement.
                        case "快递单号":
                            string parent = @"(\d{4})";
                            paramValue = System.Text.RegularExpressions.Regex.Replace(paramValue, parent, m => m.Value + (m.Index + 4 < paramValue.Length ? "-" : ""));
                            break;
                        default:
                            break;
                    }
                    values[i] = paramValue;
                }
                // Placeholder {i} takes values[i]. A stray brace in the template text makes
                // string.Format throw FormatException, which the catch logs. The send then runs on
                // a background thread, so this method returns before delivery and reports no
                // outcome.
                string content = string.Format(result, values);
                // Each thread sets these fields from its own values while holding the send lock,
                // so sends on the same instance do not overwrite each other.
                string[] toMobiles = new string[] { mobile };
                // 发送短信
                new Thread(() => { lock (_SendLock) { _Content = content; this.mobiles = toMobiles; SendSysSMSThread(); } }) { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                // Logs the template, parameters, key and mobile as JSON together with the
                // exception; failures inside the worker thread are logged by SendSysSMSThread
                // instead.
                LoggerHelper.Error(string.Format("系统发送短信失败：{0}；{1}；{2}；{3}", JsonConvert.SerializeObject(template), JsonConvert.SerializeObject(parameters), tempKey, mobile), ex);
            }
        }
        /// <summary>
        /// 发送短信
        /// </summary>
        private void SendSysSMSThread()
        {
            // Runs on the background thread with _SendLock held. Any exception is logged here and
            // never reaches the caller of SendSysSMS.
            try
            {
                string strTemp = "";
                // 获取短信发送者的签名
                // 发送短信

                var smsmsg = GetSmsSign(_WorkContext.ShopID);
                // With no account or no SmsEvent, nothing is sent and no flow log is written.
                if (smsmsg != null && !string.IsNullOrEmpty(_WorkContext.SmsEvent))
                {
                    // The signature is appended to the shared field itself, so the logged content
                    // below includes it.
                    _Content += smsmsg.SmsSign;
                    ToClientJson result = new ToClientJson(0, "");
                    //判断短信条数是否够发短信
                    int messagenum = int.Parse(Math.Ceiling(AppSMSService.ProcessContentZT(_Content, SmsPropertyEnum.notify, smsmsg.Gallery_AD).Length / 67.0).ToString());
                    messagenum = messagenum * mobiles.Length;
                    // Sending goes ahead only if the tbl_shop row for this company and shop has a
                    // MessageNumber of at least the count. This path queries through
                    // ConnectString, while the other senders use ReadConnectString.
                    if (new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ConnectString).Instance.Contains("tbl_shop", string.Format(" CompID={0} and Id='{1}' and MessageNumber >= {2}", _WorkContext.CompID, EscapeSql(_WorkContext.ShopID), messagenum)))
                    {
                        result.status = (int)ToClientJsonStatus.Success;
                    }
                    else
                    {
                        result.msg = string.Format("【{0}】分店短信余额不足，发送失败！", _WorkContext.ShopName);
                    }
                    // The count is subtracted from the shop only when the provider returns "1";
                    // any other reply turns the result into an error that carries the provider's
                    // message.
                    if (result.status == (int)ToClientJsonStatus.Success)
                    {
                        #region 发送短信方式二 定时尽快发送
                        // A time of 0 is passed on this path.
                        long senddatatime = 0;
                        if (AppSMSService.SendSmsSame2016(SmsPropertyEnum.notify, smsmsg.serialNumber, smsmsg.serialPassword, mobiles,
                            _Content, senddatatime, _WorkContext.CompID, _WorkContext.ShopID, out strTemp) == "1")
                        {
                            //减掉分店对应的短信数量
                            new ShopInfoService(_WorkContext).SubtractSmsNumberByShop(messagenum, _WorkContext.ShopID);
                        }
                        else
                        {
                            result.status = (int)ToClientJsonStatus.Error;
                            result.msg = strTemp;
                        }
                        #endregion
                    }
                    // A flow log is written for both success and failure. It holds the
                    // comma-joined recipients, the signed text and the result status as a byte.
                    string log = "";
                    if (result.status == (int)ToClientJsonStatus.Success)
                    {
                        log = "发送短信成功";
                    }  
                    else
                    {
                        log = string.Format("发送短信失败：{0}", result.msg);
                    }                    
                    CreateFlowLog(null, new { mobiles = mobiles == null ? "" : mobiles.Join(","), content = _Content }, ActionsType.Create, I18n.T("短信发送"), log, (byte)result.status);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("系统发送短信失败(线程)：{0}", ex.Message), ex);
            }
        }
        /// <summary>
        /// Example: with keys 姓名 and 账户余额, "[姓名]您好，余额[账户余额]，[姓名]" becomes "{0}您好，余额{1}，{0}", and
        /// the names 姓名 and 账户余额 are returned. Null or empty keys leave content untouched and
        /// return an empty list.
        /// </summary>
        private List<string> ReplaceTemplate(List<string> keys, ref string content)
        {
            Dictionary<string, int> kvs = new Dictionary<string, int>();
            if (keys != null && keys.Count > 0)
            {
                List<string> lstKeys = new List<string>();
                // The lazy quantifier takes the shortest bracketed span, so "[a][b]" yields a and
                // b separately rather than a single "a][b".
                string pattern = @"(\[.+?\])";
                string replacement = "$1";
                MatchCollection matchColl = Regex.Matches(content, pattern);
                foreach (Match match in matchColl)
                {
                    // Result("$1") is the whole bracketed text; stripping every bracket leaves the
                    // bare name.
                    lstKeys.Add(match.Result(replacement).Replace("[", "").Replace("]", ""));
                }
                for (int j = 0, index = 0; j < lstKeys.Count; j++)
                {
                    // Names missing from the configured list are skipped, so their brackets remain
                    // in the content.
                    if (keys.Contains(lstKeys[j]))
                    {
                        // The first appearance of a name takes the next index. Replace swaps every
                        // occurrence of that bracket text at once, so a repeated name ends up with
                        // the same index.
                        if (!kvs.ContainsKey(lstKeys[j]))
                        {
                            kvs.Add(lstKeys[j], index);
                            content = content.Replace("[" + lstKeys[j] + "]", "{" + index + "}");
                            index++;
                        }
                        else
                            content = content.Replace("[" + lstKeys[j] + "]", "{" + kvs[lstKeys[j]] + "}");
                    }
                }
            }
            // The index each name received is stored in kvs; callers pair the i-th returned name
            // with placeholder {i}.
            return new List<string>(kvs.Keys);
        }

        /// <summary>
        /// 根据模板的 tempkey 读取对应的通配符
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        private List<string> GetSMSWildCardKeys(SMSMsgTemplate template)
        {
            // Looks up the configured wildcard entry by template key; a null entry yields an empty
            // list. A value of "姓名|卡号" gives the names 姓名 and 卡号.
            SysSMSWildcard wildcard = ConfigureManager.WildcardConfig.Wildcards[template.TempKey];
            List<string> lst = new List<string>();

            string[] arr = wildcard == null ? new string[0] : wildcard.Value.Split('|');

            lst.AddRange(arr);

            return lst;

        }
        /// <summary>
        /// 获取短信通配符
        /// </summary>
        public string GetSMSWildCardValue(string TempKey)
        {
            try
            {
                // A missing entry, or any exception from the configuration lookup, yields an empty
                // string.
                if (ConfigureManager.WildcardConfig.Wildcards[TempKey] != null)
                {
                    return ConfigureManager.WildcardConfig.Wildcards[TempKey].Value;
                }
                return "";
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Batch variant: fills the template once per mobile from that mobile's own parameter
        /// dictionary, without the per-field formatting of the single-message overload, and sends
        /// the whole batch on one background thread.
        /// </summary>
        public void SendSysSMS(string tempKey, Dictionary<string, Dictionary<string, string>> mcDic)
        {
            // Returns without any report when no account string is set or State is 1.
            if (string.IsNullOrEmpty(_WorkContext.SmsEvent))
                return;
            if (_WorkContext.State == 1) return;
            // No TempType filter is applied here, and Single receives true rather than false.
            SMSMsgTemplate template = _SMSMsgTemplateRepository.Single(p => (p.CompID == _WorkContext.CompID) && (p.TempKey == tempKey), true);
            if (template != null)
            {
                List<string> key = GetSMSWildCardKeys(template);
                string result = template.TempContent;

                List<string> parametersValue = ReplaceTemplate(key, ref result);

                IDictionary<string, string> parameters = new Dictionary<string, string>();
                Dictionary<string, string> batch = new Dictionary<string, string>();
                foreach (var mobileval in mcDic.Keys)
                {
                    // Keys that fail IsMobile are dropped; input with no valid mobile still starts
                    // the worker with an empty batch.
                    if (mobileval.IsMobile())
                    {
                        parameters = mcDic[mobileval];

                        object[] values = new object[parametersValue.Count];

                        for (int i = 0; i < parametersValue.Count; i++)
                        {
                            string paramValue = "";
                            // A missing parameter leaves null, which string.Format prints as
                            // empty.
                            parameters.TryGetValue(parametersValue[i], out paramValue);
                            values[i] = paramValue;
                        }
                        // This formatting is not inside a try, so a malformed template throws to
                        // the caller.
                        string temp_Content = string.Format(result, values);

                        // Each call collects its own messages; the thread hands them to mc while
                        // holding the send lock.
                        batch.Add(mobileval, temp_Content);
                    }
                }
                // 发送短信
                new Thread(() => { lock (_SendLock) { mc = batch; SendSysSMSByMCThread(); } }) { IsBackground = true }.Start();
            }
        }
        /// <summary>
        /// 发送短信 
        /// </summary>
        private void SendSysSMSByMCThread()
        {
            // Runs on the background thread with _SendLock held and reads the batch from mc.
            string strTemp = "";
            // 获取短信发送者的签名
            // 发送短信
            var smsmsg = GetSmsSign(_WorkContext.ShopID);
            // With no account, nothing is sent and no flow log is written.
            if (smsmsg != null && !string.IsNullOrEmpty(_WorkContext.SmsEvent))
            {
                Dictionary<string, string> mcDic = new Dictionary<string, string>();
                int messagenum = 0;
                // Each text gets the signature appended, and segments are counted per text and
                // summed. Texts of 60 and 80 processed characters give 1 + 2 = 3.
                foreach (var mobileNum in mc.Keys)
                {
                    mcDic.Add(mobileNum, string.Format("{0}{1}", mc[mobileNum], smsmsg.SmsSign));
                    messagenum += int.Parse(Math.Ceiling(AppSMSService.ProcessContentZT(string.Format("{0}{1}", mc[mobileNum], smsmsg.SmsSign), SmsPropertyEnum.notify, smsmsg.Gallery_AD).Length / 67.0).ToString());
                }
                ToClientJson result = new ToClientJson(0, "");
                //判断短信条数是否够发短信
                if (new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString).Instance.Contains("tbl_shop", string.Format(" CompID={0} and Id='{1}' and MessageNumber >= {2}", _WorkContext.CompID, EscapeSql(_WorkContext.ShopID), messagenum)))
                {
                    result.status = (int)ToClientJsonStatus.Success;
                }
                else
                {
                    result.msg = string.Format("【{0}】分店短信余额不足，发送失败！", _WorkContext.ShopName);
                }
                if (result.status == (int)ToClientJsonStatus.Success)
                {
                    #region 发送短信方式二 定时尽快发送
                    long senddatatime = 0;
                    // SendSms2016 takes the mobile-to-text map, so each recipient gets its own
                    // text. The summed count is subtracted only on a "1" reply.
                    if (AppSMSService.SendSms2016(SmsPropertyEnum.notify, smsmsg.serialNumber, smsmsg.serialPassword, mcDic,
                        senddatatime, _WorkContext.CompID, _WorkContext.ShopID, out strTemp) == "1")
                    {
                        new ShopInfoService(_WorkContext).SubtractSmsNumberByShop(messagenum, _WorkContext.ShopID);
                    }
                    else
                    {
                        result.status = (int)ToClientJsonStatus.Error;
                        result.msg = strTemp;
                    }

                    #endregion

                }
                string log = "";
                if (result.status == (int)ToClientJsonStatus.Success)
                {
                    log = "发送短信成功";
                }
                else
                {
                    log = string.Format("发送短信失败：{0}", result.msg);
                }
                // The log records mc, which holds the texts without the signature, not the signed
                // mcDic.
                CreateFlowLog(null, mc, ActionsType.Create, I18n.T("短信发送"), log, (byte)result.status);
            }
        }
        /// <summary>
        /// 发送短信 
        /// SmsSendHelper - SendSysSMS
        /// </summary>
        public bool SendSysSMS(Dictionary<string, string> mcDic, out string errorMsg)
        {
            // Synchronous batch send of prepared texts. Returns true only when the balance check
            // passes and the provider replies "1". A missing account gives false with 短信帐号异常;
            // State 1 or a null GetSmsSign result gives false with an empty errorMsg.
            errorMsg = "";

            string strTemp = "";
            if (string.IsNullOrEmpty(_WorkContext.SmsEvent))
            {
                errorMsg = "短信帐号异常";
                return false;
            }

            if (_WorkContext.State == 1) return false;
            // 获取短信发送者的签名
            // 发送短信
            var smsmsg = GetSmsSign(_WorkContext.ShopID);
            if (smsmsg != null)
            {
                Dictionary<string, string> mcDicnew = new Dictionary<string, string>();
                int messagenum = 0;
                // Appends the signature and sums segments per text, as in SendSysSMSByMCThread.
                foreach (var mobileNum in mcDic.Keys)
                {
                    mcDicnew.Add(mobileNum, string.Format("{0}{1}", mcDic[mobileNum], smsmsg.SmsSign));
                    messagenum += int.Parse(Math.Ceiling(AppSMSService.ProcessContentZT(string.Format("{0}{1}", mcDic[mobileNum], smsmsg.SmsSign), SmsPropertyEnum.notify, smsmsg.Gallery_AD).Length / 67.0).ToString());
                }
                ToClientJson result = new ToClientJson(0, "");
                //判断短信条数是否够发短信
                if (new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString).Instance.Contains("tbl_shop", string.Format(" CompID={0} and Id='{1}' and MessageNumber >= {2}", _WorkContext.CompID, EscapeSql(_WorkContext.ShopID), messagenum)))
                {
                    result.status = (int)ToClientJsonStatus.Success;
                }
                else
                {
                    result.msg = string.Format("【{0}】分店短信余额不足，发送失败！", _WorkContext.ShopName);
                }
                if (result.status == (int)ToClientJsonStatus.Success)
                {
                    #region 发送短信方式二 定时尽快发送
                    long senddatatime = 0;
                    if (AppSMSService.SendSms2016(SmsPropertyEnum.notify, smsmsg.serialNumber, smsmsg.serialPassword, mcDicnew,
                        senddatatime, _WorkContext.CompID, _WorkContext.ShopID, out strTemp) == "1")
                    {
                        new ShopInfoService(_WorkContext).SubtractSmsNumberByShop(messagenum, _WorkContext.ShopID);
                    }
                    else
                    {
                        result.status = (int)ToClientJsonStatus.Error;
                        errorMsg = strTemp;
                        // A provider failure returns the provider's error text without writing a
                        // flow log.
                        return false;
                    }

                    #endregion
                }
                string log = "";
                if (result.status == (int)ToClientJsonStatus.Success)
                {
                    log = "发送短信成功";
                }
                else
                {
                    // Insufficient balance returns the formatted failure message, also without a
                    // flow log, so this path logs only successful sends.
                    log = string.Format("发送短信失败：{0}", result.msg);
                    errorMsg = log;
                    return false;
                }
                // Logs the caller's texts without the signature; errorMsg carries the success
                // text.
                CreateFlowLog(null, mcDic, ActionsType.Create, I18n.T("短信发送"), log, (byte)result.status);
                errorMsg = log;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Follows the same flow as the synchronous batch SendSysSMS, except that the provider send
        /// is marked promotion rather than notify. The segment count still uses notify.
        /// </summary>
        public bool SendEventSMS(Dictionary<string, string> mcDic, out string errorMsg)
        {
            errorMsg = "";

            string strTemp = "";
            if (string.IsNullOrEmpty(_WorkContext.SmsEvent))
            {
                errorMsg = "短信帐号异常";
                return false;
            }

            if (_WorkContext.State == 1) return false;
            // 获取短信发送者的签名
            // 发送短信
            var smsmsg = GetSmsSign(_WorkContext.ShopID);
            if (smsmsg != null)
            {
                Dictionary<string, string> mcDicnew = new Dictionary<string, string>();
                int messagenum = 0;
                foreach (var mobileNum in mcDic.Keys)
                {
                    mcDicnew.Add(mobileNum, string.Format("{0}{1}", mcDic[mobileNum], smsmsg.SmsSign));
                    messagenum += int.Parse(Math.Ceiling(AppSMSService.ProcessContentZT(string.Format("{0}{1}", mcDic[mobileNum], smsmsg.SmsSign), SmsPropertyEnum.notify, smsmsg.Gallery_AD).Length / 67.0).ToString());
                }
                ToClientJson result = new ToClientJson(0, "");
                //判断短信条数是否够发短信
                if (new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString).Instance.Contains("tbl_shop", string.Format(" CompID={0} and Id='{1}' and MessageNumber >= {2}", _WorkContext.CompID, EscapeSql(_WorkContext.ShopID), messagenum)))
                {
                    result.status = (int)ToClientJsonStatus.Success;
                }
                else
                {
                    result.msg = string.Format("【{0}】分店短信余额不足，发送失败！", _WorkContext.ShopName);
                }
                if (result.status == (int)ToClientJsonStatus.Success)
                {
                    #region 发送短信方式二 定时尽快发送
                    long senddatatime = 0;
                    if (AppSMSService.SendSms2016(sendType: SmsPropertyEnum.promotion, serialNumber: smsmsg.serialNumber, serialPwd: smsmsg.serialPassword, mc: mcDicnew,
                        time: senddatatime, CompID: _WorkContext.CompID, ShopID: _WorkContext.ShopID, error: out strTemp) == "1")
                    {
                        new ShopInfoService(_WorkContext).SubtractSmsNumberByShop(messagenum, _WorkContext.ShopID);
                    }
                    else
                    {
                        result.status = (int)ToClientJsonStatus.Error;
                        errorMsg = strTemp;
                        return false;
                    }

                    #endregion
                }
                string log = "";
                if (result.status == (int)ToClientJsonStatus.Success)
                {
                    log = "发送短信成功";
                }
                else
                {
                    log = string.Format("发送短信失败：{0}", result.msg);
                    errorMsg = log;
                    return false;
                }
                CreateFlowLog(null, mcDic, ActionsType.Create, I18n.T("短信发送"), log, (byte)result.status);
                errorMsg = log;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 群发消息
        /// </summary>
        /// <param name="mobiles"></param>
        /// <param name="content"></param>
        /// <param name="datatime"></param>
        /// <returns></returns>
        public bool SendSmsByGroup(SmsType smsType,string[] mobiles, string content, long datatime, out string errorMsg)
        {
            // Sends one text to many mobiles and returns true only after a passing balance check
            // and a "1" reply. State 1, or a null GetSmsSign result, returns false with an empty
            // errorMsg.
            string strTemp = string.Empty;
            errorMsg = string.Empty;
            bool flag = false;
            if (_WorkContext.State == 1) return flag;
            // 获取短信发送者的签名
            var smsmsg = GetSmsSign(_WorkContext.ShopID);
            if (smsmsg != null)
            {
                // A blank SmsAd blocks sending and sets 暂未开启短信账户. SmsEvent is not checked directly
                // here; GetSmsSign returns null when it is blank.
                if (!string.IsNullOrEmpty(_WorkContext.SmsAd))
                {
                    content += smsmsg.SmsSign;
                    ToClientJson result = new ToClientJson(0, "");
                    //判断短信条数是否够发短信
                    int messagenum = int.Parse(Math.Ceiling(AppSMSService.ProcessContentZT(content, SmsPropertyEnum.promotion, smsmsg.Gallery_AD).Length / 67.0).ToString());
                    // Segments of the signed text times recipients: 2 segments to 50 mobiles need
                    // 100.
                    messagenum = messagenum * mobiles.Length;
                    if (new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString).Instance.Contains("tbl_shop", string.Format(" CompID={0} and Id='{1}' and MessageNumber >= {2}", _WorkContext.CompID, EscapeSql(_WorkContext.ShopID), messagenum)))
                    {
                        result.status = (int)ToClientJsonStatus.Success;
                    }
                    else
                    {
                        result.msg = string.Format("【{0}】分店短信余额不足，发送失败！", _WorkContext.ShopName);
                    }
                    if (result.status == (int)ToClientJsonStatus.Success)
                    {
                        #region 发送短信方式二 定时尽快发送
                        long senddatatime = 0;
                        // A positive datatime is passed on as the send time; zero or a negative
                        // value sends 0.
                        if (datatime > 0)
                        {
                            senddatatime = datatime;
                        }
                        // errorMsg first receives the provider's text, then is overwritten below
                        // by the log message on every path through this block.
                        if (AppSMSService.SendSmsSame2016(sendType: SmsPropertyEnum.promotion,
                            serialNumber: smsmsg.serialNumber, serialPwd: smsmsg.serialPassword, mobile: mobiles,
                            content: content, time: senddatatime, CompID: _WorkContext.CompID, ShopID: _WorkContext.ShopID, error: out errorMsg) == "1")
                        {
                            new ShopInfoService(_WorkContext).SubtractSmsNumberByShop(messagenum, _WorkContext.ShopID);
                        }
                        else
                        {
                            result.status = (int)ToClientJsonStatus.Error;
                            result.msg = errorMsg;
                        }
                        #endregion

                    }
                    string log = "";
                    if (result.status == (int)ToClientJsonStatus.Success)
                    {
                        flag = true;
                        log = "发送短信成功";
                    }
                    else
                    {
                        log = string.Format("发送短信失败：{0}", result.msg);
                    }
                    errorMsg = log;
                    // Unlike the synchronous batch senders, this method writes a flow log on
                    // failure too.
                    CreateFlowLog(null, new { mobiles = mobiles == null ? "" : mobiles.Join(","), content = content }, ActionsType.Create, I18n.T("短信发送"), log, (byte)result.status);
                }
                else
                {
                    errorMsg = "暂未开启短信账户";
                }
            }
            return flag;
        }

        /// <summary>
        /// Promotional group send with the same balance, send and log steps as SendSmsByGroup, but
        /// with no State check.
        /// </summary>
        internal bool SendADSMS(string[] mobiles, string content, long datatime, out string errorMsg)
        {
            errorMsg = string.Empty;
            bool flag = false;
            var smsmsg = GetSmsSign(_WorkContext.ShopID);
            if (smsmsg != null)
            {
                // A blank SmsAd returns false with an empty errorMsg.
                if (string.IsNullOrEmpty(_WorkContext.SmsAd))
                    return flag;
                content += smsmsg.SmsSign;
                ToClientJson result = new ToClientJson(0, "");
                //判断短信条数是否够发短信
                int messagenum = int.Parse(Math.Ceiling(AppSMSService.ProcessContentZT(content, SmsPropertyEnum.promotion, smsmsg.Gallery_AD).Length / 67.0).ToString());
                messagenum = messagenum * mobiles.Length;
                if (new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString).Instance.Contains("tbl_shop", string.Format(" CompID={0} and Id='{1}' and MessageNumber >= {2}", _WorkContext.CompID, EscapeSql(_WorkContext.ShopID), messagenum)))
                {
                    result.status = (int)ToClientJsonStatus.Success;
                }
                else
                {
                    result.msg = string.Format("【{0}】分店短信余额不足，发送失败！", _WorkContext.ShopName);
                }
                if (result.status == (int)ToClientJsonStatus.Success)
                {
                    #region 发送短信方式二 定时尽快发送
                    long senddatatime = 0;
                    if (AppSMSService.SendSmsSame2016(sendType: SmsPropertyEnum.promotion, serialNumber: smsmsg.serialNumber, serialPwd: smsmsg.serialPassword, mobile: mobiles,
                        content: content, time: senddatatime, CompID: _WorkContext.CompID, ShopID: _WorkContext.ShopID,
                        error: out errorMsg) == "1")
                    {
                        // On success, errorMsg keeps whatever SendSmsSame2016 wrote; on failure,
                        // it becomes the log text below.
                        new ShopInfoService(_WorkContext).SubtractSmsNumberByShop(messagenum, _WorkContext.ShopID);
                    }
                    else
                    {
                        result.status = (int)ToClientJsonStatus.Error;
                        result.msg = errorMsg;

                    }
                    #endregion

                }
                string log = "";
                if (result.status == (int)ToClientJsonStatus.Success)
                {
                    flag = true;
                    log = "发送短信成功";
                }
                else
                {
                    log = string.Format("发送短信失败：{0}", result.msg);
                    errorMsg = log;
                }
                CreateFlowLog(null, new { mobiles = mobiles == null ? "" : mobiles.Join(","), content = content }, ActionsType.Create, I18n.T("短信发送"), log, (byte)result.status);
            }
            return flag;
        }

        /// <summary>
        /// 判断模板通配符是否存在
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool CheckContentWildCard(SMSMsgTemplate sysTemp, out string msg)
        {

            // template is a local copy passed by ref, so sysTemp.TempContent stays unchanged.
            // StringUtil.ReplaceTemplate returns the names checked against the configured list.
            string template = sysTemp.TempContent;
            List<string> Keys = StringUtil.ReplaceTemplate(ref template, true);
            List<string> WC_Keys = GetSMSWildCardKeys(sysTemp);

            bool result = true;
            List<string> NotExistKeys = new List<string>();
            if (Keys.Count > 0)
            {
                foreach (string k in Keys)
                {
                    if (!WC_Keys.Contains(k))
                    {
                        NotExistKeys.Add(k);
                    }
                }
            }
            msg = "";
            // Example: the template uses 姓名 and 生日, and the configuration lists 姓名|卡号. The result
            // is false with msg 通配符【生日】不存在; several missing names are joined with 、.
            if (NotExistKeys.Count > 0)
            {
                result = false;
                msg = string.Format("通配符【{0}】不存在", NotExistKeys.ToArray().Join("、"));
            }
            return result;
        }

        public bool SendSmsVCode(string mobile, string content)
        {

            // The account company comes from the SmsVcodeUser app setting and the balance shop
            // from MShopID, not from the work context. Only the signature and serial come from
            // GetSmsSign for the work context's shop.
            string strTemp = string.Empty;
            bool flag = false;
            //发送短信
            string strVcodeUser = Configs.AppSettingsValue("SmsVcodeUser", "");
            string shopId = Configs.AppSettingsValue("MShopID", "");
            CompInfo compInfo = new CompService().GetCompInfoByCode(strVcodeUser);
            var smsmsg = GetSmsSign(_WorkContext.ShopID);
            if (smsmsg != null)
            {
                // A blank SmsAd on that company returns false.
                if (string.IsNullOrWhiteSpace(compInfo.SmsAd))
                    return flag;
                content += smsmsg.SmsSign;
                //短信签名
                List<string> toContentMobiles = new List<string>();
                toContentMobiles.Add(mobile);
                ToClientJson result = new ToClientJson(0, "");
                //判断短信条数是否够发短信
                int messagenum = int.Parse(Math.Ceiling(AppSMSService.ProcessContentZT(content, SmsPropertyEnum.notify, smsmsg.Gallery_AD).Length / 67.0).ToString());
                messagenum = messagenum * toContentMobiles.Count;
                // The connection string is built from the company's DB server id and its decrypted
                // outside connection info.
                string strDBConn = DBConnectionStrings.GetConnectionStringByMySQL(compInfo.DBServerID, SecureHelper.DecryptConnectionString(compInfo.DbInfoOutside));
                GarvetraDapperHelper h = new GarvetraDapperHelper(DatabaseType.MySql, strDBConn);
                using (System.Data.IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MySql, strDBConn))
                {
                    conn.Open();
                    // Reads the MShopID shop row directly and compares its MessageNumber with the
                    // count in code rather than in SQL.
                    ShopInfo shop = h.Instance.Single<ShopInfo>("select * from tbl_shop where Id=@Id", new { Id = shopId });
                    if (shop != null && shop.MessageNumber >= messagenum)
                    {
                        #region 发送短信方式二 定时尽快发送
                        long senddatatime = 0;
                        if (AppSMSService.SendSmsSame2016(SmsPropertyEnum.notify,
                            smsmsg.serialNumber, smsmsg.serialPassword, toContentMobiles.ToArray(),
                        content, senddatatime, compInfo.ID, shopId, out strTemp) == "1")
                        {
                            // The new balance is computed locally and written back, updating only
                            // the MessageNumber column.
                            shop.MessageNumber = shop.MessageNumber - messagenum;
                            h.Instance.Update<ShopInfo>(shop, "tbl_shop"
                            , string.Format("Id='{0}'", EscapeSql(shop.Id)), new string[] { "MessageNumber" });
                            flag = true;
                        }
                        else
                        {
                            result.status = (int)ToClientJsonStatus.Error;
                            result.msg = strTemp;

                        }
                        #endregion

                    }
                    else
                    {
                        result.msg = string.Format("【{0}】短信余额不足，发送失败！", compInfo.CompName);
                    }
                }


            }
            return flag;
        }
        #region 发送短信通知验证码
        /// <summary>
        /// 发送短信通知验证码
        /// </summary>
        /// <param name="mobile"></param>
        /// <param name="content"></param>
        public ToResultJson SendSmsValidationCode(string mobile, string content, string userSign = "")
        {
            // One cache record per mobile, under validationcode:<mobile>, holds the code, send
            // count and send times that drive the limits below.
            ValidationCodeModel validationObj = LuckCache.CacheInstance.Get<ValidationCodeModel>(string.Format("validationcode:{0}", mobile));
            if (validationObj != null)
            {
                // A request within 60 seconds of PreSendTime is refused with 009991.
                var sub = DateTime.Now.Subtract(StringExtension.ToDate(validationObj.PreSendTime.ToString()).ToDateTime(DateTime.Now));
                if (sub.TotalSeconds < 60)
                {
                    return new ToResultJson(0, "009991", "60秒内不能重复获取验证码");
                }
                // subdate runs from midnight of the day of SendTime. For example, a first send
                // today at 08:00 with five sends made, checked at 15:00, gives 0.625 days and is
                // refused with 009990. A first send yesterday at 09:00, checked today at 10:00,
                // gives 1.42 days, so the record is dropped below.
                var subdate = DateTime.Now.Subtract(StringExtension.ToDate(validationObj.SendTime.ToString()).ToDateTime(DateTime.Now).Date);
                if (validationObj.SendNum > 4 && subdate.TotalDays <= 1)
                {
                    return new ToResultJson(0, "009990", "一天只能获取5次验证码");
                }
                // After a full day the record is removed, and a fresh one is created on the next
                // success.
                if (subdate.TotalDays >= 1)
                {
                    LuckCache.CacheInstance.Remove(string.Format("validationcode:{0}", mobile));
                    validationObj = null;
                }
            }

            // The sign is wrapped in 【】; the default empty userSign yields 【】.
            string userSignTemp = string.Format("【{0}】", userSign);

            //发送短信
            string Code = content.Substring(content.Length - 4, 4);
            content += userSignTemp;
            // Sends through AppSMSService.SendSmsVcode with no shop balance check, subtraction or
            // flow log.
            if (AppSMSService.SendSmsVcode(mobile, content))
            {
                if (validationObj != null)
                {
                    validationObj.Code = Code;
                    validationObj.Mobiles = mobile;
                    // SendTime is left unchanged on an existing record, so the daily window stays
                    // tied to the first send's day.
                    validationObj.SendNum += 1;
                    validationObj.PreSendTime = DateTime.Now.ToLongValue();
                    validationObj.State = 0;

                    // Each successful send re-adds the record with an expiry one day ahead.
                    LuckCache.CacheInstance.Add(string.Format("validationcode:{0}", mobile), validationObj, DateTime.Now.AddDays(1));
                }
                else
                {
                    long now = DateTime.Now.ToLongValue();
                    ValidationCodeModel vm = new ValidationCodeModel();
                    vm.Code = Code;
                    vm.Mobiles = mobile;
                    vm.PreSendTime = vm.SendTime = now;
                    vm.SendNum = 1;
                    vm.State = 0;
                    LuckCache.CacheInstance.Add(string.Format("validationcode:{0}", mobile), vm, DateTime.Now.AddDays(1));
                }
                return new ToResultJson(1, "000000", "发送成功");
            }
            // Reached only when the provider call fails; the cache is left untouched.
            return new ToResultJson(0, "999999", "发送失败");

        }

        /// <summary>
        /// 发送微信中的业务验证码
        /// </summary>
        /// <param name="mobile"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public ToResultJson SendWeChatValidationCode(string mobile, string content)
        {
            // Uses the same cache key and limits as SendSmsValidationCode, so both methods share
            // one quota per mobile.
            ValidationCodeModel validationObj = LuckCache.CacheInstance.Get<ValidationCodeModel>(string.Format("validationcode:{0}", mobile));
            if (validationObj != null)
            {
                var sub = DateTime.Now.Subtract(StringExtension.ToDate(validationObj.PreSendTime.ToString()).ToDateTime(DateTime.Now));
                if (sub.TotalSeconds < 60)
                {
                    return new ToResultJson(0, "009991", "60秒内不能重复获取验证码");
                }
                var subdate = DateTime.Now.Subtract(StringExtension.ToDate(validationObj.SendTime.ToString()).ToDateTime(DateTime.Now).Date);
                if (validationObj.SendNum > 4 && subdate.TotalDays <= 1)
                {
                    return new ToResultJson(0, "009990", "一天只能获取5次验证码");
                }
                if (subdate.TotalDays >= 1)
                {
                    LuckCache.CacheInstance.Remove(string.Format("validationcode:{0}", mobile));
                    validationObj = null;
                }
            }

            string strTemp = string.Empty;

            //发送短信
            var smsmsg = GetSmsSign(_WorkContext.ShopID);
            // Requires an account, a non-blank SmsAd, a nonzero CompID and an MShopID; otherwise
            // it returns 发送验证码配置有误.
            if (smsmsg != null && !string.IsNullOrWhiteSpace(_WorkContext.SmsAd) && _WorkContext.CompID != 0 && !string.IsNullOrEmpty(_WorkContext.MShopID))
            {
                string smsAd = smsmsg.Gallery_AD;
                // The code is the last four characters of content before the signature is
                // appended.
                string Code = content.Substring(content.Length - 4, 4);
                content += smsmsg.SmsSign;
                List<string> toContentMobiles = new List<string>();
                toContentMobiles.Add(mobile);
                // A fixed count of 1 is checked against the ShopID row, while the send and the
                // subtraction below use MShopID.
                int messagenum = 1;
                if (!new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString).Instance.Contains("tbl_shop", string.Format(" CompID={0} and Id='{1}' and MessageNumber >= {2}", _WorkContext.CompID, EscapeSql(_WorkContext.ShopID), messagenum)))
                {
                    return new ToResultJson(0, "999999", string.Format("【{0}】分店短信余额不足，发送失败！", _WorkContext.ShopName));
                }
                if (AppSMSService.SendSmsSame2016(SmsPropertyEnum.notify, smsmsg.serialNumber, smsmsg.serialPassword, toContentMobiles.ToArray(),
                        content, 0, _WorkContext.CompID, _WorkContext.MShopID, out strTemp) == "1")
                {
                    // The cache record is written only after a "1" reply and the subtraction.
                    new ShopInfoService(_WorkContext).SubtractSmsNumberByShop(messagenum, _WorkContext.MShopID);
                    if (validationObj != null)
                    {
                        validationObj.Code = Code;
                        validationObj.Mobiles = mobile;
                        validationObj.SendNum += 1;
                        validationObj.PreSendTime = DateTime.Now.ToLongValue();
                        validationObj.State = 0;

                        LuckCache.CacheInstance.Add(string.Format("validationcode:{0}", mobile), validationObj, DateTime.Now.AddDays(1));
                    }
                    else
                    {
                        long now = DateTime.Now.ToLongValue();
                        ValidationCodeModel vm = new ValidationCodeModel();
                        vm.Code = Code;
                        vm.Mobiles = mobile;
                        vm.PreSendTime = vm.SendTime = now;
                        vm.SendNum = 1;
                        vm.State = 0;
                        LuckCache.CacheInstance.Add(string.Format("validationcode:{0}", mobile), vm, DateTime.Now.AddDays(1));
                    }

                    return new ToResultJson(1, "000000", "发送成功");
                }
                // The provider's error text goes to LoggerHelper.Redis; the caller receives only
                // the generic 发送失败.
                LoggerHelper.Redis("验证码发送失败：" + strTemp);

                return new ToResultJson(0, "999999", "发送失败");

            }
            return new ToResultJson(0, "999999", "发送验证码配置有误");
        }

        /// <summary>
        /// 短信发送账号
        /// </summary>
        public class SMSMsg
        {
            /// <summary>
            /// Account serial, taken from the part of SmsEvent before '|'.
            /// </summary>
            public string serialNumber { get; set; }
            /// <summary>
            /// Account password, taken from the part of SmsEvent after the first '|'.
            /// </summary>
            public string serialPassword { get; set; }
            /// <summary>
            /// 会员卡推广通配符 
            /// </summary>
            public string Gallery_AD { get; set; }
            /// <summary>
            /// 短信签名
            /// </summary>
            public string SmsSign { get; set; }
        }
        #endregion
    }
}
