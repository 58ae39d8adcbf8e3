/*
 * Binds a stock change log service to one repository built over the unit of work's main and read
 * contexts; it adds no other members.
 */
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using System.Linq.Expressions;
using Luck.Garvetra.Core;
using Luck.Common.Utility;
using Luck.Server.DTO;



namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 库存变更日志应用服务类
    /// </summary>
    public class GoodsStockChangeLogService : ServiceBase
    {
        #region 构造

        private readonly IGoodsStockChangeLogRepository _GoodsStockChangeLogRepository;
        public GoodsStockChangeLogService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // C# runs the base constructor before this body, so the inherited _UnitOfWork is
            // already assigned here.
            _GoodsStockChangeLogRepository = new GoodsStockChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        #endregion
    }
}
