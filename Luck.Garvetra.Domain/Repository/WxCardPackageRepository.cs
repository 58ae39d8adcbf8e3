using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxCardPackage; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxCardPackageRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxCardPackage>, IWxCardPackageRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxCardPackageRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
