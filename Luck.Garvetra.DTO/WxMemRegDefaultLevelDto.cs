/*
 * Returns a default level with the fields of MemberLevelFullDto from Id through FixedAmount, in
 * the same order and with rules kept as strings. It has none of the default, upgrade or shop
 * fields.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 默认等级
    /// </summary>
    public class WxMemRegDefaultLevelDto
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
        public string TopUpRules { get; set; }
        public decimal FixedAmount { get; set; }
    }
}
