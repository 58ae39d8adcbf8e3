using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for ShopSmsChangeLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class ShopSmsChangeLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ShopSmsChangeLog>, IShopSmsChangeLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ShopSmsChangeLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
