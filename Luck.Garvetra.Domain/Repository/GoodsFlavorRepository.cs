/*
 * Binds GenericRepositoryOfAllowRW to GoodsFlavor entities; the constructor passes context and
 * readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class GoodsFlavorRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsFlavor>, IGoodsFlavorRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public GoodsFlavorRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
