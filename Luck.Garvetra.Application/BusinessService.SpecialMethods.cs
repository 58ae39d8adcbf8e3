/*
 * Holds business rules that run around member spending and top-ups: deciding which marketing tags
 * a member newly qualifies for, building a count-card summary for an order line, granting lottery
 * draws from qualifying games, and enforcing a per-day payment ceiling. Every lookup is filtered
 * by company ID, taken either from the card or from _WorkContext. Tag matching only appends new
 * link entities to a list the caller owns. One draw-grant variant writes straight through the
 * repository, while the SQL variant mostly appends statement text to a caller-owned list. The
 * limit check returns a ToResultJson with status 1 to allow or 0 to refuse.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using System;
using System.Linq;
using System.Runtime.Remoting;
using System.Web;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using System.Collections.Generic;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 业务特殊
    /// </summary>
    public partial class BusinessService : ServiceBase
    {
        #region 业务特殊方法
        /// <summary>
        /// Adds a MemberTag link for each non-deleted company tag that the member does not yet hold
        /// and now meets. Nothing is saved here, and memTagList is only added to, never cleared.
        /// The rules are OR-ed, so any single enabled rule that passes is enough. For example, a
        /// tag with the cumulative-amount rule enabled at 1000 is added when TotalBuy is 1200, even
        /// if its single-amount rule fails.
        /// </summary>
        public void AutoSetMemberTag(MemCard model, MemberAccount memAccount, bool isConsume, decimal consumeMoney, ref List<MemberTag> memTagList) {
            var tagList = _MarketingMemTagRepository.Get(p => p.CompID == model.CompID && p.IsDelete == (int)EnumGarvetra.BaseInfoState.NoDeleted);
            // Existing links are loaded once, so the check below can skip tags the member already
            // holds instead of adding a second link.
            var currMemTagList = _MemberTagRepository.Get(p => p.CompID == model.CompID && p.MemID == model.Id);
            foreach (var memTag in tagList)
            {
                if (!currMemTagList.Where(p => p.MemTagID == memTag.Id).Any())
                {
                    bool isSetTag = false;
                    if (memAccount.TotalBuy >= memTag.CumulativeAmount && memTag.IsCumulativeAmount == (int)EnumGarvetra.IFEnableState.Y)
                    {
                        isSetTag = true;
                    }
                    // The single-purchase rule applies only when the call comes from a
                    // consumption, and it treats consumeMoney as that one purchase.
                    if (isConsume && consumeMoney >= memTag.SingleAmount && memTag.IsSingleAmount == (int)EnumGarvetra.IFEnableState.Y)
                    {
                        isSetTag = true;
                    }
                    if (memAccount.TotalPay >= memTag.CumulativeRecharge && memTag.IsCumulativeRecharge == (int)EnumGarvetra.IFEnableState.Y)
                    {
                        isSetTag = true;
                    }
                    // The order-count rule is also consumption-only. It runs one order-log query
                    // for each tag that has the rule enabled.
                    if (memTag.IsCumulativeNumber == (int)EnumGarvetra.IFEnableState.Y && isConsume)
                    {
                        List<int> orderTypes = new List<int> { 3, 5, 6, 8 };
                        List<int> orderStatus = new List<int> { 1, 2, 3, 4, 8 };
                        // Counts this member's non-revoked orders with IsResting set to Y, leaving
                        // out the order types in orderTypes and keeping only the statuses in
                        // orderStatus. The tag qualifies once that count reaches CumulativeNumber.
                        var customerOrderCount = _OrderLogRepository.Filter(p => p.CompID == model.CompID && p.MemID == model.Id && p.IsResting == (int)(EnumGarvetra.IFEnableState.Y) && p.RevokeState == (int)EnumGarvetra.RevokeStateType.Normal && !orderTypes.Contains(p.OrderType) && orderStatus.Contains((int)p.Status)).Count();
                        if (customerOrderCount >= memTag.CumulativeNumber)
                        {
                            isSetTag = true;
                        }
                    }
                    if (isSetTag)
                    {
                        var memberTagMemTagLinkEntity = new MemberTag()
                        {
                            Id = Luck.Garvetra.Core.IdWorker.Current.nextId(),
                            MemID = model.Id,
                            MemTagID = memTag.Id,
                            CompID = model.CompID,
                            CreateTime = DateTime.Now.ToLongValue(),
                            ActionType = (int)EnumGarvetra.ActionType.Auto
                        };
                        memTagList.Add(memberTagMemTagLinkEntity);
                    }
                }
            }
        }
        /// <summary>
        /// Builds the count-card summary for one order line. It starts with PassDate "无" and
        /// IsLimit 1, and IsLimit drops to 0 if any matching card row has IsLimit 0. Matching card
        /// rows belong to this member and goods, are not deleted, and sit in the work-context
        /// company.
        /// </summary>
        public OrderByCountDto GetOrderByCountInfo(OrderLog orderLog, OrderDetail detailInfo, MemCard memInfo)
        {
            OrderByCountDto dto = new OrderByCountDto();
            dto.Id = orderLog.Id;
            dto.CardID = memInfo.CardID;
            dto.CompID = memInfo.CompID;
            dto.GoodsName = detailInfo.GoodsName;
            dto.CreateTime = orderLog.CreateTime.ToString().ToDate();
            dto.Number = detailInfo.Number;
            dto.PassDate = "无";
            dto.IsLimit = 1;
            var dataList = _MemberCountCardRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0 && p.MemID == memInfo.Id && p.GoodsID == detailInfo.GoodsID);
            // With merging on, every card row for the goods is summed regardless of batch, and
            // PassDate keeps its default. Otherwise only rows tied to the detail's BatchCode
            // count.
            if (this.SysArguments.IsSMSMemCountMerge == 1)
            {
                if (dataList.Any(p => p.IsLimit == 0))
                {
                    dto.IsLimit = 0;
                }
                dto.TotalNum = dataList.ToList().Sum(p => p.Number);
            }
            else
            {
                // Rows whose BillCode equals the batch code are tried first. If none match, the
                // batch code is treated as a card row Id instead.
                var prarentData = dataList.Where(p => p.BillCode == detailInfo.BatchCode).ToList();
                if (prarentData != null && prarentData.Count > 0)
                {
                    //累次
                    if (prarentData.Any(p => p.IsLimit == 0))
                    {
                        dto.IsLimit = 0;
                    }
                    dto.TotalNum = prarentData.Sum(p => p.Number);
                    MemberCountCard memberCountCardEntity = prarentData.FirstOrDefault();
                    // A PassDate string of eight characters or fewer gets six zeros appended, so
                    // an eight-digit value reaches ToShortDate as fourteen digits. A PassDate of 0
                    // is shown as "长期有效" instead of a date.
                    var tempPassDate = memberCountCardEntity.PassDate.ToString().Length > 8 ? memberCountCardEntity.PassDate.ToString() : memberCountCardEntity.PassDate.ToString() + "000000";
                    dto.PassDate = memberCountCardEntity != null ? memberCountCardEntity.PassDate == 0 ? "长期有效" : tempPassDate.ToShortDate() : "无";
                }
                else
                {
                    //初始次卡
                    var model = dataList.Where(p => p.Id == detailInfo.BatchCode).ToList();
                    if (model.Any(p => p.IsLimit == 0))
                    {
                        dto.IsLimit = 0;
                    }
                    dto.TotalNum = model.Sum(p => p.Number);
                    MemberCountCard memberCountCardEntity = model.FirstOrDefault();
                    // Here no row may match, so the null check comes first. In that case PassDate
                    // falls back to "无" and TotalNum is 0 from the empty sum.
                    var tempPassDate = memberCountCardEntity == null ? string.Empty : memberCountCardEntity.PassDate.ToString().Length > 8 ? memberCountCardEntity.PassDate.ToString() : memberCountCardEntity.PassDate.ToString() + "000000";
                    dto.PassDate = memberCountCardEntity != null ? memberCountCardEntity.PassDate == 0 ? "长期有效" : tempPassDate.ToShortDate() : "无";
                }
            }
            return dto;
        }

        /// <summary>
        /// 根据充值或消费赠送抽奖次数
        /// </summary>
        /// <param name="model"></param>
        /// <param name="luckDrawType">1:充值，2：消费</param>
        /// <param name="money">充值或消费金额</param>
        public void AutoSetActivitysLuckDraws(MemCard model, byte luckDrawType, decimal money)
        {
            // A game qualifies when it is open, not deleted, of the given draw type, running at
            // the current time, and its LuckDrawLimit is at most money. Each qualifying game
            // grants draws: the member's counter row is created on the first grant and added to on
            // later ones.
            var time = DateTime.Now.ToLongValue();
            var memberNumData = this._MarketingGameMemNumRepository.Get(p => p.MemID == model.Id && p.CompID == this._WorkContext.CompID);
            var gameData = this._MarketingGameRepository.Get(p => p.CompID == this._WorkContext.CompID && p.LuckDrawType == luckDrawType && p.GameState == (int)EnumGarvetra.GameState.Open && p.StartTime <= time && p.EndTime >= time && p.LuckDrawLimit <= money && p.IsDelete == (int)EnumGarvetra.BaseInfoState.NoDeleted);
            foreach (var item in gameData)
            {
                var num = 1;
                //判断叠次（递增的方式）
                if (item.IsDouble == (int)EnumGarvetra.IFEnableState.Y)
                {
                    // With stacking on, the draw count is money divided by the limit, truncated by
                    // the int cast. For example, money 250 with limit 100 gives 2.5, which becomes
                    // 2.
                    decimal cs = money / item.LuckDrawLimit;
                    num = num * (int)cs;//默认赠送1次，再根据金额乘以次数方法
                }
                // Counter rows are loaded once before the loop, so each game gets at most one
                // create or update per call.
                var single = memberNumData.Where(p => p.GameID == item.Id).FirstOrDefault();
                if (single == null)
                {
                    MarketingGameMemNum marketingGameMemNumEntity = new MarketingGameMemNum
                    {
                        Id = IdWorker.Current.nextId(),//流水ID
                        MemID = model.Id,
                        GameID = item.Id,
                        Qty = num,//赠送抽奖次数
                        CompID = _WorkContext.CompID,
                    };
                    _MarketingGameMemNumRepository.Create(marketingGameMemNumEntity);
                }
                else
                {
                    single.Qty += num;
                    _MarketingGameMemNumRepository.Update(single);
                }
            }
        }
        /// <summary>
        /// Uses the same qualifying and counting rules as AutoSetActivitysLuckDraws, but reads
        /// through the read-side Dapper helper using SQL text. An existing counter is not saved
        /// here; only an UPDATE of Qty is appended to arrSql. A new counter is both created through
        /// the repository and appended as an INSERT statement.
        /// </summary>
        public void IsAutoSetActivitysLuckDraws(MemCard model, byte luckDrawType, decimal money, ref List<string> arrSql, GarvetraDapperHelper _GarvetraDapperHelper, GarvetraDapperHelper _GarvetraReadDapperHelper)
        {
            var time = DateTime.Now.ToLongValue();
            // MemID is escaped with MySqlHelper.EscapeString before being placed inside quotes,
            // and a null Id becomes an empty string.
            var memberNumData = _GarvetraReadDapperHelper.Instance.Get<MarketingGameMemNum>($"SELECT * FROM tbl_marketing_game_memnum WHERE CompID={_WorkContext.CompID} AND MemID='{MySql.Data.MySqlClient.MySqlHelper.EscapeString(model.Id ?? string.Empty)}'");
            var gameData = _GarvetraReadDapperHelper.Instance.Get<MarketingGame>($"SELECT * FROM tbl_marketing_game WHERE  CompID={_WorkContext.CompID} AND LuckDrawType={luckDrawType} AND StartTime<='{time}' AND EndTime>='{time}' AND LuckDrawLimit <={money} AND GameState={(int)EnumGarvetra.GameState.Open} AND IsDelete={(int)EnumGarvetra.BaseInfoState.NoDeleted}");
            foreach (var item in gameData)
            {
                var num = 1;
                //判断叠次（递增的方式）
                if (item.IsDouble == (int)EnumGarvetra.IFEnableState.Y)
                {
                    decimal cs = money / item.LuckDrawLimit;
                    num = num * (int)cs;//默认赠送1次，再根据金额乘以次数方法
                }
                var single = memberNumData.Where(p => p.GameID == item.Id).FirstOrDefault();
                if (single == null)
                {
                    MarketingGameMemNum marketingGameMemNumEntity = new MarketingGameMemNum
                    {
                        Id = IdWorker.Current.nextId(),//流水ID
                        MemID = model.Id,
                        GameID = item.Id,
                        Qty = num,//赠送抽奖次数
                        CompID = _WorkContext.CompID,
                    };
                    _MarketingGameMemNumRepository.Create(marketingGameMemNumEntity);

                    arrSql.Add(SqlDbTool.GetInsertSql<MarketingGameMemNum>(marketingGameMemNumEntity, GarvetraConst.TABLE_tbl_marketing_game_memnum));
                }
                else
                {
                    single.Qty += num;
                    // The update SQL is keyed on the row Id and limited to the Qty column. That
                    // column's value was already incremented in memory on the line above.
                    arrSql.Add(SqlDbTool.GetUpdateSql<MarketingGameMemNum>(single, GarvetraConst.TABLE_tbl_marketing_game_memnum, $"Id={single.Id}", "Qty".Split(',')));
                }
            }
        }
        /// <summary>
        /// 日消费额度限制。充值支付，扫码支付，现金支付
        /// </summary>
        /// <param name="memId">会员ID</param>
        /// <param name="payMoney">充值或者扫码支付金额</param>
        /// <returns></returns>
        public ToResultJson DailyMoneyUseLimit(string memId, decimal payMoney)
        {
            // The check runs only when a positive daily limit is configured; otherwise the payment
            // is always allowed. Today's window runs from midnight inclusive to the next midnight
            // exclusive, both converted by ToLongValue.
            if (SysArguments.DailyMoneyUseLimit > 0)
            {
                long startTime = DateTime.Now.Date.ToLongValue();
                long endTime = DateTime.Now.AddDays(1).Date.ToLongValue();

                // Only payments that use the four listed payment codes and were created today
                // count toward the limit.
                var orderPaymentData = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && (p.PaymentCode == "002" || p.PaymentCode == "006" || p.PaymentCode == "007" || p.PaymentCode == "008") && p.MemID == memId && p.CreateTime >= startTime && p.CreateTime < endTime);
                decimal totalMonry = decimal.Zero;
                if (orderPaymentData.Any())
                {
                    // Positive amounts are today's payments, and negative rows are refunds. Every
                    // fetched row already lies in today's window, so the date clause below holds
                    // for each row and every negative amount lowers the total.
                    totalMonry = orderPaymentData.Where(x => x.PayAmount > 0).Sum(p => p.PayAmount);
                    //当日订单退款部分
                    var ids = orderPaymentData.Where(x => x.PayAmount > 0).Select(x => x.OrderID).ToList();
                    var yesterdayRefundOrder = orderPaymentData.Where(x => (ids.Contains(x.OrderID) || (x.CreateTime >= startTime && x.CreateTime < endTime)) && x.PayAmount < 0).ToList().Sum(p => p.PayAmount);
                    totalMonry += yesterdayRefundOrder;
                }

                // The limit is inclusive. With a limit of 1000 and 800 already paid today, a
                // payMoney of 300 makes 1100 and returns status 0 with code 300060, while a
                // payMoney of 200 reaches exactly 1000 and passes.
                if (totalMonry + payMoney > SysArguments.DailyMoneyUseLimit)
                {
                    return new ToResultJson(0, "300060");
                }
            }
            return new ToResultJson(1, "000000");

        }
        #endregion
    }
}
