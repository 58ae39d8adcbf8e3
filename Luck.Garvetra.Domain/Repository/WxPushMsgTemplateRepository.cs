using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxPushMsgTemplate; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxPushMsgTemplateRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxPushMsgTemplate>, IWxPushMsgTemplateRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxPushMsgTemplateRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
