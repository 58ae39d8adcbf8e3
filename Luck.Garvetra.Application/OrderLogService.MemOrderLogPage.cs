/*
 * Pages one member's orders from the order log and fills in their display names. The query is
 * counted for total before the page is taken by CreateTime descending. Shop names then come from
 * ShopInfoService's base list, operator names from one Master query over the page's distinct
 * operator ids, and each type name from its OrderTypeEnum description.
 */
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Enum;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO.Order;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// 会员消费记录: a member's settled, unrevoked orders (the ticket-collection orders left
        /// out), newest first, one page of them, each with its shop's and operator's names.
        /// </summary>
        public List<MemOrderLogDto> GetMemOrderLogPage(int page, int rows, string memId, out int total)
        {
            // total is 0 and the list empty when no member id is given.
            total = 0;
            if (string.IsNullOrWhiteSpace(memId))
            {
                return new List<MemOrderLogDto>();
            }

            // Only orders with IsResting 1 and RevokeState 0 that are not 收票 are counted and
            // listed.
            var query = _OrderLogRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.MemID == memId && p.IsResting == 1 && p.RevokeState == 0 && p.OrderType != (int)OrderTypeEnum.收票);
            total = query.Count();
            // The page skips (page − 1) × rows rows, e.g. page 3 of 20 rows skips 40 and takes the
            // next 20.
            var returnList = query.OrderByDescending(p => p.CreateTime)
                .Skip((page - 1) * rows).Take(rows)
                .Select(p => new MemOrderLogDto()
                {
                    Id = p.Id,
                    BillCode = p.BillCode,
                    OrderType = p.OrderType,
                    CreateTime = p.CreateTime,
                    TotalMoney = p.TotalMoney,
                    TotalPoint = p.TotalPoint,
                    DiscountMoney = p.DiscountMoney,
                    TotalNum = p.TotalNum,
                    ShopID = p.ShopID,
                    Remark = p.Remark,
                    ActivityAmount = p.ActivityAmount,
                    CouponAmount = p.CouponAmount,
                    ZeroAmount = p.ZeroAmount,
                    SingleAmount = p.SingleAmount,
                    UserID = p.CreateUid
                }).ToList();

            var shopBaseList = new ShopInfoService(_WorkContext).BaseList();
            // Operators are loaded in one query for the distinct ids on this page only.
            var userIds = returnList.Select(p => p.UserID).Distinct().ToList();
            var users = _MasterRepository.Get(p => p.CompID == _WorkContext.CompID && userIds.Contains(p.Id)).ToList();
            returnList.ForEach(x =>
            {
                var shop = shopBaseList.FirstOrDefault(p => p.Id == x.ShopID);
                // A shop or operator that is not found shows as an empty name.
                x.ShopName = shop == null ? "" : shop.ShopName;
                var user = users.FirstOrDefault(p => p.Id == x.UserID);
                x.UserName = user == null ? "" : user.UserName;
                x.TypeName = ((OrderTypeEnum)x.OrderType).GetDescription();
            });
            return returnList;
        }
    }
}
