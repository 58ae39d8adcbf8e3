using System;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Query window using DateTime bounds; DateTimeLongIntervalDto below is the same filter with
    /// numeric timestamps.
    /// </summary>
    public class DateTimeIntervalDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// 所有门店：0、门店：shopid
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 操作员ID(-1为登录用户)
        /// </summary>
        public string UserID { get; set; }
    }

    /// <summary>
    /// Same filter as DateTimeIntervalDto but with long timestamps; StartTime and EndTime must use
    /// the same unit and epoch as the stored statistic times.
    /// </summary>
    public class DateTimeLongIntervalDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 所有门店：0、门店：shopid
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 操作员ID(-1为登录用户)
        /// </summary>
        public string UserID { get; set; }
    }

    /// <summary>
    /// Headline member figures for a period.
    /// </summary>
    public class QyMemberStatisticsDto
    {
        /// <summary>
        /// New members in the period.
        /// </summary>
        public int AddMemCount { get; set; }
        /// <summary>
        /// Orders placed in the period.
        /// </summary>
        public int AddOrderCount { get; set; }
        /// <summary>
        /// Two separate totals kept side by side; they are not interchangeable and must not be
        /// summed into each other.
        /// </summary>
        public decimal TotalAmount { get; set; }
        public decimal TotalMoney { get; set; }
    }

    /// <summary>
    /// Member counts across three scopes, as named.
    /// </summary>
    public class QyMemberCountStatisticsDto
    {
        /// <summary>
        /// Total member count.
        /// </summary>
        public int MemCount { get; set; }
        /// <summary>
        /// Count for the scope named Five, kept as it stands.
        /// </summary>
        public int MemCountFive { get; set; }
        /// <summary>
        /// Count for the current month scope.
        /// </summary>
        public int MemCountMonth { get; set; }
    }

    /// <summary>
    /// 新日结统计，会员统计，业绩统计返回类
    /// </summary>
    public class NewDailyConsumeStatisticsDto
    {
        //消费
        /// <summary>
        /// 总笔数
        /// </summary>
        public int ConsumeCount { get; set; }

        /// <summary>
        /// 会员笔数
        /// </summary>
        public int MemberConsumeNum { get; set; }

        /// <summary>
        /// 散客笔数
        /// </summary>
        public int SankeConsumeNum { get; set; }

        /// <summary>
        /// 消费总额
        /// </summary>
        public decimal ConsumeTotalAmount { get; set; }

        /// <summary>
        /// 邮费总额
        /// </summary>
        public decimal PostageTotalAmount { get; set; }

        /// <summary>
        /// 消费明细
        /// </summary>
        public List<ConsumeDetail> ConsumeDetail { get; set; }



        /// <summary>
        /// 活动优惠
        /// </summary>
        public decimal ActivityAmount { get; set; }

        /// <summary>
        /// 优惠券优惠
        /// </summary>
        public decimal CouponAmount { get; set; }

        /// <summary>
        /// 附司零元优惠
        /// </summary>
        public decimal ZeroAmount { get; set; }

        /// <summary>
        /// 单品优惠
        /// </summary>
        public decimal SingleAmount { get; set; }

        /// <summary>
        /// 满折优惠
        /// </summary>
        public decimal DiscountAmount { get; set; }


    }


    /// <summary>
    /// 退换货统计返回类
    /// </summary>
    public class NewReturnConsumeDetail: ConsumeDetail
    {
        /// <summary>
        /// 退换货笔数
        /// </summary>
        public int ReturnGoodsCount { get; set; }

    }
}
