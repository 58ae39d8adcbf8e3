using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MPConsigneeAddress; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MPConsigneeAddressRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MPConsigneeAddress>, IMPConsigneeAddressRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MPConsigneeAddressRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
