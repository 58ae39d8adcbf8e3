/*
 * Checks an SMS account and queues messages for later delivery in MySQL. Each send or check path
 * first loads the account row by number and password through GetSmsInfoGallery. It then picks the
 * event or ad gateway columns for the three gallery slots and rejects locked or unauthorized
 * accounts. Ad content is rewritten through ProcessContentZT, priced with SmsContent2Count, and
 * the total is compared with Balance. Sends then hand a row to the P_InsertSmsTimed_2016
 * procedure, or one row per recipient to InsertBatchToSmsTimed, and report a string or int code
 * with text in the out error parameter. SendSmsVcode wraps SendSmsSame2023 for single verification
 * texts, using account settings from configuration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using System.Linq;
using Dapper;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Garvetra.Core;

namespace Luck.Garvetra.SMS
{
    public  class AppSMSService
    {
	  /// <summary>
	  /// Texts shorter than this many characters cost one unit; SmsContent2Count uses the constant
	  /// only for that test and divides by a literal 67.
	  /// </summary>
	  public const int SMSLimitNumber = 67;// 短信一条长度限制
        /// <summary>
        /// Comma-separated three-digit prefixes are split into arrays. SendSms2016 matches the
        /// first three characters of each recipient key against Unicom and then Telecom, and any
        /// number found in neither takes the default gallery branch.
        /// </summary>
        public static readonly string[] Mobile = "134,135,136,137,138,139,150,151,152,157,158,159,178,182,183,184,187,188,147"
         .Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);

        public static readonly string[] Unicom = "130,131,132,145,155,156,171,175,176,185,186,166".Split(
        new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);

        public static readonly string[] Telecom = "133,149,153,173,177,180,181,189,191,199".Split(
       new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);

        public class ZhuTongData
        {
            public string content { get; set; }

            public string mobile { get; set; }

            public string time { get; set; }

            public string username { get; set; }

            public string password { get; set; }

            public string tKey { get; set; }

            public string ext { get; set; }

        }

        public class ZhuTongResult
        {
            public string code { get; set; }
            public string msg { get; set; }
            public string msgId { get; set; }
            public long contNum { get; set; }
        }


        /// <summary>
        /// 获取指定序列号的 短信余额/发送方式网关等信息
        /// </summary>
        /// <param name="serialNumber">序列号</param>
        /// <returns></returns>
        public static SmsInfo GetSmsInfoGallery(string serialNumber,string serialPwd)
        {
            SmsInfo list = null;
            string sql = "select ID,SmsNumber,SmsPassword,State,Balance,UserSign,Gallery_Event_10086,Gallery_Event_10010,Gallery_Event_10000,Gallery_AD_10086,Gallery_AD_10010,Gallery_AD_10000 from SmsInfo where SmsNumber=@SmsNumber and SmsPassword=@SmsPassword";
            using (var conn = new MySqlConnection(DBConnectionStrings.LuckServerConnStr))
            {
                conn.Open();
                // SingleOrDefault yields null when no row matches the number and password pair,
                // and throws if more than one row matches; callers read State and the gallery
                // columns straight from the result.
                list = conn.Query<SmsInfo>(sql, new { SmsNumber = serialNumber, SmsPassword = serialPwd }).SingleOrDefault();
            }
            return list;
        }

        /// <summary>
        /// 填加短信户外推广通行证
        /// </summary>
        /// <param name="content"></param>
        /// <param name="sendType"></param>
        /// <param name="sms_gallery"></param>
        /// <returns></returns>
        public static string ProcessContentZT(string content, SmsPropertyEnum sendType, string sms_gallery)
        {
            // Only SmsAD content is rewritten; SmsEvent and any other value, such as NonResponse,
            // are returned unchanged.
            if (sendType == SmsPropertyEnum.SmsEvent)
            {
                // 会员合作短信签名 原样 
                return content;
            }
            else if (sendType == SmsPropertyEnum.SmsAD)
            {

                ///营销短信 把签名拿出来 改为（签名）
                /*广告类短信生成*/
                var adtd2 = Configs.AppSettingsValue("SmsAdTD", "");

                // Everything from the last 【 to the end is taken as the signature; if the content
                // has no 【, LastIndexOf gives -1 and Substring throws ArgumentOutOfRangeException.
                var sign = content.Substring(content.LastIndexOf('【'));

                // Moves the signature to the front and turns the remaining brackets in the body
                // into parentheses, then appends the configured SmsAdTD text. For example,
                // "A【x】B【Shop】" becomes "【Shop】A(x)B" plus the suffix. Replace removes every copy
                // of the signature, not only the last one.
                return sign + content.Replace(sign, "").Replace("【", "(").Replace("】", ")") + adtd2;
            }
            else
            {
                // 默认返回原短信
                return content;
            }
        }

        /// <summary>
        /// Checks the account and queues one message to every number in mobile as a single
        /// procedure row. It returns "1" on success, "-3" for a locked account, "-4" when the type
        /// is not allowed, "-2" when the balance is too low and "-5" when the insert fails, with
        /// error set to the matching text.
        /// </summary>
        public static string SendSmsSame2016(SmsPropertyEnum sendType, string serialNumber, string serialPwd, string[] mobile, string content, long time, int CompID, string ShopID, out string error)
        {
            error = "";
            SmsInfo sms = GetSmsInfoGallery(serialNumber, serialPwd);//获取指定序列号的 短信余额/发送方式网关等信息

            string sms_10086 = "", sms_10010 = "", sms_10000 = "";
            // Every sendType other than SmsEvent, NonResponse included, takes the ad gateway
            // columns.
            if (sendType == SmsPropertyEnum.SmsEvent)
            {
                sms_10086 = sms.Gallery_Event_10086;
                sms_10010 = sms.Gallery_Event_10010;
                sms_10000 = sms.Gallery_Event_10000;
            }
            else
            {
                sms_10086 = sms.Gallery_AD_10086;
                sms_10010 = sms.Gallery_AD_10010;
                sms_10000 = sms.Gallery_AD_10000;
            }

            // State 0 stops every message type before any pricing is done.
            if (sms.State == 0)//序列号被锁定 禁止发任何短信
            {
                error = "暂时无法发送";
                return "-3";
            }
            // State 1 rejects ad sends and State 2 rejects event sends; any other State value
            // allows both types.
            if ((sms.State == 1 && sendType == SmsPropertyEnum.SmsAD)
                || (sms.State == 2 && sendType == SmsPropertyEnum.SmsEvent))
            {
                error = "未授权发送此类信息";

                return "-4";
            }
            //主题推广通道
            else if (sendType == SmsPropertyEnum.SmsAD)
            {
                content = ProcessContentZT(content, sendType, sms_10086);
            }

            // Units per recipient times the number of recipients. For example, a 70-character text
            // to 3 numbers costs 2 × 3 = 6, which must not exceed Balance. The count is taken
            // after the ad rewrite, so the moved signature and the appended suffix are priced too.
            var needSendCount = SmsContent2Count(content, sms_10086) * mobile.Length;
            if (needSendCount > sms.Balance)
            {
                error = "账户余额不足";
                return "-2";
            }

            long Time = 0;
            // Zero or negative send times are stored as 0; positive values pass through unchanged.
            if (time > 0)
            {
                Time = time;
            }
            else
            {
                Time = 0;
            }

            
            {
                const string sql = "P_InsertSmsTimed_2016";

                var param = new DynamicParameters();
                param.Add("@SmsNumber", serialNumber);
                param.Add("@Gallery_10086", sms_10086);
                param.Add("@Gallery_10010", sms_10010);
                param.Add("@Gallery_10000", sms_10000);
                param.Add("@SmsCount", needSendCount);
                // All numbers go into one comma-joined string, with MobileCount holding how many
                // there are, so the procedure receives a single row for the whole batch.
                param.Add("@Mobile", mobile.Join(","));
                param.Add("@MobileCount", mobile.Length);
                param.Add("@Content", content);
                param.Add("@State", (int)SmsState.UnSend);
                param.Add("@CompID", CompID);
                // @ShopID is always 0, while the ShopID argument goes into @ushopID as a string.
                param.Add("@ShopID", 0);
                param.Add("@SendTime", Time);
                param.Add("@CreateTime", DateTime.Now.ToLongValue());
                param.Add("@ucompID", CompID.ToString());
                param.Add("@ushopID", ShopID);
                param.Add("@uStoreID", "");
                try
                {
                    using (var conn = new MySqlConnection(DBConnectionStrings.LuckServerConnStr))
                    {
                        conn.Open();
                        conn.Execute(sql, param: param, commandType: System.Data.CommandType.StoredProcedure);
                    }
                }
                catch (Exception)
                {
                    // Any exception from opening the connection or running the procedure is
                    // reported only as "-5".
                    error = "数据库操作失败";
                    return "-5";
                }

            }
            return "1";
        }

        #region 发送短信 20230624 改2023通道

        /// <summary>
        /// 发送短信传统通道
        /// </summary>
        /// <param name="sendType"></param>
        /// <param name="serialNumber"></param>
        /// <param name="serialPwd"></param>
        /// <param name="mobile"></param>
        /// <param name="content"></param>
        /// <param name="time"></param>
        /// <param name="CompID"></param>
        /// <param name="ShopID"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static string SendSmsSame2023(SmsPropertyEnum sendType, string serialNumber, string serialPwd, string[] mobile, string content, long time, int CompID, string ShopID, out string error)
        {
            error = "";
            // Runs the same checks and procedure call as SendSmsSame2016. Any exception outside
            // the inner insert catch, such as one from the account lookup or the content rewrite,
            // is logged and returned as "-3" with its message in error. Callers such as
            // SendSmsVcode treat "1" as the only success value.
            try
            {
                SmsInfo sms = GetSmsInfoGallery(serialNumber, serialPwd);//获取指定序列号的 短信余额/发送方式网关等信息

                string sms_10086 = "", sms_10010 = "", sms_10000 = "";
                if (sendType == SmsPropertyEnum.SmsEvent)
                {
                    sms_10086 = sms.Gallery_Event_10086;
                    sms_10010 = sms.Gallery_Event_10010;
                    sms_10000 = sms.Gallery_Event_10000;
                }
                else
                {
                    sms_10086 = sms.Gallery_AD_10086;
                    sms_10010 = sms.Gallery_AD_10010;
                    sms_10000 = sms.Gallery_AD_10000;
                }

                if (sms.State == 0)//序列号被锁定 禁止发任何短信
                {
                    error = "暂时无法发送";
                    return "-3";
                }
                if ((sms.State == 1 && sendType == SmsPropertyEnum.SmsAD)
                    || (sms.State == 2 && sendType == SmsPropertyEnum.SmsEvent))
                {
                    error = "未授权发送此类信息";
                    return "-4";

                }
                //主题推广通道
                if (sendType == SmsPropertyEnum.SmsAD)
                {
                    content = ProcessContentZT(content, sendType, sms_10086);
                }

                // Computed after the ad rewrite and stored in the queued row as @SmsCount.
                var needSendCount = SmsContent2Count(content, sms_10086) * mobile.Length;

                long Time = 0;
                if (time > 0)
                {
                    Time = time;
                }
                else
                {
                    Time = 0;
                }
                {
                    const string sql = "P_InsertSmsTimed_2016";

                    var param = new DynamicParameters();
                    param.Add("@SmsNumber", serialNumber);
                    param.Add("@Gallery_10086", sms_10086);
                    param.Add("@Gallery_10010", sms_10010);
                    param.Add("@Gallery_10000", sms_10000);
                    param.Add("@SmsCount", needSendCount);
                    param.Add("@Mobile", mobile.Join(","));
                    param.Add("@MobileCount", mobile.Length);
                    param.Add("@Content", content);
                    param.Add("@State", (int)SmsState.UnSend);
                    param.Add("@CompID", CompID);
                    param.Add("@ShopID", 0);
                    param.Add("@SendTime", Time);//like 1508932323343
                    param.Add("@CreateTime", DateTime.Now.ToLongValue());
                    param.Add("@ucompID", CompID.ToString());
                    param.Add("@ushopID", ShopID);
                    param.Add("@uStoreID", "");
                    try
                    {
                        using (var conn = new MySqlConnection(DBConnectionStrings.LuckServerConnStr))
                        {
                            conn.Open();
                            conn.Execute(sql, param, commandType: System.Data.CommandType.StoredProcedure);
                        }
                    }
                    catch (Exception)
                    {
                        error = "数据库操作失败";
                        return "-5";
                    }

                }
                return "1";
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("发送短信验证码失败SendSmsSame2023：" + ex.Message);
                error = ex.Message;
                return "-3";
            }
           
        }
        #endregion



        /// <summary>
        /// Runs the account, type and balance checks of SendSmsSame2016 without queuing anything
        /// and returns the same codes as ints. Because content is passed by ref, an ad message
        /// comes back to the caller already rewritten by ProcessContentZT.
        /// </summary>
        public static int CheckSerial(SmsPropertyEnum sendType, string serialNumber, string serialPwd, List<string> mobile, ref string content, out string error)
        {
            error = "";
            SmsInfo sms = GetSmsInfoGallery(serialNumber, serialPwd);//获取指定序列号的 短信余额/发送方式网关等信息

            string sms_10086 = "", sms_10010 = "", sms_10000 = "";
            if (sendType == SmsPropertyEnum.SmsEvent)
            {
                sms_10086 = sms.Gallery_Event_10086;
                sms_10010 = sms.Gallery_Event_10010;
                sms_10000 = sms.Gallery_Event_10000;
            }
            else
            {
                sms_10086 = sms.Gallery_AD_10086;
                sms_10010 = sms.Gallery_AD_10010;
                sms_10000 = sms.Gallery_AD_10000;
            }

            if (sms.State == 0)//序列号被锁定 禁止发任何短信
            {
                error = "暂时无法发送";
                return -3;
            }
            if ((sms.State == 1 && sendType == SmsPropertyEnum.SmsAD)
                || (sms.State == 2 && sendType == SmsPropertyEnum.SmsEvent))
            {
                error = "未授权发送此类信息";
                return -4;
            }
            //主题推广通道
            if (sendType == SmsPropertyEnum.SmsAD)
                content = ProcessContentZT(content, sendType, sms_10086);

            // Count() on a List gives the same value as its Count property.
            var needSendCount = SmsContent2Count(content, sms_10086) * mobile.Count();
            if (needSendCount > sms.Balance)
            {
                error = "账户余额不足";
                return -2;
            }
            return 1;
        }

        /// <summary>
        /// Prices each value of mc on its own, rewriting ad texts first, and checks the summed
        /// units against Balance. It returns 1, -2, -3 or -4 in the same way as the list overload.
        /// </summary>
        public static int CheckSerial(SmsPropertyEnum sendType, string serialNumber, string serialPwd, Dictionary<string, string> mc, int compID, string shopID, long time, out string error)
        {
            error = "";
            var sms = GetSmsInfoGallery(serialNumber, serialPwd);//获取指定序列号的 短信余额/发送方式网关等信息

            string sms_10086 = "", sms_10010 = "", sms_10000 = "";
            if (sendType == SmsPropertyEnum.SmsEvent)
            {
                sms_10086 = sms.Gallery_Event_10086;
                sms_10010 = sms.Gallery_Event_10010;
                sms_10000 = sms.Gallery_Event_10000;

            }
            else
            {
                sms_10086 = sms.Gallery_AD_10086;
                sms_10010 = sms.Gallery_AD_10010;
                sms_10000 = sms.Gallery_AD_10000;
            }
            if (sms.State == 0)//序列号被锁定 禁止发任何短信
            {
                error = "暂时无法发送";
                return -3;
            }
            //1 订阅 请求通道(营销短信)  2 会员 请求通道(合作伙伴)
            if ((sms.State == 1 && sendType == SmsPropertyEnum.SmsAD)
                || (sms.State == 2 && sendType == SmsPropertyEnum.SmsEvent))
            {
                error = "未授权发送此类信息";
                return -4;
            }

            var needSendCount = 0;
            foreach (var v in mc.Keys)
            {
                var content = mc[v];
                //主题推广通道
                if (sendType == SmsPropertyEnum.SmsAD)
                    content = ProcessContentZT(content, sendType, sms_10086);
                // Each entry is rounded up separately; for example, entries of 50 and 100
                // characters cost 1 + 2 = 3 units.
                needSendCount += SmsContent2Count(content, sms_10086);
            }

            if (needSendCount > sms.Balance)
            {
                error = "账户余额不足";
                return -2;
            }
            return 1;
        }


        // 发送单条短信，计数
        // <param name="content">shortContent</param>
        public static int SmsContent2Count(string content, string sms_gallery_10086)
        {
            // Length counts UTF-16 code units, so each Chinese character counts as one, and a
            // character outside the basic plane counts as two.
            int wordCount = content.Length;
            // juncheng 通道短信 额外加 5个字
            if (String.Equals(sms_gallery_10086, "juncheng", StringComparison.Ordinal))
            {
                // The padding can push a text over a unit boundary; for example, 63 characters
                // become 68 and cost two units.
                wordCount = wordCount + 5;
            }

            // Anything below the limit, including empty content, is one unit. From 67 upward, the
            // length is divided by 67 and rounded up, so 67 gives 1, 68 gives 2, 134 gives 2 and
            // 135 gives 3.
            if (wordCount < SMSLimitNumber)
            {
                return 1;//每条短信67字
            }
            else
            {
                // The rounded float is turned into a string and parsed back to int; for example,
                // 70 characters give Ceiling(1.04…) = 2.
                return int.Parse(Math.Ceiling(((float)wordCount / 67)).ToString());
            }
        }


        /// <summary>
        ///  【传统2016-12-30 SendSmsSame】
        /// 发送短信方法
        /// 传统 复现
        /// 一对多发送
        /// </summary>
        /// <param name="sendType"></param>
        /// <param name="serialNumber"></param>
        /// <param name="serialPwd"></param>
        /// <param name="mc">key手机号 value内容</param>
        /// <param name="compID"></param>
        /// <param name="shopID"></param>
        /// <param name="time"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static string SendSms2016(SmsPropertyEnum sendType, string serialNumber, string serialPwd, Dictionary<string, string> mc, long time, int CompID, string ShopID, out string error)
        {
            // Builds one SmsTimed row per mc entry, prices each row by its own content, and
            // inserts all rows together only if their summed cost fits in Balance. It returns the
            // same string codes as SendSmsSame2016.
            error = "";

            SmsInfo sms = GetSmsInfoGallery(serialNumber, serialPwd);//获取指定序列号的 短信余额/发送方式网关等信息

            string sms_10086 = "", sms_10010 = "", sms_10000 = "";
            if (sendType == SmsPropertyEnum.SmsEvent)
            {
                sms_10086 = sms.Gallery_Event_10086;
                sms_10010 = sms.Gallery_Event_10010;
                sms_10000 = sms.Gallery_Event_10000;
            }
            else
            {
                sms_10086 = sms.Gallery_AD_10086;
                sms_10010 = sms.Gallery_AD_10010;
                sms_10000 = sms.Gallery_AD_10000;
            }

            if (sms.State == 0)//序列号被锁定 禁止发任何短信
            {
                error = "暂时无法发送";
                return "-3";
            }
            if ((sms.State == 1 && sendType == SmsPropertyEnum.SmsAD)
                || (sms.State == 2 && sendType == SmsPropertyEnum.SmsEvent))
            {
                error = "未授权发送此类信息";
                return "-4";
            }

            long Time = 0;
            if (time > 0)
            {
                Time = time;
            }
            else
            {
                Time = 0;
            }
            // Rows are collected first, so nothing is written unless the whole batch passes the
            // balance check.
            List<SmsTimed> smsList = new List<SmsTimed>();
            foreach (var v in mc.Keys)
            {
                var content = mc[v];

                // The part of the key before the first '_' becomes Mobile, so one number can
                // appear under several keys such as "number_1" and "number_2". Content set here is
                // replaced with the rewritten text at the end of the loop.
                var modelClass = new SmsTimed()
                {
                    SmsNumber = serialNumber,
                    Gallery_10086 = sms_10086,
                    Gallery_10010 = sms_10010,
                    Gallery_10000 = sms_10000,
                    Mobile = v.Split(new char[] { '_' })[0],
                    MobileCount = 1,
                    Content = mc[v],
                    State = (int)(SmsState.UnSend),
                    CompID = CompID,
                    ShopID = 0,
                    SendTime = Time,
                    CreateTime = DateTime.Now.ToLongValue(),
                    TryCount = 0,
                    MsgType = 0,
                    ErrorMsg = "",
                    uCompID = CompID.ToString(),
                    uShopID = ShopID,
                    uStoreID = ""
                };
                // The carrier match uses the first three characters of the whole key, and a key
                // shorter than three characters makes Substring throw. Each branch passes its own
                // gallery to ProcessContentZT, but the price always uses sms_10086.
                if (Unicom.Contains(v.Substring(0, 3)))
                {
                    if (sendType == SmsPropertyEnum.SmsAD)
                    {
                        content = ProcessContentZT(content, sendType, sms_10010);
                    }
                    modelClass.SmsCount = SmsContent2Count(content, sms_gallery_10086: sms_10086);
                }
                else if (Telecom.Contains(v.Substring(0, 3)))
                {
                    if (sendType == SmsPropertyEnum.SmsAD)
                    {
                        content = ProcessContentZT(content, sendType, sms_10000);
                    }
                    modelClass.SmsCount = SmsContent2Count(content, sms_gallery_10086: sms_10086);
                }
                else
                {
                    if (sendType == SmsPropertyEnum.SmsAD)
                    {
                        content = ProcessContentZT(content, sendType, sms_10086);
                    }
                    modelClass.SmsCount = SmsContent2Count(content, sms_gallery_10086: sms_10086);
                }
                modelClass.Content = content;
                smsList.Add(modelClass);
            }
            // Sum of per-row units; for example, three rows costing 1, 1 and 2 need 4 against
            // Balance.
            var needSendCount = smsList.Sum(p => p.SmsCount);
            if (needSendCount > sms.Balance)
            {
                error = "账户余额不足";
                return "-2";
            }

            {
                try
                {
                    // All rows are written in one transaction, so a failure leaves none of them
                    // queued and is reported as "-5".
                    InsertBatchToSmsTimed(smsList);
                }
                catch (Exception)
                {
                    error = "数据库操作失败";
                    return "-5";
                }
            }
            return "1";

        }


        /// <summary>
        /// Writes all rows in one transaction into the table named by the DataTable that
        /// ObjectHelper builds from T, each column into the table column of the same name.
        /// </summary>
        public static void InsertBatchToSmsTimed<T>(List<T> list)
        {
            DataTable t = ObjectHelper.CreateDataTable(list);
            // The DataTable's column order gives both the insert column list and the matching
            // parameter names.
            var columns = t.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            //数据库的表名
            var sql = "insert into " + t.TableName + " (" + string.Join(",", columns) + ") values (" + string.Join(",", columns.Select(c => "@" + c)) + ")";
            using (var conn = new MySqlConnection(DBConnectionStrings.LuckServerConnStr))
            {
                conn.Open();
                // If any Execute throws, Commit is skipped and disposing the transaction rolls
                // back the rows already written.
                using (var tran = conn.BeginTransaction())
                {
                    foreach (DataRow row in t.Rows)
                    {
                        // Each row gets a fresh parameter set keyed by column name and filled with
                        // that row's cell values.
                        conn.Execute(sql, new DynamicParameters(columns.ToDictionary(c => c, c => row[c])), tran);
                    }
                    tran.Commit();
                }
            }
        }
        #region VCode

        /// <summary>
        /// Sends one event-type message to a single number, using the account given in
        /// configuration as "number|password". It returns true only when SendSmsSame2023 returns
        /// "1". Any exception is logged and turned into false, such as a setting without '|' or a
        /// non-numeric SmsVcodeCompID.
        /// </summary>
        public static bool SendSmsVcode(string mobile, string content)
        {
            try
            {
                var accountSn = Configs.AppSettingsValue("VCodeSmsAccount", "");
                var CompID = Configs.AppSettingsValue("SmsVcodeCompID", "");
                var ShopID = Configs.AppSettingsValue("MShopID", "");

                var error = "";
                var toMobile = new List<string>();
                toMobile.Add(mobile);

                var action_sn = accountSn.Split('|');
                var serialNumber = action_sn[0];
                var serialPwd = action_sn[1];

                // Passing time 0 stores SendTime as 0.
                if ("1" == SendSmsSame2023(SmsPropertyEnum.SmsEvent, serialNumber, serialPwd, toMobile.ToArray(), content, 0, int.Parse(CompID), ShopID, out error))
                {
                    LoggerHelper.Info($"{mobile}发送短信验证码:{WebHelper.GetIP()}");
                    return true;
                }
                else
                {
                    LoggerHelper.Redis("发送短信验证码失败SendSmsVcode：" + error + ",手机号：" + mobile);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("发送短信验证码失败SendSmsVcode：" + ex.Message + ",手机号：" + mobile, ex);
                return false;
            }
        }

        #endregion
        #region 发送短信的GetDate方法

        /// <summary>
        /// 获取指定序列号在指定时间之后的最大充值数（SmsPay表）
        /// </summary>
        /// <param name="serialNumber">序列号</param>
        /// <param name="time">起始时间</param>
        /// <returns>最大充值数</returns>
        public static decimal GetSmsPayMonth3(string serialNumber, string time)
        {
            decimal Num = 0;
            var sql = "select ISNULL(Max(Number), 0) from SmsPay where SmsNumber=@SmsNumber and CreateTime>@CreateTime";
            using (var conn = new MySqlConnection(DBConnectionStrings.LuckServerConnStr))
            {
                conn.Open();
                // time is bound as a string and compared with CreateTime by the database.
                Num = conn.Query<decimal>(sql, new { SmsNumber = serialNumber, CreateTime = time }).SingleOrDefault();
            }

            return Num;
        }
        /// <summary>
        /// 获取指定序列号在指定时间之后的发送记录数（SmsHis表）
        /// </summary>
        /// <param name="serialNumber">序列号</param>
        /// <param name="time">起始时间</param>
        /// <returns>记录数</returns>
        public static int GetSmsHisCount(string serialNumber, long time)
        {
            int Num = 0;
            var sql = "select count(1) from SmsHis where SmsNumber=@SmsNumber and CreateTime>@CreateTime";
            using (var conn = new MySqlConnection(DBConnectionStrings.LuckServerConnStr))
            {
                conn.Open();
                // count(1) returns one row, so SingleOrDefault yields the count, which is 0 when
                // nothing matches; time is bound as a long.
                Num = conn.Query<int>(sql, new { SmsNumber = serialNumber, CreateTime = time }).SingleOrDefault();
            }

            return Num;
        }

        #endregion


    }
}
