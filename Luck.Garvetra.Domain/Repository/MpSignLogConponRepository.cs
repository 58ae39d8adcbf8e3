using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpSignLogConpon; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpSignLogConponRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpSignLogConpon>, IMpSignLogConponRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpSignLogConponRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
