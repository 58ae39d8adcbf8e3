namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Payment codes by name (Configs/SoftPaymentConfig.config): 003 points, 010 WeChat, 020 Alipay.
    /// </summary>
    public static class PaymetCodeDefine
    {
        public const string Point = "003";
        public const string WxPay = "010";
        public const string AliPay = "020";
    }
}
