namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Check-in totals for one member: day count, points earned and coupon quantity.
    /// </summary>
    public class MpSignLogStatisticalDto
    {
        /// <summary>
        /// 首次签到时间
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 签到天数
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// 签到得分
        /// </summary>
        public decimal GivePoint { get; set; }
        /// <summary>
        /// 连续签到得分
        /// </summary>
        public decimal ContinuitySignPoint { get; set; }
        /// <summary>
        /// 合计得分
        /// </summary>
        public string TotalPoint
        {
            // Computed on every read and has no setter, so it cannot be assigned; for example, 5 +
            // 2.5 gives "7.50", always with two decimals.
            get { return (GivePoint + ContinuitySignPoint).ToString("0.00"); }
        }
        /// <summary>
        /// 优惠券
        /// </summary>
        public int Qty { get; set; }
    }
}
