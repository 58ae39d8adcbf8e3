/*
 * Defines the numeric codes for export task report types, each primary member carrying a
 * Description attribute with its Chinese display title. The primary members Type0 to Type57 own
 * the values 100 to 157, and the named members after them are aliases that reuse those values
 * rather than adding new ones. Because aliases share values, turning a value back into a name, as
 * Enum.ToString or Enum.GetName do, may give either the TypeN name or an alias, so code should
 * compare values, not names.
 */
using Luck.Common.Enum;


namespace Luck.Garvetra.Data.Enums
{
    /// <summary>
    /// 导出任务报表类型
    /// </summary>
    public enum TaskReportTypeEnum
    {
        #region  自定义值

        /// <summary>
        /// A member's name does not equal its value: TypeN always equals 100 + N. For example,
        /// Type0 is 100 and Type57 is 157. Store and compare the numeric value, not the number in
        /// the name.
        /// </summary>
        [Description("会员列表")]
        Type0 = 100,

        /// <summary>
        /// Type1 is 101, and the alias GoodsInfo below resolves to the same value, so both names
        /// select the goods list export.
        /// </summary>
        [Description("商品列表")]
        Type1 = 101,

        /// <summary>
        /// Type2 (102) is the last custom value, and the template region starts straight after it
        /// at 103, so there is no free number left between the two regions.
        /// </summary>
        [Description("礼品列表")]
        Type2 = 102,

        #endregion

        #region 报表模板值

        /// <summary>
        /// From 103 onward the values belong to the report-template region. 100 to 102 are the
        /// custom values above. Keep new template types after 157, continuing the same 100 + N
        /// pattern, so existing exported task records keep their type.
        /// </summary>
        [Description("库存记录")]
        Type3 = 103,

        [Description("短信发送记录汇总")]
        Type4 = 104,

        [Description("礼品卡记录")]
        Type5 = 105,

        [Description("门店分析报表")]
        Type6 = 106,

        [Description("会员分析报表")]
        Type7 = 107,

        /// <summary>
        /// Type8 (108) has no alias here, so Type8 is the only name that maps to 108.
        /// </summary>
        [Description("销售明细报表")]
        Type8 = 108,

        [Description("财务结算报表")]
        Type9 = 109,

        [Description("交班报表")]
        Type10 = 110,

        [Description("员工提成明细")]
        Type11 = 111,

        [Description("员工业绩统计报表")]
        Type12 = 112,

        [Description("员工商品提成明细")]
        Type13 = 113,

        [Description("进退货明细")]
        Type14 = 114,

        [Description("库存调拨明细")]
        Type15 = 115,

        [Description("库存盘点明细")]
        Type16 = 116,

        [Description("商品销售明细")]
        Type17 = 117,

        [Description("油品销售明细")]
        Type18 = 118,

        [Description("会员退货明细")]
        Type19 = 119,

        [Description("商品销售统计")]
        Type20 = 120,

        [Description("支付方式报表")]
        Type21 = 121,

        [Description("礼品兑换明细")]
        Type22 = 122,

        [Description("充值明细")]
        Type23 = 123,

        [Description("充次明细")]
        Type24 = 124,

        [Description("积分变动明细")]
        Type25 = 125,

        [Description("余额变动明细")]
        Type26 = 126,

        [Description("会员延期记录")]
        Type27 = 127,

        [Description("会员优惠券统计")]
        Type28 = 128,

        [Description("子卡消费明细统计")]
        Type29 = 129,

        [Description("商品计次项目汇总")]
        Type30 = 130,

        [Description("优惠券核销统计")]
        Type31 = 131,

        [Description("推荐分析报表")]
        Type32 = 132,

        [Description("要货单")]
        Type33 = 133,

        [Description("调拨单")]
        Type34 = 134,

        [Description("出库单")]
        Type35 = 135,

        [Description("入库单")]
        Type36 = 136,

        [Description("计时商品消费明细")]
        Type37 = 137,

        [Description("赠品列表")]
        Type38 = 138,

        [Description("赠品赠送明细")]
        Type39 = 139,

        [Description("优惠券记录")]
        Type40 = 140,

        [Description("子卡余额变动记录")]
        Type41 = 141,

        [Description("礼品卡核销记录")]
        Type42 = 142,

        /// <summary>
        /// Type43 and Type44 are the two detail breakdowns of staff performance statistics, and
        /// their aliases further down carry no description.
        /// </summary>
        [Description("员工业绩统计-提成明细")]
        Type43 = 143,

        [Description("员工业绩统计-售卡明细")]
        Type44 = 144,

