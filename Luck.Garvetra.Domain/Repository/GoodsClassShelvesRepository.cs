/*
 * Binds GenericRepositoryOfAllowRW to GoodsClassShelves entities, passing context and readContext
 * to the base unchanged and adding no members; TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class GoodsClassShelvesRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsClassShelves>, IGoodsClassShelvesRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public GoodsClassShelvesRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
