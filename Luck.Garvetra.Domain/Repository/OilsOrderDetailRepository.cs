using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OilsOrderDetail; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OilsOrderDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OilsOrderDetail>, IOilsOrderDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OilsOrderDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
