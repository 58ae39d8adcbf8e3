using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderGoodsTimePriceTime; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderGoodsTimePriceTimeRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderGoodsTimePriceTime>, IOrderGoodsTimePriceTimeRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderGoodsTimePriceTimeRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
