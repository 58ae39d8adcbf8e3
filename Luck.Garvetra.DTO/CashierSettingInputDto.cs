namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 收银台设置输入对象
    /// </summary>
    public class CashierSettingInputDto
    {
        /// <summary>
        /// 是否启用副屏(1.启用,2.禁用)
        /// </summary>
        public int IsEnableViceScreen { get; set; }
        /// <summary>
        /// 是否启用购物车预览(1.启用,2.禁用)
        /// </summary>
        public int IsEnableShoppingCart { get; set; }
        /// <summary>
        /// 购物车预览是否固定(1.固定,2.切换)
        /// </summary>
        public int IsFixedShoppingCart { get; set; }
        /// <summary>
        /// 是否启用语音播报(1.启用,2.禁用)
        /// </summary>
        public int IsEnableAudio { get; set; }
        /// <summary>
        /// 切换图片时间(0.不切换,5,10,20,30)
        /// </summary>
        public int PictureSwitchTime { get; set; }
        /// <summary>
        /// 商品主图是否显示(1.不显示,2.显示)
        /// </summary>
        public int IsShowGoodsImage { get; set; }
        /// <summary>
        /// 商品规格是否显示(1.不显示,2.显示)
        /// </summary>
        public int IsShowGoodsSpecs { get; set; }
        /// <summary>
        /// 商品计量单位是否显示(1.不显示,2.显示)
        /// </summary>
        public int IsShowGoodsUnit { get; set; }
        /// <summary>
        /// 商品库存是否显示(1.不显示,2.显示)
        /// </summary>
        public int IsShowGoodsStock { get; set; }
        /// <summary>
        /// 商品名称字号级别(数字越大越大)8-15
        /// </summary>
        public int GoodsNameSize { get; set; }
        /// <summary>
        /// 商品价格名称级别(数字越大越大)8-15
        /// </summary>
        public int GoodsPriceSize { get; set; }
    }
}
