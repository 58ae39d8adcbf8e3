/*
 * A shop's self-service pickup settings; StartTime and EndTime are strings, not the long times
 * other tables use.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 自助取餐配置 (tbl_chowline_config) of a shop.
    /// </summary>
    public class ChowlineConfig : GarvetraCreateEntityBase
    {
        public string CallInfo { get; set; }
        public string EndTime { get; set; }
        /// <summary>
        /// IsAutoSeeCode is an int flag.
        /// </summary>
        public int IsAutoSeeCode { get; set; }
        public string PrintInfo { get; set; }
        public string ShopId { get; set; }
        public string StartTime { get; set; }
        public string TicketContent { get; set; }
    }
}
