namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约单查询类型
    /// </summary>
    public class ReservationOrderSearchDto
    {
        /// <summary>
        /// 查询时间类型
        /// </summary>
        public int  SearchTimeType { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string STime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string ETime { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 状态 
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 来源：1 小程序 2 公众号 3 APP 4 PC
        /// </summary>
        public int Source { get; set; }


        /// <summary>
        /// OpenID and MemID narrow the search to one customer.
        /// </summary>
        public string OpenID { get; set; }

        public string MemID { get; set; }
    }
}
