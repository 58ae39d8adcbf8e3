/*
 * Binds GenericRepositoryOfAllowRW to CashierSetting entities; the constructor passes context and
 * readContext to the base unchanged, and TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    public class CashierSettingRepository<TContext> : GenericRepositoryOfAllowRW<TContext, CashierSetting>, ICashierSettingRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public CashierSettingRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
