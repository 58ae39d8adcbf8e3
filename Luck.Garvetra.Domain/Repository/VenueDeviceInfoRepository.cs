using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for VenueDeviceInfo; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class VenueDeviceInfoRepository<TContext> : GenericRepositoryOfAllowRW<TContext, VenueDeviceInfo>, IVenueDeviceInfoRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public VenueDeviceInfoRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
