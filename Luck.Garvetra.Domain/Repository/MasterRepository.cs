using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for Master; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MasterRepository<TContext> : GenericRepositoryOfAllowRW<TContext, Master>, IMasterRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MasterRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
