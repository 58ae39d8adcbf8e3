/*
 * Repository for GoodsUnit entities: all members come from GenericRepositoryOfAllowRW, and the
 * constructor only forwards context and readContext to it unchanged.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain.Entities;
using System.Data.Entity;

namespace Luck.Server.Domain.Repository
{
    public class GoodsUnitRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsUnit>, IGoodsUnitRepository
        where TContext : DbContext, new()
    {
        public GoodsUnitRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {

        }
    }
}
