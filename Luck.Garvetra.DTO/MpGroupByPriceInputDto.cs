namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 设计拼团参团特价
    /// </summary>
    public class MpGroupByPriceInputDto
    {
        /// <summary>
        /// 用户小程序openID
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 门店小程序appID
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsID { get; set; }
    }
}
