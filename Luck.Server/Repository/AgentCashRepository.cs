/*
 * Exposes AgentCash data through GenericRepositoryOfAllowRW; it adds nothing, so
 * IAgentCashRepository is met by base members, and both contexts are forwarded as given.
 */
using System.Linq.Expressions;
using System.Data.Entity;
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Repository
{
    public class AgentCashRepository<TContext> : GenericRepositoryOfAllowRW<TContext, AgentCash>, IAgentCashRepository
     where TContext : DbContext, new()
    {
        public AgentCashRepository(TContext context, TContext readContext) : base(context, readContext) { }
    }
}
