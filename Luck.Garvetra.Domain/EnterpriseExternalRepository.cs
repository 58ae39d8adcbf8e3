/*
 * Binds GenericRepositoryOfAllowRW to EnterpriseExternal entities, passing context and readContext
 * to the base unchanged and adding no members; TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    public class EnterpriseExternalRepository<TContext> : GenericRepositoryOfAllowRW<TContext, EnterpriseExternal>, IEnterpriseExternalRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public EnterpriseExternalRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
