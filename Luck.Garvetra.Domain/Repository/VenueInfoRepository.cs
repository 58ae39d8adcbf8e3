using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for VenueInfo; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class VenueInfoRepository<TContext> : GenericRepositoryOfAllowRW<TContext, VenueInfo>, IVenueInfoRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public VenueInfoRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
