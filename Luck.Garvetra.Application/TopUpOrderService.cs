/*
 * Sets up a top-up order business service: its constructor builds a repository over the base unit
 * of work's main and read contexts, plus a MySQL Dapper helper.
 */
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;

namespace Luck.Garvetra.Application
{
    public partial class TopUpOrderService : BusinessService
    {
        private readonly ITopUpOrderRepository _TopUpOrderRepository;
        private readonly GarvetraDapperHelper _GarvetraLogDapperHelper;
        public TopUpOrderService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _TopUpOrderRepository = new TopUpOrderRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The helper connects through the work context's log read connection string,
            // separately from the unit of work's contexts.
            this._GarvetraLogDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadLogConnectString);
        }
    }
}
