/*
 * Builds end-of-day settlement summaries for the current work context from stored daily statistics
 * rows. GetTodayStatementStatisticsData reads the single row for the current operator.
 * GetAppDailyStatementStatisticsData adds up the rows of every operator in the shop for today's
 * date. Both decode payment breakdowns stored as JSON fragments through ConvertConsumeDetail,
 * which names each payment code from a dictionary that GetPaymentsDic builds once per call. Both
 * also add up preferential amounts from JSON objects stored on each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Luck.Garvetra.Domain.Repository;
using Omu.ValueInjecter;
using Luck.Server.Application;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain;
using Newtonsoft.Json;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;

namespace Luck.Garvetra.Application
{
    public class DailyStatementStatisticsService : ServiceBase
    {
        private readonly IDailyStatementStatisticsRepository _DailyStatementStatisticsRepository;

        private GarvetraDapperHelper _GarvetraDapperHelper;

        public DailyStatementStatisticsService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            this._DailyStatementStatisticsRepository = new DailyStatementStatisticsRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 获取当天日结统计数据
        /// </summary>
        /// <returns></returns>
        public DailyStatementStatisticsOutDto GetTodayStatementStatisticsData()
        {
            // Rows are matched on this value, so StatisticalDate must hold the same ToShortValue
            // form of the server's local date.
            long date = DateTime.Now.ToShortValue();
            // Matching on operator as well as company and shop limits the result to one cashier's
            // day. When no row exists the method returns null rather than an empty DTO.
            DailyStatementStatistics data = this._DailyStatementStatisticsRepository.Single(p => p.CompID == _WorkContext.CompID
            && p.ShopID == _WorkContext.ShopID && p.OperatorUid == _WorkContext.User.UID
                && p.StatisticalDate == date);
            DailyStatementStatisticsOutDto result = null;
            if (data != null)
            {
                result = new DailyStatementStatisticsOutDto();
                // InjectFrom first copies same-named properties. The lines below then set the
                // fields that have to be combined or decoded.
                result.InjectFrom(data);
                result.ConsumeTotalAmount = data.SankeConsumeTotalAmount + data.MemberConsumeTotalAmount;

                Dictionary<string, string> paywaysDic = this.GetPaymentsDic();
                // Member and Sanke detail strings are joined with '|' so that ConvertConsumeDetail
                // groups both into one entry per payment code. For example, member cash 30 and
                // Sanke cash 20 become one cash entry of 50. An empty side leaves a leading or
                // trailing '|', which the split drops.
                result.ConsumeDetail = this.ConvertConsumeDetail(string.Format("{0}|{1}", (string.IsNullOrEmpty(data.MemberConsumeDetail) ? "" : data.MemberConsumeDetail), (string.IsNullOrEmpty(data.SankeConsumeDetail) ? "" : data.SankeConsumeDetail)), paywaysDic);
                PreferentialData memberPreferentialDetail = JsonConvert.DeserializeObject<PreferentialData>(data.MemberPreferentialDetail);
                PreferentialData sankePreferentialDetail = JsonConvert.DeserializeObject<PreferentialData>(data.SankePreferentialDetail);
                // A null result is replaced with a zeroed PreferentialData, so the sums below
                // count a missing side as 0.
                if (memberPreferentialDetail == null)
                {
                    memberPreferentialDetail = new PreferentialData();
                }
                if (sankePreferentialDetail == null)
                {
                    sankePreferentialDetail = new PreferentialData();
                }
                result.PreferentialDetail = new PreferentialData
                {
                    ActivityAmount = memberPreferentialDetail.ActivityAmount + sankePreferentialDetail.ActivityAmount,
                    CouponAmount = memberPreferentialDetail.CouponAmount + sankePreferentialDetail.CouponAmount,
                    ZeroAmount = memberPreferentialDetail.ZeroAmount + sankePreferentialDetail.ZeroAmount,
                    SingleAmount = memberPreferentialDetail.SingleAmount + sankePreferentialDetail.SingleAmount
                };
                // Each of these lists is null, not empty, when the stored string is null or empty.
                result.TopUpDetail = this.ConvertConsumeDetail(data.TopUpDetail, paywaysDic);
                result.RechargeCountDetail = this.ConvertConsumeDetail(data.RechargeCountDetail, paywaysDic);
                result.ReturnGoodsDetail = this.ConvertConsumeDetail(data.ReturnGoodsDetail, paywaysDic);
                result.TotalInComeDetail = this.ConvertConsumeDetail(data.TotalInComeDetail, paywaysDic);
                result.RechargeCountPreferentialDetail = JsonConvert.DeserializeObject<PreferentialData>(data.RechargeCountPreferentialDetail);
                if (result.RechargeCountPreferentialDetail == null)
                {
                    result.RechargeCountPreferentialDetail = new PreferentialData();
                }
            }
            return result;
        }
        
        /// <summary>
        /// 获取app日结统计数据
        /// </summary>
        /// <returns></returns>
        public AppDailyStatementStatisticsOutputDto GetAppDailyStatementStatisticsData()
        {
            // This matches the rows of every operator in the shop on today's date. With no rows it
            // returns a default DTO rather than null.
            var today = DateTime.Now.ToShortValue();

            var resultData = new AppDailyStatementStatisticsOutputDto();

            var data = this._DailyStatementStatisticsRepository.Get(p => p.CompID == this._WorkContext.CompID && p.ShopID == this._WorkContext.ShopID
                && p.StatisticalDate == today);

            if (data.Any())
            {
                // ConsumeTotalAmount starts at 0 and is set further down, once the coupon and
                // return amounts are known.
                resultData = new AppDailyStatementStatisticsOutputDto()
                {
                    StatisticalDate = today,

                    ConsumeTotalAmount = 0,

                    //订单数量
                    ConsumeCount = data.Sum(p => p.SankeConsumeCount) + data.Sum(p => p.MemberConsumeCount),

                    TopUpTotalAmount = data.Sum(p => p.TopUpTotalAmount),

                    TopUpGiveAmount = data.Sum(p => p.TopUpGiveAmount),

                    MemberTopUpCount = data.Sum(p => p.MemberTopUpCount),

                    RechargeCountTotalAmount = data.Sum(p => p.RechargeCountTotalAmount),

                    MemberRechargeCount = data.Sum(p => p.MemberRechargeCount)
                };
                
                // Each row's preferential field holds one JSON object. Joining them with commas
                // lets the bracket-wrapped string below parse as a single list.
                var consumeDetailStr = data.Select(p => p.SankePreferentialDetail).Where(s => !string.IsNullOrEmpty(s)).Join(",");
                var memberConsumeDetailStr = data.Select(p => p.MemberPreferentialDetail).Where(s => !string.IsNullOrEmpty(s)).Join(",");

                // Rows whose preferential field is empty are skipped, so no gap is left between
                // commas in this array.
                var consumePreferentialDetail = JsonConvert.DeserializeObject<List<PreferentialData>>($"[{new[] { consumeDetailStr, memberConsumeDetailStr }.Where(s => !string.IsNullOrEmpty(s)).Join(",")}]");

                // When every field is empty the string is "[]", the list is empty and each sum is
                // 0.
                var preferential = new PreferentialData
                {
                    ActivityAmount = consumePreferentialDetail.Sum(p => p.ActivityAmount),

                    CouponAmount = consumePreferentialDetail.Sum(p => p.CouponAmount),

                    ZeroAmount = consumePreferentialDetail.Sum(p => p.ZeroAmount),

                    SingleAmount = consumePreferentialDetail.Sum(p => p.SingleAmount)
                };

                resultData.ConsumePreferentialDetail = preferential;

                var paywaysDic = this.GetPaymentsDic();

                // ConvertConsumeDetail splits on '|', so each row's string is joined with that
                // separator. The same code from different operators then merges into one entry.
                var sankeConsumeDetail = data.Select(p => p.SankeConsumeDetail).ToList().ListToString("|");
                var sankeConsume = this.ConvertConsumeDetail(sankeConsumeDetail, paywaysDic);

                var memberConsumeDetail = data.Select(p => p.MemberConsumeDetail).ToList().ListToString("|");
                var memberConsume = this.ConvertConsumeDetail(memberConsumeDetail, paywaysDic);

                var returnGoodsDetail = data.Select(p => p.ReturnGoodsDetail).ToList().ListToString("|");
                var returnGoods = this.ConvertConsumeDetail(returnGoodsDetail, paywaysDic);

                var details = new List<ConsumeDetail>();
                // ConvertConsumeDetail returns null for empty input, hence these guards. Returns
                // fall back to an empty list so that the union and refund sums below can run.
                if (sankeConsume != null)
                {
                    details.AddRange(sankeConsume);
                }
                if (memberConsume != null)
                {
                    details.AddRange(memberConsume);
                }
                if (returnGoods == null)
                {
                    returnGoods = new List<ConsumeDetail>();
                }
                // Codes come from both sales and returns, so a payment type with only refunds
                // still gets an entry, with sales 0. Sanke and member lists may each hold the same
                // code, and the Where/Sum merges them: Sanke cash 100, member cash 50 and cash
                // returns 20 give sales 150 and refund 20.
                var detailsCode = details.Select(p => p.code).Union(returnGoods.Select(p => p.code)).Distinct();

                if (detailsCode.Any())
                {
                    var result_detail = new List<ConsumeAndReturnDetail>();

                    foreach (var item in detailsCode)
                    {
                        var temp = new ConsumeAndReturnDetail()
                        {
                            code = item,
                            name = paywaysDic.Keys.Contains(item) ? paywaysDic[item] : "",
                            sales = details.Where(p => p.code == item).Sum(p => p.amount),
                            refund = returnGoods.Where(p => p.code == item).Sum(p => p.amount),
                        };

                        result_detail.Add(temp);
                    }

                    // Left unset when no code appears on any side.
                    resultData.ConsumeDetail = result_detail;
                }

                // Coupon amounts are added back and returns subtracted: Sanke 300, member 200,
                // coupons 10 and returns 50 give 460. This reads ConsumePreferentialDetail, so it
                // must run after that field is assigned.
                resultData.ConsumeTotalAmount =
                    data.Sum(p => p.SankeConsumeTotalAmount) +
                    data.Sum(p => p.MemberConsumeTotalAmount) +
                    resultData.ConsumePreferentialDetail.CouponAmount -
                    data.Sum(p => p.ReturnGoodsTotalAmount);


                // Same bracket-wrapping as above; rows with an empty recharge-count preferential
                // field are skipped.
                var rechargeCountPreferentialDetailStr = data.Select(p => p.RechargeCountPreferentialDetail).Where(s => !string.IsNullOrEmpty(s)).ToList().ListToString(",");

                // An empty join yields "[]", so each sum below falls back to 0.
                var rechargeCountPreferentialDetail = JsonConvert.DeserializeObject<List<PreferentialData>>($"[{rechargeCountPreferentialDetailStr}]");

                var rechargeCountPreferential = new PreferentialData
                {
                    ActivityAmount = rechargeCountPreferentialDetail.Sum(p => p.ActivityAmount),

                    CouponAmount = rechargeCountPreferentialDetail.Sum(p => p.CouponAmount),

                    ZeroAmount = rechargeCountPreferentialDetail.Sum(p => p.ZeroAmount),

                    SingleAmount = rechargeCountPreferentialDetail.Sum(p => p.SingleAmount)
                };

                resultData.RechargeCountPreferentialDetail = rechargeCountPreferential;



                // Top-up and recharge-count details are merged across operators the same way as
                // consumption, but they are kept as separate lists with no refund column.
                var topUpDetail = data.Select(p => p.TopUpDetail).ToList().ListToString("|");
                resultData.TopUpDetail = this.ConvertConsumeDetail(topUpDetail, paywaysDic);

                var rechargeCountDetail = data.Select(p => p.RechargeCountDetail).ToList().ListToString("|");
                resultData.RechargeCountDetail = this.ConvertConsumeDetail(rechargeCountDetail, paywaysDic);
            }

            return resultData;
        }

        /// <summary>
        /// Turns '|'-separated JSON object fragments into one entry per payment code, summing
        /// amounts and taking the name from payments, or "" when the code is absent. For example,
        /// two fragments with code A and amounts 10 and 5 yield one entry A with amount 15. Null or
        /// empty input returns null, while input made only of separators returns an empty list.
        /// </summary>
        private List<ConsumeDetail> ConvertConsumeDetail(string detailStr, Dictionary<string, string> payments)
        {
            List<ConsumeDetail> details = null;
            if (!string.IsNullOrEmpty(detailStr))
            {
                detailStr = detailStr.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Join(",");

                details = JsonConvert.DeserializeObject<List<ConsumeDetail>>($"[{detailStr}]")
                    .GroupBy(p => new { p.code })
                    .Select(p => new ConsumeDetail
                    {
                        code = p.Key.code,
                        name = payments.Keys.Contains(p.Key.code) ? payments[p.Key.code] : "",
                        amount = p.Sum(m => m.amount)
                    }).ToList();
            }

            return details;
        }

        /// <summary>
        /// Maps payment codes to display names from AllPaymentList(true). ToDictionary throws if
        /// two payments share a code. Each public method builds this once and passes it to every
        /// ConvertConsumeDetail call.
        /// </summary>
        private Dictionary<string, string> GetPaymentsDic()
        {
            var customPaymentTypeService = new CustomPaymentTypeService(_WorkContext);
            var paywaysAll = customPaymentTypeService.AllPaymentList(true);

            return paywaysAll.ToDictionary(p => p.PaymentCode, p => p.PaymentName);
        }
    }
}
