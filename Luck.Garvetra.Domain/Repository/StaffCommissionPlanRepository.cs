using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for StaffCommissionPlan; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class StaffCommissionPlanRepository<TContext> : GenericRepositoryOfAllowRW<TContext, StaffCommissionPlan>, IStaffCommissionPlanRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public StaffCommissionPlanRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
