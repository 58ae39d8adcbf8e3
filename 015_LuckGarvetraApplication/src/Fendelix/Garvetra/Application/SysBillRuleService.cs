using Fendelix.Server.Application;
using Fendelix.Garvetra.Core;
using Fendelix.Garvetra.Data;
using Fendelix.Garvetra.Domain;
using Fendelix.Garvetra.DTO;
using Fendelix.Garvetra.Domain.Repository;
using Fendelix.Garvetra.Domain.Entities;

namespace Fendelix.Garvetra.Application
{
    /// <summary>
    /// Service shell for billing rules; it only builds its repository and exposes no operations.
    /// </summary>
    public class SysBillRuleService : ServiceBase
    {
        private readonly ISysBillRuleRepository _SysBillRuleRepository;

        public SysBillRuleService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Repository gets both the write context and the read context of the shared unit of
            // work.
            _SysBillRuleRepository = new SysBillRuleRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
        }
    }
}
