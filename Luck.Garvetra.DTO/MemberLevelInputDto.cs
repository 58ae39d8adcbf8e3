/*
 * Carries a member level to save. StartCount and ClassDiscountRules are strings rather than lists,
 * and TopUpRules and LevelIdentifying are added.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员等级录入
    /// </summary>
    public class MemberLevelInputDto
    {
        public string Id { get; set; }
        /// <summary>
        /// Null, empty or whitespace-only names fail. The pattern allows letters, digits, _, @, .
        /// and U+4E00 to U+9FA5, so "VIP@1" passes here even though MemberLevelApiInputDto rejects
        /// it.
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "请输入等级名称")]
        [RegularExpression(@"^[a-zA-Z0-9_\u4E00-\u9FA5\@\.]+$", ErrorMessage = "等级名称只能输入中文、英文、数字、_、@、.符号")]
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
        public int IsDefault { get; set; }
        public int IsOnlineDefault { get; set; }
        public string LevelIdentifying { get; set; }
    }
}
