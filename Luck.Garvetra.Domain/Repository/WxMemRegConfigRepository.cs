using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxMemRegConfig; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxMemRegConfigRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxMemRegConfig>, IWxMemRegConfigRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxMemRegConfigRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
