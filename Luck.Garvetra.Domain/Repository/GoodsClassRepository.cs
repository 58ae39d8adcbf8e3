/*
 * Binds GenericRepositoryOfAllowRW to GoodsClass entities; the constructor passes context and
 * readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class GoodsClassRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsClass>, IGoodsClassRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public GoodsClassRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
