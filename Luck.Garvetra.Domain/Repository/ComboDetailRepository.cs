/*
 * Binds GenericRepositoryOfAllowRW to ComboGoodsDetail entities; the constructor passes context
 * and readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class ComboDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ComboGoodsDetail>, IComboDetailRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public ComboDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
