using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for VenueRegion; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class VenueRegionRepository<TContext> : GenericRepositoryOfAllowRW<TContext, VenueRegion>, IVenueRegionRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public VenueRegionRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
