using System;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class DataStatisticsService
    {
        /// <summary>
        /// 按日期获取门店统计数据: the statement of a shop the caller names (all shops when none),
        /// which the head shop may ask for any shop; a branch is held to its own shop.
        /// </summary>
        public DailyStatementStatisticsDto GetDailyStatementStatisticsByDateOtherShop(DateTime _SD, DateTime _ED, string shopId, string userId, int IsNewEdition = 0)
        {
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                shopId = _WorkContext.ShopID;
            }
            return GetDailyStatementStatisticsByDate(_SD, _ED, shopId, userId, IsNewEdition);
        }
    }
}
