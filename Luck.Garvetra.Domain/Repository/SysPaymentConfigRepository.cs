using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for SysPaymentConfig; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class SysPaymentConfigRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SysPaymentConfig>, ISysPaymentConfigRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public SysPaymentConfigRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
