using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MasterRole; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MasterRoleRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MasterRole>, IMasterRoleRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MasterRoleRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
