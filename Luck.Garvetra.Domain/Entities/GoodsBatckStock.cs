using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 批次库存表
    /// </summary>
    public class GoodsBatckStock :Luck.Common.Core.EntityBase<String>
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
        /// 批次编号
        /// </summary>
        public string BatchCode { get; set; }

       

        /// <summary>
        /// 采购价格
        /// </summary>
        public decimal PurchasePrice { get; set; }

        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal StockNum { get; set; }

        /// <summary>
        /// 单据日期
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
    }
}
