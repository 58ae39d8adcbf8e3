namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 会员计次消费表
    /// </summary>
    public class BraneTia_PayCountLog : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 会员编号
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
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalNum { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// 消费现金金额
        /// </summary>
        public decimal PayCash { get; set; }

        /// <summary>
        /// 余额消费金额
        /// </summary>
        public decimal PayUnion { get; set; }

        /// <summary>
        /// 积分消费金额
        /// </summary>
        public decimal PayPoint { get; set; }

        /// <summary>
        /// 积分抵扣数量
        /// </summary>
        public decimal PayPointNum { get; set; }

        /// <summary>
        /// 利润
        /// </summary>
        public decimal Profit { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 关联订单时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 是否挂单（0：不挂单，1：挂单）
        /// </summary>
        public byte RevokeState { get; set; }

        /// <summary>
        /// 挂单人ID
        /// </summary>
        public string RevokeMaserID { get; set; }

        /// <summary>
        /// 挂单时间
        /// </summary>
        public long RevokeTime { get; set; }

        /// <summary>
        /// 挂单备注
        /// </summary>
        public string RevokeRemark { get; set; }
        #endregion

        #region 关联字段
        /// <summary>
        /// 主账户编号
        /// </summary>
        public string MasterID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 支付方式，空格连接（微信支付,支付宝支付，现金支付）
        /// </summary>
        public string PayType { get; set; }

        /// <summary>
        /// 第三方支付金额
        /// </summary>
        public decimal PayOther { get; set; }

        /// <summary>
        /// 第三方流水号
        /// </summary>
        public string FlowNo { get; set; }

        /// <summary>
        /// 券优惠金额
        /// </summary>
        public decimal VolumeMoney { get; set; }

        /// <summary>
        /// 来源(0.pc端;1.小程序;2.一点停车会员端)
        /// </summary>
        public byte Source { get; set; }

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

        /// <summary>
        /// 操作人
        /// </summary>
        public string MasterName { get; set; }

        /// <summary>
        /// 操作完成后会员/团体卡卡内余额(金额)
        /// </summary>
        public decimal CurrentMoney { get; set; }

        /// <summary>
        /// 操作完成后会员/团体卡卡内余额(积分)
        /// </summary>
        public decimal CurrentPoint { get; set; }
        #endregion
    }
}
