/*
 * Carries billiard settlement lines that extend OrderDetailBaseDto with start and end times, pay
 * and no-charge flags, and staff commissions. It also holds per-venue time segments and a money
 * summary. VenueTimeMoney pairs summed totals with a list of OrderVenueTime domain entities, so
 * this DTO layer references the entity type directly.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 台球结算明细
    /// </summary>
    public class VenueOrderDetailInputDto : OrderDetailBaseDto
    {
        /// <summary>
        /// 优惠金额小计
        /// </summary>
        public decimal DiscountAmount { get; set; }

        /// <summary>
        /// 抵用劵金额小计
        /// </summary>
        public decimal CouponAmount { get; set; }

        //台球员工提成列表
        public List<OrderStaffCommissionDto> Staffs { get; set; }

        //台球ID
        public string IndustryObjectID { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>

        public long StartTime { get; set; }

        /// <summary>
        /// 结束开台时间
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 是否买单
        /// </summary>
        public int IsPay { get; set; }

        /// <summary>
        /// 是否免费
        /// </summary>
        public int NoCharge { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 计费方式
        /// </summary>
        public string ChargeType { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 支付内容
        /// </summary>
        public string PayContent { get; set; }

        /// <summary>
        /// 商品类别ID
        /// </summary>
        public string GoodsClassID { get; set; }
    }


    /// <summary>
    /// One timed venue segment, with its start and end longs, the venue and main ids, the member
    /// id, price and special values, and computed money.
    /// </summary>
    public class VenueTimeDto
    {
        public long StartTime { get; set; }

        public long EndTime { get; set; }

        public string VenueID { get; set; }

        public string MainID { get; set; }

        public string MemID { get; set; }

        public decimal Price { get; set; }

        public decimal Specials { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal DiscountMoney { get; set; }
    }

    /// <summary>
    /// Summed TotalMoney and DiscountMoney, together with the entity rows they cover.
    /// </summary>
    public class VenueTimeMoney
    {
        public decimal TotalMoney { get; set; }

        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// Holds domain entities rather than DTOs; anything that fills this list shares those
        /// entity instances.
        /// </summary>
        public List<Luck.Garvetra.Domain.Entities.OrderVenueTime> VenueTimeList { get; set; }
    }
}
