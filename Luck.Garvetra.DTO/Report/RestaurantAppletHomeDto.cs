/*
 * Groups a consumption block and the recharge block (top-up totals, counts, details) into one
 * data-only object.
 */
namespace Luck.Garvetra.DTO.Report
{
    public class RestaurantAppletHomeDto
    {
        /// <summary>
        ///消费
        /// </summary>
        public DailyConsumeStatisticsDto ConsumeInfo { get; set; }
        /// <summary>
        ///充值
        /// </summary>
        public RestaurantAppletRechargeDto RechargeInfo { get; set; }
    }
}
