/*
 * Binds GenericRepositoryOfAllowRW to CountComboDetail entities, passing context and readContext
 * to the base unchanged and adding no members; TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class CountComboDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, CountComboDetail>, ICountComboDetailRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public CountComboDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
