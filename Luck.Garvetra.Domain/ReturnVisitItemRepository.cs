/*
 * Binds GenericRepositoryOfAllowRW to ReturnVisitItem entities; the constructor passes context and
 * readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    public class ReturnVisitItemRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ReturnVisitItem>, IReturnVisitItemRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public ReturnVisitItemRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
