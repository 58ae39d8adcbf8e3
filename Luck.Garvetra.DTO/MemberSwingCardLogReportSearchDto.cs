/*
 * Filters the swing-card report by long start and end times, a card id and a shop id.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员刷卡统计查询
    /// </summary>
    public class MemberSwingCardLogReportSearchDto
    {
        public long STime { get; set; }
        public long ETime { get; set; }
        public string CardId { get; set; }
        public string ShopId { get; set; }
    }
}
