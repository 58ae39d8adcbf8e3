
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// A member's check-in for a single day, carrying the consecutive-day count and the rule that
    /// applied.
    /// </summary>
    public class MpMemSignLogByDay
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 连续签到天数
        /// </summary>
        public int ContinuitySignDay { get; set; }
        /// <summary>
        /// 签到所用的活动规则主键ID
        /// </summary>
        public string ActiveRule { get; set; }
    }
}
