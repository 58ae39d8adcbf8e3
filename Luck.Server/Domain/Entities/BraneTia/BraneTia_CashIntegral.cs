namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 会员卡积分兑换表
    /// </summary>
    public class BraneTia_CashIntegral : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 订单编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 会员编号
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 持卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 持卡人姓名
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 积分兑换金额
        /// </summary>
        public decimal CashAmount { get; set; }

        /// <summary>
        /// 扣减积分
        /// </summary>
        public decimal DeductIntegral { get; set; }

        /// <summary>
        /// 兑换时间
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
        #endregion
    }
}
