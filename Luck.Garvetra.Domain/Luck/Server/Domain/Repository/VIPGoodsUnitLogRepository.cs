/*
 * Binds GenericRepositoryOfAllowRW to VIPGoodsUnitLog entities in the Luck.Server namespace,
 * passing context and readContext to the base unchanged; TContext needs a parameterless
 * constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain.Repository;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Server.Domain.Repository
{
    public class VIPGoodsUnitLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, VIPGoodsUnitLog>, IVIPGoodsUnitLogRepository
       where TContext : System.Data.Entity.DbContext, new()
    {
        public VIPGoodsUnitLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
