using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 充值设置
    /// </summary>
    public class WxRechargeSetting : GarvetraModifyEntityBase
    {
        /// <summary>
        /// 充值内容JSON格式
        /// </summary>
        public string RechargeContent { get; set; }
        /// <summary>
        /// 是否开启微信充值
        /// </summary>
        public int IsOpen { get; set; }
        /// <summary>
        /// 是否在门店充值
        /// </summary>
        public int IsSelf { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

    /// <summary>
    /// 是否会员门店
    /// </summary>
    public int IsMemShop { get; set; }
    }
}
