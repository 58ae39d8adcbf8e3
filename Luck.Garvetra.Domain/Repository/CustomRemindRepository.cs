using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for CustomRemind; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class CustomRemindRepository<TContext> : GenericRepositoryOfAllowRW<TContext, CustomRemind>, ICustomRemindRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public CustomRemindRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
