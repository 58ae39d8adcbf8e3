using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商品规格
    /// </summary>
    public class GoodsSpecs
    {
        /// <summary>
        /// String key that is set by the caller; specification rows reference goods through
        /// GoodsId.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsId { get; set; }

        /// <summary>
        /// 规格描述，可以根据名称id记录，如:黄色、16、2等
        /// </summary>
        public string SpecsDetail { get; set; }

        /// <summary>
        /// 规格编号
        /// </summary>
        public string SpecsNo { get; set; }

        /// <summary>
        /// 会员价
        /// </summary>
        public decimal XPrice { get; set; }

        /// <summary>
        /// 原价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 特价
        /// </summary>
        public decimal Specials { get; set; }

        /// <summary>
        /// 是否删除(1是，2否)
        /// </summary>
        public int IsDelete { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public Int64 CreateTime { get; set; }


        /// <summary>
        /// Enterprise that owns the specification row.
        /// </summary>
        public Int32 CompID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }

        /// <summary>
        /// 规格状态（1是，2否）
        /// </summary>
        public Int32 IsEnable { get; set; }
        /// <summary>
        /// 是否主数据1是2否
        /// </summary>
        public int IsMasterData { get; set; }
        /// <summary>
        /// 主数据Id
        /// </summary>
        public string MasterDataId { get; set; }

    }
}
