using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderviceAndroid; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderviceAndroidRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderviceAndroid>, IOrderviceAndroidRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderviceAndroidRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
