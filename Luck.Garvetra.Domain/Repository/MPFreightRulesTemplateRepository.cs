using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MPFreightRulesTemplate; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MPFreightRulesTemplateRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MPFreightRulesTemplate>, IMPFreightRulesTemplateRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MPFreightRulesTemplateRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
