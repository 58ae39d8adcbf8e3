/*
 * Declares property-only carriers for coupon data: a member's coupon list row, Wx-prefixed view,
 * owned-coupon and detail records, a shop coupon summary, a member coupon record, and an empty
 * subclass of ConponInputDto. Only MyConponDto has a constructor. The same property names recur
 * with different types across these classes (Quota as int or decimal, LimitGoodsWay as int or
 * string), so values moved between them by name need converting, not plain assignment.
 */
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Holds ConponId and ConponSendId as separate strings, so a row names both the coupon and the
    /// send record it came from.
    /// </summary>
    public class MyConponViewDto
    {
        public string ConponId { get; set; }

        public string ConponSendId { get; set; }

        public string ConponCode { get; set; }

        public string Title { get; set; }

        public int State { get; set; }

        public int Category { get; set; }

        public int ValidType { get; set; }

        public string Message { get; set; }

        public int IsTicket { get; set; }

        public decimal Quota { get; set; }

        public long CreateTime { get; set; }

        public long StartTime { get; set; }

        public long EndTime { get; set; }
    }


    /// <summary>
    /// The Limit*Way and AllowManyTimesUse members are text here, while WxConponInfoDto keeps the
    /// same names as int codes; ValidInfo, UseInfo and ReceiveInfo likewise sit as text beside the
    /// numeric ValidType, ReceiveMode and validity times.
    /// </summary>
    public class WxConponViewItemDto
    {
        public string Id { get; set; }

        public string ConponSendId { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Quota is int here, so a decimal Quota from the other coupon types needs an explicit
        /// cast, which drops the fraction: 12.5 becomes 12.
        /// </summary>
        public int Quota { get; set; }

        public int ReceiveMode { get; set; }

        public int ValidType { get; set; }

        public long ValidStartTime { get; set; }

        public long ValidEndTime { get; set; }

        public string ValidInfo { get; set; }

        public int Category { get; set; }

        public string Discount { get; set; }

        public int DiscountWay { get; set; }

        public decimal DiscountStartValue { get; set; }

        public decimal DiscountEndValue { get; set; }

        public decimal DiscountValue { get; set; }

        public string UseInfo { get; set; }

        public string ReceiveInfo { get; set; }

        public string LimitGoodsWay { get; set; }

        public string LimitShopWay { get; set; }

        public string LimitDateTimeWay { get; set; }

        public string AllowManyTimesUse { get; set; }

        public string ConponCode { get; set; }

        public int SendCount { get; set; }

        public int State { get; set; }
    }

    /// <summary>
    /// Keeps both Quota and SurplusQuota, and both the text AllowManyTimesUse and the int
    /// IsAllowManyTimesUse; the class links neither pair, so each member is set on its own.
    /// </summary>
    public class WxMyConponDto
    {
        public string Id { get; set; }

        public string ConponCode { get; set; }

        public int State { get; set; }

        public decimal Quota { get; set; }

        public decimal SurplusQuota { get; set; }

        public long StartTime { get; set; }

        public long EndTime { get; set; }

        public string Title { get; set; }

        public int Category { get; set; }

        public string Message { get; set; }

        public string DiscountGoodsName { get; set; }

        public string DiscountRule { get; set; }

        public string LimitGoodsWay { get; set; }

        public string LimitShopWay { get; set; }

        public string LimitDateTimeWay { get; set; }

        public string AllowManyTimesUse { get; set; }

        public int IsTransfer { get; set; }

        public int IsAllowManyTimesUse { get; set; }
    }


    /// <summary>
    /// Flattens a coupon's settings and one send of it into a single object: discount, validity,
    /// receive and use limits and goods, shop and time restrictions, then ConponCode, SendQuota,
    /// SendTime, SendCount and SurplusQuota.
    /// </summary>
    public class WxConponInfoDto
    {
        public string Id { get; set; }
        public string ConponSendId { get; set; }
        public string Title { get; set; }
        public int Category { get; set; }
        public int Quota { get; set; }
        public int UseType { get; set; }
        public decimal WithUseAmount { get; set; }
        public int DiscountWay { get; set; }
        public decimal DiscountValue { get; set; }
        public decimal DiscountStartValue { get; set; }
        public decimal DiscountEndValue { get; set; }
        public string DiscountGoodsCode { get; set; }
        public int ValidType { get; set; }
        public long ValidStartTime { get; set; }
        public long ValidEndTime { get; set; }
        public int ValidDays { get; set; }
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        public int ReceiveMode { get; set; }
        public decimal ReceiveCost { get; set; }
        /// <summary>
        /// Each limit is an Is* int beside its values (IsLimitReceiveTotal with LimitReceiveTotal,
        /// IsLimitUse with LimitUseDays and LimitUseCount, IsLimitReceive with LimitReceiveDays and
        /// LimitReceiveCount); nothing here ties a value to its Is* member.
        /// </summary>
        public int IsLimitReceiveTotal { get; set; }
        public int LimitReceiveTotal { get; set; }
        public int IsLimitUse { get; set; }
        public int LimitUseDays { get; set; }
        public int LimitUseCount { get; set; }
        public int IsLimitReceive { get; set; }
        public int LimitReceiveDays { get; set; }
        public int LimitReceiveCount { get; set; }
        public int LimitGoodsWay { get; set; }
        public string LimitGoods { get; set; }
        public int LimitShopWay { get; set; }
        public string LimitShop { get; set; }
        public int LimitDateTimeWay { get; set; }
        public string LimitDateTime { get; set; }
        public int IsAllowManyTimesUse { get; set; }
        public int IsAllowWechatShow { get; set; }
        public string Message { get; set; }
        public string ConponCode { get; set; }
        public int State { get; set; }
        public decimal SendQuota { get; set; }
        public long SendTime { get; set; }
        public int SendCount { get; set; }
        public decimal SurplusQuota { get; set; }
    }

    /// <summary>
    /// Gives validity as one string, ValidTime, instead of numeric start and end times, and carries
    /// its restriction ways as text.
    /// </summary>
    public class MPShopConponInfoDto
    {
        public string Id { get; set; }

        public string Title { get; set; }
        public decimal Quota { get; set; }
        public int Category { get; set; }
        public int ReceiveMode { get; set; }
        public int DiscountWay { get; set; }
        public decimal DiscountValue { get; set; }
        public decimal DiscountStartValue { get; set; }
        public decimal DiscountEndValue { get; set; }
        public string DiscountGoodsCode { get; set; }
        public decimal ReceiveCost { get; set; }

        public string ValidTime { get; set; }

        public string DiscountGoodsName { get; set; }

        public string DiscountRule { get; set; }

        public string LimitGoodsWay { get; set; }

        public string LimitShopWay { get; set; }

        public string AllowManyTimesUse { get; set; }

        public string LimitDateTimeWay { get; set; }
    }    

    public class MyConponDto 
    {
        /// <summary>
        /// Starts IsAnonymous at 0; every other member keeps its default, null for strings and zero
        /// for numbers.
        /// </summary>
        public MyConponDto()
        {
            this.IsAnonymous = 0;
        }
        public int IsAnonymous { get; set; }
        public string Id { get; set; }

        public string Title { get; set; }

        public int Category { get; set; }

        public int UseType { get; set; }

        public decimal WithUseAmount { get; set; }

        public string DiscountGoodsCode { get; set; }

        public int LimitGoodsWay { get; set; }

        public string LimitGoods { get; set; }

        public string ConponCode { get; set; }

        /// <summary>
        /// ConponID differs from MyConponViewDto.ConponId only in letter case, which matters to any
        /// case-sensitive match by name.
        /// </summary>
        public string ConponID { get; set; }

        public int State { get; set; }

        public decimal Quota { get; set; }

        public byte AllowShop { get; set; }

        /// <summary>
        /// EndTime is a string, while ValidStartTime and ValidEndTime stay long as in the other
        /// coupon types.
        /// </summary>
        public string EndTime { get; set; }

        public int ValidType { get; set; }

        public long ValidStartTime { get; set; }

        public long ValidEndTime { get; set; }

    }

    /// <summary>
    /// Adds no members, so it has exactly the shape of ConponInputDto and can be used wherever that
    /// type is expected.
    /// </summary>
    public class ConponDto: ConponInputDto
    {

    }
}
