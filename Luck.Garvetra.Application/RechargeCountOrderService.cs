/*
 * Builds four repositories for RechargeCountOrderService, covering recharge count orders and their
 * details and count combos and their details. Each one is created over the same _UnitOfWork
 * Context and ReadContext pair, so all four share one set of contexts.
 */
using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Luck.Weixin.Application;

namespace Luck.Garvetra.Application
{
    public partial class RechargeCountOrderService : BusinessService
    {

        private readonly IRechargeCountDetailRepository _RechargeCountDetailRepository;
        private readonly IRechargeCountOrderRepository _RechargeCountOrderRepository;
        private readonly ICountComboInfoRepository _CountComboInfoRepository;
        private readonly ICountComboDetailRepository _CountComboDetailRepository;
        /// <summary>
        /// The base constructor runs with the given work context before this body reads
        /// _UnitOfWork.
        /// </summary>
        public RechargeCountOrderService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Every repository takes Context first and ReadContext second, with GarvetraDbContext
            // as its type argument.
            _RechargeCountDetailRepository = new RechargeCountDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RechargeCountOrderRepository = new RechargeCountOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _CountComboInfoRepository = new CountComboInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _CountComboDetailRepository = new CountComboDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
    }
}
