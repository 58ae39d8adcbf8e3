using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxPushMsgCategoryTemplate; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxPushMsgCategoryTemplateRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxPushMsgCategoryTemplate>, IWxPushMsgCategoryTemplateRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxPushMsgCategoryTemplateRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
