using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商品出入库单明细
    /// </summary>
    public class InventoryOrderDetail:Luck.Common.Core.EntityBase<string>
    {
        /// <summary>
        /// 1为种类  2批次
        /// </summary>
        public int ManType { get; set; }

        /// <summary>
        /// 至如UP2024210001;@@;
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchCode { get; set; }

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
        /// 数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 商品价格
        /// </summary>
        public decimal GoodsPrice { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 所属企业
        /// </summary>
        public Int32 CompID { get; set; }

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
