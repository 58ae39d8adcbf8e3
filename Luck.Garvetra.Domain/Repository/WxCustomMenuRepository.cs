using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxCustomMenu; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxCustomMenuRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxCustomMenu>, IWxCustomMenuRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxCustomMenuRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
