using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxCardTicket; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxCardTicketRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxCardTicket>, IWxCardTicketRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxCardTicketRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
