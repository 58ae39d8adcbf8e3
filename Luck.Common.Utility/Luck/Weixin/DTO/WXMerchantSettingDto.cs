namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 微信支付商户配置
    /// </summary>
    public class WXMerchantSettingDto
    {
        public string MerchantId { get; set; }
        public string BelongMerchantId { get; set; }
        /// <summary>
        /// The V2 and V3 secrets are held as separate values; neither one stands in for the other.
        /// </summary>
        public string MerchantV2Secret { get; set; }
        public string MerchantV3Secret { get; set; }
        public string MerchantCertSerialNumber { get; set; }
        public string MerchantCertPrivateKey { get; set; }
    }
}
