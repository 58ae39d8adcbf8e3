using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for WxMallEvaluation; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxMallEvaluationRepository<TContext> : GenericRepositoryOfAllowRW<TContext, WxMallEvaluation>, IWxMallEvaluationRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxMallEvaluationRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
