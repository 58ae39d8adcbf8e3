using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for DaliyStaffCommissionStatistics; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class DaliyStaffCommissionStatisticsRepository<TContext> : GenericRepositoryOfAllowRW<TContext, DaliyStaffCommissionStatistics>, IDaliyStaffCommissionStatisticsRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public DaliyStaffCommissionStatisticsRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
