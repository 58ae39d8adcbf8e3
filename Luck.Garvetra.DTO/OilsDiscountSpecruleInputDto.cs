namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 加油商品折扣规则入参
    /// </summary>
    public class OilsDiscountSpecruleInputDto
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 会员等级ID
        /// </summary>
        public string LevelID { get; set; }

        /// <summary>
        /// 加油商品ID
        /// </summary>
        public string OilGoodID { get; set; }

        /// <summary>
        /// 油枪ID
        /// </summary>
        public string OilID { get; set; }

        /// <summary>
        /// 满足升数
        /// </summary>
        public decimal ConsumThreshold { get; set; }

        /// <summary>
        /// 消费类型 0=按单笔订单
        /// </summary>
        public int ConsumType { get; set; }

        /// <summary>
        /// 满足金额 建议最小100.01，最大999999.99
        /// </summary>
        public decimal ConsumMoney { get; set; }

        /// <summary>
        /// 赠送积分类型 0=按消费金额X倍
        /// </summary>
        public int PointType { get; set; }

        /// <summary>
        /// 赠送积分倍数 建议小于999.99
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 满足升数类型：0=按单次加油
        /// </summary>
        public int ThresholdType { get; set; }
    }
}
