using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.IRepository.WeChat;

namespace Luck.Garvetra.Domain.Repository.WeChat
{
    /// <summary>
    /// Repository for OrderLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class WxMallOrderRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderLog>, IWxMallOrderRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public WxMallOrderRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
