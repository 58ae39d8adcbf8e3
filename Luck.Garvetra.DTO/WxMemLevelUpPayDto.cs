namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员升级支付
    /// </summary>
    public class WxMemLevelUpPayDto
    {
        /// <summary>
        /// 会员openid
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 会员账户
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 等级ID
        /// </summary>
        public string LevelID { get; set; }

        /// <summary>
        /// 支付授权码
        /// </summary>
        public string PaymentCode { get; set; }

        /// <summary>
        /// 外部单号
        /// </summary>
        public string OutTradeNo { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
    }
}
