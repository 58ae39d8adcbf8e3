namespace Luck.Server.Domain.Entities.JJKData
{
    using Luck.Server.Domain.Entities.BraneTia;
    using System;

    /// <summary>
    /// 会员（订单消费信息）
    /// </summary>
    public class JJK_OrderLogInfo
    {
        public JJK_OrderLogInfo()
        {
            // OrderSource defaults to 0, which matches no SourceTypeEnum member, so an unset
            // source stays distinguishable.
            OrderSource = 0;
            // CompName defaults to empty so new orders never carry a null company name; other text
            // fields may still be null.
            CompName = string.Empty;
        }
        /// <summary>
        /// id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 是否挂起
        /// </summary>
        public byte IsResting {get;set;}
        /// <summary>
        /// 订单类型1正常消费订单
        /// </summary>
        public byte OrderType { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        public string HandCode { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// CardName is copied from the card when the order is written.
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 总件数
        /// </summary>
        public int GoodsNum { get; set; }
        /// <summary>
        /// 消费数量
        /// </summary>
        public decimal TotalNum { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 原价
        /// </summary>
        public decimal OriginalMoney { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 消费积分数量
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 消费金额
        /// </summary>
        public decimal PayMoney { get; set; }
        /// <summary>
        /// 现金
        /// </summary>
        public decimal PayCash { get; set; }
        /// <summary>
        /// 银联卡
        /// </summary>
        public decimal PayUnion { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        public decimal PayPoint { get; set; }
        /// <summary>
        /// PayPointNum is kept beside PayPoint as a separate value; the class does not tie the two
        /// together.
        /// </summary>
        public decimal PayPointNum { get; set; }
        /// <summary>
        /// 盈利
        /// </summary>
        public decimal Profit { get; set; }
        /// <summary>
        /// Profit and PurchasePrice are stored as given; no relation to TotalMoney is enforced
        /// here.
        /// </summary>
        public decimal PurchasePrice { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 活动ID
        /// </summary>
        public string ActivityID { get; set; }
        /// <summary>
        /// 撤单状态
        /// </summary>
        public byte RevokeState { get; set; }
        /// <summary>
        /// 撤单职员id
        /// </summary>
        public string RevokeMaserID { get; set; }
        /// <summary>
        /// Together with RevokeState, the revoke fields record who cancelled an order and when,
        /// without deleting it.
        /// </summary>
        public string RevokeMasterName { get; set; }
        /// <summary>
        /// 撤单时间
        /// </summary>
        public string RevokeTime { get; set; }
        /// <summary>
        /// 撤单备注
        /// </summary>
        public string RevokeRemark { get; set; }
        /// <summary>
        /// 公司id
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 门店id
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 操作职员id
        /// </summary>
        public string MasterID { get; set; }
        /// <summary>
        /// 合单时的来源id
        /// </summary>
        public string FatherBillCode { get; set; }
        /// <summary>
        /// 主消费字段
        /// </summary>
        public string PayType { get; set; }
        /// <summary>
        /// PayOther is the amount paid by the method named in PayOtherType, next to PayCash and
        /// PayUnion.
        /// </summary>
        public string PayOtherType { get; set; }
        public decimal PayOther { get; set; }
        public string FlowNo { get; set; }
        /// <summary>
        /// 产生优惠券金额
        /// </summary>
        public decimal VolumeMoney { get; set; }
        /// <summary>
        /// Name fields hold copies taken when the order is written, not live references.
        /// </summary>
        public byte Sex { get; set; }
        public string MasterName { get; set; }
        public string CompName { get; set; }
        public string ShopName { get; set; }
        public string Staff { get; set; }
        public string OnlineUserKey { get; set; }
        public string EditionNo { get; set; }
        /// <summary>
        /// Volumeids holds several ids in one string; its format is set by the code that writes it.
        /// </summary>
        public string Volumeids { get; set; }
        /// <summary>
        /// The lower-case names staffId and isSMSSend must match the stored column names as
        /// written.
        /// </summary>
        public string staffId { get; set; }
        public byte isSMSSend { get; set; }
        /// <summary>
        /// StrOrderType is a text form kept beside the numeric OrderType.
        /// </summary>
        public string StrOrderType { get; set; }
        public string Level { get; set; }
        public string LevelName { get; set; }
        public string Avatar { get; set; }
        /// <summary>
        /// 订单状态（待支付=0，待发货=1，已发货=2，已收货=3，退款中 =5，已取消=8）
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 用户地址ID
        /// </summary>
        public string MemAddressID { get; set; }
        /// <summary>
        /// 快递 ID
        /// </summary>
        public string ExpressID { get; set; }
        /// <summary>
        /// The shipping and refund times are strings, and an empty value means the step has not
        /// happened.
        /// </summary>
        public string ExpressName { get; set; }
        public string ExpressType { get; set; }
        public string ShipmentsTime { get; set; }
        public int RemindNum { get; set; }
        public string RemindTime { get; set; }
        public string PayTime { get; set; }
        public string RefundTime { get; set; }
        /// <summary>
        /// Freight is separate from TotalMoney; the class does not add the two together.
        /// </summary>
        public decimal Freight { get; set; }
        /// <summary>
        /// 支付宝OAUTH 授权返回标识（用于获取会员ID 2017.09.22）
        /// </summary>
        public string User_OpenIS { get; set; }
        /// <summary>
        /// 订单预约ID（用于关联 未消费修改已消费）
        /// </summary>
        public string OrderBookingId { get; set; }
        /// <summary>
        /// 是否是消费服务订单（订阅服务服务使用）Type=1表示不是可以修改《1.系统充值  2.消费订阅服务》
        /// </summary>
        public int IsFixedConsume { get; set; }
        /// <summary>
        /// 是否兑换商品0不是1是
        /// </summary>
        public int IsMarket { get; set; }
        /// <summary>
        /// 是否是新订单(新订单在销售统计中入到销售量)
        /// </summary>
        public int IsNewOrder { get; set; }
        /// <summary>
        /// MeteringCount is an int count with no range check in this class.
        /// </summary>
        public int MeteringCount { get; set; }
        /// <summary>
        /// 订单来源，参照系统枚举类型SourceTypeEnum
        /// </summary>
        public int OrderSource { get; set; }
        /// <summary>
        /// 是否配送
        /// </summary>
        public byte Distribution { get; set; }
        /// <summary>
        /// 是否核销
        /// </summary>
        public byte IsVerification { get; set; }
        /// <summary>
        /// 核销时间
        /// </summary>
        public string VerificationTime { get; set; }
        /// <summary>
        /// 是否评价0未评价1已评
        /// </summary>
        public byte IsEvalutetion { get; set; }
    }
}
