/*
 * Repository for SmsTimed entities; GenericRepositoryOfAllowRW supplies everything, and both
 * contexts pass through this constructor in their given order.
 */
using System.Linq.Expressions;
using System.Data.Entity;
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Repository
{
    public class SmsTimedRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SmsTimed>, ISmsTimedRepository
     where TContext : DbContext, new()
    {
        public SmsTimedRepository(TContext context, TContext readContext) : base(context, readContext) { }
    }
}
