/*
 * CompList_UserHis access layer: a thin GenericRepositoryOfAllowRW subclass that meets
 * ICompList_UserHisRepository through inherited members and forwards both contexts as received.
 */
using System.Linq.Expressions;
using System.Data.Entity;
using Luck.Common.Core.EntityFramework;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Repository
{
    public class CompList_UserHisRepository<TContext> : GenericRepositoryOfAllowRW<TContext, CompList_UserHis>, ICompList_UserHisRepository
     where TContext : DbContext, new()
    {
        public CompList_UserHisRepository(TContext context, TContext readContext) : base(context, readContext) { }
    }
}
