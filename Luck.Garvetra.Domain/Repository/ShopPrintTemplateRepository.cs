using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for ShopPrintTemplate; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class ShopPrintTemplateRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ShopPrintTemplate>, IShopPrintTemplateRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ShopPrintTemplateRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
