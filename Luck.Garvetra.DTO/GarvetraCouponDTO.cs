/*
 * Defines the coupon data shapes passed between layers: a coupon definition for create and edit,
 * mini-program listings and paging filters, send requests, send and use records with their export
 * forms, transfer logs, member batch changes and a verification payload whose values are all
 * strings. Nearly every type is a plain bag of auto-properties with no checks, so any value,
 * including null strings and zero numbers, is kept exactly as set. Most times are held as Int64
 * and most flags as Int32, while the export types carry status and time columns as strings. The
 * only logic is in the SendConponDto constructor and in the EndTime and EndTimes setters, which
 * turn a pipe-joined pair of 14-digit timestamps into a dated range.
 */
using Luck.Server.DTO;
using Luck.Garvetra.Domain.Entities;
using System;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Coupon definition as entered for create or edit. Limits come as on/off flags paired with
    /// their amounts: IsLimitReceiveTotal with LimitReceiveTotal, IsLimitUse with LimitUseDays and
    /// LimitUseCount, and IsLimitReceive with LimitReceiveDays and LimitReceiveCount. Nothing in
    /// the type ties a flag to its amounts, so a count can be set while its flag stays 0.
    /// </summary>
    public class ConponInputDto
    {

        public String Id { get; set; }

        public String ConponSendId { get; set; }

        public String Title { get; set; }

        public Int32 Category { get; set; }

        /// <summary>
        /// Quota is Int32 here but Decimal in ConponSendOutDto and MemConponSendOutDto, so copying
        /// it across widens the value, and copying back needs an explicit conversion.
        /// </summary>
        public Int32 Quota { get; set; }

        public Int32 UseType { get; set; }

        public Decimal WithUseAmount { get; set; }

        public Int32 DiscountWay { get; set; }

        /// <summary>
        /// DiscountValue, DiscountStartValue and DiscountEndValue are independent Decimals; no rule
        /// here orders the start and end values, so an end below the start is accepted.
        /// </summary>
        public Decimal DiscountValue { get; set; }

        public Decimal DiscountStartValue { get; set; }

        public Decimal DiscountEndValue { get; set; }

        public String DiscountGoodsCode { get; set; }

        public Int32 ValidType { get; set; }

        /// <summary>
        /// ValidStartTime and ValidEndTime are Int64 while ValidDays is a plain int; both forms sit
        /// side by side, and nothing here makes either depend on ValidType.
        /// </summary>
        public Int64 ValidStartTime { get; set; }

        public Int64 ValidEndTime { get; set; }
        public int ValidDays { get; set; }

        public Int32 ReceiveMode { get; set; }

        /// <summary>
        /// ReceiveCost is a Decimal set independently of ReceiveMode; the type does not require it
        /// to be zero or non-zero for any mode.
        /// </summary>
        public Decimal ReceiveCost { get; set; }

        public Int32 IsLimitReceiveTotal { get; set; }

        public Int32 LimitReceiveTotal { get; set; }

        public Int32 IsLimitUse { get; set; }

        public Int32 LimitUseDays { get; set; }

        public Int32 LimitUseCount { get; set; }

        public Int32 IsLimitReceive { get; set; }

        public Int32 LimitReceiveDays { get; set; }

        public Int32 LimitReceiveCount { get; set; }

        /// <summary>
        /// Each restriction pairs an Int32 way with one String payload (goods, shop, date-time,
        /// member level); the string is stored as given, with no splitting or checking in this
        /// type.
        /// </summary>
        public Int32 LimitGoodsWay { get; set; }

        public String LimitGoods { get; set; }

        public Int32 LimitShopWay { get; set; }

        public String LimitShop { get; set; }

        public Int32 LimitDateTimeWay { get; set; }

        public String LimitDateTime { get; set; }

        public Int32 LimitMemLevelWay { get; set; }

        public String LimitMemLevel { get; set; }

        public Int32 IsAllowManyTimesUse { get; set; }

        public Int32 IsAllowWechatShow { get; set; }

        public String Message { get; set; }

        /// <summary>
        /// SendCount and UsedCount are plain settable counters; the type does not keep UsedCount at
        /// or below SendCount.
        /// </summary>
        public Int32 SendCount { get; set; }

        public Int32 UsedCount { get; set; }

        public Int32 IsDelete { get; set; }

        public String ShopID { get; set; }

        /// <summary>
        /// IsTicket is a String, unlike the Int32 Is-flags around it, so it needs string handling
        /// wherever it is read or compared.
        /// </summary>
        public String IsTicket { get; set; }

        public String ShopName { get; set; }

        public Int32 IsTransfer { get; set; }

        public Int32 ExchangeType { get; set; }

    }

    /// <summary>
    /// One date-time limit entry: LimitTime and LimitTimeStr are both strings, and LimitType is an
    /// Int32 whose values are not given here.
    /// </summary>
    public class ConponLimitDateTimeDto
    {

        public String LimitTime { get; set; }

        public String LimitTimeStr { get; set; }

        public Int32 LimitType { get; set; }


    }

    /// <summary>
    /// Coupon as shown in the mini-program listing. Some fields share names with ConponInputDto but
    /// differ in type, such as LimitShopWay, so values cannot be copied across by name without
    /// conversion. NewConponSendOutDto extends this type.
    /// </summary>
    public class MpCouponDto
    {

        public String Id { get; set; }

        public String ConponSendId { get; set; }

        public String Title { get; set; }

        public Int32 ReceiveMode { get; set; }

        public Int32 ValidType { get; set; }

        public Int64 ValidStartTime { get; set; }

        public Int64 ValidEndTime { get; set; }

        /// <summary>
        /// ValidInfo, UseInfo and ReceiveInfo are free-text strings beside the numeric fields;
        /// nothing in this type builds them from those numbers.
        /// </summary>
        public String ValidInfo { get; set; }

        public Int32 Category { get; set; }

        public String Discount { get; set; }

        public Int32 DiscountWay { get; set; }

        public Decimal DiscountStartValue { get; set; }

        public Decimal DiscountEndValue { get; set; }

        public Decimal DiscountValue { get; set; }

        public String DiscountGoodsCode { get; set; }

        public String DiscountGoodsName { get; set; }

        public String UseInfo { get; set; }

        public String ReceiveInfo { get; set; }

        public Decimal ReceiveCost { get; set; }

        public Int32 LimitGoodsWay { get; set; }

        /// <summary>
        /// String here, while ConponInputDto declares LimitShopWay as Int32.
        /// </summary>
        public String LimitShopWay { get; set; }
        public Int32 IsLimitReceiveTotal { get; set; }

        public Int32 LimitReceiveTotal { get; set; }

        public Int32 IsLimitUse { get; set; }

        public Int32 LimitUseDays { get; set; }

        public Int32 LimitUseCount { get; set; }

        public Int32 IsLimitReceive { get; set; }

        public Int32 LimitReceiveDays { get; set; }

        public Int32 LimitReceiveCount { get; set; }
        public String LimitGoods { get; set; }

        /// <summary>
        /// AllowManyTimesUse is a String and IsAllowManyTimesUse below is an Int32; they are
        /// separate properties, and setting one leaves the other unchanged.
        /// </summary>
        public String AllowManyTimesUse { get; set; }

        /// <summary>
        /// SendQuota and SurplusQuota are Decimal rather than integer counts, so fractional values
        /// are accepted.
        /// </summary>
        public Decimal SendQuota { get; set; }

        public int ValidDays { get; set; }

        public Decimal SurplusQuota { get; set; }

        public String ConponCode { get; set; }

        public Int32 State { get; set; }

        public Int32 IsAllowManyTimesUse { get; set; }


    }

    /// <summary>
    /// Paging request for receivable coupons. Page and Rows have no defaults, so an omitted value
    /// reads 0, and this type does no bounds check.
    /// </summary>
    public class MpReceiveCouponTpeDto
    {
        /// <summary>
        /// 页数
        /// </summary>
        public Int32 Page { get; set; }
        /// <summary>
        /// 显示条数页数
        /// </summary>
        public Int32 Rows { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public Int32 ReceiveType { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
    }

    /// <summary>
    /// Paging filter for a member's own coupons. Type selects by the status codes listed on it;
    /// like Page and Rows it stays 0 when omitted, which matches none of those codes.
    /// </summary>
    public class MpMyCouponFilterDto
    {
        /// <summary>
        /// 页数
        /// </summary>
        public Int32 Page { get; set; }
        /// <summary>
        /// 显示条数页数
        /// </summary>
        public Int32 Rows { get; set; }
        /// <summary>
        /// 类型 1未使用 2 已使用 3 已过期
        /// </summary>
        public Int32 Type { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
    }

    /// <summary>
    /// Paging filter for coupon use, keyed by order and member; both IDs are plain strings that may
    /// be null.
    /// </summary>
    public class MpUseCouponFilterDto
    {
        /// <summary>
        /// 页数
        /// </summary>
        public Int32 Page { get; set; }
        /// <summary>
        /// 显示条数页数
        /// </summary>
        public Int32 Rows { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
    }

    /// <summary>
    /// Request to hand out coupons from a send scheme. The member IDs arrive as one String in ids
    /// despite the collection wording, so any splitting is left to the code that reads it.
    /// </summary>
    public class SendConponDto
    {

        /// <summary>
        /// Sets IsAnonymous to 0, the same value an Int32 property holds by default, so a new
        /// request reads as not anonymous either way.
        /// </summary>
        public SendConponDto()
        {
            this.IsAnonymous = 0;
        }

        /// <summary>
        /// 是否匿名赠送
        /// </summary>
        public Int32 IsAnonymous { get; set; }

        /// <summary>
        /// 会员ID集合
        /// </summary>
        public String ids { get; set; }

        /// <summary>
        /// 留言
        /// </summary>
        public String content { get; set; }

        /// <summary>
        /// 发卷方案ID
        /// </summary>
        public String volumeId { get; set; }

        /// <summary>
        /// 是否微信通知
        /// </summary>
        public Int32 WxNotice { get; set; }

        /// <summary>
        /// 是否短信通知
        /// </summary>
        public Int32 ShortNotice { get; set; }

        /// <summary>
        /// count is set separately, with no rule tying it to the number of IDs in ids.
        /// </summary>
        public Int32 count { get; set; }
    }

    /// <summary>
    /// Batch change for members. Ids is one string even though it is documented as an array, and
    /// typeterm chooses between the level and card-delay cases listed on it.
    /// </summary>
    public class BatchAdjustmentLevel
    {
        /// <summary>
        /// 会员ID--->数组类型
        /// </summary>
        public string Ids { get; set; }
        /// <summary>
        /// 会员等级ID
        /// </summary>
        public string LevelID { get; set; }

        /// <summary>
        /// 类型   1 等级   2 卡延迟
        /// </summary>
        public Int32 typeterm { get; set; }
    }

    /// <summary>
    /// Batch validity delay. DelayTime is a String, read either as a new end or as an extension
    /// according to Type, with no parsing in this type.
    /// </summary>
    public class MemberDelayBatchDto
    {
        /// <summary>
        /// 会员ID--->数组类型
        /// </summary>
        public string Ids { get; set; }
        /// <summary>
        /// 1 有效期至  2 在指定时间上顺延
        /// </summary>
        public Int32 Type { get; set; }
        /// <summary>
        /// 延期时间
        /// </summary>
        public string DelayTime { get; set; }
    }

    /// <summary>
    /// Lookup input for consuming a coupon: code, member, order type and the discount amount as a
    /// Decimal.
    /// </summary>
    public class ConsumeConponInfoSearchDto
    {
        public String ConponCode { get; set; }

        public String MemID { get; set; }

        public Int32 OrderType { get; set; }

        public Decimal DiscountMoney { get; set; }
    }

    /// <summary>
    /// Coupon payment request that splits the amount into WXPayMoney and YEPayMoney as separate
    /// Decimals; the type neither sums them nor checks them against PayType.
    /// </summary>
    public class CouponWechatDto
    {
        public string OpenID { get; set; }
        public decimal WXPayMoney { get; set; }
        public decimal YEPayMoney { get; set; }
        public string PayType { get; set; }
        public string OutTradeNo { get; set; }
        public string TopupId { get; set; }
        public string MemID { get; set; }
        public string ConponID { get; set; }
        public string Pwd { get; set; }

    }

    public class ConponSendLogDto
    {
        public ConponSendLogDto()
        {

        }
    }

    /// <summary>
    /// Filter for send records. SendBTime/SendETime and UseBTime/UseETime are nullable Int64, so
    /// either bound can be left null, and State is nullable too; UseTime is a plain Int64, so it
    /// cannot be null and reads 0 when unset.
    /// </summary>
    public class ConponSendInputDto
    {
        /// <summary>
        /// 优惠券表ID 
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员编号 
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 会员卡号 
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 优惠券ID默认0 
        /// </summary>
        public string ConponID { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        public string ConponName { get; set; }
        /// <summary>
        /// 派发开始时间
        /// </summary>
        public Int64? SendBTime { get; set; }
        /// <summary>
        /// 派发结束时间
        /// </summary>
        public Int64? SendETime { get; set; }
        /// <summary>
        /// 使用开始时间
        /// </summary>
        public Int64? UseBTime { get; set; }
        /// <summary>
        /// 使用结束时间
        /// </summary>
        public Int64? UseETime { get; set; }
        /// <summary>
        /// 状态0未使用1已使用2已过期
        /// </summary>
        public Int32? State { get; set; }
        /// <summary>
        /// 使用时间
        /// </summary>
        public Int64 UseTime { get; set; }
        /// <summary>
        /// 核销门店
        /// </summary>
        public string UseShopID { get; set; }
        /// <summary>
        /// 发放门店
        /// </summary>
        public string MShopID { get; set; }
    }

    /// <summary>
    /// One send record for listing. The Description attributes give labels that reflection can
    /// read; Category, UseType, WithUseAmount, Quota, ValidStartTime, ValidEndTime, UseShopName and
    /// ConponSendId carry none. EndTime is a String while the validity bounds below are long, so
    /// both forms travel together.
    /// </summary>
    public class ConponSendOutDto
    {
        /// <summary>
        /// 记录ID
        /// </summary>
        [Description("记录ID")]
        public string Id { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        [Description("会员编号")]
        public string MemID { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        [Description("手机号")]
        public string Mobile { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        [Description("姓名")]
        public string CardName { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        [Description("优惠券名称")]
        public string Title { get; set; }
        /// <summary>
        /// 优惠券号
        /// </summary>
        [Description("优惠券号")]
        public string ConponCode { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [Description("状态")]
        public int State { get; set; }
        /// <summary>
        /// 发送时间
        /// </summary>
        [Description("发送时间")]
        public long SendTime { get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        [Description("有效期")]
        public string EndTime { get; set; }
        /// <summary>
        /// 有效期类型
        /// </summary>
        [Description("有效期类型")]
        public int ValidType { get; set; }
        /// <summary>
        /// 使用时间
        /// </summary>
        [Description("使用时间")]
        public long UseTime { get; set; }

        public int Category { get; set; }

        public int UseType { get; set; }
        public decimal WithUseAmount { get; set; }
        /// <summary>
        /// Quota is decimal here, while ConponInputDto holds Quota as Int32.
        /// </summary>
        public decimal Quota { get; set; }
        public long ValidStartTime { get; set; }
        public long ValidEndTime { get; set; }
        /// <summary>
        /// 核销门店
        /// </summary>
        public string UseShopName { get; set; }
        /// <summary>
        /// 是否允许转赠
        /// </summary>
        [Description("是否允许转赠")]
        public int IsTransfer { get; set; }
        public string ConponSendId { get; set; }
    }

    /// <summary>
    /// Export form of a send record. Status, times and validity type are strings here where
    /// ConponSendOutDto holds ints and longs, and Id has no Description label.
    /// </summary>
    public class ConponSendExportDto
    {
        /// <summary>
        /// 记录ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        [Description("手机号")]
        public string Mobile { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        [Description("姓名")]
        public string CardName { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        [Description("优惠券名称")]
        public string Title { get; set; }
        /// <summary>
        /// 优惠券号
        /// </summary>
        [Description("优惠券号")]
        public string ConponCode { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [Description("状态")]
        public string States { get; set; }
        /// <summary>
        /// 发送时间
        /// </summary>
        [Description("发送时间")]
        public string SendTimes { get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        [Description("有效期")]
        public string EndTimes { get; set; }
        /// <summary>
        /// 有效期类型
        /// </summary>
        [Description("有效期类型")]
        public string ValidTypes { get; set; }
        /// <summary>
        /// 使用时间
        /// </summary>
        [Description("使用时间")]
        public string UseTimes { get; set; }
        /// <summary>
        /// 核销门店
        /// </summary>
        [Description("核销门店")]
        public string UseShopName { get; set; }
    }

    /// <summary>
    /// Smaller export row for a send log, with status and times held as strings.
    /// </summary>
    public class ConponSendLogExportDto
    {
        /// <summary>
        /// 优惠券号
        /// </summary>
        [Description("优惠券号")]
        public string ConponCode { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [Description("状态")]
        public string States { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        [Description("会员姓名")]
        public string CardName { get; set; }
        /// <summary>
        /// 发送时间
        /// </summary>
        [Description("发送时间")]
        public string SendTimes { get; set; }
        
        /// <summary>
        /// 使用时间
        /// </summary>
        [Description("使用时间")]
        public string UseTimes { get; set; }
    }

    /// <summary>
    /// A member's coupon listed with member details; StartTime and EndTime are Int64 here, unlike
    /// the String EndTime of ConponSendOutDto.
    /// </summary>
    public class MemConponSendOutDto
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        public String MemID { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public String CardID { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public String Mobile { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public String CardName { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        public String Title { get; set; }
        /// <summary>
        /// 优惠券ID
        /// </summary>
        public String ConponID { get; set; }
        /// <summary>
        /// 优惠券号
        /// </summary>
        public String ConponCode { get; set; }
        /// <summary>
        /// 优惠卷类别
        /// </summary>
        public Int32 Category { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public Int32 State { get; set; }
        /// <summary>
        /// 发送时间
        /// </summary>
        public Int64 SendTime { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public Int64 StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public Int64 EndTime { get; set; }
        /// <summary>
        /// 有效期类别
        /// </summary>
        public Int32 ValidType { get; set; }


        /// <summary>
        /// Quota and WithUseAmount are Decimal and UseType is Int32, matching ConponSendOutDto
        /// rather than the Int32 Quota of ConponInputDto.
        /// </summary>
        public Decimal Quota { get; set; }


        public String ShopName { get; set; }

        public Int32 UseType { get; set; }

        public Decimal WithUseAmount { get; set; }

        public string GoodsName { get; set; }
    }

    /// <summary>
    /// UseType is a String here, while every other coupon type in this file holds UseType as an
    /// integer.
    /// </summary>
    public class MemConponSendInputDto
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        public String MemID { get; set; }

        public string ConponCode { get; set; }

        public string UseType { get; set; }
    }

    /// <summary>
    /// Detail of one member coupon. IsTransferred and IsTransfer are separate ints, and setting one
    /// does not change the other.
    /// </summary>
    public class MemConponSendInfoDto
    {
        /// <summary>
        /// 会员卡号
        /// </summary>
        public String CardID { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public String CardName { get; set; }

        public String Avatar { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        public String Title { get; set; }
        /// <summary>
        /// 优惠券号
        /// </summary>
        public String ConponCode { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public Int32 State { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public Int64 StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public Int64 EndTime { get; set; }
        /// <summary>
        /// 优惠卷类别
        /// </summary>
        public Int32 Category { get; set; }
        /// <summary>
        /// 优惠卷金额
        /// </summary>
        public Decimal Quota { get; set; }

        /// <summary>
        /// 是否允许转赠
        /// </summary>
        public int IsTransferred { get; set; }

        /// <summary>
        /// These limit flags and amounts repeat those of ConponInputDto, each flag paired with its
        /// days or counts and with no link enforced between them.
        /// </summary>
        public Int32 IsLimitReceiveTotal { get; set; }

        public Int32 LimitReceiveTotal { get; set; }

        public Int32 IsLimitUse { get; set; }

        public Int32 LimitUseDays { get; set; }

        public Int32 LimitUseCount { get; set; }

        public Int32 IsLimitReceive { get; set; }

        public Int32 LimitReceiveDays { get; set; }

        public Int32 LimitReceiveCount { get; set; }

        public Int32 IsTransfer { get; set; }

        /// <summary>
        /// 发放数量
        /// </summary>
        public Decimal SendQuota { get; set; }

        /// <summary>
        /// 剩余数量
        /// </summary>
        public Decimal SurplusQuota { get; set; }

    }

    /// <summary>
    /// Mini-program send record that extends MpCouponDto with member and send fields. Its EndTime
    /// setter rewrites the incoming value, so the getter returns a formatted range rather than what
    /// was assigned.
    /// </summary>
    public class NewConponSendOutDto:MpCouponDto
    {
        /// <summary>
        /// Backing store for EndTime; it stays null until EndTime is first set.
        /// </summary>
        private string endTime;

        /// <summary>
        /// 会员编号
        /// </summary>
        [Description("会员编号")]
        public string MemID { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        [Description("手机号")]
        public string Mobile { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        [Description("姓名")]
        public string CardName { get; set; }
        /// <summary>
        /// 发送时间
        /// </summary>
        [Description("发送时间")]
        public long SendTime { get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        [Description("有效期")]
        public string EndTime { get { return endTime; }
            // Runs on every assignment. A null value reaches Split and throws
            // NullReferenceException, and a value with no '|' throws IndexOutOfRangeException at
            // index 1.
            set {
                // An exact, case-sensitive match on the literal 永久有效 keeps that value unchanged
                // and skips date parsing.
                if (value == "永久有效")
                {
                    endTime = value;
                }
                else
                {
                    // Splits on '|', parses each part as a long and back to text, then reads it as
                    // yyyyMMddHHmmss and writes it as yyyy-MM-dd. Part 1 goes first and part 0
                    // second, joined by ' 至 ', so for input A|B the result is B's date, ' 至 ',
                    // then A's date. A non-numeric part throws in long.Parse, and a part that is
                    // not 14 digits after that round trip throws in ParseExact. Parts after index
                    // 1 are ignored.
                    endTime = $"{DateTime.ParseExact(long.Parse(value.Split('|')[1]).ToString(), "yyyyMMddHHmmss", new System.Globalization.CultureInfo("zh-CN", true)).ToString("yyyy-MM-dd")}" +
                $" 至 {DateTime.ParseExact(long.Parse(value.Split('|')[0]).ToString(), "yyyyMMddHHmmss", new System.Globalization.CultureInfo("zh-CN", true)).ToString("yyyy-MM-dd")}";
                } } }
        /// <summary>
        /// 使用时间
        /// </summary>
        [Description("使用时间")]
        public long UseTime { get; set; }

        public Int32 UseType { get; set; }

        public Decimal Quota { get; set; }
        /// <summary>
        /// 核销门店
        /// </summary>
        public string UseShopName { get; set; }
        /// <summary>
        /// 是否允许转赠
        /// </summary>
        [Description("是否允许转赠")]
        public int IsTransfer { get; set; }
    }

    /// <summary>
    /// Export counterpart of NewConponSendOutDto, with status and times as strings; EndTimes
    /// applies the same rewrite as that type's EndTime setter.
    /// </summary>
    public class NewConponSendExportDto
    {
        /// <summary>
        /// Backing store for EndTimes; it is null until the first assignment.
        /// </summary>
        private string endTime;

        /// <summary>
        /// 记录ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        [Description("手机号")]
        public string Mobile { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        [Description("姓名")]
        public string CardName { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        [Description("优惠券名称")]
        public string Title { get; set; }
        /// <summary>
        /// 优惠券号
        /// </summary>
        [Description("优惠券号")]
        public string ConponCode { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [Description("状态")]
        public string States { get; set; }
        /// <summary>
        /// 发送时间
        /// </summary>
        [Description("发送时间")]
        public string SendTimes { get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        [Description("有效期")]
        public string EndTimes { get{ return endTime; }
            // Same parsing as NewConponSendOutDto.EndTime: null input throws at Split, and input
            // without '|' throws at index 1.
            set
            {
                // Only the exact literal 永久有效 bypasses parsing and is stored as given.
                if (value == "永久有效")
                {
                    endTime = value;
                }
                else
                {
                    // Part 1 is formatted before ' 至 ' and part 0 after it, each read as
                    // yyyyMMddHHmmss through a long round trip and written as yyyy-MM-dd. Keep
                    // this in step with NewConponSendOutDto so listings and exports show the same
                    // range.
                    endTime = $"{DateTime.ParseExact(long.Parse(value.Split('|')[1]).ToString(), "yyyyMMddHHmmss", new System.Globalization.CultureInfo("zh-CN", true)).ToString("yyyy-MM-dd")}" +
                $" 至 {DateTime.ParseExact(long.Parse(value.Split('|')[0]).ToString(), "yyyyMMddHHmmss", new System.Globalization.CultureInfo("zh-CN", true)).ToString("yyyy-MM-dd")}";
                }
                }}
        /// <summary>
        /// 有效期类型
        /// </summary>
        [Description("有效期类型")]
        public string ValidTypes { get; set; }
        /// <summary>
        /// 使用时间
        /// </summary>
        [Description("使用时间")]
        public string UseTimes { get; set; }
        /// <summary>
        /// 核销门店
        /// </summary>
        [Description("核销门店")]
        public string UseShopName { get; set; }
    }

    /// <summary>
    /// Record of a coupon moving from one member (MemID, CardID, CardName) to another (ToMemID,
    /// ToCardID, ToCardName).
    /// </summary>
    public class ConponTransferLogDto
    {
        public String Id { get; set; }

        public String MemID { get; set; }

        /// <summary>
        /// 转出会员卡号
        /// </summary>
        [Description("转出会员卡号")]
        public String CardID { get; set; }
        /// <summary>
        /// 转出会员名称
        /// </summary>
        [Description("转出会员名称")]
        public String CardName { get; set; }


        public String ToMemID { get; set; }

        /// <summary>
        /// 转入会员卡号
        /// </summary>
        [Description("转入会员卡号")]
        public String ToCardID { get; set; }
        /// <summary>
        /// 转入会员名称
        /// </summary>
        [Description("转入会员名称")]
        public String ToCardName { get; set; }


        public String ConponID { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        [Description("优惠券名称")]
        public String Title { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        [Description("优惠券名称")]
        public String ConponCode { get; set; }

        /// <summary>
        /// StartTime has no Description label while EndTime does, so reflection-based labels see
        /// only the end of the validity period.
        /// </summary>
        public Int64 StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [Description("结束时间")]
        public Int64 EndTime { get; set; }
        /// <summary>
        /// 优惠卷类别
        /// </summary>
        [Description("优惠卷类别")]
        public Int32 Category { get; set; }

        /// <summary>
        /// Nullable bounds, so either end of a transfer-time range can be left null; CreateTime
        /// below is a plain Int64 and reads 0 when unset.
        /// </summary>
        public Int64? TransferBTime { get; set; }
        public Int64? TransferETime { get; set; }
        /// <summary>
        /// 转入时间
        /// </summary>
        [Description("转入时间")]
        public Int64 CreateTime { get; set; }
        public string ShopID { get; set; }
    }

    /// <summary>
    /// One coupon use against an order, with the coupon value as the decimal ConponQuota and both
    /// OrderID and BillCode as strings.
    /// </summary>
    public class ConponUseLogOutputDto
    {
        public string ConponSendID { get; set; }
        public string ConponID { get; set; }
        public string MemID { get; set; }

        public string OrderID { get; set; }

        public string BillCode { get; set; }

        public decimal ConponQuota { get; set; }

        public string ShopID { get; set; }
    }

    /// <summary>
    /// Verification payload with snake_case names and every value as a string, including the
    /// yyyyMMddHHmmss verify_datetime and both money amounts; this type parses none of them.
    /// </summary>
    public class CouponUseDto
    {
        /// <summary>
        /// 商户Id
        /// </summary>
        public string compid { get; set; }
        /// <summary>
        /// 优惠券log_id
        /// </summary>
        public string couponlog_id { get; set; }
        /// <summary>
        /// 优惠券券号
        /// </summary>
        public string coupon_no { get; set; }
        /// <summary>
        /// 核销日期("yyyyMMddHHmmss")
        /// </summary>
        public string verify_datetime { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string order_no { get; set; }
        /// <summary>
        /// 订单金额
        /// </summary>
        public string total_money { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public string discount_money { get; set; }

    }
}
