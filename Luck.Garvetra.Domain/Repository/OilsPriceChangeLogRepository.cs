using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OilsPriceChangeLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OilsPriceChangeLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OilsPriceChangeLog>, IOilsPriceChangeLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OilsPriceChangeLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
