using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpOrderNotice; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpOrderNoticeRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpOrderNotice>, IMpOrderNoticeRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpOrderNoticeRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
