/*
 * Binds GenericRepositoryOfAllowRW to HeadquartersFinancialSettlement entities, handing context
 * and readContext to the base unchanged and adding no members; TContext must have a parameterless
 * constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    public class HeadquartersFinancialSettlementRepository<TContext> : GenericRepositoryOfAllowRW<TContext, HeadquartersFinancialSettlement>, IHeadquartersFinancialSettlementRepository
       where TContext : System.Data.Entity.DbContext, new()
    {
        public HeadquartersFinancialSettlementRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
