using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxMallOrderReceivingWay; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxMallOrderReceivingWayRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxMallOrderReceivingWay>, IWxMallOrderReceivingWayRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxMallOrderReceivingWayRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
