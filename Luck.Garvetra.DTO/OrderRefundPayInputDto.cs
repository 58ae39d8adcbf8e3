/*
 * Describes one payment entry for a refund by code, name, amount and a content string.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 退款金额DTO
    /// @CRQ:20210311001
    /// </summary>
    public class OrderRefundPayInputDto
    {
        public string PaymentCode { get; set; }
        public string PaymentName { get; set; }
        public decimal PayAmount { get; set; }
        public string PayContent { get; set; }
    }
}
