using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OilsGun; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OilsGunRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OilsGun>, IOilsGunRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OilsGunRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
