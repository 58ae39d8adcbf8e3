/*
 * Binds GenericRepositoryOfAllowRW to GoodsBatckStock entities, passing context and readContext to
 * the base unchanged and adding no members; TContext must have a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain.Repository;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class GoodsBatckStockRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsBatckStock>, IGoodsBatckStockRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public GoodsBatckStockRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
