namespace Luck.Garvetra.DTO.WeChat
{
    /// <summary>
    /// 商品输入条件
    /// </summary>
    public class WxRechargeSettingInputDto
    {
        /// <summary>
        /// 充值内容
        /// </summary>
        public string RechargeContent { get; set; }

        /// <summary>
        /// 是否开启收费
        /// </summary>
        public int IsOpen { get; set; }

        /// <summary>
        /// 是否统一扣费
        /// </summary>
        public int IsSelf { get; set; }

        /// <summary>
        /// 是否支持门店结算
        /// </summary>
        public int IsMemShop { get; set; }
    }
}
