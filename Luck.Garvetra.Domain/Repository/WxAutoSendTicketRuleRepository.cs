using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxAutoSendTicketRule; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxAutoSendTicketRuleRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxAutoSendTicketRule>, IWxAutoSendTicketRuleRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxAutoSendTicketRuleRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