        [Description("油品销售分析")]
        Type45 = 145,

        [Description("门店结算明细")]
        Type46 = 146,

        [Description("门店结算报表")]
        Type47 = 147,

        [Description("总部财务结算")]
        Type48 = 148,

        [Description("轮点提成明细")]
        Type49 = 149,

        [Description("轮点提成汇总")]
        Type50 = 150,

        [Description("门店储值余额")]
        Type51 = 151,

        [Description("门店综合数据")]
        Type52 = 152,

        [Description("预付款支付明细")]
        Type53 = 153,

        [Description("员工提成记录")]
        Type54 = 154,

        [Description("会员刷卡记录")]
        Type55 = 155,

        [Description("会员次卡明细")]
        Type56 = 156,

        /// <summary>
        /// Type57 (157) is the highest value. The members after it reuse existing values, so giving
        /// one of them a new number would add a report type instead of a name.
        /// </summary>
        [Description("支付交易记录")]
        Type57 = 157,

        // the report types under the names the services export them by
        [Description("会员列表")]
        MemberList = Type0,
        [Description("商品列表")]
        GoodsInfo = Type1,
        [Description("礼品列表")]
        GiftInfo = Type2,
        [Description("进退货明细")]
        InventoryReportExport = Type14,
        [Description("库存调拨明细")]
        AllotReportExport = Type15,
        [Description("库存盘点明细")]
        StockInventReportExport = Type16,
        [Description("余额变动明细")]
        MoneyLog = Type26,
        [Description("会员延期记录")]
        MemberDelayReport = Type27,
        /// <summary>
        /// C# allows Chinese identifiers. Parsing by name depends on the exact text, so renaming
        /// such a member breaks any stored or sent name that uses it.
        /// </summary>
        [Description("子卡余额变动记录")]
        补充餐卡购物卡子卡消费 = Type41,
        [Description("礼品卡核销记录")]
        ExportGiftWriteOffLog = Type42,
        /// <summary>
        /// Type42 (142) has two aliases, ExportGiftWriteOffLog and this one, both with the same
        /// description, so three names parse to 142.
        /// </summary>
        [Description("礼品卡核销记录")]
        礼品卡核销记录报表 = Type42,
        [Description("会员刷卡记录")]
        SwingCardLog = Type55,
        [Description("会员次卡明细")]
        会员计次项目汇总 = Type56,
        [Description("优惠券核销统计")]
        WriteOffConponLogs = Type31,
        [Description("优惠券记录")]
        ConponLogs = Type40,
        [Description("油品销售分析")]
        OilAnalysisReport = Type45,
        [Description("积分变动明细")]
        PointLog = Type25,
        [Description("赠品赠送明细")]
        Oil_Giveaway_List = Type39,
        [Description("门店结算明细")]
        ShopMoneyDetail = Type46,
        [Description("门店结算报表")]
        ShopSettlement = Type47,
        [Description("总部财务结算")]
        HeadquartersFinancial = Type48,
        [Description("门店储值余额")]
        ShopMoneySummary = Type51,
        [Description("支付交易记录")]
        导出交易流水表 = Type57,
        /// <summary>
        /// These nine aliases carry no Description attribute, unlike the aliases around them.
        /// Reading the attribute from one of these member fields finds nothing, though the TypeN
        /// member with the same value still carries one.
        /// </summary>
        Daochuyejitongjibaobiao = Type12,
        DaochuChegnJingjiTongJibaobiao = Type43,
        DaochuChegnJingjiKaTongJibaobiao = Type44,
        DaochuYuangongTichengtongji = Type54,
        Tichengmingxibiao = Type11,
        Yuangongshangpinshoujijilubiao = Type13,
        UserShiftTurnover = Type10,
        MenPackageConsumer = Type30,
        MemberCountChange = Type24,
        /// <summary>
        /// This alias repeats Type18's description word for word, so both names show the same
        /// title.
        /// </summary>
        [Description("油品销售明细")]
        油品销售报表 = Type18,
        // the staff commission statistics and their detail, as the statistics service exports them
        [Description("员工业绩统计报表")]
        StaffCommission_StatisticsExport = Type12,
        /// <summary>
        /// Type11 now has three names: Type11, Tichengmingxibiao and this one. Type12 likewise has
        /// Daochuyejitongjibaobiao and StaffCommission_StatisticsExport. Enum.Parse accepts any of
        /// these names and yields the same value.
        /// </summary>
        [Description("员工提成明细")]
        StaffCommissionDetail_StatisticsExport = Type11,

        #endregion
    }
}
