using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for VenueSetting; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class VenueSettingRepository<TContext> : GenericRepositoryOfAllowRW<TContext, VenueSetting>, IVenueSettingRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public VenueSettingRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
