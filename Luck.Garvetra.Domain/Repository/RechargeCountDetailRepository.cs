using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RechargeCountDetail; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RechargeCountDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RechargeCountDetail>, IRechargeCountDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RechargeCountDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
