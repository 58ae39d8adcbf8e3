using System.Collections.Generic;
using System.Linq;
using Dapper;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// 加油订单查询: the member's (or, IsDaughterCard "1", the daughter card's) latest oil order
        /// not revoked: its first oil's class, name and gun, the litres of its oil lines, their
        /// unit and what the order took off; null when the member has none.
        /// </summary>
        public OilsConsumeLatelyOrderInfoDto FindOilsConsumeOrderInfoByMember(string memId, string isDaughterCard)
        {
            int oilsType = (int)OrderTypeEnum.OilsConsume;
            bool daughter = isDaughterCard == "1";
            var order = _OrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderType == oilsType && p.RevokeState == 0
                    && (daughter ? p.DaughterID == memId : p.MemID == memId))
                .OrderByDescending(p => p.CreateTime).FirstOrDefault();
            if (order == null)
            {
                return null;
            }
            var orderId = order.Id;
            var oils = _OilsOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId).FirstOrDefault();
            int oilsLine = (int)OrderDetailGoodsTypeEnum.Oils;
            var lines = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId && p.GoodsType == oilsLine).ToList();
            return new OilsConsumeLatelyOrderInfoDto
            {
                DiscountMoney = order.TotalMoney - order.DiscountMoney,
                OilsClassName = oils == null ? "" : oils.OilsClassName,
                GoodsName = oils == null ? "" : oils.GoodsName,
                OilGunNum = oils == null ? "" : oils.OilGunNum,
                TotalNum = lines.Sum(p => p.Number).ToString("0.##"),
                Unit = lines.Select(p => p.Unit).FirstOrDefault() ?? ""
            };
        }

        /// <summary>
        /// A member's (or daughter card's) oil orders not revoked, newest first, with their shop,
        /// cashier, the points they earned and what they took off; total gets the count.
        /// </summary>
        public List<OilsConsumeOrderInfoDto> GetOilsConsumeOrderInfoPageByMember(int page, int rows, string memId, string isDaughterCard, out int total)
        {
            var args = new DynamicParameters();
            args.Add("CompID", _WorkContext.CompID);
            args.Add("OrderType", (int)OrderTypeEnum.OilsConsume);
            args.Add("MemID", memId);
            args.Add("Skip", (page <= 0 ? 0 : page - 1) * rows);
            args.Add("Rows", rows);
            string from = @" FROM tbl_order_log a
                LEFT JOIN tbl_user c ON a.CreateUid=c.Id AND a.CompID=c.CompID
                LEFT JOIN tbl_shop s ON a.ShopID=s.Id AND a.CompID=s.CompID
                WHERE a.CompID=@CompID AND a.OrderType=@OrderType AND a.RevokeState=0 AND a." + (isDaughterCard == "1" ? "DaughterID" : "MemID") + "=@MemID";
            string sql = "SELECT a.BillCode,a.TotalPoint,s.ShopName,a.CreateTime,c.UserName,a.TotalMoney-a.DiscountMoney DiscountMoney,a.OrderType"
                + from + " ORDER BY a.CreateTime DESC LIMIT @Skip,@Rows; SELECT COUNT(1)" + from + ";";
            return _GarvetraDapperHelper.Instance.GetPaged<OilsConsumeOrderInfoDto>(sql, out total, args);
        }
    }
}
