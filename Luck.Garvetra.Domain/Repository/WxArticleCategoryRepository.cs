using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxArticleCategory; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxArticleCategoryRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxArticleCategory>, IWxArticleCategoryRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxArticleCategoryRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
