using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpHomeSettingRecharge; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpHomeSettingRechargeRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpHomeSettingRecharge>, IMpHomeSettingRechargeRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpHomeSettingRechargeRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
