namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 加油商品(分类状态)
    /// </summary>
    public class OilsGoodsListDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
       /// <summary>
       /// 加油商品ID
       /// </summary>
        public string OilGoodID { get; set; }
        /// <summary>
        /// 油品分类ID
        /// </summary>
        public string ClassID { get; set; }
        /// <summary>
        /// 加油商品单价
        /// </summary>
        public decimal UnitPrice { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 加油商品采购价
        /// </summary>
        public decimal PurchasePrice { get; set; }
        /// <summary>
        /// 加油商品状态
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 加油商品名称
        /// </summary>
        public string OilGoodName { get; set; }
        /// <summary>
        /// 油品分类名称
        /// </summary>
        public string OilClassName { get; set; }
        /// <summary>
        /// 门店名
        /// </summary>
        public string ShopName { get; set; }
    }
}
