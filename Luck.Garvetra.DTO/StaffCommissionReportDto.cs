using Luck.Common.Core;
using System;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 员工提成报表入参
    /// </summary>
    public class StaffCommissionInputParamDto
    {
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 提成类型
        /// </summary>
        public int ComissionType { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        public string StaffId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }

    }

    /// <summary>
    /// 员工提成报表出参
    /// </summary>
    public class StaffCommissionOutParamDto
    {
        /// <summary>
        /// Id has no Description attribute, unlike every other property of this type.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 员工姓名
        /// </summary>
        [Description("员工姓名")]
        public string StaffName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        [Description("所属部门")]
        public string ClassName { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [Description("所属门店")]
        public string ShopName { get; set; }

        /// <summary>
        /// 销售额
        /// </summary>
        [Description("销售额")]
        public decimal SaleMoney { get; set; }

        /// <summary>
        /// 提成金额
        /// </summary>
        [Description("提成金额")]
        public decimal CommissionMoney { get; set; }

        /// <summary>
        /// 开卡数
        /// </summary>
        [Description("开卡数")]
        public int OpenCardCount { get; set; }
    }

    /// <summary>
    /// TopOneSalesTeam reuses TopOneSalesStaffDto. For a department, Name holds the department
    /// name.
    /// </summary>
    public class StaffCommissionTotalOutParamDto
    {
        /// <summary>
        /// 销售TOP1
        /// </summary>
        public TopOneSalesStaffDto TopOneSalesStaff { get; set; }

        /// <summary>
        /// 销售TOP1部门
        /// </summary>
        public TopOneSalesStaffDto TopOneSalesTeam { get; set; }

        /// <summary>
        /// 总提成
        /// </summary>
        public decimal TotalCommission { get; set; }
    }

    /// <summary>
    /// 销售TOP1
    /// </summary>
    public class TopOneSalesStaffDto
    {
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 销售额
        /// </summary>
        public decimal SalesMoney { get; set; }

        /// <summary>
        /// 提成金额
        /// </summary>
        public decimal CommissionMeony { get; set; }
    }

    /// <summary>
    /// 提成明细出参
    /// </summary>
    public class StaffCommissionDetailDto
    {
        /// <summary>
        /// 员工姓名
        /// </summary>
        [Description("员工姓名")]
        public string StaffName { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        [Description("订单号")]
        public string OrderCode { get; set; }

        /// <summary>
        /// 提成金额
        /// </summary>
        [Description("提成金额")]
        public decimal TotalCommissionMoney { get; set; }

        /// <summary>
        /// 积分提成
        /// </summary>
        [Description("积分提成")]
        public decimal Point { get; set; }

        /// <summary>
        /// 余额提成
        /// </summary>
        [Description("余额提成")]
        public decimal Money { get; set; }

        /// <summary>
        /// 其他提成
        /// </summary>
        [Description("其他提成")]
        public decimal Other { get; set; }

        /// <summary>
        /// 项目提成
        /// </summary>
        [Description("项目提成")]
        public decimal Project { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Description("备注")]
        public string Remark { get; set; }

        /// <summary>
        /// 提成类型
        /// </summary>
        [Description("提成类型")]
        public string StaffType { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Description("创建时间")]
        public string CreateTime { get; set; }
    }

    /// <summary>
    /// 售卡明细出参
    /// </summary>
    public class SalesCardDetailDto
    {
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        [Description("会员名称")]
        public string CardName { get; set; }

        /// <summary>
        /// 会员等级
        /// </summary>
        [Description("会员等级")]
        public string LevelName { get; set; }

        /// <summary>
        /// 会员余额
        /// </summary>
        [Description("会员余额")]
        public decimal Money { get; set; }

        /// <summary>
        /// 会员积分
        /// </summary>
        [Description("会员积分")]
        public decimal Point { get; set; }

        /// <summary>
        /// 售卡工本费
        /// </summary>
        [Description("售卡工本费")]
        public decimal CardMoney { get; set; }

        /// <summary>
        /// 售卡提成
        /// </summary>
        [Description("售卡提成")]
        public decimal CommissionMoney { get; set; }

        /// <summary>
        /// 售卡时间
        /// </summary>
        [Description("售卡时间")]
        public string CreateTime { get; set; }
    }

    /// <summary>
    /// 提成报表入参
    /// </summary>
    public class StaffCommissionReportSearchDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public long STime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long ETime { get; set; }

        /// <summary>
        /// 提成类型
        /// </summary>
        public int ComissionType { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        public string StaffId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }


        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 所属类型 0-单据 1-商品 2-项目 4-客户端充值订单 5-余额支付 6-支付宝支付 7-微信支付
        /// </summary>
        public int GoodsType { get; set; }
    }

    /// <summary>
    /// 提成报表出参
    /// </summary>
    public class StaffCommissionReportDto
    {

        /// <summary>
        /// Money and DiscountMoney are strings here, unlike the decimal amounts on the other
        /// commission DTOs.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 员工姓名
        /// </summary>
        [Description("员工姓名")]
        public string StaffName { get; set; }

        /// <summary>
        /// 提成总额
        /// </summary>
        [Description("提成金额")]
        public string Money { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        [Description("单据号")]
        public string OrderCode { get; set; }

        /// <summary>
        /// 折后金额
        /// </summary>
        [Description("折后金额")]
        public string DiscountMoney { get; set; }

        /// <summary>
        /// 提成类型
        /// </summary>
        [Description("提成类型")]
        public string StaffType { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [Description("门店名称")]
        public string ShopName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Description("提成时间")]
        public string CreateTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Description("备注")]
        public string Remark { get; set; }
    }

    /// <summary>
    /// 商品提成明细
    /// </summary>
    public class StaffGoodsDetailReportDto
    {
        /// <summary>
        /// Id carries no Description, unlike the displayed columns below.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        [Description("员工姓名")]
        public string StaffName { get; set; }

        /// <summary>
        /// 提成总额
        /// </summary>
        [Description("提成金额")]
        public string Money { get; set; }

        /// <summary>
        /// 标识
        /// </summary>
        [Ignore]
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Description("提成商品")]
        public string GoodsName { get; set; }

        /// <summary>
        /// 商品金额
        /// </summary>
        [Description("原价")]
        [Ignore]
        public string Price { get; set; }

        /// <summary>
        /// 折后单价
        /// </summary>
        [Description("折后价")]
        [Ignore]
        public string DiscountPrice { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        [Description("订单号")]
        public string OrderCode { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Description("数量")]
        public int Number { get; set; }

        /// <summary>
        /// 所属类型 0-单据 1-商品 2-项目 4-客户端充值订单 5-余额支付 6-支付宝支付 7-微信支付
        /// </summary>
        [Ignore]
        public int GoodsType { get; set; }

        /// <summary>
        /// StartTime and EndTime are strings here, while StaffCommissionReportSearchDto uses long
        /// STime and ETime.
        /// </summary>
        [Ignore]
        public string StartTime { get; set; }

        /// <summary>
        /// EndTime uses the same string form as StartTime.
        /// </summary>
        [Ignore]
        public string EndTime { get; set; }

        /// <summary>
        /// 订单折后金额
        /// </summary>
        [Description("订单金额")]
        public string DiscountMoney { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Description("提成时间")]
        public string CreateTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Description("备注")]
        public string Remark { get; set; }

        /// <summary>
        /// 提成类型
        /// </summary>
        [Description("提成类型")]
        public string StaffType { get; set; }

        /// <summary>
        /// 删除状态
        /// </summary>
        [Description("删除状态")]
        [Ignore]
        public int ProDelStatus { get; set; }


    }

    /// <summary>
    /// 佣金
    /// </summary>
    public class StaffGoodsMoney
    {
        /// <summary>
        /// 标识
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品金额
        /// </summary>
        public decimal StaffMoney { get; set; }
    }

}
