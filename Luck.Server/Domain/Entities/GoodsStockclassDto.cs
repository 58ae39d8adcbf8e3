namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 库存统计返回对象
    /// </summary>
    public class GoodsStockclassDto
    {
        /// <summary>
        /// Sale price and entry price are separate fields; SumAveragePrice is the total stock cost.
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 库存单位
        /// </summary>
        public string MeasureUnit { get; set; }
        /// <summary>
        /// 录入价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 销售价格
        /// </summary>
        public decimal XPrice { get; set; }
        /// <summary>
        /// 商品库存
        /// </summary>
        public decimal SumStockNum { get; set; }
        /// <summary>
        /// 商品成本
        /// </summary>
        public decimal SumAveragePrice { get; set; }
        /// <summary>
        /// 商品ItemNumber
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 名称编码
        /// </summary>
        public string NameCode { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string Images { get; set; }

    }
}
