/*
 * Binds GenericRepositoryOfAllowRW to GoodsShopSetting entities, passing context and readContext
 * to the base unchanged and adding no members; TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    public class GoodsShopSettingRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsShopSetting>, IGoodsShopSettingRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public GoodsShopSettingRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
