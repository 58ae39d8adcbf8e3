using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxGroupSendMsg; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxGroupSendMsgRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxGroupSendMsg>, IWxGroupSendMsgRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxGroupSendMsgRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
