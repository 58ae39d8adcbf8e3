/*
 * Returns a member level through the API with its rules as structured data. StartCount is a list
 * of StartCountModel goods entries and ClassDiscountRules a list of ClassDiscountRulesModel class
 * discounts, where MemberLevelDto keeps both as strings.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员等级Api返回
    /// </summary>
    public class MemberLevelApiDto
    {
        public string Id { get; set; }
        public string LevelName { get; set; }
        public decimal StartValue { get; set; }
        public decimal PointPercent { get; set; }
        public string PointInfo { get; set; }
        public decimal DiscountPercent { get; set; }
        public List<StartCountModel> StartCount { get; set; }
        public int TimeCardQty { get; set; }
        public string Remark { get; set; }
        public decimal SaleMoney { get; set; }
        public List<ClassDiscountRulesModel> ClassDiscountRules { get; set; }
        public decimal FixedAmount { get; set; }
        public int IsDefault { get; set; }
        public int IsOnlineDefault { get; set; }
        /// <summary>
        /// Shops is a single string, not a list.
        /// </summary>
        public string Shops { get; set; }
    }
}
