using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for VenueCombo; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class VenueComboRepository<TContext> : GenericRepositoryOfAllowRW<TContext, VenueCombo>, IVenueComboRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public VenueComboRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
