/*
 * Binds GenericRepositoryOfAllowRW to GoodsSecondaryCode entities, passing context and readContext
 * to the base unchanged and adding no members; TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class GoodsSecondaryCodeRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsSecondaryCode>, IGoodsSecondaryCodeRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public GoodsSecondaryCodeRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
