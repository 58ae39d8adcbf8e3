namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 商品采购、入库及退货、盘点
    /// </summary>
    public class BraneTia_GoodsBills : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型:0采购；2：入库：4：退货；6盘点；8：报损
        /// </summary>
        public byte BillType { get; set; }

        /// <summary>
        /// 供应商编码，入库及退货时必填
        /// </summary>
        public string SupplierID { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal PurTotalMoney { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 出货门店
        /// </summary>
        public string OutShop { get; set; }

        /// <summary>
        /// 入货门店
        /// </summary>
        public string InShop { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        #endregion

        #region 关联字段
        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 主账户编号
        /// </summary>
        public string MasterID { get; set; }
        #endregion
    }
}
