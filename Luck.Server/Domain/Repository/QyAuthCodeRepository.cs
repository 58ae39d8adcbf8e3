/*
 * Data access for QyAuthCode with no members of its own; both DbContext instances go straight to
 * GenericRepositoryOfAllowRW, which also satisfies IQyAuthCodeRepository.
 */
using System.Data.Entity;
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Repository
{
    public class QyAuthCodeRepository<TContext> : GenericRepositoryOfAllowRW<TContext, QyAuthCode>, IQyAuthCodeRepository
        where TContext : DbContext, new()
    {
        public QyAuthCodeRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {

        }
    }
}
