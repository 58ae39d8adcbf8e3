using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for SellingCardOrder; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class SellingCardOrderRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SellingCardOrder>, ISellingCardOrderRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public SellingCardOrderRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
