using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class OilsOrderService
    {
        /// <summary>
        /// 油品消费: the oil bill is written by the consume writer of the sales orders
        /// (OrderLogService), which keeps every row of one checkout in one unit of work.
        /// </summary>
        public ToResultJson SaveOilsConsumeOrder(OilsOrderDto inputDto, int IsSupplement = 0)
        {
            return new OrderLogService(_WorkContext).SaveOilsConsumeBill(inputDto, IsSupplement);
        }
    }
}
