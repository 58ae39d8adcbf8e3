/*
 * Returns a member level as flat data. StartCount and ClassDiscountRules are strings here, unlike
 * the lists in MemberLevelApiDto, and this type adds IsEnjoyMemberPrice and LevelIdentifying.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员等级返回
    /// </summary>
    public class MemberLevelDto
    {
        public string Id { get; set; }
        public string LevelName { get; set; }
        public decimal StartValue { get; set; }
        public decimal PointPercent { get; set; }
        public string PointInfo { get; set; }
        public decimal DiscountPercent { get; set; }
        public string StartCount { get; set; }
        public int TimeCardQty { get; set; }
        public string Remark { get; set; }
        public decimal SaleMoney { get; set; }
        public string ClassDiscountRules { get; set; }
        public decimal FixedAmount { get; set; }
        public int IsDefault { get; set; }
        public int IsOnlineDefault { get; set; }
        public int IsEnjoyMemberPrice { get; set; }
        /// <summary>
        /// Shops is a single string, as in MemberLevelApiDto.
        /// </summary>
        public string Shops { get; set; }
        public string LevelIdentifying { get; set; }
    }
}
