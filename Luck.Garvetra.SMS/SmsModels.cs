/*
 * Data shapes for the SMS service. SmsInfo receives the account row that GetSmsInfoGallery reads
 * by column name, and SmsTimed is the queued row that SendSms2016 fills and InsertBatchToSmsTimed
 * writes. The enums give the state codes and message kinds the service branches on.
 */
using Dapper;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using System.Data.SqlClient;

namespace Luck.Garvetra.SMS
{
    public class SmsInfo
    {
        public int ID { get; set; }
        public string SmsNumber { get; set; }
        public string SmsPasword { get; set; }
        /// <summary>
        /// 0 blocks all sends, 1 blocks ad sends and 2 blocks event sends; any other value allows
        /// both types.
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// Units available, compared with the summed SmsContent2Count results before queuing.
        /// </summary>
        public int Balance { get; set; }
        public string UserSign { get; set; }
        public string Gallery_Event_10086 { get; set; }
        public string Gallery_Event_10010 { get; set; }
        public string Gallery_Event_10000 { get; set; }
        public string Gallery_AD_10086 { get; set; }
        public string Gallery_AD_10010 { get; set; }
        public string Gallery_AD_10000 { get; set; }
    }


    public class SmsTimed
    {
        public int ID { get; set; }
        public string SmsNumber { get; set; }
        public string Gallery_10086 { get; set; }
        public string Gallery_10010 { get; set; }
        public string Gallery_10000 { get; set; }
        /// <summary>
        /// Billing units for this row's content, set from SmsContent2Count.
        /// </summary>
        public int SmsCount { get; set; }
        /// <summary>
        /// A single number, taken from the part of the dictionary key before '_'.
        /// </summary>
        public string Mobile { get; set; }
        public int MobileCount { get; set; }
        public string Content { get; set; }
        public int State { get; set; }
        public int CompID { get; set; }
        public int ShopID { get; set; }
        public long SendTime { get; set; }
        public long CreateTime { get; set; }
        public int TryCount { get; set; }
        public byte MsgType { get; set; }
        public string ErrorMsg { get; set; }
        public string uCompID { get; set; }
        public string uShopID { get; set; }
        public string uStoreID { get; set; }
    }

    /// <summary>
    /// 短信状态
    /// </summary>
    public enum SmsState : int
    {
        /// <summary>
        /// Stored as State on every row the send methods queue.
        /// </summary>
        UnSend = 2,
        SendSucc = 1,
        SnOrPwdError = -1,
        NoMoney = -2,
        NoMoney123 = -3,
        NoMoney234 = -4,
        Fail = -10,
        PartSucc = -11
    }
    public enum SmsType : int
    {
        Sys = 1,
        Opt = 2,
        Mem = 3,
        Cutom = 4,
        MMs = 5,
        /// <summary>
        /// An alias with the same value, 4, as Cutom.
        /// </summary>
        SendSms = Cutom
    }
    /// <summary>
    /// 发送短信类型
    /// </summary>
    public enum SmsTypeEnum : int
    {
        ImmSend = 0,
        LazySend = 1
    }
    public enum SmsPropertyEnum : int
    {
        SmsEvent = 0,
        SmsAD = 1,
        /// <summary>
        /// Because this is not SmsEvent, the service picks the ad gateway columns for it, yet
        /// ProcessContentZT leaves its content unchanged.
        /// </summary>
        NonResponse = 2,
        // the names the SMS helper sends under: a notice, a promotion
        notify = SmsEvent,
        promotion = SmsAD,
    }
}
