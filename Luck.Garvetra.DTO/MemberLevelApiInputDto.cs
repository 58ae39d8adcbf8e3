/*
 * Carries a member level for the API, with its goods and class discount rules as lists of the two
 * model types declared below.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员等级录入Api
    /// </summary>
    public class MemberLevelApiInputDto
    {
        public string Id { get; set; }
        /// <summary>
        /// Validation rejects a null, empty or whitespace-only name. The pattern then allows only
        /// ASCII letters, digits, underscore and characters U+4E00 to U+9FFF, so "VIP_1" passes,
        /// while "VIP 1" and "VIP@1" fail.
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "请输入等级名称")]
        [RegularExpression(@"^[a-zA-Z0-9_\u4E00-\u9FFF]+$", ErrorMessage = "等级名称必须是字母,数字,汉字,下划线")]
        public string LevelName { get; set; }
        public decimal StartValue { get; set; }
        public decimal PointPercent { get; set; }
        public string PointInfo { get; set; }
        public decimal DiscountPercent { get; set; }
        public List<ClassDiscountRulesModel> ClassDiscountRulesList { get; set; }

        public List<StartCountModel> StartCountList { get; set; }
        public int TimeCardQty { get; set; }
        public string Remark { get; set; }
        public decimal SaleMoney { get; set; }

        public decimal FixedAmount { get; set; }
        public int IsDefault { get; set; }
        public int IsOnlineDefault { get; set; }
    }

    /// <summary>
    /// One goods entry for a level: code, name and an integer quantity.
    /// </summary>
    public class StartCountModel
    {
        public string Id { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public int Qty { get; set; }
    }

    /// <summary>
    /// One goods class with its decimal discount.
    /// </summary>
    public class ClassDiscountRulesModel
    {
        public string GoodsClassId { get; set; }
        public string GoodsClassName { get; set; }
        public decimal Discount { get; set; }
    }
}
