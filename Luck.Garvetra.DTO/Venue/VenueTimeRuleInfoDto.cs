using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Venue
{
    /// <summary>
    /// 场馆计费方案(详情返回)
    /// </summary>
    public class VenueTimeRuleInfoDto
    {
        /// <summary>
        /// Detail view of one plan; unlike the input form, special slots arrive as a typed list
        /// instead of a string.
        /// </summary>
        public string Id { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public int StartMinutes { get; set; }
        /// <summary>
        /// 最小计算时间
        /// </summary>
        public int MinCalculateMinutes { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 折扣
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
        public List<SpecialTimeDto> SpecialTime { get; set; }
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
