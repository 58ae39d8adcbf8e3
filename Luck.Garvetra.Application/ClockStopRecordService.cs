/*
 * Totals the paused minutes recorded against one goods time detail and formats them as a Chinese
 * hours-and-minutes string. The constructor creates the repositories, and
 * GetClockStopChargingDuration queries the pause rows, sums each segment in whole minutes, and
 * then picks the minute-only or hour form.
 */
using System;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Repository;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    public class ClockStopRecordService: ServiceBase
    {
        protected readonly IClockStopRecordLogRepository _ClockStopRecordLogRepository;
        private readonly IOrderGoodsTimePriceTimeRepository _OrderGoodsTimePriceTimeRepository;

        public ClockStopRecordService(Luck.Server.Application.ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Both repositories share the unit of work's write and read contexts.
            this._ClockStopRecordLogRepository = new ClockStopRecordLogRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._OrderGoodsTimePriceTimeRepository = new OrderGoodsTimePriceTimeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 获得暂停时长
        /// </summary>
        /// <param name="goodsTimeDetailID"></param>
        /// <param name="StartTime"></param>
        /// <returns></returns>
        public string GetClockStopChargingDuration(string goodsTimeDetailID, long StartTime)
        {
            long detailId = 0;
            // Null, empty or whitespace input returns "0分钟" before parsing; non-numeric input
            // makes long.Parse throw.
            if (string.IsNullOrWhiteSpace(goodsTimeDetailID))
            {
                return "0分钟";
            }
            detailId = long.Parse(goodsTimeDetailID);
            // Only rows for the current company and this detail that are flagged IsClockStop == 1
            // count; no rows leave the total at 0.
            var pauseTimes = this._OrderGoodsTimePriceTimeRepository.Get(p => p.CompID == this._WorkContext.CompID && p.GoodsTimeDetailID == detailId && p.IsClockStop == 1);
            decimal totalTimes = 0;  // 总暂停时间
            foreach (var pauseTime in pauseTimes)
            {
                //  计算每个时间段
                var StartDatetime = DateTime.Parse(pauseTime.StartTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:00"));
                var EndDatetime = DateTime.Parse(pauseTime.EndTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:00"));
                TimeSpan ts1 = EndDatetime.Subtract(StartDatetime);
                // Casting to Int32 drops any fractional minute.
                var DateDiff = (Int32)ts1.TotalMinutes;
                decimal DiffTime = DateDiff;
                totalTimes = totalTimes + DiffTime;
            }

            // Below 60, only minutes are shown, for example "45分钟".
            if (totalTimes < 60)
            {
                return totalTimes.ToString()+"分钟";
            }
            else {
                // 125 minutes gives "2小时5分钟"; exactly 120 gives "2小时".
                var hourByDivide = Math.Floor(totalTimes / 60);
                var miniteByDivide = Math.Floor(totalTimes % 60);
                return hourByDivide.ToString() + "小时" + (miniteByDivide> 0  ? miniteByDivide.ToString() + "分钟" : "");
            }
           
        }

        
    }

}
