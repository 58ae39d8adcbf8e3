namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 加油商品(分类状态)
    /// </summary>
    public class OilsGoodsDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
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
    }
}
