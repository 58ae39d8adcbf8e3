/*
 * Binds GenericRepositoryOfAllowRW to GoodsGiveawayLog entities, handing context and readContext
 * to the base unchanged and adding no members of its own; TContext needs a parameterless
 * constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain.Repository;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class GoodsGiveawayLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsGiveawayLog>, IGoodsGiveawayLogRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public GoodsGiveawayLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
