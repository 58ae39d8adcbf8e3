/*
 * Binds AgentNotice to GenericRepositoryOfAllowRW and IAgentNoticeRepository; the only code is a
 * constructor that passes context and readContext through to the base class.
 */
using System.Linq.Expressions;
using System.Data.Entity;
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Repository
{
    public class AgentNoticeRepository<TContext> : GenericRepositoryOfAllowRW<TContext, AgentNotice>, IAgentNoticeRepository
     where TContext : DbContext, new()
    {
        public AgentNoticeRepository(TContext context, TContext readContext) : base(context, readContext) { }
    }
}
