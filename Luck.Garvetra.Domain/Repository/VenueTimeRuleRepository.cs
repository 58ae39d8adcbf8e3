using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for VenueTimeRule; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class VenueTimeRuleRepository<TContext> : GenericRepositoryOfAllowRW<TContext, VenueTimeRule>, IVenueTimeRuleRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public VenueTimeRuleRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
