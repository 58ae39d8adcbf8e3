/*
 * HTTP POST actions for the advance charge log report and for several shop, goods, gross profit
 * and cashier summaries, plus one action that removes an openid. Most actions first take the
 * ChainWorkContext from the request's "ApiWorkContext" property and answer status 0 with code
 * 009901 when it is null. They then deserialize the "ApiActionParameters" property into a flat
 * string dictionary and build a filter DTO, filling in a default date range when no times are
 * sent. The filter goes to AdvanceChargeService, ShopInfoService, BossAssistantInfoService or
 * DataStatisticsService, each built around the same work context. Results go back in a
 * ToResultJson, some with a 合计 total row computed from the rows returned.
 */
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Statistics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 通用无登录接口
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 预收款充值记录列表
        /// </summary>
        /// <param name="param_style"></param>
        [HttpPost]
        public ToResultJson GetAdvanceChargeLogsRepost([FromBody] string param_style)
        {
            // A cast of null gives null, so a missing context is caught by the check below rather
            // than by the cast.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // Every filter value arrives as a string in this dictionary; numbers and dates are
                // parsed further down.
                var requestApiParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string sTime = string.Empty;
                string eTime = string.Empty, status,
                 ShopID = string.Empty,
                paymentCode = string.Empty,
                billcode = string.Empty,
                reservationBillCode = string.Empty,
                cardCode = string.Empty;


                // TryGetValue sets the out value to null for a missing key, overwriting the
                // string.Empty start values, so IsNullOrEmpty below must cover both null and "".
                requestApiParameters.TryGetValue("sTime", out sTime);
                requestApiParameters.TryGetValue("eTime", out eTime);
                requestApiParameters.TryGetValue("status", out status);
                requestApiParameters.TryGetValue("ShopID", out ShopID);
                requestApiParameters.TryGetValue("paymentCode", out paymentCode);
                requestApiParameters.TryGetValue("billcode", out billcode);
                requestApiParameters.TryGetValue("reservationBillCode", out reservationBillCode);
                requestApiParameters.TryGetValue("cardCode", out cardCode);


                // Default window when no times are sent: with today as day D, start is D-7 at
                // 00:00:00 and end is D at 23:59:59, which is eight calendar days including today.
                DateTime start = DateTime.Now.Date.AddDays(-7).Date;
                // Midnight tomorrow minus one second is today at 23:59:59, so the whole current
                // day is inside the range.
                DateTime end = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                if (!string.IsNullOrEmpty(sTime))
                {
                    // DateTime.Parse throws on text it cannot read; the catch below turns that
                    // into a CustomValidException.
                    start = DateTime.Parse(sTime);
                }
                if (!string.IsNullOrEmpty(eTime))
                {
                    end = DateTime.Parse(eTime);
                }

                AdvanceChargeLogsReportDto reportModel = new AdvanceChargeLogsReportDto();
                reportModel.OptMinTime = start;
                reportModel.OptMaxTime = end;
                reportModel.ShopID = ShopID;
                reportModel.PaymentCode = paymentCode;
                reportModel.BillCode = billcode;
                reportModel.ReservationBillCode = reservationBillCode;
                reportModel.CardCode = cardCode;
                if (!string.IsNullOrEmpty(status))
                {
                    // A status that is not an integer makes Convert.ToInt32 throw, which also ends
                    // in the catch with code 009901.
                    reportModel.Status = Convert.ToInt32(status);
                }
                else
                {
                    // -1 is sent when the request gives no status.
                    reportModel.Status = -1;
                }
                var pageIndex = string.Empty;
                var pageSize = string.Empty;

                requestApiParameters.TryGetValue("page", out pageIndex);
                requestApiParameters.TryGetValue("rows", out pageSize);

                int _index = 0; int _size = 0;
                // A missing or non-numeric page or rows becomes 0 instead of throwing, unlike the
                // int.Parse calls in the boss report actions.
                if (!int.TryParse(pageIndex, out _index)) { _index = 0; }
                if (!int.TryParse(pageSize, out _size)) { _size = 0; }

                int recordCount = 0;
                var service = new AdvanceChargeService(_WorkContext);
                // recordCount is filled by the service through the out parameter and returned next
                // to the page data.
                var data = service.GetAdvanceChargeLogsRepost(_index, _size, reportModel, out recordCount);


                //合计列
                SumAdvanceChargeLogDto sumData = null;
                // Totals are computed only for page 1 and only when the service returned data;
                // every other page gets sumData as null. SumAdvanceChargeLog gets the same
                // reportModel as the list, so its totals use the same filters.
                if (_index == 1 && data != null)
                {
                    sumData = new SumAdvanceChargeLogDto();
                    sumData.sumPaymentAmount = "0.00";
                    sumData.sumRefundAmount = "0.00";
                    sumData.sumSettlementAmount = "0.00";
                    sumData = service.SumAdvanceChargeLog(reportModel);
                }

                // Status 1 with code 000000 marks success; data, recordCount and sumData are sent
                // together in one anonymous object.
                return new ToResultJson(1, "000000", "操作成功", new { recordCount = recordCount, data = data, sumData = sumData });
            }
            catch (Exception e)
            {
                // Any failure inside the try, whether a bad date, a bad status or a service error,
                // becomes CustomValidException with code 009901.
                throw new CustomValidException("提交的数据格式不正确", e.InnerException, "009901");
            }
        }

        /// <summary>
        /// 预收款充值记录列表导出excel
        /// </summary>
        /// <param name="param_style"></param>
        [HttpPost]
        public ToResultJson ExportAdvanceChargeLogsRepost([FromBody] string param_style)
        {
            // The export reads the same filter keys and uses the same defaults as
            // GetAdvanceChargeLogsRepost, so both build the same reportModel for the same request.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var requestApiParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string sTime = string.Empty;
                string eTime = string.Empty, status,
                 ShopID = string.Empty,
                paymentCode = string.Empty,
                billcode = string.Empty,
                reservationBillCode = string.Empty,
                cardCode = string.Empty;


                requestApiParameters.TryGetValue("sTime", out sTime);
                requestApiParameters.TryGetValue("eTime", out eTime);
                requestApiParameters.TryGetValue("status", out status);
                requestApiParameters.TryGetValue("ShopID", out ShopID);
                requestApiParameters.TryGetValue("paymentCode", out paymentCode);
                requestApiParameters.TryGetValue("billcode", out billcode);
                requestApiParameters.TryGetValue("reservationBillCode", out reservationBillCode);
                requestApiParameters.TryGetValue("cardCode", out cardCode);


                // Same default window: D-7 at midnight through the end of today.
                DateTime start = DateTime.Now.Date.AddDays(-7).Date;
                DateTime end = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                if (!string.IsNullOrEmpty(sTime))
                {
                    start = DateTime.Parse(sTime);
                }
                if (!string.IsNullOrEmpty(eTime))
                {
                    end = DateTime.Parse(eTime);
                }

                AdvanceChargeLogsReportDto reportModel = new AdvanceChargeLogsReportDto();
                reportModel.OptMinTime = start;
                reportModel.OptMaxTime = end;
                reportModel.ShopID = ShopID;
                reportModel.PaymentCode = paymentCode;
                reportModel.BillCode = billcode;
                reportModel.ReservationBillCode = reservationBillCode;
                reportModel.CardCode = cardCode;
                if (!string.IsNullOrEmpty(status))
                {
                    reportModel.Status = Convert.ToInt32(status);
                }
                else
                {
                    reportModel.Status = -1;
                }

                // No page or rows are read here. The only extra input is a label built from the
                // range; for example a range from the 1st to the 15th of a month becomes
                // 时间范围：…年…月01日 - …年…月15日.
                string liststr = "";
                liststr = "时间范围：" + reportModel.OptMinTime.ToString("yyyy年MM月dd日") + " - " + reportModel.OptMaxTime.ToString("yyyy年MM月dd日");


                // The service result is returned unchanged as this action's response.
                return (new AdvanceChargeService(_WorkContext).ExportAdvanceChargeLogsRepost_Plan(reportModel, liststr));

            }
            catch (Exception e)
            {
                throw new CustomValidException("提交的数据格式不正确", e.InnerException, "009901");
            }

        }


        /// <summary>
        /// 预收款充值记录列表
        /// </summary>
        /// <param name="param_style"></param>
        [HttpPost]
        public ToResultJson GetAdvanceChargeLogsLists([FromBody] string param_style)
        {
            // Lists the charge logs of one bill and reports whether that bill's member exists.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var requestApiParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string BillCode = string.Empty;
                // BillCode is case sensitive here; the report actions above read the lowercase
                // billcode key.
                requestApiParameters.TryGetValue("BillCode", out BillCode);


                // A null or empty BillCode ends the call with code 360014 before any service is
                // created.
                if (string.IsNullOrEmpty(BillCode))
                {
                    return new ToResultJson(0, "360014", "单号不能为空");
                }




                var service = new AdvanceChargeService(_WorkContext);
                // Both service calls use the same bill code and the same service instance.
                var data = service.GetAdvanceChargeLogsLists(BillCode.ToString());

                //判断会员是否存在
                var IsExistMember = service.CheckIsExsitMember(BillCode.ToString());

                return new ToResultJson(1, "000000", "操作成功", new { list = data, IsExistMember = IsExistMember });
            }
            catch (Exception e)
            {
                throw new CustomValidException("提交的数据格式不正确", e.InnerException, "009901");
            }



        }

        [HttpPost]
        public ToResultJson GetBossShopList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            int isBoss = 0;
            // isBoss is 1 only when the context's ShopID equals its MShopID; the shop list itself
            // comes from BaseList in either case.
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                isBoss = 1;
            }
            var data = new { data = new ShopInfoService(_WorkContext).BaseList(), isBoss = isBoss };
            return new ToResultJson(1, "000000", "", data);
        }

        [HttpPost]
        public ToResultJson GetShopIDList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Unlike the advance charge actions, this action has no try/catch, so parse errors
            // leave it as they are thrown.
            var requestApiParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string shopId = string.Empty;
            requestApiParameters.TryGetValue("ShopID", out shopId);

            var sum = string.Empty;
            requestApiParameters.TryGetValue("Sum", out sum);


            var pageIndex = string.Empty;
            var pageSize = string.Empty;
            requestApiParameters.TryGetValue("page", out pageIndex);

            requestApiParameters.TryGetValue("rows", out pageSize);
            var GoodsName = string.Empty;
            requestApiParameters.TryGetValue("GoodsName", out GoodsName);
            var Time = string.Empty;
            requestApiParameters.TryGetValue("Time", out Time);
            // Default window of seven days including today: D-6 at 00:00:00 through D at 23:59:59.
            // The switch below sets it again in every branch.
            DateTime start = DateTime.Now.Date.AddDays(-6).Date;
            DateTime end = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

            var SortId = string.Empty;
            requestApiParameters.TryGetValue("SortId", out SortId);
            // Time "1" gives D-29 to end of today (30 days), "2" gives the same calendar day three
            // months back to end of today, and any other value, including a missing key, gives the
            // seven-day window.
            switch (Time)
            {
                case "1"://30天
                    start = DateTime.Now.Date.AddDays(-29).Date;
                    end = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                    break;
                case "2"://近3个月
                    start = DateTime.Now.Date.AddMonths(-3).Date;
                    end = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                    break;
                default://近7天
                    start = DateTime.Now.Date.AddDays(-6).Date;
                    end = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                    break;
            }

            GoodsHotSaleDataAnalysisDto model = new GoodsHotSaleDataAnalysisDto();
            model.ShopID = shopId;
            model.StartTime = start;
            model.EndTime = end;
            model.GoodsName = GoodsName;
            model.SortId = SortId;
            int recordCount = 0;
            // page and rows go through int.Parse, so both must be present and hold integers for
            // this call to succeed.
            var data2 = new BossAssistantInfoService(_WorkContext).GetshopMoneyList(_WorkContext, model, int.Parse(pageIndex), int.Parse(pageSize), out recordCount);
            // With Sum "1", a row whose GoodsCode is 合计 is appended; its totals cover only the
            // rows of this page, not the whole range.
            if (sum == "1")
            {
                GoodsHotSaleDataAnalysisDto g = new GoodsHotSaleDataAnalysisDto();
                g.GoodsCode = "合计";
                g.SalesNum = data2.Sum(p => p.SalesNum).ToString().ToDecimal();
                // ToString("f2") cuts the total to two decimals before converting back, so 12.341
                // becomes 12.34.
                g.ConsumeAmount = data2.Sum(p => p.ConsumeAmount).ToString("f2").ToDecimal();
                data2.Add(g);
            }
            // The three income figures below ignore the Time filter, SortId and paging; they
            // depend only on shopId and the current date.
            var start2 = DateTime.Now.Date;
            var end2 = start2.AddDays(1).AddSeconds(-1);

            var toDayShop = new DataStatisticsService(_WorkContext).GetDailyStatementStatisticsByDateOtherShop(start2, end2, shopId, "", 1);
            // Seven-day income uses the same D-6 to end-of-today window as the default filter.
            start2 = DateTime.Now.Date.AddDays(-6).Date;
            end2 = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
            var sevenDayShop = new DataStatisticsService(_WorkContext).GetDailyStatementStatisticsByDateOtherShop(start2, end2, shopId, "", 1);
            // Month income spans the bounds given by GetFirstDayOfThisMonth and
            // GetLastDayOfThisMonth for the current date.
            start2 = DateTime.Now.Date.GetFirstDayOfThisMonth();
            end2 = DateTime.Now.Date.GetLastDayOfThisMonth();
            var monthShop = new DataStatisticsService(_WorkContext).GetDailyStatementStatisticsByDateOtherShop(start2, end2, shopId, "", 1);
            // TotalInCome values are sent as strings.
            var pagedResult = new
            {
                RecordCount = recordCount,//记录行数
                list = data2,//记录集合
                CurrentDayIncome = toDayShop.TotalInCome.ToString(),//本日收入
                SevenDayIncome = sevenDayShop.TotalInCome.ToString(),//7日收入
                CurrentMonthIncome = monthShop.TotalInCome.ToString(),//本月收入

            };

            return new ToResultJson(1, "000000", "", pagedResult);
        }



        [HttpPost]
        public ToResultJson GetGoodsConsumePagedData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var requestApiParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            var shopId = string.Empty;
            requestApiParameters.TryGetValue("ShopID", out shopId);



            var pageIndex = string.Empty;
            var pageSize = string.Empty;
            requestApiParameters.TryGetValue("page", out pageIndex);

            requestApiParameters.TryGetValue("rows", out pageSize);
            var GoodsName = string.Empty;
            requestApiParameters.TryGetValue("GoodsName", out GoodsName);
            string sTime, eTime, SortId;
            requestApiParameters.TryGetValue("sTime", out sTime);
            requestApiParameters.TryGetValue("eTime", out eTime);
            requestApiParameters.TryGetValue("SortId", out SortId);
            // Default window here is today only, from 00:00:00 to 23:59:59; sTime and eTime
            // replace either end separately.
            DateTime start = DateTime.Now.Date;
            DateTime end = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

            if (!string.IsNullOrEmpty(sTime))
            {
                start = DateTime.Parse(sTime);
            }
            if (!string.IsNullOrEmpty(eTime))
            {
                end = DateTime.Parse(eTime);
            }
            GoodsHotSaleDataAnalysisDto model = new GoodsHotSaleDataAnalysisDto();
            model.ShopID = shopId;
            model.StartTime = start;
            model.EndTime = end;
            model.GoodsName = GoodsName;
            model.SortId = SortId;
            int recordCount = 0;
            // Same service call as GetShopIDList, but with no total row and no income figures;
            // page and rows must again parse as integers.
            var data2 = new BossAssistantInfoService(_WorkContext).GetshopMoneyList(_WorkContext, model, int.Parse(pageIndex), int.Parse(pageSize), out recordCount);
            var pagedResult = new
            {
                RecordCount = recordCount,//记录行数
                list = data2,//记录集合
            };

            return new ToResultJson(1, "000000", "操作成功", pagedResult);

        }


        [HttpPost]
        public ToResultJson GetConsumeAnalysisDataPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var requestApiParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            // This action and the two after it read the lowercase shopId key, while the actions
            // above read ShopID; the dictionary is case sensitive, so clients must send the
            // matching spelling.
            string pageIndex, pageSize, sTime, eTime, goodsClassId;
            string shopId = "";
            requestApiParameters.TryGetValue("page", out pageIndex);
            requestApiParameters.TryGetValue("rows", out pageSize);
            requestApiParameters.TryGetValue("sTime", out sTime);
            requestApiParameters.TryGetValue("eTime", out eTime);
            requestApiParameters.TryGetValue("goodsClassId", out goodsClassId);
            requestApiParameters.TryGetValue("shopId", out shopId);
            //排序条件
            string SortId;
            requestApiParameters.TryGetValue("SortId", out SortId);

            // Default window of seven days including today, replaced end by end by sTime and
            // eTime.
            DateTime start = DateTime.Now.Date.AddDays(-6).Date;
            DateTime end = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

            if (!string.IsNullOrEmpty(sTime))
            {
                start = DateTime.Parse(sTime);
            }
            if (!string.IsNullOrEmpty(eTime))
            {
                end = DateTime.Parse(eTime);
            }
            GoodsAnalysisInputDto goodsAnalysisInputDto = new GoodsAnalysisInputDto();
            goodsAnalysisInputDto.StartTime = start;
            goodsAnalysisInputDto.EndTime = end;
            goodsAnalysisInputDto.ShopId = shopId;
            goodsAnalysisInputDto.GoodsClassId = goodsClassId;
            goodsAnalysisInputDto.SortId = SortId;
            int recordCount = 0;
            var data2 = new BossAssistantInfoService(_WorkContext).GetConsumeAnalysisDataPage(int.Parse(pageIndex), int.Parse(pageSize), goodsAnalysisInputDto, out recordCount);
            //合计
            GoodsTypeAnalysDataDto ta = new GoodsTypeAnalysDataDto();
            ta.ClassName = "合计";
            ta.TotalMoney = data2.Sum(p => p.TotalMoney).ToString("f2").ToDecimal();
            ta.Number = data2.Sum(p => p.Number).ToString().ToDecimal();
            data2.Add(ta);
            // The payload is itself a ToResultJson with status 1, so RecordCount and list sit one
            // level deeper in the response than in the actions above.
            var pagedResult = new ToResultJson()
            {
                status = 1,
                data = new
                {
                    RecordCount = recordCount,//记录行数
                    list = data2,//记录集合
                }
            };

            return new ToResultJson(1, "000000", "", pagedResult);
        }

        [HttpPost]
        public ToResultJson GetGrossProfitSummaryDataPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var requestApiParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string pageIndex, pageSize, sTime, eTime;
            string shopId = "";
            requestApiParameters.TryGetValue("page", out pageIndex);
            requestApiParameters.TryGetValue("rows", out pageSize);
            requestApiParameters.TryGetValue("sTime", out sTime);
            requestApiParameters.TryGetValue("eTime", out eTime);
            requestApiParameters.TryGetValue("shopId", out shopId);
            //排序条件
            string SortId;
            requestApiParameters.TryGetValue("SortId", out SortId);

            DateTime start = DateTime.Now.Date.AddDays(-6).Date;
            DateTime end = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

            if (!string.IsNullOrEmpty(sTime))
            {
                start = DateTime.Parse(sTime);
            }
            if (!string.IsNullOrEmpty(eTime))
            {
                end = DateTime.Parse(eTime);
            }
            GoodsAnalysisInputDto goodsAnalysisInputDto = new GoodsAnalysisInputDto();
            goodsAnalysisInputDto.StartTime = start;
            goodsAnalysisInputDto.EndTime = end;
            goodsAnalysisInputDto.ShopId = shopId;
            goodsAnalysisInputDto.SortId = SortId;
            // The service gets no page or rows, and RecordCount is the length of the list it
            // returned.
            var data2 = new BossAssistantInfoService(_WorkContext).GetGrossProfitSummaryList(goodsAnalysisInputDto);
            // Same nested ToResultJson shape as GetConsumeAnalysisDataPage.
            var pagedResult = new ToResultJson()
            {
                status = 1,
                data = new
                {
                    RecordCount = data2.Count,//记录行数
                    list = data2,//记录集合
                }
            };

            return new ToResultJson(1, "000000", "", pagedResult);
        }

        [HttpPost]
        public ToResultJson GetCashierReconciliationDataPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var requestApiParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string pageIndex, pageSize, sTime, eTime;
            string shopId;
            requestApiParameters.TryGetValue("page", out pageIndex);
            requestApiParameters.TryGetValue("rows", out pageSize);
            requestApiParameters.TryGetValue("sTime", out sTime);
            requestApiParameters.TryGetValue("eTime", out eTime);
            requestApiParameters.TryGetValue("shopId", out shopId);
            //排序条件
            string SortId;
            requestApiParameters.TryGetValue("SortId", out SortId);

            DateTime start = DateTime.Now.Date.AddDays(-6).Date;
            DateTime end = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

            if (!string.IsNullOrEmpty(sTime))
            {
                start = DateTime.Parse(sTime);
            }
            if (!string.IsNullOrEmpty(eTime))
            {
                end = DateTime.Parse(eTime);
            }
            GoodsAnalysisInputDto goodsAnalysisInputDto = new GoodsAnalysisInputDto();
            goodsAnalysisInputDto.StartTime = start;
            goodsAnalysisInputDto.EndTime = end;
            goodsAnalysisInputDto.ShopId = shopId;
            goodsAnalysisInputDto.SortId = SortId;
            int recordCount = 0;
            // The service gets no paging, and the count is taken from the returned list itself.
            var data2 = new BossAssistantInfoService(_WorkContext).GetCashierReconciliationDataList(goodsAnalysisInputDto);
            recordCount = data2.Count();
            //合计行
            var summaryDto = new CashierReconciliation();
            // Each string amount is parsed, rounded to two places, then summed and formatted with
            // "#0.00"; for example "1.234" and "2.5" give 1.23 + 2.5 = "3.73". A null or
            // non-numeric amount makes double.Parse throw.
            summaryDto.sumDiscountPrice = data2.Sum(p => Math.Round(double.Parse(p.sumDiscountPrice), 2)).ToString("#0.00");
            summaryDto.sumStoredValue = data2.Sum(p => Math.Round(double.Parse(p.sumStoredValue), 2)).ToString("#0.00");
            summaryDto.sumRefundAmount = data2.Sum(p => Math.Round(double.Parse(p.sumRefundAmount), 2)).ToString("#0.00");
            // The summary is sent as sumData next to the list, inside the same nested ToResultJson
            // shape as the two actions above.
            var pagedResult = new ToResultJson()
            {
                status = 1,
                data = new
                {
                    RecordCount = recordCount,//记录行数
                    list = data2,//记录集合
                    sumData = summaryDto,//合计行
                }
            };

            return new ToResultJson(1, "000000", "", pagedResult);
        }

        [HttpPost]
        public ToResultJson RemoveOpenID([FromBody] string param_style)
        {
            // Reads no ApiWorkContext and goes straight from the request parameters to
            // BossAssistantService.
            var requestApiParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string openID;

            requestApiParameters.TryGetValue("openid", out openID);

            string LoginType;
            requestApiParameters.TryGetValue("loginType", out LoginType);


            // A missing, empty or whitespace loginType becomes "0", so int.Parse below gets a
            // number unless the client sends non-numeric text.
            if (String.IsNullOrWhiteSpace(LoginType))
            {
                LoginType = "0";
            }
            // The service's ToResultJson is returned unchanged.
            return new BossAssistantService().RemoveOpenID(openID, int.Parse(LoginType));
        }

    }
}
