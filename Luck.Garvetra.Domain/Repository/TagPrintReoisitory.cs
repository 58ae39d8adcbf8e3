using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for TagPrint; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class TagPrintReoisitory<TContext> : GenericRepositoryOfAllowRW<TContext, TagPrint>, ITagPrintRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public TagPrintReoisitory(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
