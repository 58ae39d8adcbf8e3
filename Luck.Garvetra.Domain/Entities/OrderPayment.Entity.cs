namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// One payment line of an order; a single order can have several rows with different
    /// PaymentCode values.
    /// </summary>
    public class OrderPayment: GarvetraCreateEntityBase
    {
        /// <summary>
        /// 单据类别 1：消费，2：充值服务
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        ///  订单主键ID
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 订单执行时间
        /// </summary>
        public long OrderTime { get; set; }

        /// <summary>
        /// 单据状态 1:未执行 2：已执行，3：撤单
        /// </summary>
        public int OrderStatus { get; set; }
        /// <summary>
        /// 收款方式编号
        /// </summary>
        public string PaymentCode { get; set; }

        /// <summary>
        /// 支付金额,正数为入，负数为出
        /// </summary>
        public decimal PayAmount { get; set; }
        /// <summary>
        /// 支付其它内容
        /// </summary>
        public string PayContent { get; set; }
        /// <summary>
        /// Store that took the payment.
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 汽服的情况，每个项目
        /// </summary>
        public string IndustryObjectID { get; set; }
    }
}
