using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxFreightRulesTemplate; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxFreightRulesTemplateRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxFreightRulesTemplate>, IWxFreightRulesTemplateRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxFreightRulesTemplateRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
