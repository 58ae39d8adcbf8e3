using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 调拨单明细
    /// </summary>
    public class CargolistDetail
    {
        /// <summary>
        /// Key of the transfer line; OrderID and OrderCode both point at the parent transfer, so
        /// they must stay in step.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 调拨单ID
        /// </summary>
        public long OrderID { get; set; }

        /// <summary>
        /// 调拨单号
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 门店规格ID
        /// </summary>
        public string SpecsId { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Num { get; set; }

        /// <summary>
        /// 成交价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 总结
        /// </summary>
        public decimal SumAmount { get; set; }

        #region 常用字段        

        /// <summary>
        /// 所属企业
        /// </summary>
        public Int32 CompID { get; set; }        
    

        #endregion
    }
}
