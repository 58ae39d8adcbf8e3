/*
 * Repository for CompList_Url records; every operation is inherited from
 * GenericRepositoryOfAllowRW, which gets context and readContext from this constructor unchanged
 * and in order.
 */
using System.Linq.Expressions;
using System.Data.Entity;
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Repository
{
    public class CompList_UrlRepository<TContext> : GenericRepositoryOfAllowRW<TContext, CompList_Url>, ICompList_UrlRepository
     where TContext : DbContext, new()
    {
        public CompList_UrlRepository(TContext context, TContext readContext) : base(context, readContext) { }
    }
}
