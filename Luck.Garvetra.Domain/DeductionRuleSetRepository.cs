/*
 * Binds GenericRepositoryOfAllowRW to DeductionRuleSet entities; the constructor passes context
 * and readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    public class DeductionRuleSetRepository<TContext> : GenericRepositoryOfAllowRW<TContext, DeductionRuleSet>, IDeductionRuleSetRepository
       where TContext : System.Data.Entity.DbContext, new()
    {
        public DeductionRuleSetRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
