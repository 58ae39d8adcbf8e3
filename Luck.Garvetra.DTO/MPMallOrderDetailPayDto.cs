namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// One order line. DiscountAmount is DiscountPrice times Number. For example, 2 at 9.90 gives
    /// 19.80, and Number may be fractional.
    /// </summary>
    public class MPMallOrderDetailPayDto
    {
        /// <summary>
        /// FK:t_vs_GoodsInfo的ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品类型1=实物商品，2=虚拟商品
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 第一张商品图
        /// </summary>
        public string Images { get; set; }
        /// <summary>
        /// 商品规格ID；t_vs_GoodsSpecs的ID
        /// </summary>
        public string SpecsID { get; set; }
        /// <summary>
        /// 规格名
        /// </summary>
        public string SpecsName { get; set; }
        /// <summary>
        /// 标品折扣规格价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 金额 元为单位
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 折扣总金额   DiscountPrice*Number
        /// </summary>
        public decimal DiscountAmount { get; set; }
    }
}
