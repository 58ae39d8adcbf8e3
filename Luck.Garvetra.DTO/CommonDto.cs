using System.Collections.Generic;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员报表Dto
    /// </summary>
    public class DailyGoodsSalesStatisticsDto
    {
    }

    /// <summary>
    /// One row of goods sales totals, keyed by GoodsID.
    /// </summary>
    public class GoodsSalesDto
    {
        /// <summary>
        /// 商品id
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// Quantity sold, kept as decimal so fractional quantities such as weighed goods add up
        /// exactly.
        /// </summary>
        public decimal TotalNumber { get; set; }

        /// <summary>
        /// 销售额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 销售毛利
        /// </summary>
        public decimal TotalProfit { get; set; }
    }

    #region 日结统计

    /// <summary>
    /// 统计--》日结统计Dto--》废弃
    /// </summary>
    public class DailyStatementStatisticsOutDto
    {
        /// <summary>
        /// 主键Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 统计日期
        /// </summary>
        public long StatisticalDate { get; set; }

        /// <summary>
        /// 新增会员
        /// </summary>
        public int OpenCardNum { get; set; }

        /// <summary>
        /// 会员卡收入
        /// </summary>
        public decimal SaleCardAmount { get; set; }

        /// <summary>
        /// 消费总额
        /// </summary>
        public decimal ConsumeTotalAmount { get; set; }

        /// <summary>
        /// 会员消费明细
        /// </summary>
        public List<ConsumeDetail> ConsumeDetail { get; set; }

        /// <summary>
        /// 消费优惠明细
        /// </summary>
        public PreferentialData PreferentialDetail { get; set; }

        /// <summary>
        /// 兑换总额
        /// </summary>
        public decimal RedeemTotalPoint { get; set; }

        /// <summary>
        ///  充值金额
        /// </summary>
        public decimal TopUpTotalAmount { get; set; }

        /// <summary>
        /// 充值金额明细
        /// </summary>
        public List<ConsumeDetail> TopUpDetail { get; set; }

        /// <summary>
        /// 充次总额
        /// </summary>
        public decimal RechargeCountTotalAmount { get; set; }

        /// <summary>
        /// 充次明细
        /// </summary>
        public List<ConsumeDetail> RechargeCountDetail { get; set; }

        /// <summary>
        /// 提现总额
        /// </summary>
        public decimal WithdrawalCashTotalAmount { get; set; }

        /// <summary>
        /// 退换货总额
        /// </summary>
        public decimal ReturnGoodsTotalAmount { get; set; }

        /// <summary>
        /// 退换货明细
        /// </summary>
        public List<ConsumeDetail> ReturnGoodsDetail { get; set; }

        /// <summary>
        /// 综合收入
        /// </summary>
        public decimal TotalInCome { get; set; }

        /// <summary>
        /// 综合收入明细
        /// </summary>
        public List<ConsumeDetail> TotalInComeDetail { get; set; }

        /// <summary>
        /// 充值赠送
        /// </summary>
        public decimal TopUpAmount { get; set; }

        /// <summary>
        /// 充次优惠明细
        /// </summary>
        public PreferentialData RechargeCountPreferentialDetail { get; set; }
    }

    /// <summary>
    /// 统计--》日结统计返回明细Dto--》废弃
    /// </summary>
    public class ConsumeDetail
    {
        /// <summary>
        /// 商品code
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal amount { get; set; }
    }

    /// <summary>
    /// 统计--》日结统计返回办卡明细Dto
    /// </summary>
    public class OpenCardDetail
    {
        /// <summary>
        /// 员工等级
        /// </summary>
        public string level { get; set; }

        /// <summary>
        /// Staff name shown next to its level; rows are grouped by level and name.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Number of cards opened by that staff member; the daily OpenCardNum total is the count
        /// these rows describe.
        /// </summary>
        public int num { get; set; }
    }

    /// <summary>
    /// 日结统计输出层Dto
    /// </summary>
    public class AppDailyStatementStatisticsOutputDto
    {
        /// <summary>
        /// 统计日期
        /// </summary>
        public long StatisticalDate { get; set; }

        /// <summary>
        /// 消费总额
        /// </summary>
        public decimal ConsumeTotalAmount { get; set; }

        /// <summary>
        /// 消费人数
        /// </summary>
        public int ConsumeCount { get; set; }

        /// <summary>
        /// 消费明细
        /// </summary>
        public List<ConsumeAndReturnDetail> ConsumeDetail { get; set; }

        /// <summary>
        /// 消费优惠明细
        /// </summary>
        public PreferentialData ConsumePreferentialDetail { get; set; }

        /// <summary>
        ///  充值金额
        /// </summary>
        public decimal TopUpTotalAmount { get; set; }

        /// <summary>
        /// 充值赠送
        /// </summary>
        public decimal TopUpGiveAmount { get; set; }

        /// <summary>
        /// 充值人数
        /// </summary>
        public int MemberTopUpCount { get; set; }

        /// <summary>
        /// 充值金额明细
        /// </summary>
        public List<ConsumeDetail> TopUpDetail { get; set; }

        /// <summary>
        /// 充次总额
        /// </summary>
        public decimal RechargeCountTotalAmount { get; set; }

        /// <summary>
        /// 充次人数
        /// </summary>
        public int MemberRechargeCount { get; set; }

        /// <summary>
        /// 充次明细
        /// </summary>
        public List<ConsumeDetail> RechargeCountDetail { get; set; }

        /// <summary>
        /// 充次优惠明细
        /// </summary>
        public PreferentialData RechargeCountPreferentialDetail { get; set; }



    }

    /// <summary>
    /// 统计--》优惠数据--》app\pc累加一起
    /// </summary>
    public class PreferentialData
    {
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
    /// 统计--》消费退换货返回明细---》App\pc
    /// </summary>
    public class ConsumeAndReturnDetail
    {
        /// <summary>
        /// 类型Id
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 类型名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 销售额
        /// </summary>
        public decimal sales { get; set; }

        /// <summary>
        /// 退货额
        /// </summary>
        public decimal refund { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal amount { get; set; }
    }

    /// <summary>
    /// 品牌运营报表-日结统计数据接口数据输入Dto APP使用
    /// </summary>
    public class AppReportIndexDailyStatementStatisticsDataInputDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public long BTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long ETime { get; set; }
    }

    /// <summary>
    /// 品牌运营报表-日结统计数据接口数据输出Dto APP使用--N天数据
    /// </summary>
    public class AppReportIndexDailyStatementStatisticsDataOutputDto
    {
        /// <summary>
        /// 日期字符串类型
        /// </summary>
        public string Day { get; set; }

        /// <summary>
        /// 消费总额
        /// </summary>
        public decimal ConsumeTotalAmount { get; set; }
    }
    #endregion


    #region 统计--》五合一统计--》第一期先做前四个(会员统计不增，日结统计不增，业绩统计不增，员工业绩统计不增)

    /// <summary>
    /// 日结统计，会员统计，业绩统计，员工业绩统计--》查询条件
    /// </summary>
    public class DataStatisticsDto
    {
    }

    /// <summary>
    /// 日结统计返回类
    /// </summary>
    public class DailyStatementStatisticsDto
    {
        //办卡+充值
        /// <summary>
        /// 新增会员
        /// </summary>
        public int OpenCardNum { get; set; }

        /// <summary>
        /// 新办会员明细
        /// </summary>
        public List<OpenCardDetail> OpenCardDetail { get; set; }

        /// <summary>
        /// 会员卡收入
        /// </summary>
        public decimal SaleCardAmount { get; set; }

        /// <summary>
        /// 续费金额
        /// </summary>
        public decimal MemberDelayTotalAmount { get; set; }

        /// <summary>
        /// 新办会员明细
        /// </summary>
        public List<ConsumeAndReturnDetail> SaleCardDetail { get; set; }

        /// <summary>
        /// 续费明细
        /// </summary>
        public List<ConsumeAndReturnDetail> MemberDelayDetail { get; set; }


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
        /// 消费明细
        /// </summary>
        public List<ConsumeAndReturnDetail> ConsumeDetail { get; set; }

        /// <summary>
        /// 消费优惠明细
        /// </summary>
        public PreferentialData PreferentialDetail { get; set; }

        /// <summary>
        /// 邮费总额
        /// </summary>
        public decimal PostageTotalAmount { get; set; }

        /// <summary>
        /// 停车笔数统计
        /// </summary>
        public int OilConsumeCount { get; set; }

        /// <summary>
        /// 会员笔数统计
        /// </summary>
        public int OilMemberConsumeNum { get; set; }

        /// <summary>
        /// 散客笔数统计
        /// </summary>
        public int OilSankeConsumeNum { get; set; }

        /// <summary>
        /// 加油停车总额统计
        /// </summary>
        public decimal OilConsumeTotalAmount { get; set; }

        /// <summary>
        /// 停车明细
        /// </summary>
        public List<ConsumeAndReturnDetail> OilConsumeDetail { get; set; }

        /// <summary>
        /// 停车优惠明细
        /// </summary>
        public PreferentialData OilPreferentialDetail { get; set; }


        //充值    
        /// <summary>
        ///  充值金额
        /// </summary>
        public decimal TopUpTotalAmount { get; set; }

        /// <summary>
        /// 充值笔数
        /// </summary>
        public int MemberTopUpCount { get; set; }

        /// <summary>
        /// 充值明细
        /// </summary>
        public List<ConsumeAndReturnDetail> TopUpDetail { get; set; }

        /// <summary>
        /// 充值赠送
        /// </summary>
        public decimal TopUpGiveAmount { get; set; }

        /// <summary>
        /// 提现总额
        /// </summary>
        public decimal WithdrawalCashTotalAmount { get; set; }

        //充次   
        /// <summary>
        /// 充次收入
        /// </summary>
        public decimal RechargeCountTotalAmount { get; set; }

        /// <summary>
        /// 充次笔数
        /// </summary>
        public int MemberRechargeCount { get; set; }

        /// <summary>
        /// 充次明细
        /// </summary>
        public List<ConsumeAndReturnDetail> RechargeCountDetail { get; set; }

        /// <summary>
        /// 充次优惠明细
        /// </summary>
        public PreferentialData RechargeCountPreferentialDetail { get; set; }

        /// <summary>
        /// 充次 余额+积分收入
        /// </summary>
        public decimal RechargeCountYeandJfTotalAmount { get; set; }


        //退货 
        /// <summary>
        /// 退换货总额
        /// </summary>
        public decimal ReturnGoodsTotalAmount { get; set; }

        /// <summary>
        /// 团购核销
        /// </summary>
        public List<GroupBuyVouchersDetail> GroupBuyVouchers { get; set; }

        //综合收入
        /// <summary>
        /// 综合收入
        /// </summary>
        public decimal TotalInCome { get; set; }
    }

    /// <summary>
    /// 会员统计返回类
    /// </summary>
    public class DailyMemberStatisticsDto
    {
        //办卡+充值
        /// <summary>
        /// 新增会员
        /// </summary>
        public int OpenCardNum { get; set; }

        /// <summary>
        /// 新办会员明细
        /// </summary>
        public List<OpenCardDetail> OpenCardDetail { get; set; }

        /// <summary>
        /// 会员卡收入
        /// </summary>
        public decimal SaleCardAmount { get; set; }

        /// <summary>
        /// 新办会员明细
        /// </summary>
        public List<ConsumeDetail> SaleCardDetail { get; set; }
    }

    /// <summary>
    /// 大小年统计
    /// </summary>
    public class DailyMemberDelayStatisticsDto
    {
        /// <summary>
        /// 续费现金金额
        /// </summary>
        public decimal MemberDelayTotalCash { get; set; }

        /// <summary>
        /// 续费刷卡金额
        /// </summary>
        public decimal MemberDelayTotalMoney { get; set; }

        /// <summary>
        /// 续费总金额
        /// </summary>
        public decimal DelayTotalAmount { get; set; }

        /// <summary>
        /// 续费明细
        /// </summary>
        public List<ConsumeDetail> MemberDelayDetail { get; set; }
    }

    /// <summary>
    /// 充值统计返回类
    /// </summary>
    public class DailyTopUpStatisticsDto
    {
        /// <summary>
        ///  充值金额
        /// </summary>
        public decimal TopUpTotalAmount { get; set; }

        /// <summary>
        /// 充值笔数
        /// </summary>
        public int MemberTopUpCount { get; set; }

        /// <summary>
        /// 充值明细
        /// </summary>
        public List<ConsumeDetail> TopUpDetail { get; set; }

        /// <summary>
        /// 充值赠送
        /// </summary>
        public decimal TopUpGiveAmount { get; set; }
    }

    /// <summary>
    /// 充次统计返回类
    /// </summary>
    public class DailyRechargeCountStatisticsDto
    {
        /// <summary>
        /// 充次收入
        /// </summary>
        public decimal RechargeCountTotalAmount { get; set; }

        /// <summary>
        /// 充次笔数
        /// </summary>
        public int MemberRechargeCount { get; set; }

        /// <summary>
        /// 充次明细
        /// </summary>
        public List<ConsumeDetail> RechargeCountDetail { get; set; }

        /// <summary>
        /// 充次优惠明细
        /// </summary>
        public PreferentialData RechargeCountPreferentialDetail { get; set; }

        /// <summary>
        /// 充次 余额+积分收入
        /// </summary>
        public decimal RechargeCountYeandJfTotalAmount { get; set; }
        /// <summary>
        /// 充次 余额+积分明细
        /// </summary>
        public List<ConsumeDetail> RechargeCountYeandJfDetail { get; set; }
    }

    /// <summary>
    /// 消费统计返回类
    /// </summary>
    public class DailyConsumeStatisticsDto
    {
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
        /// 消费优惠明细
        /// </summary>
        public PreferentialData PreferentialDetail { get; set; }

        /// <summary>
        /// 月消费总额
        /// </summary>
        public decimal MonthConsumeTotalAmount { get; set; }
    }

    /// <summary>
    /// 退换货统计返回类
    /// </summary>
    public class DailyConsumeReturnStatisticsDto
    {
        /// <summary>
        /// 退换货笔数
        /// </summary>
        public int ReturnGoodsCount { get; set; }

        /// <summary>
        /// 退换货总额
        /// </summary>
        public decimal ReturnGoodsTotalAmount { get; set; }

        /// <summary>
        /// 退换货明细
        /// </summary>
        public List<ConsumeDetail> ReturnGoodsDetail { get; set; }
    }

    /// <summary>
    /// 综合收入统计统计返回类
    /// </summary>
    public class DailyTotalInComeStatisticsDto
    {
        //综合收入  
        /// <summary>
        /// 综合收入
        /// </summary>
        public decimal TotalInCome { get; set; }

        /// <summary>
        /// 综合收入明细
        /// </summary>
        public List<ConsumeDetail> TotalInComeDetail { get; set; }
    }

    /// <summary>
    /// 业绩统计统计返回类
    /// </summary>
    public class PerformanceStatisticsDto
    {
        /// <summary>
        /// 新办会员数
        /// </summary>
        public int OpenCardNum { get; set; }

        #region 会员卡
        /// <summary>
        ///  1.会员卡业绩：新办卡金额
        /// </summary>
        public decimal SaleCardAmount { get; set; }

        /// <summary>
        /// 续费现金金额
        /// </summary>
        public decimal MemberDelayTotalCash { get; set; }

        /// <summary>
        /// 续费刷卡金额
        /// </summary>
        public decimal MemberDelayTotalMoney { get; set; }

        /// <summary>
        /// 会员卡收入明细
        /// </summary>
        public List<ConsumeDetail> SaleCardDetail { get; set; }

        /// <summary>
        /// 会员卡续费折合包含续卡劵的金额
        /// </summary>
        public decimal MemberDelayTotalAmount { get; set; }

        /// <summary>
        /// 会员卡续费表
        /// </summary>
        public List<ConsumeDetail> MemberDelayDetail { get; set; }
        #endregion


        /// <summary>
        /// 2.消费业绩--总额
        /// </summary>
        public decimal ConsumeTotalAmount { get; set; }

        /// <summary>
        /// 邮费总额
        /// </summary>
        public decimal PostageTotalAmount { get; set; }

        /// <summary>
        /// 消费业绩表
        /// </summary>
        public List<ConsumeDetail> ConsumeDetail { get; set; }

        /// <summary>
        /// 消费优惠明细
        /// </summary>
        public PreferentialData PreferentialDetail { get; set; }

        /// <summary>
        /// 兑换总额
        /// </summary>
        public decimal RedeemTotalPoint { get; set; }


        /// <summary>
        /// 2.1 消费收入
        /// </summary>
        public decimal ConsumeInCome { get; set; }

        /// <summary>
        ///  3.1充值金额
        /// </summary>
        public decimal TopUpTotalAmount { get; set; }

        /// <summary>
        /// 充值业绩表
        /// </summary>
        public List<ConsumeDetail> TopUpDetail { get; set; }

        /// <summary>
        /// 提现总额
        /// </summary>
        public decimal WithdrawalCashTotalAmount { get; set; }

        /// <summary>
        /// 充值赠送
        /// </summary>
        public decimal TopUpGiveAmount { get; set; }

        /// <summary>
        /// 3.2充值收入
        /// </summary>
        public decimal TopUpInCome { get; set; }

        /// <summary>
        /// 4.1充次收入
        /// </summary>
        public decimal RechargeCountTotalAmount { get; set; }

        /// <summary>
        /// 充次业绩表
        /// </summary>
        public List<ConsumeDetail> RechargeCountDetail { get; set; }

        /// <summary>
        /// 优惠明细
        /// </summary>
        public PreferentialData RechargeCountPreferentialDetail { get; set; }

        /// <summary>
        /// 4.2充次收入
        /// </summary>
        public decimal RechargeCountInCome { get; set; }

        /// <summary>
        /// 退换货总额
        /// </summary>
        public decimal ReturnGoodsTotalAmount { get; set; }

        /// <summary>
        /// 退换货明细
        /// </summary>
        public List<ConsumeDetail> ReturnGoodsDetail { get; set; }

        /// <summary>
        /// 退换货-支出金额
        /// </summary>
        public decimal ReturnGoodsOutCome { get; set; }


        /// <summary>
        /// 综合收入
        /// </summary>
        public decimal TotalInCome { get; set; }

        /// <summary>
        /// 综合收入明细
        /// </summary>
        public List<ConsumeDetail> TotalInComeDetail { get; set; }
    }

    /// <summary>
    /// 业绩统计统计返回类-- 此类为PC 日结统计，会员统计，业绩统计基础类
    /// </summary>
    public class PerformanceStatisticsBaseDto
    {
        /// <summary>
        /// 会员开卡数量
        /// </summary>
        public int OpenCardNum { get; set; }

        /// <summary>
        /// 消费金额
        /// </summary>
        public decimal ConsumeTotalAmount { get; set; }

        /// <summary>
        /// 充次金额
        /// </summary>
        public decimal RechargeCountTotalAmount { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal TopUpTotalAmount { get; set; }
    }

    /// <summary>
    /// 业绩统计统计返回类-- 此类为APP 业绩统计基础
    /// </summary>
    public class AppReportPerformanceStatisticsBaseDto: PerformanceStatisticsBaseDto
    {
        /// <summary>
        /// 消费笔数
        /// </summary>
        public int ConsumeCount { get; set; }
    }

    /// <summary>
    /// 交班统计
    /// </summary>
    public class UserShiftTurnoverStatisticsDto : PerformanceStatisticsDto
    {
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        public string MasterName { get; set; }

        /// <summary>
        /// 统计时间
        /// </summary>
        public long StatisticalTime { get; set; }

        /// <summary>
        /// 交班时间
        /// </summary>
        public long TurnOverTime { get; set; }

        /// <summary>
        /// 新办会员明细
        /// </summary>
        public List<OpenCardDetail> OpenCardDetail { get; set; }

        //消费
        /// <summary>
        /// 消费笔数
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

        //充值
        /// <summary>
        /// 充值笔数
        /// </summary>
        public int MemberTopUpCount { get; set; }

        //充次笔数
        /// <summary>
        /// 充次笔数
        /// </summary>
        public int MemberRechargeCount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
    #endregion
}
