namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 商品库存明细表
    /// </summary>
    public class BraneTia_StockDetailLog : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 变化类型:0.采购,1.入库,2.退货(退货至供应商库存),3.销售,4.退货(退回的商品重新入库),5.库存调拨(出),6.库存调拨(入),7.盘点,8.报损,9.彩页领用
        /// </summary>
        public byte ActionType { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品编号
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
        /// 操作前的商品数量
        /// </summary>
        public decimal OldQty { get; set; }

        /// <summary>
        /// 操作的數里
        /// </summary>
        public decimal ChangeQty { get; set; }

        /// <summary>
        /// 操作后的库存数量
        /// </summary>
        public decimal NewQty { get; set; }

        /// <summary>
        /// 转入或转出到门店
        /// </summary>
        public string ChangeShopID { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public long CreateTime { get; set; }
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

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        #endregion
    }
}
