using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MPMallOrderReceivingWay; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MPMallOrderReceivingWayRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MPMallOrderReceivingWay>, IMPMallOrderReceivingWayRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MPMallOrderReceivingWayRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
