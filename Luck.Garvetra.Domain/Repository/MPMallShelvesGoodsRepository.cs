using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MPMallShelvesGoods; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MPMallShelvesGoodsRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MPMallShelvesGoods>, IMPMallShelvesGoodsRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MPMallShelvesGoodsRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
