using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OilsClass; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OilsClassRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OilsClass>, IOilsClassRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OilsClassRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
