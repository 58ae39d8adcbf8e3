/*
 * Binds GenericRepositoryOfAllowRW to CargolistDetail entities, passing context and readContext to
 * the base unchanged and adding no members; TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class CargolistDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, CargolistDetail>, ICargolistDetailRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public CargolistDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
