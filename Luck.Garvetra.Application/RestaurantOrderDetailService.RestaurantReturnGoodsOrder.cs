using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class RestaurantOrderDetailService
    {
        /// <summary>
        /// 餐饮退货: dishes returned from a paid restaurant order become a return order of the sales
        /// order, written by the sales orders' return (OrderLogService) with its refund (no revoke
        /// password: the dish return is the waiter's own step).
        /// </summary>
        public ToResultJson RestaurantReturnGoodsOrder(ReturnGoodsBillDto inputDto)
        {
            return new OrderLogService(_WorkContext).ReturnGoods(inputDto, false);
        }
    }
}
