using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OilsOrder; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OilsOrderRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OilsOrder>, IOilsOrderRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OilsOrderRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
