using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for TablesInfo; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class TablesInfoRepository<TContext> : GenericRepositoryOfAllowRW<TContext, TablesInfo>, ITablesInfoRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public TablesInfoRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
