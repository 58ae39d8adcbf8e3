using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for CustomPaymentType; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class CustomPaymentTypeRepository<TContext> : GenericRepositoryOfAllowRW<TContext, CustomPaymentType>, ICustomPaymentTypeRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public CustomPaymentTypeRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
