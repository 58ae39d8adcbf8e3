using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for SysRefererConfig; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class SysRefererConfigRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SysRefererConfig>, ISysRefererConfigRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public SysRefererConfigRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
