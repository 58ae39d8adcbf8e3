namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员/微商城-等级权益基类
    /// </summary>
    public class MemberLevelPrivilegeInfoOutDto
    {
        /// <summary>
        /// 等级ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员等级
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 积分规则-消费1元积(分数)积分
        /// </summary>
        public decimal PointPercent { get; set; }
        /// <summary>
        /// 积分规则-积分抵扣(积分分值)(X)积分抵扣1(价格分割)元
        /// </summary>
        public string PointInfo { get; set; }
        /// <summary>
        /// 折扣规则-商品折扣(商品折扣比例)
        /// </summary>
        public decimal DiscountPercent { get; set; }
        /// <summary>
        /// 充值规则-赠送充值卡(充值卡数量)
        /// </summary>
        public int TimeCardQty { get; set; }
        /// <summary>
        /// 权益备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 购卡金额
        /// </summary>
        public decimal SaleMoney { get; set; }
    }
}
