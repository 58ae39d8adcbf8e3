namespace Luck.Server.DTO
{
    /// <summary>
    /// 添加，修改店铺接口输入的Dto
    /// </summary>
    public class CompPaymentDto
    {
        /// <summary>
        /// 商户号
        /// </summary>
        public string MerchantCode { get; set; }
        /// <summary>
        /// 商户终端号
        /// </summary>
        public string TerminalID { get; set; }
        /// <summary>
        /// 支付渠道
        /// </summary>
        public string PayChannelType { get; set; }
      /// <summary>
      /// 是否开启分期支付
      /// </summary>
        public int IsEnablePayFenQi { get; set; }
        /// <summary>
        /// 分期数
        /// </summary>
        public string FenQiNum { get; set; }
        /// <summary>
        /// 拉卡拉小无感开关
        /// 0
        /// 1
        /// </summary>
        public int IsEnableQuickPayment { get; set; }
        /// <summary>
        /// SignKey goes with MerchantCode and TerminalID. CompInfo carries MerchantCode, SignKey
        /// and MerchantManageID under the same names, so keep them aligned when mapping.
        /// </summary>
        public string SignKey { get; set; }
        /// <summary>
        /// 拉卡拉特约商户
        /// </summary>
        public string MerchantManageID { get; set; }
    }
}
