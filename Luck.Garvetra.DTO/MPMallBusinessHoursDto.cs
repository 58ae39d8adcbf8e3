namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Mall opening hours. Dates and times are kept as strings. IsClosed 1 suspends business
    /// whatever the hours say.
    /// </summary>
    public class MPMallBusinessHoursDto
    {
        /// <summary>
        /// Opening-hours record key.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 营业生效日期
        /// </summary>
        public string BusinessValidDate { get; set; }
        /// <summary>
        /// 营业开始时间
        /// </summary>
        public string BusinessStartTime { get; set; }
        /// <summary>
        /// 营业结束时间
        /// </summary>
        public string BusinessEndTime { get; set; }
        /// <summary>
        /// 暂停营业 0=否 1=是
        /// </summary>
        public byte IsClosed { get; set; }
    }
}
