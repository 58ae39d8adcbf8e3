namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商品出入库单
    /// </summary>
    public class InventoryOrder : GarvetraCreateEntityBase
    {
        /// <summary>
        /// 单据类型(1进货单，2损耗单,3入库单，4退货单，5盘点盈余，6耗损单)
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        ///至如UP2024210001;@@;
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public string SupplierID { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 原出货门店ID
        /// </summary>
        public string OutShop { get; set; }

        /// <summary>
        /// 目标入库门店
        /// </summary>
        public string InShop { get; set; }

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
