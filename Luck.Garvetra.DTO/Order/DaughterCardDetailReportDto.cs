/*
 * Defines the search filter, the per-order row and the summary totals for a report on orders paid
 * with daughter cards and their main cards. The search DTO narrows results by card numbers, order
 * type and shop, with start and end times held as longs. Most row properties carry a Description
 * caption, while the nested order and oil detail lists are tagged Ignore. The summary DTO holds
 * seven decimal totals that match the row's money columns.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Luck.Common.Core;

namespace Luck.Garvetra.DTO.Order
{
    /// <summary>
    /// 副卡明细统计搜索Dto
    /// </summary>
    public class DaughterCardDetailReportSearchDto
    {
        /// <summary>
        /// Daughter-card number filter; each row exposes the matching value as DauCardID.
        /// </summary>
        public string DauCardID { get; set; }
        /// <summary>
        /// Main-card number filter, paired with CardID on each row.
        /// </summary>
        public string CardID { get; set; }
        public string OrderType { get; set; }
        /// <summary>
        /// Shop filter by ID, although rows carry only the shop name.
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// Start of the queried time range, held as a long like ETime.
        /// </summary>
        public long STime { get; set; }
        public long ETime { get; set; }
        /// <summary>
        /// Export-detail switch, kept as a string rather than a number or bool.
        /// </summary>
        public string IsExportDetail { get; set; }
        /// <summary>
        /// 车牌号
        /// </summary>
        public string MasterID { get; set; }
    }

    /// <summary>
    /// One order per row; TotalMoney, RebateMoney and PayMoney are strings, while the discount
    /// breakdown amounts are decimals.
    /// </summary>
    public class DaughterCardDetailReportOutDto
    {
        /// <summary>
        /// Has no body, so every value comes from the property setters.
        /// </summary>
        public DaughterCardDetailReportOutDto()
        {
            
        }
        /// <summary>
        /// 订单Id
        /// </summary>
        [Description("订单Id")]
        public string Id { get; set; }
        
        /// <summary>
        /// 订单号
        /// </summary>
        [Description("订单号")]
        public string BillCode { get; set; }
        
        /// <summary>
        /// 订单类型
        /// </summary>
        [Description("订单类型")]
        public string OrderType { get; set; }
        
        /// <summary>
        /// 子卡卡号
        /// </summary>
        [Description("子卡卡号")]
        public string DauCardID { get; set; }
        
        /// <summary>
        /// 子卡姓名
        /// </summary>
        [Description("子卡姓名")]
        public string DauCardName { get; set; }
        
        /// <summary>
        /// 主卡卡号
        /// </summary>
        [Description("主卡卡号")]
        public string CardID { get; set; }
        
        /// <summary>
        /// 主卡姓名
        /// </summary>
        [Description("主卡姓名")]
        public string CardName { get; set; }
        
        /// <summary>
        /// 订单总额
        /// </summary>
        [Description("订单总额")]
        public string TotalMoney { get; set; }
        
        /// <summary>
        /// 折扣优惠
        /// </summary>
        [Description("折扣优惠")]
        public string RebateMoney { get; set; }
        
        /// <summary>
        /// 整单优惠
        /// </summary>
        [Description("整单优惠")]
        public decimal SingleAmount { get; set; }
        
        /// <summary>
        /// 抹零优惠
        /// </summary>
        [Description("抹零优惠")]
        public decimal ZeroAmount { get; set; }
        
        /// <summary>
        /// 活动优惠
        /// </summary>
        [Description("活动优惠")]
        public decimal ActivityAmount { get; set; }
        
        /// <summary>
        /// 优惠券优惠
        /// </summary>
        [Description("优惠券优惠")]
        public decimal CouponAmount { get; set; }
        
        /// <summary>
        /// 实付金额
        /// </summary>
        [Description("实付金额")]
        public string PayMoney { get; set; }
        
        /// <summary>
        /// 消费金额
        /// </summary>
        [Description("消费金额")]
        [Ignore]
        public string DiscountMoney { get; set; }
        
        /// <summary>
        /// 优惠金额
        /// </summary>
        [Description("优惠金额")]
        [Ignore]
        public string Preferential { get; set; }
        
        /// <summary>
        /// 支付方式
        /// </summary>
        [Description("支付方式")]
        public string Payments { get; set; }
        
        /// <summary>
        /// 操作员
        /// </summary>
        [Description("操作员")]
        public string UserName { get; set; }
        
        /// <summary>
        /// 门店
        /// </summary>
        [Description("门店")]
        public string ShopName { get; set; }
        
        /// <summary>
        /// 消费时间
        /// </summary>
        [Description("消费时间")]
        public string CreateTime { get; set; }

        /// <summary>
        /// The order's line items, tagged Ignore and given no Description caption.
        /// </summary>
        [Ignore]
        public List<OrderDetailDto> OrderDetail { get; set; }
        
        /// <summary>
        /// The order's oil line items, tagged Ignore like OrderDetail.
        /// </summary>
        [Ignore]
        public List<OilsOrderDetailReportDto> OilDetail { get; set; }
    }

    public class DaughterCardDetailReportSumDto
    {
        /// <summary>
        /// Total of TotalMoney, which is a string on each row but a decimal here.
        /// </summary>
        public decimal totalTotalMoney { get; set; }
        public decimal totalActivityAmount { get; set; }
        public decimal totalSingleAmount { get; set; }
        public decimal totalZeroAmount { get; set; }
        public decimal totalRebateMoney { get; set; }
        /// <summary>
        /// Total of PayMoney, which is also a string on each row.
        /// </summary>
        public decimal totalPayMoney { get; set; }
        /// <summary>
        /// Total of CouponAmount; neither DiscountMoney nor Preferential has a total.
        /// </summary>
        public decimal totalCouponAmount { get; set; }
    }
}
