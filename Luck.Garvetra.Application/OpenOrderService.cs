/*
 * Builds two views of open orders for the company and shop held in the work context: a flat list
 * of orders filtered by rest state, open type, member search text and staff, and a per-room list
 * that pairs each non-deleted room with its open orders. Both methods read order headers with raw
 * SQL through the Dapper helper. They then load detail lines, timed-goods lines and commission
 * logs for all returned order ids in three batched repository calls and join them in memory per
 * order. Each order gets a de-duplicated staff list, display detail lines, a total summed from
 * detail TotalMoney, an elapsed "hours:minutes" use time and a deposit flag from
 * AdvanceChargeService.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 开台服务
    /// </summary>
    public class OpenOrderService : BusinessService
    {
        /// <summary>
        /// CompID and ShopID, which scope every query below, come from the work context passed to
        /// the base service.
        /// </summary>
        public OpenOrderService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Null is returned unchanged, and AppendFormat renders a null argument as an empty
            // string, so a missing value becomes '' inside the quotes.
            if (value == null)
            {
                return value;
            }
            // Backslashes are doubled, then single quotes are doubled. For example, O'Neil\A
            // becomes O''Neil\\A, so the value stays inside its quoted literal.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 获取所有挂单
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetAllRestingOrder(SearchRestingDto dto)
        {
            // Status starts at 0 and is set to 1 only after every order has been assembled.
            var result = new ToResultJson { status = 0, code = "000000" };
            // This first WHERE clause targets the commission log table. It uses the same rest
            // state, company and shop, plus the optional staff and staff class, to find orders on
            // which the chosen staff earned commission.
            var sb = new StringBuilder();
            sb.Append(" WHERE IsResting=" + dto.rest);
            sb.AppendFormat(" AND CompID={0}", _WorkContext.CompID);
            sb.AppendFormat(" AND ShopID='{0}'", _WorkContext.ShopID);
            if (!string.IsNullOrEmpty(dto.staffID))
            {
                sb.AppendFormat(" AND StaffID='{0}'", EscapeSql(dto.staffID));
            }
            if (!string.IsNullOrEmpty(dto.staffClsId))
            {
                sb.AppendFormat(" AND StaffClass='{0}'", EscapeSql(dto.staffClsId));
            }
            //根据提成员工查询
            var tempExistOrderIds = _GarvetraDapperWriteHelper.Instance.Get<OrderCommissionLog>($@"SELECT * FROM tbl_order_commission_log {sb.ToString()}").Select(x => x.OrderID).ToList();
            // The builder is reset for the order query. That query already ends in "WHERE 1=1", so
            // every condition here starts with AND.
            sb = new StringBuilder();
            sb.AppendFormat(" AND o.CompID={0}", _WorkContext.CompID);
            sb.AppendFormat(" AND o.ShopID='{0}'", _WorkContext.ShopID);
            sb.AppendFormat(" AND o.OpenType={0}", dto.openType);
            sb.AppendFormat(" AND o.IsResting={0}", dto.rest);
            if (!string.IsNullOrWhiteSpace(dto.CardID))
            {
                // One search term is matched exactly against card number, mobile, outside card id,
                // plate number and hand code, and as a substring of the card name.
                sb.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.OutCardID='{0}' OR m.PlateNumber='{0}' OR m.CardName LIKE '%{0}%' OR o.HandCode='{0}')", EscapeSql(dto.CardID));
            }
            // When a staff or staff-class filter is set and commission logs matched, an order is
            // kept if its id is among them or its opener is the staff. With only a class given,
            // staffID is null, so the opener test compares against ''.
            if ((!string.IsNullOrEmpty(dto.staffClsId) || !string.IsNullOrEmpty(dto.staffID)) && tempExistOrderIds.Count > 0)
            {
                sb.AppendFormat(" AND (o.Id IN({0}) OR o.OpenStaffID ='{1}')", tempExistOrderIds.Join(","), EscapeSql(dto.staffID));
            }
            else if (!string.IsNullOrEmpty(dto.staffID))
            {
                sb.AppendFormat(" AND o.OpenStaffID ='{0}'", EscapeSql(dto.staffID));
            }
            else if (!string.IsNullOrEmpty(dto.staffClsId))
            {
                sb.Append(" AND 1=0");
            }
            // Orders come back newest first, and that order is kept in the response.
            var openOrderDtos = base._GarvetraDapperWriteHelper.Instance.Get<OpenOrderOutputDto>($@"SELECT o.BillCode,o.CreateTime,o.HandCode,o.Id,o.MemID,o.OrderType,o.TotalMoney,m.CardName,s.StaffName FROM tbl_order_log o LEFT JOIN tbl_member_card m ON o.MemID = m.Id LEFT JOIN tbl_staff s ON o.OpenStaffID = s.Id  WHERE 1=1 {sb.ToString()} ORDER BY o.CreateTime DESC");
            var opIds = openOrderDtos.Select(x => x.Id).ToList();
            // The three batched loads fetch every related row once for all order ids, and the loop
            // below filters them per order in memory.
            var orderDetailList = _OrderDetailRepository.Get(x => x.CompID == _WorkContext.CompID && opIds.Contains(x.OrderID), null, false);
            var orderTimeDetailList = _OrderGoodsTimeDetailRepository.Get(x => x.CompID == _WorkContext.CompID && opIds.Contains(x.OrderID), null, false);
            var orderComList = _OrderCommissionLogRepository.Get(p => opIds.Contains(p.OrderID) && p.CompID == _WorkContext.CompID, null, false);
            var itemTotalMoney = 0M;
            if (openOrderDtos != null && openOrderDtos.Count > 0)
            {
                foreach (var item in openOrderDtos)
                {
                    itemTotalMoney = 0M;
                    item.comList = new List<OrderCommissionOutputDto>();
                    // The opener's name goes first in comList and carries no Id or AssignType.
                    if (!string.IsNullOrEmpty(item.StaffName))
                    {
                        var com = new OrderCommissionOutputDto();
                        com.StaffName = item.StaffName;
                        item.comList.Add(com);
                    }
                    var tempCmsList = orderComList.Where(x => x.OrderID == item.Id).ToList();
                    if (tempCmsList != null && tempCmsList.Count > 0)
                    {
                        foreach (var com in tempCmsList)
                        {
                            // Entries are de-duplicated by StaffName. For example, opener Li plus
                            // commission logs for Li and Wang gives [Li, Wang].
                            if (!item.comList.Any(x => x.StaffName == com.StaffName))
                            {
                                var tempcom = new OrderCommissionOutputDto();
                                tempcom.Id = com.Id;
                                tempcom.StaffName = com.StaffName;
                                tempcom.AssignType = com.AssignType;
                                item.comList.Add(tempcom);
                            }
                        }
                    }

                    item.detailList = new List<OrderDetailOutputDto>();
                    if (orderDetailList != null && orderDetailList.Any())
                    {
                        var tempdtlist = orderDetailList.Where(x => x.OrderID == item.Id);
                        if (tempdtlist != null && tempdtlist.Any())
                        {
                            foreach (var tempdetail in tempdtlist)
                            {
                                var detailDto = new OrderDetailOutputDto();
                                detailDto.Id = tempdetail.Id;
                                detailDto.GoodsName = tempdetail.GoodsName;
                                // The shown price is the line amount. For example, price 12.5 with
                                // number 2 shows 25, and GoodsType 4 lines show 0. The order total
                                // uses each line's TotalMoney instead, so it need not equal the
                                // sum of the shown prices.
                                detailDto.Price = tempdetail.Price * tempdetail.Number;
                                detailDto.GoodsType = tempdetail.GoodsType;
                                if (tempdetail.GoodsType == 4)
                                {
                                    detailDto.Price = 0M;
                                }
                                itemTotalMoney += tempdetail.TotalMoney;
                                item.detailList.Add(detailDto);
                            }
                        }
                    }

                    if (orderTimeDetailList != null && orderTimeDetailList.Any())
                    {
                        // Timed lines must also carry an OrderCreateTime equal to the order's
                        // CreateTime. They are listed with price 0 and add nothing to the total.
                        var timedts = orderTimeDetailList.Where(x => x.OrderID == item.Id && x.OrderCreateTime == item.CreateTime);
                        if (timedts != null && timedts.Any())
                        {
                            foreach (var tempdetail in timedts)
                            {
                                var detailDto = new OrderDetailOutputDto();
                                detailDto.Id = tempdetail.Id.ToString();
                                detailDto.GoodsName = tempdetail.GoodsName;
                                detailDto.Price = 0M;
                                detailDto.GoodsType = tempdetail.GoodsType;
                                item.detailList.Add(detailDto);
                            }
                        }
                    }

                    #region 计算使用时长
                    // Both the order's CreateTime number and the current time are formatted with
                    // seconds written as 00 before subtracting, so the span counts whole minutes.
                    var start = Convert.ToDateTime(item.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:00"));
                    var end = Convert.ToDateTime(DateTime.Now.ToLongValue().ToString().NumberToDate("yyyy-MM-dd HH:mm:00"));
                    var counter = end.Subtract(start);
                    // Days are folded into hours and minutes are not zero-padded. For example, 1
                    // day 2 hours 5 minutes gives "26:5", and 45 minutes gives "0:45".
                    if (counter.Days > 0)
                    {
                        item.UseTime = (counter.Days * 24 + counter.Hours) + ":" + counter.Minutes;
                    }
                    else
                    {
                        item.UseTime = counter.Hours + ":" + counter.Minutes;
                    }
                    #endregion
                    // The total read from the order row is replaced by the sum of its detail
                    // TotalMoney values.
                    item.TotalMoney = itemTotalMoney;

                    // A new service instance is created and one deposit lookup runs for each
                    // order's BillCode.
                    item.IsAdvanceCharge = new AdvanceChargeService(_WorkContext).IsExistDeposit(item.BillCode);
                }
            }
            result.status = 1;
            result.data = openOrderDtos;
            return result;
        }

        /// <summary>
        /// 获取开台包房列表
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetAllRoomRestingOrderList(SearchRoomRestingDto dto)
        {
            // One entry per remaining room, in repository order, each holding that room's open
            // orders.
            var result = new List<RoomOpenOrdertListDto>();
            var roomList = _RoomInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.IsDelete == 0, null, true);
            // No rooms for the shop returns status 1 with an empty list rather than an error.
            if (roomList == null || !roomList.Any())
            {
                return new ToResultJson(1, "000000", "", result);
            }
            if (!string.IsNullOrWhiteSpace(dto.RegionID))
            {
                roomList = roomList.Where(p => p.RegionID == dto.RegionID).ToList();
            }
            if (!string.IsNullOrWhiteSpace(dto.RoomID))
            {
                // RoomID removes that one room from the list; it does not select it.
                roomList = roomList.Where(p => p.Id != dto.RoomID).ToList();
            }
            if (roomList == null || !roomList.Any())
            {
                return new ToResultJson(1, "000000", "", result);
            }
            var sb = new StringBuilder();
            // Only orders with a non-empty RoomID, OpenType 2, IsResting 3 or 4 and RevokeState 0
            // in this company and shop are read, newest first. The string uses no request values
            // except context ids.
            sb.Append(" SELECT o.Id,o.BillCode,o.OrderType,o.HandCode,o.CreateTime,o.TotalMoney,o.RoomID,o.MemID,m.CardName,m.CardID");
            sb.Append("  FROM tbl_order_log o LEFT JOIN tbl_member_card m ON o.MemID = m.Id where o.RoomID<>'' and o.RoomID is not null  ");
            sb.AppendFormat(" and o.OpenType=2 and o.IsResting in(3,4) AND o.CompID={0} AND o.ShopID='{1}'", _WorkContext.CompID, _WorkContext.ShopID);
            sb.Append(" and o.RevokeState=0 ");
            sb.Append(" ORDER BY o.CreateTime DESC  ");

            var orderList = _GarvetraDapperWriteHelper.Instance.Get<RoomOpenOrderOutputDto>(sb.ToString());

            var orderIds = orderList.Select(x => x.Id).ToList();
            var orderDetailList = _OrderDetailRepository.Get(x => x.CompID == _WorkContext.CompID && orderIds.Contains(x.OrderID), null, false);
            var orderTimeDetailList = _OrderGoodsTimeDetailRepository.Get(x => x.CompID == _WorkContext.CompID && orderIds.Contains(x.OrderID), null, false);
            var orderComList = _OrderCommissionLogRepository.Get(p => orderIds.Contains(p.OrderID) && p.CompID == _WorkContext.CompID, null, false);
            // The search only narrows the rooms. A room is kept if its name contains the text or
            // it holds an order whose CardID or HandCode equals it or whose CardName contains it.
            // A kept room still shows all of its orders, not just the matching one.
            if (!string.IsNullOrWhiteSpace(dto.SearchStr))
            {
                if (orderList != null && orderList.Any())
                {
                    var temp = orderList.Where(p => p.CardID == dto.SearchStr || (p.CardName != null && p.CardName.Contains(dto.SearchStr)) || p.HandCode == dto.SearchStr).ToList();
                    if (temp==null || !temp.Any())
                    {
                        roomList = roomList.Where(p => p.RoomName.Contains(dto.SearchStr)).ToList();
                    }
                    else
                    {
                        var roomIds = temp.Select(p => p.RoomID).ToArray();
                        roomList = roomList.Where(p => roomIds.Contains(p.Id) || p.RoomName.Contains(dto.SearchStr)).ToList();
                    }
                }
                else
                {
                    roomList = roomList.Where(p => p.RoomName.Contains(dto.SearchStr)).ToList();
                }

                // If the search leaves no room, an empty list is returned with status 1.
                if (roomList == null || !roomList.Any())
                {
                    return new ToResultJson(1, "000000", "", result);
                }
            }
            var itemTotalMoney=0M;
            foreach (var itm in roomList)
            {
                itemTotalMoney = 0M;
                var oitm = new RoomOpenOrdertListDto();
                oitm.RoomID = itm.Id;
                oitm.RoomName = itm.RoomName;
                oitm.RoomStatus = itm.RoomStatus;
                // The room total adds the shown line prices of all its orders, with GoodsType 4 at
                // 0. For example, lines of 25 and 10 across two orders give 35, while each order's
                // own TotalMoney uses line TotalMoney.
                oitm.TotalMoney = 0M;
                oitm.OrderList = new List<RoomOpenOrderOutputDto>();
                if (orderList != null && orderList.Any())
                {
                    // Orders whose RoomID is not among the filtered rooms are never attached to
                    // any entry.
                    var temp = orderList.Where(p => p.RoomID == itm.Id);
                    if (temp!=null&&temp.Any())
                    {
                        foreach (var item in temp)
                        {
                            itemTotalMoney = 0M;
                            item.comList = new List<OrderCommissionOutputDto>();
                            // Unlike the flat list, the opener is not added here, so comList holds
                            // only commission staff, de-duplicated by name.
                            var tempCmsList = orderComList.Where(x => x.OrderID == item.Id).ToList();
                            if (tempCmsList != null && tempCmsList.Count > 0)
                            {
                                foreach (var com in tempCmsList)
                                {
                                    if (!item.comList.Any(x => x.StaffName == com.StaffName))
                                    {
                                        var tempcom = new OrderCommissionOutputDto();
                                        tempcom.Id = com.Id;
                                        tempcom.StaffName = com.StaffName;
                                        tempcom.AssignType = com.AssignType;
                                        item.comList.Add(tempcom);
                                    }
                                }
                            }

                            item.detailList = new List<OrderDetailOutputDto>();
                            if (orderDetailList != null && orderDetailList.Any())
                            {
                                var tempdtlist = orderDetailList.Where(x => x.OrderID == item.Id);
                                if (tempdtlist != null && tempdtlist.Any())
                                {
                                    foreach (var tempdetail in tempdtlist)
                                    {
                                        var detailDto = new OrderDetailOutputDto();
                                        detailDto.Id = tempdetail.Id;
                                        detailDto.GoodsName = tempdetail.GoodsName;
                                        detailDto.Price = tempdetail.Price * tempdetail.Number;
                                        detailDto.GoodsType = tempdetail.GoodsType;
                                        if (tempdetail.GoodsType == 4)
                                        {
                                            detailDto.Price = 0M;
                                        }
                                        item.detailList.Add(detailDto);
                                        oitm.TotalMoney += detailDto.Price;
                                        itemTotalMoney += tempdetail.TotalMoney;
                                    }
                                }
                            }
                            if (orderTimeDetailList != null && orderTimeDetailList.Any())
                            {
                                // Timed lines are matched by both order id and creation time,
                                // shown at price 0 and left out of both totals.
                                var timedts = orderTimeDetailList.Where(x => x.OrderID == item.Id && x.OrderCreateTime == item.CreateTime);
                                if (timedts != null && timedts.Any())
                                {
                                    foreach (var tempdetail in timedts)
                                    {
                                        var detailDto = new OrderDetailOutputDto();
                                        detailDto.Id = tempdetail.Id.ToString();
                                        detailDto.GoodsName = tempdetail.GoodsName;
                                        detailDto.Price = 0M;
                                        detailDto.GoodsType = tempdetail.GoodsType;
                                        item.detailList.Add(detailDto);
                                    }
                                }
                            }

                            #region 计算使用时长
                            // Use time is computed as in the flat list: minute-truncated times
                            // give "hours:minutes" with days folded into hours.
                            var start = Convert.ToDateTime(item.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:00"));
                            var end = Convert.ToDateTime(DateTime.Now.ToLongValue().ToString().NumberToDate("yyyy-MM-dd HH:mm:00"));
                            var counter = end.Subtract(start);
                            if (counter.Days > 0)
                            {
                                item.UseTime = (counter.Days * 24 + counter.Hours) + ":" + counter.Minutes;
                            }
                            else
                            {
                                item.UseTime = counter.Hours + ":" + counter.Minutes;
                            }
                            #endregion
                            item.TotalMoney = itemTotalMoney;

                            // Each order gets its own deposit lookup by BillCode, one call per
                            // order in every room.
                            item.IsAdvanceCharge = new AdvanceChargeService(_WorkContext).IsExistDeposit(item.BillCode);
                            oitm.OrderList.Add(item);
                        }
                    }
                }
                // Rooms without open orders are still returned, with an empty OrderList and a
                // total of 0.
                result.Add(oitm);
            }

            // The result always has status 1, including when the list is empty.
            return new ToResultJson(1, "000000", "", result);
        }

    }
}
