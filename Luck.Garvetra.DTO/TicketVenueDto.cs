namespace Luck.Garvetra.DTO
{
    using System.Collections.Generic;
    /// <summary>
    /// 台球出票
    /// </summary>
    public class TicketVenueDto
    {
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Member the ticket is issued for, while Id holds the card id according to its comment.
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 厅台场地列表
        /// </summary>
        public List<string> ChargeIds { get; set; }

        /// <summary>
        /// 套餐时长结束时间
        /// </summary>
        public long EndTime { get; set; }
    }
}
