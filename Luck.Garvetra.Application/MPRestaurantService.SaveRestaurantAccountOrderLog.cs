using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class MPRestaurantService
    {
        /// <summary>
        /// 扫码点餐支付保存: written by the consume writer of the sales orders (OrderLogService),
        /// which keeps the restaurant order, the sales order and its payments in one unit of work.
        /// </summary>
        public ToResultJson SaveRestaurantAccountOrderLog(MPRestaurantConsumeBillDto inputDto)
        {
            return new OrderLogService(_WorkContext).SaveRestaurantAccountBill(inputDto);
        }
    }
}
