using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RoomChargeRule; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RoomChargeRuleRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RoomChargeRule>, IRoomChargeRuleRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RoomChargeRuleRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
