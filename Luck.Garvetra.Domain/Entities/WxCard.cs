/*
 * Plain data holder for member card page settings, taking its key and creation fields from
 * GarvetraCreateEntityBase. Each section pairs a title string with an int enable flag, such as
 * MemLevlTitle with MemLevlEnable. Nothing here ties a title to its flag or checks the flag
 * values.
 */
using Luck.Common.Core;
using SqlSugar;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信会员卡分配
    /// </summary>
    public class WxCard : GarvetraCreateEntityBase
    {
        /// <summary>
        /// BgType is a plain int with no range check, paired with BgValue as free text.
        /// </summary>
        public int BgType { get; set; }
        public string BgValue { get; set; }
        public string MemCenter { get; set; }
        public string MemServiceTitle { get; set; }
        public string MemService { get; set; }
        /// <summary>
        /// 是否开启会员卡服务
        /// </summary>
        public int MemServiceEnable { get; set; }
        public string MemAccTitle { get; set; }
        /// <summary>
        /// 是否开启会员余额
        /// </summary>
        public int MemAccEnable { get; set; }
        public string MemAcc { get; set; }
        public string MemLevlTitle { get; set; }
        /// <summary>
        /// 是否开启会员等级
        /// </summary>
        public int MemLevlEnable { get; set; }
        public string ShopTitel { get; set; }
        /// <summary>
        /// 是否开启我的门店
        /// </summary>
        public int ShopEnable { get; set; }
        public string MemGrowthTitle { get; set; }
        /// <summary>
        /// 是否开启成长值
        /// </summary>
        public int MemGrowthEnable { get; set; }
        public string MemShop { get; set; }

        /// <summary>
        /// 开启弹出会员领取协议
        /// </summary>
        public int IsOpenAgreement { get; set; }

        /// <summary>
        /// 协议标题
        /// </summary>
        public string AgreementTitle { get; set; }

        /// <summary>
        /// 协议内容
        /// </summary>
        public string AgreementContent { get; set; }
        /// <summary>
        /// Stored beside MemShop as an int whose values are not fixed in this class.
        /// </summary>
        public int MemShopType { get; set; }
    }
}
