using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MPMallShelvesGoodsInfo; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MPMallShelvesGoodsInfoRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MPMallShelvesGoodsInfo>, IMPMallShelvesGoodsInfoRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MPMallShelvesGoodsInfoRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
