using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxReplyMsg; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxReplyMsgRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxReplyMsg>, IWxReplyMsgRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxReplyMsgRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
