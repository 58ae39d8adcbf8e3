/*
 * Holds a payment method's name and paid amount; the Description attributes supply a display label
 * for each property.
 */
namespace Luck.Garvetra.DTO
{
    public class OrderPaymentOutputDto
    {
        /// <summary>
        /// 支付名称
        /// </summary>
        [System.ComponentModel.Description("支付方式")]
        public string PaymentName { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        [System.ComponentModel.Description("实付金额")]
        public decimal PayAmount { get; set; }
    }
}
