using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for ShopInfo; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class ShopInfoRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ShopInfo>, IShopInfoRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ShopInfoRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
