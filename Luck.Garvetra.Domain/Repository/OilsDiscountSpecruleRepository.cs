using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OilsDiscountSpecrule; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OilsDiscountSpecruleRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OilsDiscountSpecrule>, IOilsDiscountSpecruleRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OilsDiscountSpecruleRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
