/*
 * Serves database lookups and SMS sending for a company context. A MySQL helper on the
 * manage-center read connection reads database-server rows, while master and shop rows come from
 * SQL Server helpers built per call from the ChainWorkContext and filtered by its CompID. Writes
 * use the context's ConnectString and reads use ReadConnectString. Verification-code sending keeps
 * two cache entries, one per client IP and one per mobile; both are checked before the send and
 * updated only after the SMS provider reports success. Registration SMS takes its channel from
 * SmsAd and app settings and has no cache limits.
 */
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using Luck.Common.Utility;
using Luck.Common.Log4Net;
using Luck.Garvetra.SMS;
using Luck.Common.Extensions;
using System.Collections.Generic;

namespace Luck.Server.Application
{
    public class DbServerService
    {
        /// <summary>
        /// Built once per service instance against the manage-center read connection; among the
        /// methods here only GetBraneTiaDBServer uses it.
        /// </summary>
        private ServerDapperHelper _ServerDapperHelper = new ServerDapperHelper(Luck.Common.Core.DatabaseType.MySQL, DBConnectionStrings.WelrelixManageCenterReadConnStr);

        public DBServer_BraneTia GetBraneTiaDBServer(int dbid)
        {
            return _ServerDapperHelper.Instance.Single<DBServer_BraneTia>("SELECT * FROM tbl_qyb_database WHERE Id = @Id", new { Id = dbid });

        }

        public Master_BraneTia GetByBraneTiaAccount(string account, ChainWorkContext _WorkContext)
        {
            // Matches on both account and CompID, so the same account name under another company
            // is not returned.
            return new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.SqlServer, _WorkContext.ReadConnectString).Instance.Single<Master_BraneTia>("SELECT * FROM [Master]  WHERE MasterAccount = @MasterAccount and CompID = @CompID", new { MasterAccount = account, CompID = _WorkContext.CompID });
        }

        public ToResultJson UpdateBraneTiaPassword(MasterInputDto inputDto, ChainWorkContext _WorkContext)
        {
            ToResultJson result = new ToResultJson();
            // The hash overwrites inputDto.Password, so the caller's DTO holds the MD5 value after
            // this call.
            inputDto.Password = SecureHelper.MD5(inputDto.Password);
            // Uses ConnectString rather than ReadConnectString because it writes; the CompID
            // condition means an Id belonging to another company matches zero rows.
            int success = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.SqlServer, _WorkContext.ConnectString).Instance.Update("UPDATE [Master] SET Password = @Password WHERE Id = @Id and CompID = @CompID", new { Password = inputDto.Password, Id = inputDto.Id, CompID = _WorkContext.CompID });
            // status stays at its default unless at least one row changed; an unknown Id gives 0
            // rows and no status 1.
            if (success > 0)
            {
                result.status = 1;
            }

