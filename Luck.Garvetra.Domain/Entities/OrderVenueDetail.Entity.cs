using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// One table or venue session in a consumption order, with times as unix timestamps and the
    /// amounts before and after discount.
    /// </summary>
    public class OrderVenueDetail: Luck.Common.Core.EntityBase<string>
    {
        /// <summary>
        /// 消费订单ID
        /// </summary>
        public string OrderID { get; set; }

        /// <summary>
        /// 消费单号
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// 场地ID
        /// </summary>
        public string VenueID { get; set; }

        /// <summary>
        /// 场地名
        /// </summary>
        public string VenueName { get; set; }

        /// <summary>
        /// 应收金额(原价)
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 实收金额(折后)
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 实得积分/付积分
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// 商户ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountAmount { get; set; }

        /// <summary>
        /// 优惠券支付金额
        /// </summary>
        public decimal CouponAmount { get; set; }

        /// <summary>
        /// 可退数量
        /// </summary>
        public decimal RefundableQty { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 提成人ID
        /// </summary>
        public string MainID { get; set; }


        /// <summary>
        /// 收益
        /// </summary>
        public  decimal Profit { get; set; }    //后加 8.13

        /// <summary>
        /// 是否积分 1计算积分, 0不计算积分 
        /// </summary>
        public int IsPoint { get; set; }

        /// <summary>
        /// 扣率(有效百分比)
        /// </summary>
        public decimal PointPercent { get; set; }        //后加 8.13

        /// <summary>
        /// 结算方式 ：1小时计费、2不足1小时30分钟按30分钟计费，超过1小时30分钟按1小时计费、3不足半小时按半小时计费，超30分钟、1小时……、4不足1小时按1小时收费，超1小时按1小时收费
        /// </summary>
        public int ChargesType    { get; set; }

        /// <summary>
        /// 计时充值时间
        /// </summary>
        public long HaveTime   { get; set; }

        /// <summary>
        /// 组合单ID
        /// </summary>
        public string ComboID  { get; set; }

        /// <summary>
        /// 计时充值时间
        /// </summary>
        public long BillingTime { get; set; }

        /// <summary>
        /// 使用和赠送记录  [0赠送1使用]
        /// </summary>
        public int haveTimeLog { get; set; }

        /// <summary>
        /// 是否支付（接口返回） 0已撤回,1已支付，2支付中
        /// </summary>
        public int IsPay { get; set; }

        /// <summary>
        /// 临时订单详细ID(计算计费场次用)
        /// </summary>
        public string OrderVenueId { get; set; }

        /// <summary>
        /// 现金提成人ID
        /// </summary>
        public string OtherMainID { get; set; }

        /// <summary>
        /// 实付价格
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 会员价格
        /// </summary>
        public decimal CostMemPrice { get; set; }

        /// <summary>
        /// 1：是非计时充值，0：否
        /// </summary>
        public int NoCharge { get; set; }

        /// <summary>
        /// 是否超时 1：已超时, 2：异常超时（历史数据超时字段错了，兼容处理）
        /// </summary>
        public int IsOverTime { get; set; }

        /// <summary>
        /// 到期提醒时间(分钟)
        /// </summary>
        public long NoticeTime { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public string ChargeType    { get; set; }

        /// <summary>
        /// 开台时间
       /// </summary>
        public long CreateTime { get; set; }




    }
}
