using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxCard; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxCardRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxCard>, IWxCardRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxCardRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
