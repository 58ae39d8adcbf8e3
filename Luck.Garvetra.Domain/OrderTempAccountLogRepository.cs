/*
 * Binds GenericRepositoryOfAllowRW to OrderTempAccountLog entities, passing context and
 * readContext to the base unchanged; TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    public class OrderTempAccountLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderTempAccountLog>, IOrderTempAccountLogRepository
       where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderTempAccountLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
