/*
 * Repository for ValueServiceLog records; all operations are inherited from
 * GenericRepositoryOfAllowRW, which gets both contexts from this constructor as passed.
 */
using System.Linq.Expressions;
using System.Data.Entity;
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Repository
{
    public class ValueServiceLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ValueServiceLog>, IValueServiceLogRepository
     where TContext : DbContext, new()
    {
        public ValueServiceLogRepository(TContext context, TContext readContext) : base(context, readContext) { }
    }
}
