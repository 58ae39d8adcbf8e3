/*
 * Shapes top-up orders for several views: a list row, a detail view with revoke data, payments and
 * activity info, a member-facing row, a report row for export, the report filter, and summed
 * totals. The classes overlap but differ in types. AccountType is an int in the list and detail
 * views but a string in the member and report views. Money and times are decimal and long in the
 * order views, but strings in the report and totals. Each report column carries a Description
 * attribute holding its Chinese header text.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using System.Collections.Generic;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 充值单
    /// </summary>
    public class TopUpOrderOutputDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 支付总额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal RealMoney { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// Contact and account fields added after the documented ones. They match the same-named
        /// members of TopUpOrderDetailDto.
        /// </summary>
        public string Mobile { get; set; }
        public string Avatar { get; set; }
        /// <summary>
        /// Gift amount kept apart from TotalMoney and RealMoney.
        /// </summary>
        public decimal GiveMoney { get; set; }
        public string PayContent { get; set; }
        /// <summary>
        /// Numeric form; MemTopUpOrderOutputDto and TopupReportDto hold AccountType as a string.
        /// </summary>
        public int AccountType { get; set; }
    }

    /// <summary>
    /// Detail view of one top-up order. It repeats the list fields and adds the member LevelName,
    /// revoke fields, payment lines and activity info.
    /// </summary>
    public class TopUpOrderDetailDto
    {
        public string Id { get; set; }
        public string BillCode { get; set; }
        public int OrderType { get; set; }
        public long CreateTime { get; set; }
        public string CardID { get; set; }
        public string CardName { get; set; }
        public string LevelName { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal RealMoney { get; set; }
        public decimal GiveMoney { get; set; }
        public string UserName { get; set; }
        public string ShopName { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// The four Revoke members describe how the order was revoked: remark, state code, long
        /// time value and operator name.
        /// </summary>
        public string RevokeRemark { get; set; }
        public int RevokeState { get; set; }
        public long RevokeTime { get; set; }
        public string RevokeUserName { get; set; }
        /// <summary>
        /// Payment lines of the order, one OrderPaymentOutputDto each.
        /// </summary>
        public List<OrderPaymentOutputDto> Payments { get; set; }
        /// <summary>
        /// Activity records attached to the order.
        /// </summary>
        public List<OrderActivityDto> ActInfo { get; set; }
        public string Mobile { get; set; }
        public string Avatar { get; set; }
        public int AccountType { get; set; }
    }

    /// <summary>
    /// Member-facing top-up row. It has no OrderType, and AccountType is already text.
    /// </summary>
    public class MemTopUpOrderOutputDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 支付总额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal GiveMoney { get; set; }
        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal RealMoney { get; set; }
        /// <summary>
        /// 充值账户
        /// </summary>
        public string AccountType { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// Payment lines, the same element type the detail view uses.
        /// </summary>
        public List<OrderPaymentOutputDto> Payments { get; set; }
    }

    /// <summary>
    /// Report filter. Times are long values, while money bounds and ids are strings.
    /// </summary>
    public class TopupReportSearchDto
    {
        public long STime { get; set; }
        public long ETime { get; set; }

        public string CardId{ get; set; }

        /// <summary>
        /// SMoney and EMoney bound the amount as strings; no numeric parsing happens here.
        /// </summary>
        public string SMoney { get; set; }

        public string EMoney { get; set; }

        public string MemLevel { get; set; }

        public string ShopId { get; set; }

        /// <summary>
        /// Separate from ShopId: it holds a second shop id, named for the member.
        /// </summary>
        public string MemShopId { get; set; }

        public string AccountType { get; set; }
    }

    /// <summary>
    /// Report totals already formatted as strings, one for each money column of TopupReportDto.
    /// </summary>
    public class SumTopupDto
    {
        public string sumTotalMoney { get; set; }

        public string sumGiveMoney { get; set; }

        public string sumRealMoney { get; set; }
    }

    /// <summary>
    /// Export row with every value pre-rendered as a string. Description gives each column's header
    /// text. MemDelStatus is the only int column and the only one marked with Ignore.
    /// </summary>
    public class TopupReportDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        [Description("单据编码")]
        public string BillCode { get; set; }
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
        /// 充值账户
        /// </summary>
        [Description("充值账户")]
        public string AccountType { get; set; }
        /// <summary>
        /// 所属门店
        /// </summary>
        [Description("所属门店")]
        public string MemShopName { get; set; }
        /// <summary>
        /// 充值金额
        /// </summary>
        [Description("充值金额")]
        public string TotalMoney { get; set; }
        /// <summary>
        /// 赠送金额
        /// </summary>
        [Description("赠送金额")]
        public string GiveMoney { get; set; }
        /// <summary>
        /// 支付
        /// </summary>
        [Description("支付")]
        public string Payments { get; set; }
        /// <summary>
        /// 到账金额
        /// </summary>
        [Description("到账金额")]
        public string RealMoney { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        [Description("操作员")]
        public string UserName { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [Description("门店")]
        public string ShopName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [Description("充值时间")]
        public string CreateTime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Description("备注")]
        public string Remark { get; set; }

        /// <summary>
        /// 会员删除状态
        /// </summary>
        [Ignore]
        [Description("会员删除状态")]
        public int MemDelStatus { get; set; }
    }
}
