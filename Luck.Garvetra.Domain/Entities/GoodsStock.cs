namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商品库存
    /// </summary>
    public class GoodsStock : GarvetraCreateEntityBase
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal StockNum { get; set; }

        /// <summary>
        /// 平均价格
        /// </summary>
        public decimal AveragePrice { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 门店规格ID
        /// </summary>
        public string SpecsId { get; set; }

    }
}
