using Luck.Garvetra.DTO.Restaurant;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Queue ticket settings. PrintInfo and CallInfo are strings that travel alongside their parsed
    /// lists, PrintInfoObj and CallInfoObj; keep each pair in step.
    /// </summary>
    public class ChowlineConfigDto
    {
        /// <summary>
        /// Settings record ID.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 是否自动查看排号编码
        /// </summary>
        public int IsAutoSeeCode { get; set; }
        /// <summary>
        /// 小票内容
        /// </summary>
        public string TicketContent { get; set; }
        /// <summary>
        /// 打印时打印内容
        /// </summary>
        public string PrintInfo { get; set; }
        /// <summary>
        /// 打印时打印内容
        /// </summary>
        public List<PrintInfoDto> PrintInfoObj { get; set; }
        /// <summary>
        /// 叫号时打印内容
        /// </summary>
        public string CallInfo { get; set; }
        /// <summary>
        /// 叫号时打印内容
        /// </summary>
        public List<PrintInfoDto> CallInfoObj { get; set; }


        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime { get; set; }
    }
}
