/*
 * Binds GenericRepositoryOfAllowRW to OrderTemp entities; the constructor passes context and
 * readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    public class OrderTempRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderTemp>, IOrderTempRepository
       where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderTempRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
