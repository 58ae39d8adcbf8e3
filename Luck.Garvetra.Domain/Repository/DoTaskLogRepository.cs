using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for DoTaskLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class DoTaskLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, DoTaskLog>, IDoTaskLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public DoTaskLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
