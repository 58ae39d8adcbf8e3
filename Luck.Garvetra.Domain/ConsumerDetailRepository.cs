/*
 * Binds GenericRepositoryOfAllowRW to ConsumerDetail entities; the constructor passes context and
 * readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    public class ConsumerDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ConsumerDetail>, IConsumerDetailRepository
       where TContext : System.Data.Entity.DbContext, new()
    {
        public ConsumerDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
