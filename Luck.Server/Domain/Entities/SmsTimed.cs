/*
 * A queued SMS send. It holds the account, per-channel signatures, message and mobile counts,
 * target numbers and content, a state running from queued through sending to success or failure,
 * owner ids, send and create times, a retry counter and an error message.
 */
namespace Luck.Server.Domain.Entities
{
    public class SmsTimed
    {
        public int ID { get; set; }

        /// <summary>
        /// 短信账号
        /// </summary>
        public string SmsNumber { get; set; }

        //不同运营商的签名
        public string Gallery_10086 { get; set; }

        public string Gallery_10010 { get; set; }

        public string Gallery_10000 { get; set; }

        //短信总条数
        public int SmsCount { get; set; }

        //发送号码
        public string Mobile { get; set; }

        //发送号码总个数
        public int MobileCount { get; set; }

        //信息内容
        public string Content { get; set;}

        /// <summary>
        /// 发送状态 0：队列中、1：发送中、2：成功、3：失败
        /// </summary>
        public int State { get; set; }

        public int CompID { get; set; }

        public int ShopID { get; set; }

        /// <summary>
        /// SendTime is a long like CreateTime, so any due-time comparison must use the same unit
        /// for both.
        /// </summary>
        public long SendTime { get; set; }

        public long CreateTime { get; set; }

        /// <summary>
        /// TryCount counts attempts, and nothing here caps it.
        /// </summary>
        public int TryCount { get; set; }

        /// <summary>
        /// 短信类型
        /// </summary>
        public byte MsgType { get; set; }

        public string ErrorMsg { get; set; }

        /// <summary>
        /// 加盟商号
        /// </summary>
        public string uCompID { get; set; }

        /// <summary>
        /// 门店号
        /// </summary>
        public string uShopID { get; set; }

        /// <summary>
        /// 员工8位ID
        /// </summary>
        public string uStoreID { get; set; }
    }
}
