/*
 * Carries a referral-reward setup to callers as a plain data object with no logic of its own: the
 * levels switched on, how rewards are reckoned, and one reward percentage for each of eight
 * levels.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 八级推荐设置
    /// </summary>
    public class RefererSetupOutputDto
    {
        public string Id { get; set; }

        /// <summary>
        /// 启用的推荐级数，0 为不启用
        /// </summary>
        public int CkLevel { get; set; }

        /// <summary>
        /// 奖励方式：0 按订单积分，1 按支付金额
        /// </summary>
        public byte Recommendedway { get; set; }

        /// <summary>
        /// 各级奖励比例（百分比）
        /// </summary>
        public decimal Level1 { get; set; }
        /// <summary>
        /// Level2 to Level8 follow Level1, each holding the percentage for that referral depth.
        /// </summary>
        public decimal Level2 { get; set; }
        public decimal Level3 { get; set; }
        public decimal Level4 { get; set; }
        public decimal Level5 { get; set; }
        public decimal Level6 { get; set; }
        public decimal Level7 { get; set; }
        public decimal Level8 { get; set; }
    }
}
