/*
 * AgentAD repository whose behaviour lives wholly in GenericRepositoryOfAllowRW; the constructor
 * hands context and readContext to the base without changing either.
 */
using System.Linq.Expressions;
using System.Data.Entity;
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Repository
{
    public class AgentADRepository<TContext> : GenericRepositoryOfAllowRW<TContext, AgentAD>, IAgentADRepository
     where TContext : DbContext, new()
    {
        public AgentADRepository(TContext context, TContext readContext) : base(context, readContext) { }
    }
}
