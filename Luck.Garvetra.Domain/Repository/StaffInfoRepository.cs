using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for StaffInfo; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class StaffInfoRepository<TContext> : GenericRepositoryOfAllowRW<TContext, StaffInfo>, IStaffInfoRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public StaffInfoRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
