using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxMallShelvesGoods; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxMallShelvesGoodsRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxMallShelvesGoods>, IWxMallShelvesGoodsRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxMallShelvesGoodsRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
