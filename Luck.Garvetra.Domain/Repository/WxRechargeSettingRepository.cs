using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxRechargeSetting; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxRechargeSettingRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxRechargeSetting>, IWxRechargeSettingRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxRechargeSettingRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
