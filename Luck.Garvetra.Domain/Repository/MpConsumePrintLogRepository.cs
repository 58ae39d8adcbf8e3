using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpConsumePrintLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpConsumePrintLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpConsumePrintLog>, IMpConsumePrintLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpConsumePrintLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
