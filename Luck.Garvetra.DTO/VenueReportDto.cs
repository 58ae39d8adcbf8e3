using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Export row for table usage; the Description values are the column headers, and times and
    /// money are preformatted strings.
    /// </summary>
    public class VenueReportDto
    {
        /// <summary>
        /// 区域
        /// </summary>
        [Description("区域")]
        public string RegionName { get; set; }
        /// <summary>
        /// 台名称
        /// </summary>
        [Description("台名称")]
        public string VenueName { get; set; }
        /// <summary>
        /// 开台时间
        /// </summary>
        [Description("开台时间")]
        public string StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [Description("结束时间")]
        public string EndTime { get; set; }
        /// <summary>
        /// 总时长
        /// </summary>
        [Description("总时长")]
        public string TimeLength { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        [Description("总金额")]
        public string TotalMoney { get; set; }
    }
}
