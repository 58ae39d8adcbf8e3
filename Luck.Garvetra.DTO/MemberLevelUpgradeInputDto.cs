/*
 * Describes the upgrade rule from LevelID to UpLevelID. Four integer flags pick which criteria
 * count, each paired by name with a decimal threshold: IsPoint with PointValue, IsTotalPay with
 * TotalPayValue, IsTotalBuy with TotalBuyValue, and IsTotalPoint with TotalPointValue.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员升级Dto
    /// </summary>
    public class MemberLevelUpgradeInputDto
    {
        public string LevelID { get; set; }
        public string UpLevelID { get; set; }
        public int IsPoint { get; set; }
        public int IsTotalPay { get; set; }
        public int IsTotalBuy { get; set; }
        public int IsTotalPoint { get; set; }
        public decimal PointValue { get; set; }
        public decimal TotalPayValue { get; set; }
        public decimal TotalBuyValue { get; set; }
        public decimal TotalPointValue { get; set; }
        /// <summary>
        /// 自动降级
        /// </summary>
        public int IsAutoDown { get; set; }
        /// <summary>
        /// 必需满足全部
        /// </summary>
        public int IsConditionAnd { get; set; }
    }
}
