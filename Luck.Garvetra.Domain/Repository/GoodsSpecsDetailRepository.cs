/*
 * Binds GenericRepositoryOfAllowRW to GoodsSpecsDetail entities, passing context and readContext
 * to the base unchanged and adding no members; TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class GoodsSpecsDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsSpecsDetail>, IGoodsSpecsDetailRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public GoodsSpecsDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
