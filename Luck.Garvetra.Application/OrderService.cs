using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Order upkeep after a resting (hanging) order took a deposit.
    /// </summary>
    public class OrderService : ServiceBase
    {
        private readonly IOrderLogRepository _OrderLogRepository;

        public OrderService(Luck.Server.Application.ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 定时任务抹零: once a deposit stands on the resting order, the rounding (ZeroAmount) it was
        /// rested with no longer fits what is still due, so it is cleared and the checkout rounds
        /// the rest afresh. An unknown order is refused; a checked-out one is left as it is.
        /// </summary>
        public ToResultJson PureTreatment(string orderId)
        {
            var order = _OrderLogRepository.GetAll(true).FirstOrDefault(s => s.CompID == _WorkContext.CompID && s.Id == orderId);
            if (order == null)
            {
                return new ToResultJson(0, "300901", "挂单订单信息不存在！");
            }
            if (order.IsResting == 0 && order.ZeroAmount != 0)
            {
                order.ZeroAmount = 0;
                _OrderLogRepository.Update(order);
                if (!_UnitOfWork.Commit())
                {
                    return new ToResultJson(0, "009902");
                }
            }
            return new ToResultJson(1, "000000");
        }
    }
}
