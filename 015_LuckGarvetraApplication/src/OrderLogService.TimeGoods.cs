using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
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
    }
}
