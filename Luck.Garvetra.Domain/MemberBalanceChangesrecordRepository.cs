/*
 * Binds GenericRepositoryOfAllowRW to MemberBalanceChangesRecord entities, passing context and
 * readContext to the base unchanged and adding no members; TContext needs a parameterless
 * constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    public class MemberBalanceChangesrecordRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MemberBalanceChangesRecord>, IMemberBalanceChangesrecordRepository
       where TContext : System.Data.Entity.DbContext, new()
    {
        public MemberBalanceChangesrecordRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
