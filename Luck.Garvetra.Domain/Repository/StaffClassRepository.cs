using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for StaffClass; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class StaffClassRepository<TContext> : GenericRepositoryOfAllowRW<TContext, StaffClass>, IStaffClassRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public StaffClassRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
