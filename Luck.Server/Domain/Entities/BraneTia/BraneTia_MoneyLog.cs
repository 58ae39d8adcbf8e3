namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 余额/积分变动表
    /// </summary>
    public class BraneTia_MoneyLog : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 关联单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 会员编码
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 持卡人姓名
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 变更前余额
        /// </summary>
        public decimal StartMoney { get; set; }

        /// <summary>
        /// 变更金额
        /// </summary>
        public decimal ChangeMoney { get; set; }

        /// <summary>
        /// 变更后余额
        /// </summary>
        public decimal EndMoney { get; set; }

        /// <summary>
        /// 类型(0:余额;1:积分)
        /// </summary>
        public byte PointType { get; set; }

        /// <summary>
        /// 变动日志
        /// </summary>
        public string ChangeInfo { get; set; }

        /// <summary>
        /// 变更时间
        /// </summary>
        public long CreateTime { get; set; }
        #endregion

        #region 关联字段
        /// <summary>
        /// 操作人
        /// </summary>
        public string MasterName { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 门店店主编号
        /// </summary>
        public string MasterID { get; set; }

        /// <summary>
        /// 会员等级Id
        /// </summary>
        public string LevelID { get; set; }

        /// <summary>
        /// 会员等级
        /// </summary>
        public string LevelName { get; set; }

        /// <summary>
        /// 开卡时间
        /// </summary>
        public long MemCreateTime { get; set; }

        /// <summary>
        /// 开卡门店Id
        /// </summary>
        public string MemShopID { get; set; }

        /// <summary>
        /// 开卡门店名称
        /// </summary>
        public string MemShopName { get; set; }

        /// <summary>
        /// 操作门店名称
        /// </summary>
        public string ShopName { get; set; }
        #endregion
    }
}
