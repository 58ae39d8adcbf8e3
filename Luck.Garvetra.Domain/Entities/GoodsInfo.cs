using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商品信息
    /// </summary>
    public partial class GoodsInfo : GarvetraEntityBase
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 名称编码
        /// </summary>
        public string NameCode { get; set; }
        /// <summary>
        /// 商品分类
        /// </summary>
        public string GoodsClass { get; set; }

        /// <summary>
        /// 商品类型（1商品，2服务）
        /// </summary>
        public int GoodsType { get; set; }

        /// <summary>
        /// 市场价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 门店价现价
        /// </summary>
        public decimal XPrice { get; set; }

        /// <summary>
        ///  商品图片地址
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 是否可得积分（1允许，2不允许）
        /// </summary>
        public int IsPoint { get; set; }

        /// <summary>
        /// 得积分规则（前1后2倍数，3单价）
        /// </summary>
        public decimal PointType { get; set; }

        /// <summary>
        /// 最低折扣
        /// </summary>
        public decimal MinDiscount { get; set; }

        /// <summary>
        /// 是否限制折扣（1是，2否）
        /// </summary>
        public int IsDiscount { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }


        /// <summary>
        /// 是否允许兑换（1可以，2否）
        /// </summary>
        public int IsGift { get; set; }

        /// <summary>
        /// 兑换需要积分
        /// </summary>
        public decimal ExchangePoint { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string MeasureUnit { get; set; }

        /// <summary>
        /// 特称
        /// </summary>
        public decimal Specials { get; set; }

        /// <summary>
        /// 是否上架（1上架，2下架）
        /// </summary>
        public int IsShelf { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 是否允许称重（1可以，2否）
        /// </summary>
        public int IsWeighable { get; set; }

        /// <summary>
        /// 规格类型（1不固定规格，2固定规格，3皮规格）
        /// </summary>
        public int SpecsType { get; set; }

        /// <summary>
        /// 规格类型集合(逗号分割)
        /// </summary>
        public string SpecsList { get; set; }

        /// <summary>
        /// 规格名称
        /// </summary>
        public string SpecsName { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public Int32 Sort { get; set; }
        
        /// <summary>
        /// 销售数量
        /// </summary>
        public int SalesCount { get; set; }

        /// <summary>
        /// 启用口味（1是，2否）
        /// </summary>
        public int IsEnableGoodsFlavor { get; set; }

        /// <summary>
        /// 是否启动浮动价格1=否  2=是
        /// </summary>
        public int SellingPriceType { get; set; }

        /// <summary>
        /// 浮动售价最低价格
        /// </summary>
        public decimal LowSellingPrice { get; set; }

        /// <summary>
        /// 浮动售价最高价格
        /// </summary>
        public decimal MaxSellingPrice { get; set; }



    }
}
