using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for TagPrintDetail; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class TagPrintDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, TagPrintDetail>, ITagPrintDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public TagPrintDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
