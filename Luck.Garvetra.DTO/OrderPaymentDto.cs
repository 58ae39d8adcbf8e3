namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 订单支付信息
    /// </summary>
    public partial class OrderPaymentDto
    {
        /// <summary>
        ///支付编号
        /// </summary>
        public string PaymentCode { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 抵扣金额
        /// </summary>
        public string PayContent { get; set; }

        /// <summary>
        /// 支付时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PaymentName { get; set; }
    }
}
