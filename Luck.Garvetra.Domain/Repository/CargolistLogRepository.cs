/*
 * Binds GenericRepositoryOfAllowRW to CargolistLog entities; the constructor passes context and
 * readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class CargolistLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, CargolistLog>, ICargolistLogRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public CargolistLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
