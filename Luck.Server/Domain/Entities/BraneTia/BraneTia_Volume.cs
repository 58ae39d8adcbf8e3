using System;

namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// A coupon definition. The coupon is valid either within the fixed window StartTime to
    /// EndTime, or for Day days after it is received. TimeType picks which of the two applies.
    /// </summary>
    public class BraneTia_Volume : BraneTiaEntityBase
    {
        /// <summary>
        /// 优惠券标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 优惠券类型类型（1：折扣券，2：现金券，3：重赠券，4：包邮券，5：商品券，6：赠品券
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Money { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 时效方式
        /// </summary>
        public int TimeType { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 时效天数
        /// </summary>
        public decimal Day { get; set; }

        /// <summary>
        /// 使用限
        /// </summary>
        public int LimitUse { get; set; }

        /// <summary>
        /// 领取限
        /// </summary>
        public int LimitCollar { get; set; }

        /// <summary>
        /// 最低订单限
        /// </summary>
        public decimal MinOrder { get; set; }

        /// <summary>
        /// 会员消息描述
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 已发送数量
        /// </summary>
        public int SendNum { get; set; }

        /// <summary>
        /// 已使用数量
        /// </summary>
        public int UseNum { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// Which goods field is used depends on Type. Goods coupons use GoodsID or GoodsClassID,
        /// gift coupons use GiftID, and cash and discount coupons use MinOrder and Money.
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// VolumeType is kept apart from Type, and the two must not be merged.
        /// </summary>
        public int VolumeType { get; set; }
        public string GoodsClassID { get; set; }
        public string GoodsClassName { get; set; }
        public string GoodsID { get; set; }
        public string GiftID { get; set; }

        /// <summary>
        /// 领取方式（0免费，1付费）
        /// </summary>
        public int ReceiveMode { get; set; }

        /// <summary>
        /// 领取费用
        /// </summary>
        public decimal ReceiveCost { get; set; }

        /// <summary>
        /// 是否在手机会员中心展示
        /// </summary>
        public byte IsShowWeChat { get; set; }
    }

    /// <summary>
    /// This repeats every field of BraneTia_Volume and adds the resolved GoodsName and GiftName
    /// for display. Any field added to BraneTia_Volume has to be added here too, or this copy will
    /// go out of step.
    /// </summary>
    public class VolumeGoodsName : BraneTiaEntityBase
    {
        /// <summary>
        /// 优惠券标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 优惠券类型类型（1：折扣券，2：现金券，3：重赠券，4：包邮券，5：商品券，6：赠品券
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Money { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 时效方式
        /// </summary>
        public int TimeType { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 时效天数
        /// </summary>
        public decimal Day { get; set; }

        /// <summary>
        /// 使用限
        /// </summary>
        public int LimitUse { get; set; }

        /// <summary>
        /// 领取限
        /// </summary>
        public int LimitCollar { get; set; }

        /// <summary>
        /// 最低订单限
        /// </summary>
        public decimal MinOrder { get; set; }

        /// <summary>
        /// 会员消息描述
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 已发送数量
        /// </summary>
        public int SendNum { get; set; }

        /// <summary>
        /// 已使用数量
        /// </summary>
        public int UseNum { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }
        public string ShopID { get; set; }
        public int VolumeType { get; set; }
        public string GoodsClassID { get; set; }
        public string GoodsClassName { get; set; }
        public string GoodsID { get; set; }
        public string GiftID { get; set; }
        /// <summary>
        /// ReceiveMode 0 means the coupon is free and 1 means it is paid. ReceiveCost only applies
        /// when it is 1.
        /// </summary>
        public int ReceiveMode { get; set; }
        public decimal ReceiveCost { get; set; }
        public string GoodsName { get; set; }
        public string GiftName { get; set; }
    }
}
