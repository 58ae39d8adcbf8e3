using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// Venue or table; VenueStatus drives whether it can be opened, and RuleID points to a
    /// VenueTimeRule.
    /// </summary>
    public class VenueInfo : GarvetraEntityBase
    {
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 场地名称
        /// </summary>
        public string VenueName { get; set; }

        /// <summary>
        /// 状态 1为空闲，2使用中(锁定)，3保留，4清理中
        /// </summary>
        public int VenueStatus { get; set; }

        /// <summary>
        /// 计费规则
        /// </summary>
        public string RuleID { get; set; }

        /// <summary>
        /// 场地区域ID
        /// </summary>
        public string RegionID { get; set; }

        /// <summary>
        /// 成本
        /// </summary>
        public decimal Cost { get; set; }
    }
}
