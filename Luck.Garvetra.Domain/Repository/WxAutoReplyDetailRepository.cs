using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.IRepository;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxAutoReplyDetail; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxAutoReplyDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxAutoReplyDetail>, IWxAutoReplyDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxAutoReplyDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
