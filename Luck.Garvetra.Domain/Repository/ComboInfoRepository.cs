/*
 * Binds GenericRepositoryOfAllowRW to ComboInfo entities; the constructor passes context and
 * readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class ComboInfoRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ComboInfo>, IComboInfoRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public ComboInfoRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