            return result;
        }

        public ShopInfo_BraneTia GetByBraneTiaID(string Id, ChainWorkContext _WorkContext)
        {
            return new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.SqlServer, _WorkContext.ReadConnectString).Instance.Single<ShopInfo_BraneTia>("SELECT * FROM [Shop]  WHERE Id = @Id and CompID = @CompID", new { Id = Id, CompID = _WorkContext.CompID });
        }

        #region 短信验证码发送
        /// <summary>
        /// Rate-limits by IP and by mobile: at most five recorded sends per window for each, and
        /// one send per mobile every 60 seconds. The last four characters of content are taken as
        /// the code before UserSign is appended in 【】 brackets.
        /// </summary>
        public ToResultJson SendSmsValidationCode(string mobile, string content, string UserSign = "")
        {
            string ip = WebHelper.GetIP();
            // The IP check runs first, so an IP over its limit is refused before the mobile's
            // 60-second check is reached.
            ValidationCodeModel validationIpModel = LuckCache.CacheInstance.Get<ValidationCodeModel>(string.Format("validationcodeip:{0}", ip));
            if (validationIpModel != null)
            {
                // Days are counted from midnight of the first send's date, not from the send
                // itself: a first send yesterday at 10:00 checked today at 09:00 gives 33 hours,
                // TotalDays 1.375, so the limit no longer applies and the entry is reset below.
                var TotalDays = DateTime.Now.Subtract(validationIpModel.SendTime.ToString().ToDate().ToDateTime(DateTime.Now).Date).TotalDays;
                // SendNum > 4 means five sends are already recorded; at exactly TotalDays 1 this
                // refusal is reached before the reset.
                if (validationIpModel.SendNum > 4 && TotalDays <= 1)//一天只能获取5次验证码
                {
                    return new ToResultJson(0, "009990", "一天只能获取5次验证码");
                }
                // Dropping the entry restarts counting; the local is nulled so the success branch
                // creates a fresh record with SendNum 1.
                if (TotalDays >= 1)
                {
                    LuckCache.CacheInstance.Remove(string.Format("validationcodeip:{0}", ip));
                    validationIpModel = null;
                }
            }
            ValidationCodeModel validationCodeModel = LuckCache.CacheInstance.Get<ValidationCodeModel>(string.Format("validationcode:{0}", mobile));
            if (validationCodeModel != null)
            {
                // The cooldown uses PreSendTime, the latest successful send, measured exactly
                // rather than from midnight.
                if (DateTime.Now.Subtract(validationCodeModel.PreSendTime.ToString().ToDate().ToDateTime(DateTime.Now)).TotalSeconds < 60)
                {
                    return new ToResultJson(0, "009991", "60秒内不能重复获取验证码");
                }
                var TotalDays = DateTime.Now.Subtract(validationCodeModel.SendTime.ToString().ToDate().ToDateTime(DateTime.Now).Date).TotalDays;
                if (validationCodeModel.SendNum > 4 && TotalDays <= 1)//一天只能获取5次验证码
                {
                    return new ToResultJson(0, "009990", "一天只能获取5次验证码");
                }
                if (TotalDays >= 1)
                {
                    LuckCache.CacheInstance.Remove(string.Format("validationcode:{0}", mobile));
                    validationCodeModel = null;
                }
            }
            string smsSign = string.Format("【{0}】", UserSign);
            // content must be at least four characters or Substring throws; for "your code 1234"
            // the code is "1234", and taking it before the sign is appended keeps the sign out of
            // the code.
            var code = content.Substring(content.Length - 4, 4);
            content += smsSign;
            // Counters change only when the provider reports success, so failed sends count
            // towards neither limit.
            if (AppSMSService.SendSmsVcode(mobile, content))
            {
                if (validationIpModel != null)
                {
                    validationIpModel.Code = code;
                    // For the IP entry, Mobiles holds the IP address.
                    validationIpModel.Mobiles = ip;
                    validationIpModel.SendNum += 1;
                    validationIpModel.PreSendTime = DateTimeExtension.ToLongValue(DateTime.Now);
                    // Re-adding moves the cache expiry to one day from now on each send, while
                    // SendTime stays at the window's first send.
                    LuckCache.CacheInstance.Add(string.Format("validationcodeip:{0}", ip), validationIpModel, DateTime.Now.AddDays(1));
                }
                else
                {
                    long time = DateTimeExtension.ToLongValue(DateTime.Now);
                    // SendTime and PreSendTime start equal; later sends advance only PreSendTime
                    // and SendNum.
                    validationIpModel = new ValidationCodeModel()
                    {
                        Code = code,
                        Mobiles = ip,
                        PreSendTime = time,
                        SendTime = time,
                        SendNum = 1
                    };
                    LuckCache.CacheInstance.Add(string.Format("validationcodeip:{0}", ip), validationIpModel, DateTime.Now.AddDays(1));
                }

                if (validationCodeModel != null)
                {
                    validationCodeModel.Code = code;
                    validationCodeModel.Mobiles = mobile;
                    validationCodeModel.SendNum += 1;
                    validationCodeModel.PreSendTime = DateTimeExtension.ToLongValue(DateTime.Now);
                    LuckCache.CacheInstance.Add(string.Format("validationcode:{0}", mobile), validationCodeModel, DateTime.Now.AddDays(1));
                }
                else
                {
                    long time = DateTimeExtension.ToLongValue(DateTime.Now);
                    validationCodeModel = new ValidationCodeModel()
                    {
                        Code = code,
                        Mobiles = mobile,
                        PreSendTime = time,
                        SendTime = time,
                        SendNum = 1
                    };
                    LuckCache.CacheInstance.Add(string.Format("validationcode:{0}", mobile), validationCodeModel, DateTime.Now.AddDays(1));
                }
                return new ToResultJson(1, "000000", "发送成功");
            }
            else
            {
                return new ToResultJson(0, "999999", "发送失败");
            }
        }
        #endregion

        #region 发送代注册成功短信
        /// <summary>
        /// Sends one message through the SMS channel named by _WorkContext.SmsAd, which must read
        /// key|sign; without a '|' the second element does not exist and indexing it throws.
        /// </summary>
        public ToResultJson SendRegSuccessSms(string mobile, string content, ChainWorkContext _WorkContext, string agentSign)
        {
            string msgID = string.Empty;

            // Starts as the bare brackets 【】, which the check below matches, so the signature
            // comes from agentSign when given and otherwise from the gallery's UserSign.
            string SmsMessageContent = string.Format("【{0}】", "");
            string SmsVcodeCompID = Configs.AppSettingsValue("SmsVcodeCompID", "");
            string SmsVcodeShopID = Configs.AppSettingsValue("MShopID", "");
            // All three values are required; if any is blank the call returns the configuration
            // error without sending.
            if (!string.IsNullOrWhiteSpace(_WorkContext.SmsAd) && !string.IsNullOrEmpty(SmsVcodeCompID) && !string.IsNullOrEmpty(SmsVcodeShopID))
            {
                string[] smsad = _WorkContext.SmsAd.Split(new[] { '|' });
                string smsadkey = smsad[0];
                string smssign = smsad[1];


                if (SmsMessageContent.Trim() == "【】")
                {
                    Luck.Garvetra.SMS.SmsInfo smsinfo = AppSMSService.GetSmsInfoGallery(smsadkey, smssign);
                    SmsMessageContent = !string.IsNullOrEmpty(agentSign) ? string.Format("【{0}】", agentSign) : smsinfo.UserSign;
                }
                string smsVCode = content.Substring(content.Length - 4, 4);
                content += SmsMessageContent;
                List<string> receivernum = new List<string>();
                receivernum.Add(mobile);
                // SmsVcodeCompID must parse as an int or int.Parse throws FormatException; only a
                // return value of "1" counts as success.
                if (AppSMSService.SendSmsSame2016(SmsPropertyEnum.NonResponse, smsadkey, smssign,
                   receivernum.ToArray(), content, 0, int.Parse(SmsVcodeCompID), SmsVcodeShopID, out msgID) == "1")
                {
                    return new ToResultJson(1, "000000", "发送成功");
                }
                else
                {
                    // The msgID from the out parameter is logged with the failure.
                    LoggerHelper.Redis("验证码发送失败：" + msgID);
                    return new ToResultJson(0, "999999", "发送失败");
                }

            }
            else
            {
                return new ToResultJson(0, "999999", "发送验证码配置有误");
            }
        }
        #endregion
    }

    /// <summary>
    /// Cache record shared by the IP and mobile limits: times are longs from
    /// DateTimeExtension.ToLongValue, SendTime marks the window's first send, PreSendTime the
    /// latest one, and SendNum the count.
    /// </summary>
    public class ValidationCodeModel
    {
        public string Mobiles { get; set; }
        public string Code { get; set; }
        public long SendTime { get; set; }
        public long PreSendTime { get; set; }
        public long SendNum { get; set; }
    }
}
