using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderDetailGoodsFlavor; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderDetailGoodsFlavorRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderDetailGoodsFlavor>, IOrderDetailGoodsFlavorRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderDetailGoodsFlavorRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
