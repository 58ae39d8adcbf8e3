/*
 * Returns one page of the current company's activity log records. The constructor builds a
 * repository over the unit of work's write and read contexts. GetByPaged filters by the work
 * context's company ID, counts the matches, then orders them by OrderID and projects the requested
 * slice into output DTOs.
 */
namespace Luck.Garvetra.Application
{
    using Luck.Server.Application;
    using Luck.Garvetra.Core;
    using Luck.Garvetra.Domain;
    using Luck.Garvetra.Domain.Entities;
    using Luck.Garvetra.Domain.Repository;
    using Luck.Garvetra.DTO;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// 活动日志服务类
    /// </summary>
    public class ActivityLogService : ServiceBase
    {
        private readonly IActivityLogRepository _ActivityLogRepository = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_WorkContext"></param>
        public ActivityLogService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._ActivityLogRepository = new ActivityLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        #region GetByPaged 分页查询活动日志记录
        /// <summary>
        /// 分页查询活动日志记录
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<ActivityLogOutputDto> GetByPaged(int page, int rows, out int total)
        {
            var activityLogList = _ActivityLogRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID);
            // Total counts every matching record before paging, so the caller can work out the
            // page count.
            total = activityLogList.Count();
            // Ordering first keeps the pages stable; page 3 with 20 rows skips 40 records and
            // returns records 41 to 60.
            return activityLogList.OrderBy(p => p.OrderID).Skip((page - 1) * rows)
                .Take(rows)
                .Select(p => new ActivityLogOutputDto
                {
                    OrderType = p.OrderType,
                    OrderID = p.OrderID,
                    BillCode = p.BillCode,
                    MemID = p.MemID,
                    ActId = p.ActId,
                    ActType = p.ActType,
                    GiveMoney = p.GiveMoney,
                    GivePoint = p.GivePoint,
                    ShopID = p.ShopID
                }).ToList();
        }
        #endregion
    }
}
