using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderGoodsTimeDetail; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderGoodsTimeDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderGoodsTimeDetail>, IOrderGoodsTimeDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderGoodsTimeDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
