/*
 * Returns a member level together with its upgrade rule in one object. The first block repeats
 * MemberLevelDto's level fields. LevelID through IsConditionAnd carry the same names and types as
 * MemberLevelUpgradeInputDto, with UpLevelName added.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员等级返回
    /// </summary>
    public class MemberLevelFullDto
    {
        public string Id { get; set; }
        public string LevelName { get; set; }
        public decimal StartValue { get; set; }
        public decimal PointPercent { get; set; }
        public string PointInfo { get; set; }
        public decimal DiscountPercent { get; set; }
        public string ClassDiscountRules { get; set; }
        public string StartCount { get; set; }
        public int TimeCardQty { get; set; }
        public string Remark { get; set; }
        public decimal SaleMoney { get; set; }
        /// <summary>
        /// TopUpRules is a string that MemberLevelDto does not have.
        /// </summary>
        public string TopUpRules { get; set; }
        public decimal FixedAmount { get; set; }
        public int IsDefault { get; set; }
        public string LevelID { get; set; }
        public string UpLevelID { get; set; }
        public string UpLevelName { get; set; }
        /// <summary>
        /// Each Is flag pairs by name with a Value threshold, as in MemberLevelUpgradeInputDto.
        /// </summary>
        public int IsPoint { get; set; }
        public int IsTotalPay { get; set; }
        public int IsTotalBuy { get; set; }
        public int IsTotalPoint { get; set; }
        public decimal PointValue { get; set; }
        public decimal TotalPayValue { get; set; }
        public decimal TotalBuyValue { get; set; }
        public decimal TotalPointValue { get; set; }
        public int IsAutoDown { get; set; }
        public int IsConditionAnd { get; set; }
        public int IsOnlineDefault { get; set; }
        public int IsEnjoyMemberPrice { get; set; }
        public string Shops { get; set; }
        public string LevelIdentifying { get; set; }
    }
}
