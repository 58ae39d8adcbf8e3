using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpPrintSetting; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpPrintSettingRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpPrintSetting>, IMpPrintSettingRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpPrintSettingRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
