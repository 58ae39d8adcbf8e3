using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxMember; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxMemberRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxMember>, IWxMemberRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxMemberRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
