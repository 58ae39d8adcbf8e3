using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxMallAdvert; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxMallAdvertRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxMallAdvert>, IWxMallAdvertRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxMallAdvertRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
