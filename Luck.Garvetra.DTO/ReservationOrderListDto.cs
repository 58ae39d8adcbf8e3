namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约订单列表
    /// </summary>
    public class ReservationOrderListDto
    {

        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }


        /// <summary>
        /// 订单编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string TimeSlot { get; set; }

        /// <summary>
        /// 预约项目ID
        /// </summary>
        public string ProjectID { get; set; }

        /// <summary>
        /// 预约日期
        /// </summary>
        public long ResDate { get; set; }

        /// <summary>
        /// 预约单状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 预约门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 公众号openid
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// Nested project summary, filled separately from ProjectID.
        /// </summary>
        public ReservationItemListDto Project { get; set; }
        /// <summary>
        /// 门店信息
        /// </summary>
        public ShopShortDto ShopInfo { get; set; }
    }
}
