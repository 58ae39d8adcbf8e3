using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for TopUpOrder; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class TopUpOrderRepository<TContext> : GenericRepositoryOfAllowRW<TContext, TopUpOrder>, ITopUpOrderRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public TopUpOrderRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
