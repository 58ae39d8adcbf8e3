using System.Data.Common;
using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 收银台展示设置
    /// </summary>	
    public class CashierSetting : EntityBase<string>
    {
        /// <summary>
        /// 是否开启收银副屏|0|否|1是
        /// </summary>
        public int IsEnableViceScreen { get; set; }
        /// <summary>
        /// 是否开启购物车自动关闭功能|0|否|1是
        /// </summary>
        public int IsEnableShoppingCart { get; set; }
        /// <summary>
        /// 购物车自动关闭时长（分钟）
        /// </summary>
        public int IsFixedShoppingCart { get; set; }
        /// <summary>
        /// 语音提示音量多少|默认50|最大100
        /// </summary>
        public int IsEnableAudio { get; set; }
        /// <summary>
        /// 图片切换时间
        /// </summary>
        public int PictureSwitchTime { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public long? ModifyTime { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string ModifyUid { get; set; }
        /// <summary>
        /// 租户ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 是否显示商品图片|0|否|1是
        /// </summary>
        public int IsShowGoodsImage { get; set; }
        /// <summary>
        /// 是否显示商品规格|0|否|1是
        /// </summary>
        public int IsShowGoodsSpecs { get; set; }
        /// <summary>
        /// 是否显示商品单位|0|否|1是
        /// </summary>
        public int IsShowGoodsUnit { get; set; }
        /// <summary>
        /// 是否显示商品库存|0|否|1是
        /// </summary>
        public int IsShowGoodsStock { get; set; }
        /// <summary>
        /// 商品名称字体大小|1|2|3
        /// </summary>
        public int GoodsNameSize { get; set; }
        /// <summary>
        /// 商品价格字体大小|1|2|3
        /// </summary>
        public int GoodsPriceSize { get; set; }
    }
}
