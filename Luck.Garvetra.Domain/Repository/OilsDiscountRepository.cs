using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OilsDiscount; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OilsDiscountRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OilsDiscount>, IOilsDiscountRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OilsDiscountRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
