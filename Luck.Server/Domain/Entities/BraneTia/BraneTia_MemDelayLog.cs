namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 会员到期时间变更日志表
    /// </summary>
    public class BraneTia_MemDelayLog : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 到期日期
        /// </summary>
        public long PassDate { get; set; }

        /// <summary>
        /// 延长效期
        /// </summary>
        public long DelayTime { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 主账户编号
        /// </summary>
        public string MasterID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreatTime { get; set; }

        /// <summary>
        /// 续费金额
        /// </summary>
        public decimal Money { get; set; }

        /// <summary>
        /// 续费类型
        /// </summary>
        public string MoneyType { get; set; }
        #endregion

        #region 关联字段
        #endregion
    }
}
