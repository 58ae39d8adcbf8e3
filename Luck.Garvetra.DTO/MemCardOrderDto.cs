namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员卡充值订单类
    /// </summary>
    public class MemCardOrderDto
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 订单流水号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 开单时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 卡ID
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员卡名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal CardMoney { get; set; }
        /// <summary>
        /// 订单类型（1：普通充值，2：欠款追收，3：充次，4：时间类充值）
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 支付信息集合字符串结合
        /// </summary>
        public string PayContent { get; set; }
    }
}
