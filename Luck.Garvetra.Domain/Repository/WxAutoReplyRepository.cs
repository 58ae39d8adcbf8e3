using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.IRepository;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxAutoReply; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxAutoReplyRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxAutoReply>, IWxAutoReplyRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxAutoReplyRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
