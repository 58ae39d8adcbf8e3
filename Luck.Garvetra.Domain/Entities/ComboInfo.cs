namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 组合商品
    /// </summary>
    public class ComboInfo : GarvetraEntityBase
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string ComboCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string ComboName { get; set; }

        /// <summary>
        /// 组合类型（1组合折扣商品，2组合销售商品）
        /// </summary>
        public int ComboType { get; set; }

        /// <summary>
        ///  商品图片地址
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 是否可得积分（1允许，2不允许）
        /// </summary>
        public int IsPoint { get; set; }

        /// <summary>
        /// 得积分规则（前1后2倍数，3单价）
        /// </summary>
        public decimal PointType { get; set; }

        /// <summary>
        /// 是否限制折扣（1是，2否）
        /// </summary>
        public int IsDiscount { get; set; }

        /// <summary>
        /// 最低折扣
        /// </summary>
        public decimal MinDiscount { get; set; }

        /// <summary>
        /// 组合明细JSON
        /// </summary>
        public string ComboDetail { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }



    }
}
