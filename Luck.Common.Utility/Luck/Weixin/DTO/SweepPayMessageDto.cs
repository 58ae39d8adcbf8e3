namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 扫码充值支付时暂存的内容
    /// </summary>
    public class SweepPayMessageDto
    {
        public string PaymentCode { get; set; }
        /// <summary>
        /// PayAmount is decimal so the charged amount stays exact.
        /// </summary>
        public decimal PayAmount { get; set; }
        public string ActivityId { get; set; }
    }
}
