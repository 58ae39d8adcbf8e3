using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MPShoppingCart; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MPShoppingCartRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MPShoppingCart>, IMPShoppingCartRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MPShoppingCartRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
