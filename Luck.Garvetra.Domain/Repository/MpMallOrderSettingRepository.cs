using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpMallOrderSetting; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpMallOrderSettingRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpMallOrderSetting>, IMpMallOrderSettingRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpMallOrderSettingRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
