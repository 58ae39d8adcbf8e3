/*
 * Wraps a repository for SysBillRule records, bound to the unit of work's write and read contexts.
 * The class defines no operations of its own.
 */
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Application
{
    public class SysBillRuleService : ServiceBase
    {
        private readonly ISysBillRuleRepository _SysBillRuleRepository;

        public SysBillRuleService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _SysBillRuleRepository = new SysBillRuleRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
        }
    }
}
