namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 团体计次卡表
    /// </summary>
    public class BraneTia_CardByCount : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 会员编号
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 持卡人名称
        /// </summary>
        public string CardName { get; set; }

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
        /// 剩余总数量
        /// </summary>
        public decimal TotalNum { get; set; }

        /// <summary>
        /// 尚进货次项目数
        /// </summary>
        public decimal Number { get; set; }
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
        /// 主帐户编号
        /// </summary>
        public string MasterID { get; set; }

        /// <summary>
        /// 购买总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 购买单据号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 是否为默认项目
        /// </summary>
        public int IsDefault { get; set; }

        /// <summary>
        /// 会员到期时间
        /// </summary>
        public long PassDate { get; set; }
        #endregion
    }
}
