/*
 * Binds GenericRepositoryOfAllowRW to ReturnVisit entities, passing context and readContext to the
 * base unchanged and adding no members; TContext must have a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// 回访
    /// </summary>
    public class ReturnVisitRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ReturnVisit>, IReturnVisitRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public ReturnVisitRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
