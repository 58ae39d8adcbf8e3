using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxMallShoppingCart; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxMallShoppingCartRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxMallShoppingCart>, IWxMallShoppingCartRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxMallShoppingCartRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
