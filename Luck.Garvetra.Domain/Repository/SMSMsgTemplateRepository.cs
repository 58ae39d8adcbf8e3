using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for SMSMsgTemplate; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class SMSMsgTemplateRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SMSMsgTemplate>, ISMSMsgTemplateRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public SMSMsgTemplateRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
