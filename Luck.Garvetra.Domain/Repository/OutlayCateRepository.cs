using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OutlayCate; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OutlayCateRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OutlayCate>, IOutlayCateRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OutlayCateRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
