using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for SigninPlaceMember; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class SigninPlaceMemberRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SigninPlaceMember>, ISigninPlaceMemberRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public SigninPlaceMemberRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
