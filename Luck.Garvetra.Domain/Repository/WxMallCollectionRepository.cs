using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxMallCollection; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxMallCollectionRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxMallCollection>, IWxMallCollectionRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxMallCollectionRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
