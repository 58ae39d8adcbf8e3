namespace Luck.Garvetra.DTO.Venue
{
    /// <summary>
    /// 场馆计费方案-添加/修改输入
    /// </summary>
    public class VenueTimeRuleInputDto
    {
        /// <summary>
        /// Used for both add and edit; telling the two apart by Id is left to the handler.
        /// </summary>
        public string Id { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// 起始时间（分钟）
        /// </summary>
        public int StartMinutes { get; set; }
        /// <summary>
        /// 最低计算时间（分钟）
        /// </summary>
        public int MinCalculateMinutes { get; set; }
        /// <summary>
        /// Base price for the plan; special-slot prices are carried per slot in SpecialTimeSlot.
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// Kept as a decimal next to Price; how it is applied to Price is up to the caller.
        /// </summary>
        public decimal Specials { get; set; }
        /// <summary>
        /// 赠送积分方式（0：不赠送积分；1：赠送固定积分；2：根据消费比例计算积分）
        /// </summary>
        public int PointWay { get; set; }
        /// <summary>
        /// 赠送积分方式对应的具体值（积分分数 / 百分比分子）
        /// </summary>
        public decimal WithPointValue { get; set; }
        /// <summary>
        /// 特殊时段
        /// </summary>
        public string SpecialTimeSlot { get; set; }
        /// <summary>
        /// 消费条件-非会员最低消费金额
        /// </summary>
        public decimal LimitMinAmount { get; set; }
        /// <summary>
        /// 消费条件-非会员最高消费金额
        /// </summary>
        public decimal LimitMaxAmount { get; set; }
        /// <summary>
        /// 消费条件-会员最低消费金额
        /// </summary>
        public decimal LimitMinMemberAmount { get; set; }
        /// <summary>
        /// 消费条件-会员最高消费金额
        /// </summary>
        public decimal LimitMaxMemberAmount { get; set; }
    }
}
