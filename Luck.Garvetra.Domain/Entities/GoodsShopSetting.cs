using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商品门店估价配置
    /// </summary>
    public class GoodsShopSetting
    {
        /// <summary>
        /// Id
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Int64 Id { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// Specification this price row applies to, alongside GoodsID and the shop.
        /// </summary>
        public string SpecsID { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 特价
        /// </summary>
        public decimal Specials { get; set; }

        /// <summary>
        /// 是否启用规格
        /// </summary>
        public int IsEnableSpecs { get; set; }

        /// <summary>
        /// 线下是否上架（1上架，2下架）
        /// </summary>
        public int IsOfflineShelf { get; set; }

        /// <summary>
        /// 线上是否上架（1上架，2下架）
        /// </summary>
        public int IsOnLineShelf { get; set; }

        /// <summary>
        /// 商品门店ID
        /// </summary>
        public string GoodsShopID { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string CreateUid { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public Int64 CreateTime { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public Int64? ModifyTime { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ModifyUid { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 所属企业
        /// </summary>
        public Int32 CompID { get; set; }

    }
}
