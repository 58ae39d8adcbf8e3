using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.IRepository;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxReplyMaterial; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxReplyMaterialRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxReplyMaterial>, IWxReplyMaterialRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxReplyMaterialRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
