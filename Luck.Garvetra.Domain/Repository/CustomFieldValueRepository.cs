using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for CustomFieldValue; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class CustomFieldValueRepository<TContext> : GenericRepositoryOfAllowRW<TContext, CustomFieldValue>, ICustomFieldValueRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public CustomFieldValueRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
