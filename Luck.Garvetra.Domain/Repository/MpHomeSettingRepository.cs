using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpHomeSetting; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpHomeSettingRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpHomeSetting>, IMpHomeSettingRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpHomeSettingRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
