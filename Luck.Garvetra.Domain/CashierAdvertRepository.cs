/*
 * Binds GenericRepositoryOfAllowRW to CashierAdvert entities; the constructor passes context and
 * readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    public class CashierAdvertRepository<TContext> : GenericRepositoryOfAllowRW<TContext, CashierAdvert>, ICashierAdvertRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public CashierAdvertRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
