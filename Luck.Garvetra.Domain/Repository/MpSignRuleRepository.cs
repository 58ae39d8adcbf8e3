using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpSignRule; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpSignRuleRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpSignRule>, IMpSignRuleRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpSignRuleRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
