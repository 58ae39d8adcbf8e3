using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for SysMemberConfig; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class SysMemberConfigRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SysMemberConfig>, ISysMemberConfigRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public SysMemberConfigRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
