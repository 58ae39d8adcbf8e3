/*
 * Binds GenericRepositoryOfAllowRW to ChowlineOrder entities; the constructor passes context and
 * readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class ChowlineOrderRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ChowlineOrder>, IChowlineOrderRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public ChowlineOrderRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
