using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxUserFans; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxUserFansRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxUserFans>, IWxUserFansRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxUserFansRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
