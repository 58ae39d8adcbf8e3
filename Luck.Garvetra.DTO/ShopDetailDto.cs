/*
 * Defines shop settlement report shapes. ShopDetailDto is a member consumption detail row, and
 * ShopReport and HeadquartersFinancial are report rows that also carry a StartTime and EndTime.
 * SelWhere holds search filters, and MoneyList holds a payment amount per shop and member.
 * Description attributes give each exported field its Chinese column heading. The time range
 * fields and every member of SelWhere and MoneyList have none.
 */
using System;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    public class ShopDetailDto
    {
        //会员 CardName  会员卡号CardID   归属门店MemAffiliationShop  账户类型  AccountType
        [Description("会员卡号")]
        public string CardID { get; set; }
        [Description("会员名称")]
        public string CardName { get; set; }
        [Description("会员归属门店")]
        public string MemAffiliationShop { get; set; }
        [Description("账户类型")]
        public string AccountType { get; set; }

        /// <summary>
        /// DiscountMoney is headed 消费金额 (consumption amount) here, but 结算金额 (settlement amount) in
        /// ShopReport and HeadquartersFinancial.
        /// </summary>
        [Description("消费金额")]
        public decimal DiscountMoney { get; set; }

        [Description("消费门店")]
        public string ConsumeShop { get; set; }
        [Description("充值门店")]
        public string PayShop { get; set; }

        [Description("消费时间")]
        public string CreateTime { get; set; }
        [Description("订单编号")]
        public string BillCode { get; set; }
        [Description("会员电话")]
        public string Mobile { get; set; }

    }

    public class ShopReport
    {
        /// <summary>
        /// StartTime and EndTime are longs with no heading, unlike the string AccTime and
        /// CreateTime in the same row.
        /// </summary>
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        [Description("时间")]
        public string AccTime { get; set; }
        [Description("充值门店")]
        public string PayShop { get; set; }
        [Description("结算金额")]
        public decimal DiscountMoney { get; set; }
        [Description("消费门店")]
        public string ConsumeShop { get; set; }
        [Description("结算账户")]
        public string AccountType { get; set; }
        [Description("消费时间")]
        public string CreateTime { get; set; }
    }

    public class HeadquartersFinancial
    {
        /// <summary>
        /// As in ShopReport, the long time range sits on the row itself next to the headed columns.
        /// </summary>
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        //时间 结算类型 结算账户类型  结算金额 结算门店 

        [Description("时间")]
        public string AccTime { get; set; }
        [Description("结算类型")]
        public string SettlementType { get; set; }
        [Description("结算账户")]
        public string AccountType { get; set; }
        [Description("结算金额")]
        public decimal DiscountMoney { get; set; }

        [Description("结算门店")]
        public string ConsumeShop { get; set; }
    }

    public class SelWhere
    {
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        /// <summary>
        /// The shop filter is split into a consuming shop and a paying shop, as the report rows
        /// carry ConsumeShop and PayShop columns.
        /// </summary>
        public string ConsumeShopId { get; set; }
        public string PayShopId { get; set; }

        public string Type { get; set; }

        //分红充值
        public string Jtype { get; set; }
    }

    public class MoneyList
    {
        public string ShopID { get; set; }
        public string MemID { get; set; }
        /// <summary>
        /// PayAmount is a decimal and CreateTime a long, unlike the string times of the report
        /// rows.
        /// </summary>
        public decimal PayAmount { get; set; }
        public long CreateTime { get; set; }
        public string BillCode { get; set; }
    }
}
