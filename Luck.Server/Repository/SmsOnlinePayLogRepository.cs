/*
 * SmsOnlinePayLog repository that only fixes the entity type for GenericRepositoryOfAllowRW and
 * forwards context and readContext to its constructor unchanged.
 */
using System.Linq.Expressions;
using System.Data.Entity;
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Repository
{
    public class SmsOnlinePayLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SmsOnlinePayLog>, ISmsOnlinePayLogRepository
     where TContext : DbContext, new()
    {
        public SmsOnlinePayLogRepository(TContext context, TContext readContext) : base(context, readContext) { }
    }
}
