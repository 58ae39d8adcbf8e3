using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OilsPriceChangeRules; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OilsPriceChangeRulesRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OilsPriceChangeRules>, IOilsPriceChangeRulesRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OilsPriceChangeRulesRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
