namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商品库存变化日志
    /// </summary>
    public class GoodsStockChangeLog : GarvetraCreateEntityBase
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }


        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchCode { get; set; }

        /// <summary>
        /// 操作类型(1入库，2出库，3调拨)
        /// </summary>
        public int ActionType { get; set; }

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
        /// 原始库存
        /// </summary>
        public decimal OldQty { get; set; }

        /// <summary>
        /// 变化数量
        /// </summary>
        public decimal ChangeQty { get; set; }

        /// <summary>
        /// 当前库存
        /// </summary>
        public decimal NewQty { get; set; }

        /// <summary>
        /// 源单门店ID
        /// </summary>
        public string ChangeShopID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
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
