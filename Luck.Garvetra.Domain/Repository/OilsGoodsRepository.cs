using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OilsGoods; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OilsGoodsRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OilsGoods>, IOilsGoodsRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OilsGoodsRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
