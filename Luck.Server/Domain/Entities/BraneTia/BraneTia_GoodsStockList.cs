namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 商品库存批次信息表
    /// </summary>
    public class BraneTia_GoodsStockList : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 关联方类型：0供应商，1客户
        /// </summary>
        public byte ManType { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchCode { get; set; }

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
        /// 采购数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 采购价格
        /// </summary>
        public decimal GoodsPrice { get; set; }

        /// <summary>
        /// 预留1
        /// </summary>
        public decimal ReservedNumber1 { get; set; }

        /// <summary>
        /// 预留2
        /// </summary>
        public decimal ReservedNumber2 { get; set; }

        /// <summary>
        /// 预留3
        /// </summary>
        public decimal ReservedNumber3 { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        #endregion

        #region 关联字段
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        #endregion
    }
}
