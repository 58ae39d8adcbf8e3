/*
 * CompList repository resting entirely on GenericRepositoryOfAllowRW; the constructor passes both
 * DbContext instances to the base, and the class body holds nothing else.
 */
using System.Linq.Expressions;
using System.Data.Entity;
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Common.Core;

namespace Luck.Server.Repository
{
    public class CompListRepository<TContext> : GenericRepositoryOfAllowRW<TContext, CompList>, ICompListRepository
     where TContext : DbContext, new()
    {
        public CompListRepository(TContext context, TContext readContext) : base(context, readContext) { }


    }
}
