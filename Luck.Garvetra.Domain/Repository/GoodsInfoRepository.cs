/*
 * Binds GenericRepositoryOfAllowRW to GoodsInfo entities; the constructor passes context and
 * readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class GoodsInfoRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsInfo>, IGoodsInfoRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public GoodsInfoRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
