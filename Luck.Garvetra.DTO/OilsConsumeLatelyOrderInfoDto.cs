namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 最近订单油卡消费详情
    /// </summary>
    public class OilsConsumeLatelyOrderInfoDto
    {
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 油品类型
        /// </summary>
        public string OilsClassName { get; set; }
        /// <summary>
        /// 油品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 加油枪号
        /// </summary>
        public string OilGunNum { get; set; }
        /// <summary>
        /// 加油升数
        /// </summary>
        public string TotalNum { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }

    }
}
