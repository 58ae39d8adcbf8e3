using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WithdrawalOrder; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WithdrawalOrderRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WithdrawalOrder>, IWithdrawalOrderRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WithdrawalOrderRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
