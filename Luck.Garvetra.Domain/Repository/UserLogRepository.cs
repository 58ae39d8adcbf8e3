using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for UserLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class UserLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, UserLog>, IUserLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public UserLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
