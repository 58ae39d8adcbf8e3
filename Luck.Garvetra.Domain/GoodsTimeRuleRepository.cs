/*
 * Binds GenericRepositoryOfAllowRW to GoodsTimeRule entities; the constructor passes context and
 * readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    public class GoodsTimeRuleRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsTimeRule>, IGoodsTimeRuleRepository
       where TContext : System.Data.Entity.DbContext, new()
    {
        public GoodsTimeRuleRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
