/*
 * Holds price change rule data and price change log data for oil goods: search filters, a rule
 * record with its list form, and log rows. The list row inherits every rule field and adds the
 * goods name, creator, creation time and shop name. A field added to the rule record therefore
 * appears in the list row too.
 */
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Rule filter. Its times are strings, while the rule record stores times as long, so the two
    /// cannot be compared without conversion.
    /// </summary>
    public class OilsPriceChangeRulesSearchDto
    {
        public int RulesType { get; set; }
        public string OilGoodID { get; set; }
        public string ShopID { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        /// <summary>
        /// A second range pair, kept separate from StartTime and EndTime above.
        /// </summary>
        public string StartChangeTime { get; set; }
        public string EndChangeTime { get; set; }
    }
    public class OilsPriceChangeRulesListDto:OilsPriceChangeRulesInfoDto
    {
        public string OilGoodName { get; set; }
        public string CreateUid { get; set; }
        public string UserName { get; set; }
        public long CreateTime { get; set; }
        public string ShopName { get; set; }

        /// <summary>
        /// 变价设置是否展示优惠折扣开关1-展示，2-隐藏
        /// </summary>
        public int IsTimeLimitPriceChange { get; set; }
    }
    /// <summary>
    /// One rule. The three IsEnjoy flags each take 0 or 1 as their comments give. WeekOrMonth is a
    /// string rather than a number, unlike TimeType.
    /// </summary>
    public class OilsPriceChangeRulesInfoDto
    {
        public string Id { get; set; }

        /// <summary>
        /// 成交价
        /// </summary>
        public decimal OilsUnitPrice { get; set; }

        /// <summary>
        /// 油品ID
        /// </summary>
        public string OilGoodID { get; set; }

        /// <summary>
        /// 变价类型
        /// </summary>
        public int RulesType { get; set; }

        /// <summary>
        /// 0定时段，1当日，2当周，3当月
        /// </summary>
        public int TimeType { get; set; }
        /// <summary>
        /// 定时段开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        ///  定时段结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 0每周的某天，1每月的某天
        /// </summary>
        public string WeekOrMonth { get; set; }
        /// <summary>
        /// 特定时间，对象来源计划价格
        /// </summary>
        public long PriceChangeTime { get; set; }
        /// <summary>
        /// 特惠价，当前价格*特惠%
        /// </summary>
        public decimal OilsSpecial { get; set; }
        /// <summary>
        /// /0不可用，1可用
        /// </summary>
        public int IsEnjoyDiscount { get; set; }
        /// <summary>
        /// /0不可用，1可用
        /// </summary>
        public int IsEnjoyActivity { get; set; }
        /// <summary>
        /// /0不可用，1可用
        /// </summary>
        public int IsEnjoyCoupon { get; set; }

        /// <summary>
        /// The shop the rule belongs to, spelled ShopID like the field in the search filter.
        /// </summary>
        public string ShopID { get; set; }
    }

    /// <summary>
    /// Log filter. Like the rule filter, it takes string times; a ChangeType left out defaults to
    /// 0.
    /// </summary>
    public class OilsPriceChangeLogSearchDto
    {
        public string OilGoodID { get; set; }
        public string ShopID { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int ChangeType { get; set; }
    }
    /// <summary>
    /// One price change entry. EndMoney minus StartMoney gives the adjustment: for example, 7.50 to
    /// 7.80 is a rise of 0.30, and 7.80 to 7.50 is a fall of 0.30.
    /// </summary>
    public class OilsPriceChangeLogListDto
    {
        public string OilGoodID { get; set; }
        public string OilGoodName { get; set; }
        
        /// <summary>
        /// 调价前价格
        /// </summary>
        public decimal StartMoney { get; set; }
        /// <summary>
        /// 调价后价格
        /// </summary>
        public decimal EndMoney { get; set; }
        public long CreateTime { get; set; }
        public string ShopName { get; set; }
        public string Remark { get; set; }
    }
}
