/*
 * StaffQyUser repository built entirely on GenericRepositoryOfAllowRW; TContext must be a
 * DbContext with a parameterless constructor, and context and readContext pass through untouched.
 */
using System.Data.Entity;
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Repository
{
    public class StaffQyUserRepository<TContext> : GenericRepositoryOfAllowRW<TContext, StaffQyUser>, IStaffQyUserRepository
        where TContext : DbContext, new()
    {
        public StaffQyUserRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {

        }
    }
}
