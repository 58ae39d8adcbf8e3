using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxArticle; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxArticleRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxArticle>, IWxArticleRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxArticleRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
