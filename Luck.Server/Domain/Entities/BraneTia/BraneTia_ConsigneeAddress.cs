namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 商城会员收货地址表
    /// </summary>
    public class BraneTia_ConsigneeAddress : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 会员编号
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 收件人
        /// </summary>
        public string Consignee { get; set; }

        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }

        /// <summary>
        /// 市
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// 区
        /// </summary>
        public string Area { get; set; }

        /// <summary>
        /// 客户电话
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// 客户街道地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string ZipCode { get; set; }

        /// <summary>
        /// 是否默认地址
        /// </summary>
        public int IsDefault { get; set; }
        #endregion

        #region 关联字段
        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public System.DateTime CreateTime { get; set; }

        /// <summary>
        /// 区域编码
        /// </summary>
        public string AreaCode { get; set; }
        #endregion
    }
}
