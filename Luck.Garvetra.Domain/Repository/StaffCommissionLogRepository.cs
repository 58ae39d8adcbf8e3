using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for StaffCommissionLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class StaffCommissionLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, StaffCommissionLog>, IStaffCommissionLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public StaffCommissionLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
