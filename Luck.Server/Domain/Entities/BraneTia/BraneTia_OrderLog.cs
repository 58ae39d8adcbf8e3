namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion
    /// <summary>
    /// 会员购物主表
    /// </summary>
    public class BraneTia_OrderLog : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 是否独立单据（0：否，1：是）
        /// </summary>
        public byte IsResting { get; set; }

        /// <summary>
        /// 订单类型(0:销售,1:卖课,2:采购,3:团体计时卡续费,4:会员卡续费,5:产品核销,7:彩页卖课,8:预约)
        /// </summary>
        public byte OrderType { get; set; }

        /// <summary>
        /// 小票编号
        /// </summary>
        public string HandCode { get; set; }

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
        /// 商品总数
        /// </summary>
        public int GoodsNum { get; set; }

        /// <summary>
        /// 商品总数量
        /// </summary>
        public decimal TotalNum { get; set; }

        /// <summary>
        /// 商品总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 优惠总金额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 可获得积分数量
        /// </summary>
        public decimal TotalPoint { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// 消费现金金额
        /// </summary>
        public decimal PayCash { get; set; }

        /// <summary>
        /// 余额扣款金额
        /// </summary>
        public decimal PayUnion { get; set; }

        /// <summary>
        /// 算抵扣的积分
        /// </summary>
        public decimal PayPoint { get; set; }

        /// <summary>
        /// 积分抵扣数量
        /// </summary>
        public decimal PayPointNum { get; set; }

        /// <summary>
        /// 销售利润
        /// </summary>
        public decimal Profit { get; set; }

        /// <summary>
        /// 备注
        /// </summary> 
        public string Remark { get; set; }

        /// <summary>
        /// 录入时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 关联活动编号
        /// </summary>
        public string ActivityID { get; set; }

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
        /// 父单据编号
        /// </summary>
        public string FatherBillCode { get; set; }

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
        /// 订单状态:0.待发货;1.待收货;2.已完成;3.退款申请;4.退款中;5.退款完成;99.已删除。
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 上一次订单状态
        /// </summary>
        public int LastStatus { get; set; }

        /// <summary>
        /// 快递公司
        /// </summary>
        public string ExpressID { get; set; }

        /// <summary>
        /// 快递公司
        /// </summary>
        public string ExpressName { get; set; }

        /// <summary>
        /// 快递公司
        /// </summary>
        public string ExpressType { get; set; }

        /// <summary>
        /// 收货地址
        /// </summary>
        public string ConsigneeAddressID { get; set; }

        /// <summary>
        /// 邮费
        /// </summary> 
        public decimal Postage { get; set; }

        /// <summary>
        /// 提醒发货次数
        /// </summary>
        public int RemindNum { get; set; }

        /// <summary>
        /// 最后提醒时间
        /// </summary>
        public long RemindTime { get; set; }

        /// <summary>
        /// 发货时间
        /// </summary>
        public long ShipmentsTime { get; set; }

        /// <summary>
        /// 是否核销(0：未核销；1：已核销）
        /// </summary>
        public byte IsVerification { get; set; }

        /// <summary>
        /// 核销时间
        /// </summary>
        public long VerificationTime { get; set; }

        /// <summary>
        /// 分销标识 0 不分销 1：分销
        /// </summary>
        public byte Distribution { get; set; }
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
