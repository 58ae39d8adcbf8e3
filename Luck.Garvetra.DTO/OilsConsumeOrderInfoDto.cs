namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 油卡消费接口订单信息
    /// </summary>
    public class OilsConsumeOrderInfoDto
    {
        /// <summary>
        /// 消费流水号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 可抵扣积分
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 消费时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 收银员
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderType { get; set; }

    }
}
