using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for SysBillRule; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class SysBillRuleRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SysBillRule>, ISysBillRuleRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public SysBillRuleRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
