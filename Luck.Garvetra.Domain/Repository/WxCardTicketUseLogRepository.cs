using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxCardTicketUseLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxCardTicketUseLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxCardTicketUseLog>, IWxCardTicketUseLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxCardTicketUseLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
