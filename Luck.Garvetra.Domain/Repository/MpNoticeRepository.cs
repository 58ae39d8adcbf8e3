using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpNotice; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpNoticeRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpNotice>, IMpNoticeRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpNoticeRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
