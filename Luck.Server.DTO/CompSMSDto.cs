namespace Luck.Server.DTO
{
    /// <summary>
    /// 添加，修改店铺接口输入的Dto
    /// </summary>
    public class CompSMSDto
    {
        /// <summary>
        /// 短信账户
        /// </summary>
        public string SmsNumber { get; set; }
        /// <summary>
        /// SmsPassword goes with SmsNumber as the account credential. GivingSMS and SmsBalance are
        /// ints, so they cannot hold fractional amounts.
        /// </summary>
        public string SmsPassword { get; set; }
        /// <summary>
        /// 是否短信通知(0/1)
        /// </summary>
        public int IsSMS { get; set; }
        /// <summary>
        /// 赠送金额
        /// </summary>
        public int GivingSMS { get; set; }
        /// <summary>
        /// 短信余额
        /// </summary>
        public int SmsBalance { get; set; }
        /// <summary>
        /// 短信签名
        /// </summary>
        public string SmsSign { get; set; }
        /// <summary>
        /// 核销短信推送账户
        /// </summary>
        public string AgentAccount { get; set; }
    }
}
