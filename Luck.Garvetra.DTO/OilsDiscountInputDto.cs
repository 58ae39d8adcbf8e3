namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 油品会员折扣新增入参
    /// </summary>
    public class OilsDiscountInputDto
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
    }
}
