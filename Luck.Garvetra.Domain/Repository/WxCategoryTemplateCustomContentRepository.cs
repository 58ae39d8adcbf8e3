using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxCategoryTemplateCustomContent; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxCategoryTemplateCustomContentRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxCategoryTemplateCustomContent>, IWxCategoryTemplateCustomContentRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxCategoryTemplateCustomContentRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
