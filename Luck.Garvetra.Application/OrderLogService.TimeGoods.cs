using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Timed goods (GoodsType 3) billed by their goods time rule, and the clock stops (pauses) a
    /// timed line may have.
    /// </summary>
    public partial class OrderLogService
    {
        /// <summary>
        /// The charge of a timed line from its start to its end, whole minutes, less the minutes
        /// it stood stopped: nothing under the rule's lowest start time (StartMinMinutes); the start
        /// fee (StartPrice) for the first StartMinutes; then ExceedPrice for each started
        /// ExceedMinutes, a remainder under ExceedMinMinutes left free. A rule with neither start
        /// nor exceed time charges its hourly Price by the minute. No rule, no charge.
        /// </summary>
        public TimeGoodsMoneyDto CalculateTimeGoodsTimingAmount(long goodsTimeDetailId, long startTime, long endTime, GoodsTimeRule rule, decimal stopMinutes = 0)
        {
            var result = new TimeGoodsMoneyDto
            {
                OrderGoodsTimePriceTimeList = new List<OrderRestingGoodsTimePriceTimeDto>(),
                ClockStopPriceTimeList = new List<ClockStopPriceTimeDto>()
            };
            if (startTime <= 0 || endTime <= startTime)
            {
                return result;
            }
            DateTime start = startTime.ToDateTimeByLong();
            decimal minutes = (int)endTime.ToDateTimeByLong().Subtract(start).TotalMinutes - stopMinutes;
            result.TotalMinutes = minutes < 0 ? 0 : minutes;
            if (rule == null || result.TotalMinutes <= 0)
            {
                return result;
            }
            decimal total = 0;
            decimal charged = 0;
            if (rule.StartMinutes > 0 || rule.ExceedMinutes > 0)
            {
                if (result.TotalMinutes < rule.StartMinMinutes)
                {
                    return result;
                }
                if (rule.StartMinutes > 0)
                {
                    charged = Math.Min(rule.StartMinutes, result.TotalMinutes);
                    total = rule.StartPrice;
                    result.OrderGoodsTimePriceTimeList.Add(NewTimePriceSegment(goodsTimeDetailId, start, 0, rule.StartMinutes, rule.StartPrice, rule.StartPrice, 1));
                }
                decimal rest = result.TotalMinutes - rule.StartMinutes;
                if (rest > 0 && rule.ExceedMinutes > 0)
                {
                    decimal units = Math.Floor(rest / rule.ExceedMinutes);
                    if (rest - units * rule.ExceedMinutes >= rule.ExceedMinMinutes && rest > units * rule.ExceedMinutes)
                    {
                        units++;
                    }
                    if (units > 0)
                    {
                        total += units * rule.ExceedPrice;
                        result.OrderGoodsTimePriceTimeList.Add(NewTimePriceSegment(goodsTimeDetailId, start, rule.StartMinutes, units * rule.ExceedMinutes, rule.ExceedPrice, units * rule.ExceedPrice, 0));
                    }
                }
            }
            else
            {
                total = Math.Round(rule.Price * result.TotalMinutes / 60, 2);
                result.OrderGoodsTimePriceTimeList.Add(NewTimePriceSegment(goodsTimeDetailId, start, 0, result.TotalMinutes, rule.Price, total, 1));
            }
            result.TotalMoney = total;
            return result;
        }

        private static OrderRestingGoodsTimePriceTimeDto NewTimePriceSegment(long goodsTimeDetailId, DateTime start, decimal fromMinute, decimal minutes, decimal price, decimal totalPrice, int isFirst)
        {
            return new OrderRestingGoodsTimePriceTimeDto
            {
                GoodsTimeDetailID = goodsTimeDetailId,
                StartTime = start.AddMinutes((double)fromMinute).ToLongValue(),
                EndTime = start.AddMinutes((double)(fromMinute + minutes)).ToLongValue(),
                Price = price,
                TotalPrice = totalPrice,
                IsFirst = isFirst
            };
        }

        /// <summary>
        /// The charge of a timed line that was stopped: each stop within the line (to its end, or
        /// to the line's end while it still stands) is listed and its minutes are not billed.
        /// </summary>
        public TimeGoodsMoneyDto CalculateClockStopTimeGoodsTimingAmount(long goodsTimeDetailId, long startTime, long endTime, GoodsTimeRule rule, List<ClockStopRecordLog> clockStops)
        {
            var stops = new List<ClockStopPriceTimeDto>();
            decimal stopMinutes = 0;
            foreach (var stop in (clockStops ?? new List<ClockStopRecordLog>()).Where(p => p.StartTime < endTime).OrderBy(p => p.StartTime))
            {
                long from = Math.Max(stop.StartTime, startTime);
                long to = stop.EndTime > 0 && stop.EndTime < endTime ? stop.EndTime : endTime;
                if (to <= from)
                {
                    continue;
                }
                decimal minutes = (int)to.ToDateTimeByLong().Subtract(from.ToDateTimeByLong()).TotalMinutes;
                stopMinutes += minutes;
                stops.Add(new ClockStopPriceTimeDto { GoodsTimeDetailID = goodsTimeDetailId, StartTime = from, EndTime = to, Price = stop.Price, TotalPrice = 0, TotalMinutes = minutes });
            }
            var result = CalculateTimeGoodsTimingAmount(goodsTimeDetailId, startTime, endTime, rule, stopMinutes);
            result.ClockStopPriceTimeList = stops;
            return result;
        }

        /// <summary>
        /// The clock stops of an order (its consume order's id), oldest first.
        /// </summary>
        public List<ClockStopRecordLog> GetClockStopList(string orderId)
        {
            return _ClockStopRecordLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId).OrderBy(p => p.StartTime).ToList();
        }

        /// <summary>
        /// Stops set to recover by themselves (IsAutoRecovery 1) whose planned length
        /// (ClockStopDuration minutes) has run out by the time given (yyyyMMddHHmmss) end at that
        /// length and are marked overdue, so the line is billed again from there. The order is
        /// the consume order or the restaurant order that stands for it.
        /// </summary>
        public void AutoRecoveryyClockStop(string orderId, string payTimecondition)
        {
            long now;
            if (!long.TryParse(payTimecondition, out now))
            {
                now = DateTime.Now.ToLongValue();
            }
            var restaurant = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            var consumeOrderId = restaurant == null ? orderId : restaurant.OrderId;
            var stops = _ClockStopRecordLogRepository.Get(p => p.CompID == _WorkContext.CompID && (p.OrderID == orderId || p.OrderID == consumeOrderId)
                && p.IsAutoRecovery == 1 && p.IsOverdue == 0 && p.ClockStopDuration > 0).ToList();
            bool changed = false;
            foreach (var stop in stops)
            {
                long planned = stop.StartTime.ToDateTimeByLong().AddMinutes(stop.ClockStopDuration).ToLongValue();
                if (planned <= now)
                {
                    stop.EndTime = planned;
                    stop.IsOverdue = 1;
                    _ClockStopRecordLogRepository.Update(stop);
                    changed = true;
                }
            }
            if (changed && !_UnitOfWork.Commit())
            {
                LoggerHelper.Error("计时暂停自动恢复保存失败：" + orderId, null);
            }
        }

        /// <summary>
        /// 计时暂停: a timed line stops from the time given (its price and the charge so far kept
        /// with the stop), for the minutes planned, recovering by itself when asked to. A line
        /// already stopped, or unknown, is refused.
        /// </summary>
        public ToResultJson SaveClockStopRecordLog(SaveClockStopRecordLogInputDto inputDto)
        {
            OrderGoodsTimeDetail line;
            var refused = FindTimedLine(inputDto.GoodsTimeDetailID, out line);
            if (refused != null)
            {
                return refused;
            }
            var lineId = inputDto.GoodsTimeDetailID;
            if (_ClockStopRecordLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.GoodsTimeDetailID == lineId && p.IsOverdue == 0))
            {
                return new ToResultJson(0, "350004", I18n.T("计时商品已暂停"));
            }
            var orderId = line.OrderID;
            var order = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            int duration;
            int.TryParse(inputDto.ClockStopDuration, out duration);
            var stop = new ClockStopRecordLog
            {
                Id = long.Parse(IdWorker.Current.nextId()),
                GoodsTimeDetailID = lineId,
                StartTime = ParseOrderTime(inputDto.StartTime),
                EndTime = ParseOrderTime(inputDto.EndTime),
                Price = inputDto.Price,
                TotalPrice = inputDto.TotalPrice,
                CreateTime = DateTime.Now.ToLongValue(),
                CompID = _WorkContext.CompID,
                OrderID = orderId,
                ShopID = order == null ? _WorkContext.ShopID : order.ShopID,
                RoomID = order == null ? null : order.RoomID,
                MasterID = _WorkContext.UID,
                GoodsID = line.GoodsID,
                ClockStopDuration = duration,
                IsAutoRecovery = inputDto.IsAutoRecovery == "1" ? 1 : 0,
                IsOverdue = 0
            };
            _ClockStopRecordLogRepository.Create(stop);
            return _UnitOfWork.Commit() ? new ToResultJson(1, "000000", "", new { stop.Id }) : new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 计时暂停延长: the standing stop of a timed line gets the minutes planned (and whether it
        /// recovers by itself, and its end when given).
        /// </summary>
        public ToResultJson ClockStopDelayed(ClockStopDelayedInputDto inputDto)
        {
            var stop = GetStandingClockStop(inputDto.GoodsTimeDetailID);
            if (stop == null)
            {
                return new ToResultJson(0, "350004", I18n.T("计时商品未暂停"));
            }
            int duration;
            int.TryParse(inputDto.ClockStopDuration, out duration);
            stop.ClockStopDuration = duration;
            if (!string.IsNullOrWhiteSpace(inputDto.IsAutoRecovery))
            {
                stop.IsAutoRecovery = inputDto.IsAutoRecovery == "1" ? 1 : 0;
            }
            if (!string.IsNullOrWhiteSpace(inputDto.EndTime))
            {
                stop.EndTime = ParseOrderTime(inputDto.EndTime);
            }
            _ClockStopRecordLogRepository.Update(stop);
            return _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 恢复计时: the standing stop of a timed line ends at the time given; the line is billed
        /// again from there.
        /// </summary>
        public ToResultJson RecoveryClockStop(string goodsTimeDetailID, string endTime)
        {
            var stop = GetStandingClockStop(goodsTimeDetailID);
            if (stop == null)
            {
                return new ToResultJson(0, "350004", I18n.T("计时商品未暂停"));
            }
            stop.EndTime = ParseOrderTime(endTime);
            if (stop.EndTime == 0 || stop.EndTime < stop.StartTime)
            {
                stop.EndTime = DateTime.Now.ToLongValue();
            }
            stop.ClockStopDuration = (int)stop.EndTime.ToDateTimeByLong().Subtract(stop.StartTime.ToDateTimeByLong()).TotalMinutes;
            stop.IsOverdue = 1;
            _ClockStopRecordLogRepository.Update(stop);
            return _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
        }

        /// <summary>
        /// The stop state of a timed line: 2 while it stands stopped (with its planned end), 1 once
        /// it has been stopped, 0 never; the minutes it stood stopped; and its charge so far.
        /// </summary>
        public ClockStopInfoDto GetClockStopRecordLog(string goodsTimeDetailID)
        {
            var info = new ClockStopInfoDto { ClockStopEndTime = "" };
            OrderGoodsTimeDetail line;
            if (FindTimedLine(goodsTimeDetailID, out line) != null)
            {
                return info;
            }
            var stops = _ClockStopRecordLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsTimeDetailID == goodsTimeDetailID).OrderBy(p => p.StartTime).ToList();
            var standing = stops.FirstOrDefault(p => p.IsOverdue == 0);
            long now = line.EndTime > 0 ? line.EndTime : DateTime.Now.ToLongValue();
            info.ClockStopState = standing != null ? 2 : stops.Any() ? 1 : 0;
            info.ClockStopDuration = stops.Sum(p => (int)((p.EndTime > 0 ? p.EndTime : now).ToDateTimeByLong().Subtract(p.StartTime.ToDateTimeByLong()).TotalMinutes));
            if (standing != null)
            {
                info.IsAutoRecovery = standing.IsAutoRecovery;
                info.ClockStopEndTime = standing.StartTime.ToDateTimeByLong().AddMinutes(standing.ClockStopDuration).ToString("yyyy-MM-dd HH:mm:ss");
            }
            var goodsId = line.GoodsID;
            var rules = _GoodsTimeRuleRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsId);
            var rule = rules.FirstOrDefault(p => p.ShopID == _WorkContext.ShopID) ?? rules.FirstOrDefault();
            info.timeMoney = CalculateClockStopTimeGoodsTimingAmount(line.Id, line.StartTime, now, rule, stops);
            return info;
        }

        private ToResultJson FindTimedLine(string goodsTimeDetailID, out OrderGoodsTimeDetail line)
        {
            long id;
            line = null;
            if (!long.TryParse(goodsTimeDetailID, out id))
            {
                return new ToResultJson(0, "350004");
            }
            line = _OrderGoodsTimeDetailRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == id);
            return line == null ? new ToResultJson(0, "350004") : null;
        }

        private ClockStopRecordLog GetStandingClockStop(string goodsTimeDetailID)
        {
            return _ClockStopRecordLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsTimeDetailID == goodsTimeDetailID && p.IsOverdue == 0)
                .OrderByDescending(p => p.StartTime).FirstOrDefault();
        }
    }
}
