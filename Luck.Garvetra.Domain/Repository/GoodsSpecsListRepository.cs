/*
 * Binds GenericRepositoryOfAllowRW to GoodsSpecsList entities, passing context and readContext to
 * the base unchanged and adding no members; TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class GoodsSpecsListRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsSpecsList>, IGoodsSpecsListRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public GoodsSpecsListRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
