/*
 * Binds GenericRepositoryOfAllowRW to GoodsSpecsKey entities; the constructor passes context and
 * readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class GoodsSpecsKeyRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsSpecsKey>, IGoodsSpecsKeyRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public GoodsSpecsKeyRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
