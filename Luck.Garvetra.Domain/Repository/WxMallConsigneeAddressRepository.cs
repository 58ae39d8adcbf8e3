using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxMallConsigneeAddress; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxMallConsigneeAddressRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxMallConsigneeAddress>, IWxMallConsigneeAddressRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxMallConsigneeAddressRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
