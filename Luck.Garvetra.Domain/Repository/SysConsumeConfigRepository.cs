using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for SysConsumeConfig; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class SysConsumeConfigRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SysConsumeConfig>, ISysConsumeConfigRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public SysConsumeConfigRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
