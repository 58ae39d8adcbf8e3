using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpHomeSettingGood; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpHomeSettingGoodRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpHomeSettingGood>, IMpHomeSettingGoodRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpHomeSettingGoodRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
