namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 扣卡时否否定次卡DTO类
    /// @CRQ:20210203001
    /// </summary>
    public class DeductFixedCountBillDto
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        public string StaffId { get; set; }

        /// <summary>
        /// 消费来源（0：门店消费，1：领款机消费）
        /// </summary>
        public int Source { get; set; }

        /// <summary>
        /// 接口API版本号（用于管理系统增加接口时向下兼容处理）
        /// </summary>
        public int APIVersionNumber { get; set; }
    }
}
