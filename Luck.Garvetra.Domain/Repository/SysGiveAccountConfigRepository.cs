using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for SysGiveAccountConfig; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class SysGiveAccountConfigRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SysGiveAccountConfig>, ISysGiveAccountConfigRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public SysGiveAccountConfigRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
