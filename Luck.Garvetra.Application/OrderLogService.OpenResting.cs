/*
 * Opens and reads orders that stand unpaid on a room. SaveOpenRestingOrder chains three steps.
 * BeginOpenOrder builds the order head through BeginConsumeSave. AddOpenOrderLines writes goods
 * lines, timed lines and serving staff. EndOpenOrder marks the room occupied and writes the order
 * unpaid. GetRestingOpenOrder rebuilds one standing order for settlement, pricing each running
 * timed line up to a take time. GetRoomRestingOrderList lists a room's standing orders with their
 * lines and the time used. AddRestingGoodsInfo copies goods fields onto a read line for both
 * readers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 开台: an order opened on a room or table (or a hand code) and settled later by a goods
    /// consume naming it. It stands unpaid (IsResting 4 opened, 3 ordered from the restaurant)
    /// with its goods lines, its timed lines (tbl_order_goodstime_detail, running from their start
    /// until the bill) and the staff who serve it (tbl_order_commission_log); nothing is taken from
    /// the member or the stock until it is settled. Its room is occupied while it stands.
    /// </summary>
    public partial class OrderLogService
    {
        /// <summary>
        /// 保存开台方案: a new opened order, or the opened order named (Order.OrderID) with its lines,
        /// timed lines and serving staff replaced by the ones sent. Answers its id and bill code.
        /// </summary>
        public ToResultJson SaveOpenRestingOrder(OpenRestingDto inputDto)
        {
            if (inputDto == null || inputDto.Order == null)
            {
                return new ToResultJson(0, "300006");
            }
            ConsumeSave s;
            RoomInfo room;
            // A null detail list becomes empty, so an order can be opened with no lines at all.
            var details = inputDto.Details ?? new List<OpenDetailInputDto>();
            Dictionary<OpenDetailInputDto, OrderGoodsTimeDetail> timedRows;
            // Lines are only written when the head was accepted. Passing true replaces the
            // standing order's timed lines and staff rather than adding to them.
            var refused = BeginOpenOrder(inputDto.Order, true, out s, out room)
                ?? AddOpenOrderLines(s, details, true, out timedRows);
            if (refused != null)
            {
                return refused;
            }
            // A sent state above 1 is kept (3 stays 3); 0 or 1 falls back to 已开台.
            return EndOpenOrder(s, room, inputDto.Order.IsResting > 1 ? inputDto.Order.IsResting : (int)OrderRestState.已开台);
        }

        /// <summary>
        /// The head of an opened order: the order named must stand (not settled, not revoked) and
        /// keeps its id, bill code, opening time and, where the call leaves them out, its room,
        /// staff, hand code, remark and deposit; the room named must exist. With replaceLines false
        /// the order's lines stay and the new ones are added to them.
        /// </summary>
        private ToResultJson BeginOpenOrder(RestingOrderInputDto input, bool replaceLines, out ConsumeSave s, out RoomInfo room)
        {
            s = null;
            room = null;
            OrderLog standing = null;
            if (!string.IsNullOrWhiteSpace(input.OrderID))
            {
                var orderId = input.OrderID;
                // A row whose IsResting is 1 is not matched, so it is refused like a missing or
                // revoked order.
                standing = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId && p.IsResting != 1);
                if (standing == null || standing.RevokeState == 1)
                {
                    return new ToResultJson(0, "300006");
                }
                // The injected head carries the standing order's opening time instead of a new
                // one.
                input.CreateTime = standing.CreateTime;
            }
            // The standing order's room is used only when the call names none.
            var roomId = string.IsNullOrWhiteSpace(input.RoomID) && standing != null ? standing.RoomID : input.RoomID;
            if (!string.IsNullOrWhiteSpace(roomId))
            {
                // Deleted rooms are not found and refuse the save.
                room = _RoomInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == roomId && p.IsDelete == 0);
                if (room == null)
                {
                    return new ToResultJson(0, "009905", "房台信息不存在");
                }
            }
            var order = new ConsumeOrderInputDto();
            order.InjectFrom(input);
            // Only when lines are added is the named id cleared here; the standing id, bill code
            // and row are then put back onto the head below.
            if (!replaceLines)
            {
                order.OrderID = null;
            }
            // An OrderType of 0 or less becomes a goods consume; no password, daughter card or
            // supplement flag is passed.
            var refused = BeginConsumeSave(order, new ConsumeBillBaseDto(), null, null, input.OrderType > 0 ? input.OrderType : (int)OrderTypeEnum.GoodsConsume,
                BillTypeEnum.OrderLog, 0, out s, true);
            if (refused != null)
            {
                return refused;
            }
            s.TakeGoods = false;
            var model = s.Order;
            model.HandCode = input.HandCode;
            model.AdvanceChargeAmount = input.AdvanceChargeAmount;
            if (standing != null)
            {
                if (!replaceLines)
                {
                    model.Id = standing.Id;
                    model.BillCode = standing.BillCode;
                    s.Resting = standing;
                }
                // Null fields, and an OpenType of 0, take the standing order's values.
                model.OpenStaffID = model.OpenStaffID ?? standing.OpenStaffID;
                model.OpenType = model.OpenType == 0 ? standing.OpenType : model.OpenType;
                model.HandCode = model.HandCode ?? standing.HandCode;
                model.Remark = model.Remark ?? standing.Remark;
                // A deposit of 0 sent keeps the standing one: standing 200 and sent 0 give 200.
                model.AdvanceChargeAmount = input.AdvanceChargeAmount == 0 ? standing.AdvanceChargeAmount : input.AdvanceChargeAmount;
            }
            if (room != null)
            {
                model.RoomID = room.Id;
                model.RoomName = room.RoomName;
                // With a room, an OpenType still 0 becomes 2.
                model.OpenType = model.OpenType == 0 ? 2 : model.OpenType;
            }
            return null;
        }

        /// <summary>
        /// The lines of an opened order: goods lines as order details (nothing taken yet); a timed
        /// line (GoodsType 3) runs from its start (now when none is sent) in the timed lines, one
        /// already running (IndustryObjectID) keeps its start; the staff of each line's ComList
        /// serve the order. Replacing, the timed lines and staff not sent any more go. timedRows
        /// hands back each timed line's row (its id is the database's once saved).
        /// </summary>
        private ToResultJson AddOpenOrderLines(ConsumeSave s, List<OpenDetailInputDto> details, bool replace, out Dictionary<OpenDetailInputDto, OrderGoodsTimeDetail> timedRows)
        {
            timedRows = new Dictionary<OpenDetailInputDto, OrderGoodsTimeDetail>();
            var model = s.Order;
            var countCardUseIds = new List<string>();
            // Non-timing lines go through the shared consume detail path; Cast requires each
            // OpenDetailInputDto to be a ConsumeOrderDetailInputDto.
            var refused = AddConsumeDetails(s, details.Where(p => p.GoodsType != (int)OrderDetailGoodsTypeEnum.Timing).Cast<ConsumeOrderDetailInputDto>().ToList(), ref countCardUseIds, false);
            if (refused != null)
            {
                return refused;
            }
            // Every timed row of the order, ended ones included, can be matched by id below.
            var running = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id).ToList();
            var kept = new List<long>();
            foreach (var item in details.Where(p => p.GoodsType == (int)OrderDetailGoodsTypeEnum.Timing))
            {
                long timedId;
                // Uses IndustryObjectID, else ClockStopGoodsTimeDetailID. An unparsable or blank
                // id leaves 0, which matches no row here, so a new timed row is started.
                long.TryParse(string.IsNullOrWhiteSpace(item.IndustryObjectID) ? item.ClockStopGoodsTimeDetailID : item.IndustryObjectID, out timedId);
                // Only rows of this order can be matched.
                var timed = running.FirstOrDefault(p => p.Id == timedId);
                if (timed == null)
                {
                    var goodsId = item.GoodsID;
                    var goods = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == goodsId);
                    if (goods == null)
                    {
                        return new ToResultJson(0, "300061");
                    }
                    timed = new OrderGoodsTimeDetail
                    {
                        CompID = model.CompID,
                        OrderID = model.Id,
                        GoodsID = goods.Id,
                        GoodsCode = goods.GoodsCode,
                        GoodsName = goods.GoodsName,
                        GoodsType = (int)OrderDetailGoodsTypeEnum.Timing,
                        StartTime = item.StartTime > 0 ? item.StartTime : DateTime.Now.ToLongValue(),
                        OrderCreateTime = model.CreateTime,
                        RefundableQty = 1,
                        CreateUid = _WorkContext.UID,
                        CreateTime = DateTime.Now.ToLongValue()
                    };
                    _OrderGoodsTimeDetailRepository.Create(timed);
                }
                else
                {
                    // A matched row keeps its StartTime.
                    _OrderGoodsTimeDetailRepository.Update(timed);
                }
                timed.Staff = JsonConvert.SerializeObject(item.Staffs ?? new List<OrderStaffCommissionDto>());
                timedRows[item] = timed;
                kept.Add(timed.Id);
            }
            var serving = _OrderCommissionLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id).ToList();
            if (replace)
            {
                // Replacing removes only running rows (EndTime 0) that were not sent again; ended
                // rows stay.
                foreach (var timed in running.Where(p => !kept.Contains(p.Id) && p.EndTime == 0))
                {
                    _OrderGoodsTimeDetailRepository.Delete(timed);
                }
                // Replacing drops every serving staff log, so the loop below re-creates all staff
                // sent.
                foreach (var log in serving)
                {
                    _OrderCommissionLogRepository.Delete(log);
                }
                serving.Clear();
            }
            foreach (var staff in details.Where(p => p.ComList != null).SelectMany(p => p.ComList).Where(p => !string.IsNullOrWhiteSpace(p.StaffID)))
            {
                // One log per StaffID and AssignType. Because new logs join the list, a staff
                // member named with the same AssignType on two lines gets a single log.
                if (serving.Any(p => p.StaffID == staff.StaffID && p.AssignType == staff.AssignType))
                {
                    continue;
                }
                var log = new OrderCommissionLog
                {
                    Id = IdWorker.Current.nextId(),
                    OrderID = model.Id,
                    ShopID = model.ShopID,
                    StaffID = staff.StaffID,
                    StaffName = staff.StaffName,
                    AssignType = staff.AssignType
                };
                log.Create(_WorkContext.User);
                serving.Add(log);
                _OrderCommissionLogRepository.Create(log);
            }
            return null;
        }

        /// <summary>
        /// The opened order written unpaid as the state given, its room occupied; the room cache
        /// is dropped once saved.
        /// </summary>
        private ToResultJson EndOpenOrder(ConsumeSave s, RoomInfo room, int isResting)
        {
            // The room is written only when it is not already occupied, and this happens before
            // the order is saved.
            if (room != null && room.RoomStatus != (int)RoomStatus.占用)
            {
                room.RoomStatus = (int)RoomStatus.占用;
                room.ModifyTime = DateTime.Now.ToLongValue();
                room.ModifyUid = _WorkContext.UID;
                _RoomInfoRepository.Update(room);
            }
            var result = EndUnpaidConsumeSave(s, isResting);
            // The opening is logged with the save's status whether it succeeded or not.
            CreateLog(null, s.Order, ActionsType.Add, I18n.T("开台"), "", (byte)result.status);
            if (result.status == 1 && room != null)
            {
                // The room cache is dropped only after a successful save that names a room.
                new RoomInfoService(_WorkContext).RemoveCacheList();
            }
            return result;
        }

        /// <summary>
        /// 获取挂单的开台订单数据: an order standing in the state asked (0 resting, 3 ordered, 4
        /// opened) with its room, opening staff, member, deposits and lines; a timed line is
        /// charged from its start to the time given (TakeOrderTime, yyyyMMddHHmmss), less its
        /// clock stops.
        /// </summary>
        public ToResultJson GetRestingOpenOrder(string orderId, int resting, string takeOrderTime)
        {
            // The order must stand in exactly the state asked.
            var model = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId && p.IsResting == resting);
            if (model == null || model.RevokeState == 1)
            {
                return new ToResultJson(0, "300006");
            }
            long takeTime;
            // A take time that does not parse, or is earlier than the opening time, falls back to
            // now; it is compared numerically with CreateTime.
            if (!long.TryParse(takeOrderTime, out takeTime) || takeTime < model.CreateTime)
            {
                takeTime = DateTime.Now.ToLongValue();
            }
            var output = new RestingOrderOutputDto();
            output.InjectFrom(model);
            output.OrderID = model.Id;
            output.RoomName = model.RoomName;
            output.OpenOrderDate = model.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss");
            output.AdvanceChargeAmount = model.AdvanceChargeAmount;
            var advance = new AdvanceChargeService(_WorkContext);
            // Deposit facts are looked up by bill code, not by order id.
            output.IsDeleteMember = advance.CheckIsDeleteMember(model.BillCode);
            output.AdvanceChargeNum = advance.GetAdvanceChargeNum(model.BillCode);
            var staffId = model.OpenStaffID;
            var staff = string.IsNullOrWhiteSpace(staffId) ? null : _StaffInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == staffId);
            output.OpenStaffName = staff == null ? "" : staff.StaffName;
            var memId = model.MemID;
            var member = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == memId);
            var account = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
            // Member details are only filled when the card exists, its CardID is not "0000" and it
            // has an account. A missing level becomes an empty MemberLevel, leaving level fields
            // at their defaults.
            if (member != null && member.CardID != "0000" && account != null)
            {
                var levelId = member.LevelID;
                var level = _MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == levelId) ?? new MemberLevel();
                output.MemberInfo = new DaughterCardMemberQuickDto
                {
                    Id = member.Id,
                    Avatar = member.Avatar,
                    CardID = member.CardID,
                    CardName = member.CardName,
                    Mobile = member.Mobile,
                    PlateNumber = member.PlateNumber,
                    BirthdayType = member.BirthdayType,
                    BirthdayYear = member.BirthdayYear,
                    BirthdayMonth = member.BirthdayMonth,
                    BirthdayDay = member.BirthdayDay,
                    LevelID = level.Id,
                    LevelName = level.LevelName,
                    DiscountPercent = level.DiscountPercent,
                    ClassDiscountRules = level.ClassDiscountRules,
                    PointPercent = level.PointPercent,
                    IsEnjoyMemberPrice = level.IsEnjoyMemberPrice,
                    Money = account.Money,
                    GiveMoney = account.GiveMoney,
                    Point = account.Point,
                    RemainingCount = account.RemainingCount,
                    State = member.State,
                    PassDate = member.PassDate,
                    IsExistPwd = string.IsNullOrEmpty(member.PassWord) ? 0 : 1
                };
            }

            var lines = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId).ToList();
            // Only running timed lines (EndTime 0) are charged; ended ones are left out.
            var timedLines = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId && p.EndTime == 0).ToList();
            // Goods and stock for all lines are fetched once and matched in memory.
            var goodsIds = lines.Select(p => p.GoodsID).Concat(timedLines.Select(p => p.GoodsID)).Distinct().ToList();
            var goods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.Id)).ToList();
            var shopId = model.ShopID;
            var stocks = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == shopId && goodsIds.Contains(p.GoodsID)).ToList();
            output.Details = new List<RestingOrderDetailOutputDto>();
            foreach (var line in lines)
            {
                var item = new RestingOrderDetailOutputDto();
                item.InjectFrom(line);
                item.OrderDetailID = line.Id;
                item.Staffs = string.IsNullOrWhiteSpace(line.Staff) ? new List<OrderStaffCommissionDto>() : JsonConvert.DeserializeObject<List<OrderStaffCommissionDto>>(line.Staff);
                // Stock is the shop's stock for the goods. A line without SpecsId sums every spec,
                // while one with SpecsId sums only that spec.
                AddRestingGoodsInfo(item, goods.FirstOrDefault(p => p.Id == line.GoodsID), stocks.Where(p => p.GoodsID == line.GoodsID && (string.IsNullOrEmpty(line.SpecsId) || p.SpecsId == line.SpecsId)).Sum(p => p.StockNum));
                output.Details.Add(item);
            }
            foreach (var timed in timedLines)
            {
                var timedGoodsId = timed.GoodsID;
                var rules = _GoodsTimeRuleRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsID == timedGoodsId);
                // The current shop's rule wins, else any rule of the goods, else null is passed to
                // the calculation.
                var rule = rules.FirstOrDefault(p => p.ShopID == _WorkContext.ShopID) ?? rules.FirstOrDefault();
                var timedKey = timed.Id.ToString();
                var stops = _ClockStopRecordLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsTimeDetailID == timedKey).ToList();
                // A line with clock stop records is charged by the stop-aware calculation;
                // otherwise the whole span from start to take time counts.
                var money = stops.Any() ? CalculateClockStopTimeGoodsTimingAmount(timed.Id, timed.StartTime, takeTime, rule, stops)
                    : CalculateTimeGoodsTimingAmount(timed.Id, timed.StartTime, takeTime, rule);
                // A timed line is shown as one unit whose total and discounted price are both the
                // computed amount; its ids are the timed row id as text.
                var item = new RestingOrderDetailOutputDto
                {
                    Id = timedKey,
                    OrderDetailID = timedKey,
                    GoodsID = timed.GoodsID,
                    GoodsCode = timed.GoodsCode,
                    GoodsName = timed.GoodsName,
                    GoodsType = timed.GoodsType,
                    Number = 1,
                    StartTime = timed.StartTime,
                    EndTime = takeTime,
                    TotalMinutes = money.TotalMinutes,
                    TotalMoney = money.TotalMoney,
                    DiscountPrice = money.TotalMoney,
                    Staff = timed.Staff,
                    Staffs = string.IsNullOrWhiteSpace(timed.Staff) ? new List<OrderStaffCommissionDto>() : JsonConvert.DeserializeObject<List<OrderStaffCommissionDto>>(timed.Staff),
                    ClockStopInfo = stops.Any() ? GetClockStopRecordLog(timedKey) : null
                };
                // Timed lines report no stock.
                AddRestingGoodsInfo(item, goods.FirstOrDefault(p => p.Id == timed.GoodsID), 0);
                output.Details.Add(item);
            }
            return new ToResultJson(1, "000000", "", output);
        }

        private static void AddRestingGoodsInfo(RestingOrderDetailOutputDto item, GoodsInfo goods, decimal stockNum)
        {
            // Stock is set even when the goods are unknown; the other goods fields are then left
            // untouched.
            item.StockNum = stockNum;
            if (goods == null)
            {
                return;
            }
            item.UnitPrice = goods.Price;
            item.IsPoint = goods.IsPoint;
            item.PointPercent = goods.PointType;
            item.MinDiscount = goods.MinDiscount;
            item.IsDiscount = goods.IsDiscount;
            item.Specials = goods.Specials;
            item.IsWeighable = goods.IsWeighable;
            item.MeasureUnit = goods.MeasureUnit;
            item.Images = goods.Images;
            item.GoodsClass = goods.GoodsClass;
            item.SpecsType = goods.SpecsType;
            item.SpecsName = goods.SpecsName;
            item.IsEnableGoodsFlavor = goods.IsEnableGoodsFlavor;
        }

        /// <summary>
        /// 获取挂单订单: the orders standing open on a room (ordered or opened, not revoked), newest
        /// first, each with its lines, timed lines, serving staff and time used; a search key keeps
        /// those whose bill code, hand code, card number or member name holds it.
        /// </summary>
        public ToResultJson GetRoomRestingOrderList(string roomId, string searchStr)
        {
            // Only orders ordered or opened on this room, not revoked, are listed.
            var orders = _OrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.RoomID == roomId && p.RevokeState == 0
                && (p.IsResting == (int)OrderRestState.已下单 || p.IsResting == (int)OrderRestState.已开台)).OrderByDescending(p => p.CreateTime).ToList();
            // Member cards for all listed orders are loaded in one query.
            var memIds = orders.Select(p => p.MemID).Distinct().ToList();
            var members = _MemCardRepository.Get(p => p.CompID == _WorkContext.CompID && memIds.Contains(p.Id)).ToList();
            var result = new List<RoomOpenOrderOutputDto>();
            var now = DateTime.Now;
            foreach (var order in orders)
            {
                var member = members.FirstOrDefault(p => p.Id == order.MemID);
                var item = new RoomOpenOrderOutputDto
                {
                    Id = order.Id,
                    BillCode = order.BillCode,
                    OrderType = order.OrderType,
                    HandCode = order.HandCode,
                    CreateTime = order.CreateTime,
                    RoomID = order.RoomID,
                    MemID = order.MemID,
                    CardID = member == null ? "" : member.CardID,
                    CardName = member == null ? "" : member.CardName
                };
                // The trimmed key is matched as a substring of bill code, hand code, card number
                // or name. Orders that fail it are skipped before their lines are loaded.
                if (!string.IsNullOrWhiteSpace(searchStr) && !new[] { item.BillCode, item.HandCode, item.CardID, item.CardName }.Any(p => p != null && p.Contains(searchStr.Trim())))
                {
                    continue;
                }
                var orderId = order.Id;
                var lines = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId).ToList();
                // Each goods line shows Price × Number, except GoodsType 4, which shows 0; timed
                // lines are appended with a price of 0.
                item.detailList = lines.Select(p => new OrderDetailOutputDto { Id = p.Id, GoodsName = p.GoodsName, GoodsType = p.GoodsType, Price = p.GoodsType == 4 ? 0 : p.Price * p.Number }).ToList();
                item.detailList.AddRange(_OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId && p.EndTime == 0)
                    .Select(p => new OrderDetailOutputDto { Id = p.Id.ToString(), GoodsName = p.GoodsName, GoodsType = p.GoodsType, Price = 0 }));
                // The total counts goods lines only, not running timed lines.
                item.TotalMoney = lines.Sum(p => p.TotalMoney);
                item.comList = _OrderCommissionLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId)
                    .Select(p => new OrderCommissionOutputDto { Id = p.Id, StaffName = p.StaffName, AssignType = p.AssignType }).ToList();
                var used = now.Subtract(order.CreateTime.ToDateTimeByLong());
                // Whole hours, then unpadded minutes: 2 h 5 min gives "2:5", and 26 h 30 min gives
                // "26:30".
                item.UseTime = (int)used.TotalHours + ":" + used.Minutes;
                // Deposit presence is checked per order by bill code.
                item.IsAdvanceCharge = new AdvanceChargeService(_WorkContext).IsExistDeposit(order.BillCode);
                result.Add(item);
            }
            return new ToResultJson(1, "000000", "", result);
        }
    }
}
