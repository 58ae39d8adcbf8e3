namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 供应商信息表
    /// </summary>
    public class BraneTia_SupplierInfo : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 供应商地址
        /// </summary>
        public string SupplierAddress { get; set; }

        /// <summary>
        /// 供应商联系人
        /// </summary>
        public string SupplierLink { get; set; }

        /// <summary>
        /// 供应商联系电话
        /// </summary>
        public string SupplierTelephone { get; set; }
        #endregion

        #region 关联字段
        /// <summary>
        /// 添加时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 是否删除(0.正常;1.已删除)
        /// </summary>
        public byte IsDelete { get; set; }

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
