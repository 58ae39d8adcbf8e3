/*
 * Filters the balance change report by long start and end times, card, shop, change type and
 * account type, with all but the times as strings.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员余额变动统计查询
    /// </summary>
    public class MoneyLogReportSearchDto
    {
        public long STime { get; set; }
        public long ETime { get; set; }
        public string CardId { get; set; }
        public string ShopId { get; set; }
        public string ChangeType { get; set; }

        public string AccountType { get; set; }

        /// <summary>
        /// 数据权限：门店ID集合
        /// </summary>
        public string dataLimitShopIdList { get; set; }
    }
}
