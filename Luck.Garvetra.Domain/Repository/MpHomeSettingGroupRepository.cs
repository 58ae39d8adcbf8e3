using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpHomeSettingGroup; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpHomeSettingGroupRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpHomeSettingGroup>, IMpHomeSettingGroupRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpHomeSettingGroupRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
