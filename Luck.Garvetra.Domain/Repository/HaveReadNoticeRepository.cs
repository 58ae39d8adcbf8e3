using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for HaveReadNotice; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class HaveReadNoticeRepository<TContext> : GenericRepositoryOfAllowRW<TContext, HaveReadNotice>, IHaveReadNoticeRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public HaveReadNoticeRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
