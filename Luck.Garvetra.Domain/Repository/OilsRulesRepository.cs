using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OilsRules; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OilsRulesRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OilsRules>, IOilsRulesRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OilsRulesRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
