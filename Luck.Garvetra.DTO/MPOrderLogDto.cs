namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Order summary submitted from the mini-shop. Payments, Details and Conpons arrive as
    /// serialized strings rather than typed lists.
    /// </summary>
    public class MPOrderLogDto
    {
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 优惠券
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 配送地址ID
        /// </summary>
        public string ConsigneeID { get; set; }
        /// <summary>
        /// 配送金额
        /// </summary>
        public decimal Postage { get; set; }
        /// <summary>
        /// 物流方式
        /// </summary>
        public int LogisticsWay { get; set; }
        /// <summary>
        /// 配送开始时间
        /// </summary>
        public string DeliveryStartTime { get; set; }
        /// <summary>
        /// 配送结束时间
        /// </summary>
        public string DeliveryEndTime { get; set; }
        /// <summary>
        /// 开始 如（18:50）
        /// </summary>
        public string WriteOffStartTime { get; set; }
        /// <summary>
        /// 结果 如（20：50）
        /// </summary>
        public string WriteOffEndTime { get; set; }
        /// <summary>
        /// 收货地址
        /// </summary>
        public string DeliveryAddress { get; set; }
        /// <summary>
        /// 消费密码
        /// </summary>
        public string MemberPwd { get; set; }
        /// <summary>
        /// 结算信息
        /// </summary>
        public string Payments { get; set; }
        /// <summary>
        /// 商品明细
        /// </summary>
        public string Details { get; set; }
        /// <summary>
        /// 优惠券
        /// </summary>
        public string Conpons { get; set; }
    }
}
