using Luck.Garvetra.Data.SMS;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Data for a self-service SMS recharge payment. PayType takes BY_WECHAT or BY_ALIPAY as plain
    /// strings, so any other text is not one of the listed types.
    /// </summary>
    public class SelfRechargePayInfo
    {
        /// <summary>
        /// 公司 compCode
        /// </summary>
        public string CompCode { get; set; }

        /// <summary>
        /// openId
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 充值产品Id
        /// </summary>
        public string SmssProductId { get; set; }
        /// <summary>
        /// 支付类型 BY_WECHAT、BY_ALIPAY
        /// </summary>
        public string PayType { get; set; }
        /// <summary>
        /// 商户后台账户
        /// </summary>
        public string MasterAccount { get; set; }
        /// <summary>
        /// Product loaded for SmssProductId; it is null until the caller fills it.
        /// </summary>
        public SmsProduct Product { get; set; }
    }
}
