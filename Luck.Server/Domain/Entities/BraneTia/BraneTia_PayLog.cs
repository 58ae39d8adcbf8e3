namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 会员储值消费记录表
    /// </summary>
    public class BraneTia_PayLog : BraneTiaEntityBase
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
        /// 储值金额
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// 实际金额
        /// </summary>
        public decimal RealMoney { get; set; }

        /// <summary>
        /// 优惠名称
        /// </summary>
        public string PrivilegeName { get; set; }

        /// <summary>
        /// 优惠详细
        /// </summary>
        public string PrivilegeInfo { get; set; }

        /// <summary>
        /// 消费现金金额
        /// </summary>
        public decimal PayCash { get; set; }

        /// <summary>
        /// 余额消费金额
        /// </summary>
        public decimal PayUnion { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 创建时间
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
        /// 来源(0.pc端;1.小程序;)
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
    #region 公共
    /// <summary>
    /// 储值规则实体类--不是数据库
    /// </summary>
    public class TopUpRule
    {
        /// <summary>
        /// 储值赠送比例(在固定额度开启时赠送比例必须为0)
        /// </summary>
        public decimal RulePercent { get; set; }
        /// <summary>
        /// 储值金额(必须大于0)
        /// </summary>
        public decimal RuleMoney { get; set; }
        /// <summary>
        /// 储值备注
        /// </summary>
        public string RuleRemark { get; set; }
    }
    #endregion
}
