namespace Luck.Garvetra.DTO.Order
{
    /// <summary>
    /// 线上商城查询记录表Dto
    /// </summary>
    public class MpOrderLogDto
    {
        /// <summary>
        /// 查询记录ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 订单类型(0-线下,1-线上)
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalNum { get; set; }

        /// <summary>
        /// 所属门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 是否副卡消费（0-否，1-是）
        /// </summary>
        public int IsSubCard { get; set; } = 0;

    }
}
