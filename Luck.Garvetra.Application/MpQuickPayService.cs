/*
 * Gives this partial service class a top-up order repository, created once per instance from the
 * unit of work inherited from BusinessService.
 */
using System.Data.Entity;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 会员小程序服务
    /// </summary>
    public partial class MpQuickPayService : BusinessService
    {
        /// <summary>
        /// 付款单
        /// </summary>
        private readonly ITopUpOrderRepository _TopUpOrderRepository;

        public MpQuickPayService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // The repository is bound to GarvetraDbContext and receives both the unit of work's
            // Context and its ReadContext. The base constructor runs before this line.
            this._TopUpOrderRepository = new TopUpOrderRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
    }
}
