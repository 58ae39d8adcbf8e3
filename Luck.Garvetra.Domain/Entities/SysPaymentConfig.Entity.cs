namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// Merchant payment settings; each field holds payment codes as text, not foreign keys.
    /// </summary>
    public class SysPaymentConfig: Luck.Common.Core.EntityBase<string>
    {
        /// <summary>
        /// 商户ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 该商户启用的支付方式
        /// </summary>
        public string PaymentConfig { get; set; }

        /// <summary>
        /// 该商户散客消费默认支付方式
        /// </summary>
        public string SankeDefaultPayment { get; set; }

        /// <summary>
        /// 该商户充值支付方式默认
        /// </summary>
        public string MemberDefaultPayment { get; set; }
        /// <summary>
        /// 会员握手获取的结款方式
        /// </summary>
        public string MemberRegDefaultPayment { get; set; }

    }
}
