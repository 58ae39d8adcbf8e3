namespace Luck.Garvetra.DTO.Venue
{
    /// <summary>
    /// 场馆计费方案(列表返回)
    /// </summary>
    public class VenueTimeRuleDto
    {
        /// <summary>
        /// Display fields for one billing plan in a list; the spend limits below are kept apart for
        /// members and non-members.
        /// </summary>
        public string Id { get; set; }
        public string Title { get; set; }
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
        /// <summary>
        /// Price and Specials come back as stored, with nothing worked out here.
        /// </summary>
        public decimal Price { get; set; }
        public decimal Specials { get; set; }

    }
}
