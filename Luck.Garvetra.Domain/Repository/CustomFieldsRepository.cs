using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for CustomFields; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class CustomFieldsRepository<TContext> : GenericRepositoryOfAllowRW<TContext, CustomFields>, ICustomFieldsRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public CustomFieldsRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
