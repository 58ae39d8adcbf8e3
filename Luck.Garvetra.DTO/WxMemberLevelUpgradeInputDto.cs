using System;
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Upgrade as shown in the mini-program. Type selects the field that applies: 0 reads
    /// NumericalValue as total points, and 1 reads Percentage as total balance. Percentage holds an
    /// amount, not a ratio.
    /// </summary>
    public class WxMemberLevelUpgradeInputDto
    {
        /// <summary>
        /// 会员等级ID
        /// </summary>
        public string LevelID { get; set; }

        /// <summary>
        /// 会员等级名称
        /// </summary>
        public string LevelName { get; set; }

        /// <summary>
        /// 升级会员等级Id
        /// </summary>
        public string UpLevelID { get; set; }

        /// <summary>
        /// 升级会员等级名称
        /// </summary>
        public string UpLevelName { get; set; }

        /// <summary>
        /// 积分分期方式（0-积分 1-余额）
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 消费总积分（积分分期方式：0-积分）
        /// </summary>
        public decimal NumericalValue { get; set; }

        /// <summary>
        /// 消费总余额（积分分期方式：1-余额）
        /// </summary>
        public decimal Percentage { get; set; }
    }
}
