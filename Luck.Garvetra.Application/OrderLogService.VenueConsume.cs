/*
 * Settles and opens venues that are billed by the session. The settle path gathers the unsettled
 * sessions of a main session and splits the bill's lines into session charges and goods lines. It
 * then drops the goods still pending on those sessions, adds the goods lines, and stamps every
 * session with the order before paying. The countdown path checks the venue is idle, creates a
 * paid session running for the minutes bought, and pays. Both paths set the venue status and drop
 * the venue cache on success. The ticket methods build a printable object from sessions, their
 * goods and the member, charging open sessions up to the end time asked.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The venues billed by time: a venue is open while its session (an order-venue row whose
    /// OrderID is still empty) stands; the session's own segments point at it through MainID,
    /// OtherMainID or OrderVenueId, and the goods ordered on it are order details whose
    /// IndustryObjectID is the session. Settling gives all of them the consume order.
    /// </summary>
    public partial class OrderLogService
    {
        /// <summary>
        /// 场地消费结账: the sessions of the bill's main session (MainID) get the order, their end
        /// and money from the bill's session lines (IndustryObjectID = the session); the goods lines
        /// replace the goods still pending on the sessions; the venues wait to be cleared (3).
        /// </summary>
        public ToResultJson NewSaveVenueConsumeOrder(VenueConsumeBillDto inputDto, int IsSupplement = 0)
        {
            // Without a main session id there is nothing to gather, so the bill is refused before
            // any save begins.
            if (string.IsNullOrEmpty(inputDto.MainID))
            {
                return new ToResultJson(0, "300408");
            }
            var mainId = inputDto.MainID;
            // Only sessions whose OrderID is still empty are taken. These are the main session
            // itself plus any row pointing at it through MainID, OtherMainID or OrderVenueId. A
            // session already settled is never settled twice.
            var sessions = _OrderVenueDetailRepository.Get(x => x.CompID == _WorkContext.CompID && string.IsNullOrEmpty(x.OrderID)
                && (x.Id == mainId || x.MainID == mainId || x.OtherMainID == mainId || x.OrderVenueId == mainId)).ToList();
            if (!sessions.Any())
            {
                return new ToResultJson(0, "260208");
            }
            // The save is opened as a venue consume under the area-order bill type. No daughter id
            // is passed.
            ConsumeSave s;
            var refused = BeginConsumeSave(inputDto.Order, inputDto, inputDto.MemberPwd, null,
                (int)OrderTypeEnum.VenueConsume, BillTypeEnum.AreaOrder, IsSupplement, out s);
            if (refused != null)
            {
                return refused;
            }
            var model = s.Order;
            var details = inputDto.Details ?? new List<VenueOrderDetailInputDto>();
            s.VenueDetails = details;
            var sessionIds = sessions.Select(p => p.Id).ToList();
            // Goods rows hung on these sessions and not yet given an order code are deleted,
            // because the bill's own goods lines are added again below. The bill's lines therefore
            // replace the pending goods rather than adding to them.
            _OrderDetailRepository.Delete(p => p.CompID == _WorkContext.CompID && sessionIds.Contains(p.OrderID) && string.IsNullOrEmpty(p.OrderCode));

            var goodsLines = new List<ConsumeOrderDetailInputDto>();
            foreach (var item in details)
            {
                // A line with no BillCode of its own takes the order's.
                item.BillCode = string.IsNullOrEmpty(item.BillCode) ? model.BillCode : item.BillCode;
                var session = sessions.FirstOrDefault(p => p.Id == item.IndustryObjectID);
                // A line is a session charge when its IndustryObjectID is one of the gathered
                // sessions and it names either no goods or that session's venue. Every other line,
                // including one pointing at a session but naming other goods, becomes a goods
                // line.
                if (session != null && (string.IsNullOrEmpty(item.GoodsID) || item.GoodsID == session.VenueID))
                {
                    // When the line gives no end, the session ends at the order's creation time.
                    session.EndTime = item.EndTime > 0 ? item.EndTime : model.CreateTime;
                    session.Price = item.TotalMoney;
                    session.DiscountAmount = item.DiscountAmount;
                    session.CouponAmount = item.CouponAmount;
                    // The session keeps the gross on Price and the net on TotalMoney. For example,
                    // a line of 100 with discount 10 and coupon 5 leaves Price 100 and TotalMoney
                    // 85.
                    session.TotalMoney = item.TotalMoney - item.DiscountAmount - item.CouponAmount;
                    // Points are earned only by a member whose card is not 0000 and who has a
                    // level. Point is the net times s.Percent times the level's PointPercent,
                    // rounded to PointPrecision. For example, 85 × 1 × 0.5 gives 42.5.
                    if (s.Member.CardID != "0000" && s.Level != null)
                    {
                        session.IsPoint = 1;
                        session.PointPercent = s.Level.PointPercent;
                        session.Point = CommonUtil.Precision(session.TotalMoney * s.Percent * s.Level.PointPercent, SysArguments.PointPrecision);
                    }
                    // A session with no MainID becomes its own main.
                    session.MainID = string.IsNullOrEmpty(session.MainID) ? session.Id : session.MainID;
                    continue;
                }
                var line = new ConsumeOrderDetailInputDto();
                // InjectFrom copies the properties whose names and types match. Staffs is set
                // explicitly on the next line so the goods line carries the line's staff.
                line.InjectFrom(item);
                line.Staffs = item.Staffs;
                goodsLines.Add(line);
            }
            // This save owns the count-card holds taken by AddConsumeDetails. It releases them
            // itself on every exit from here on, whether refused or not.
            var countCardUseIds = new List<string>();
            refused = AddConsumeDetails(s, goodsLines, ref countCardUseIds);
            if (refused != null)
            {
                ReleaseCountCards(countCardUseIds);
                return refused;
            }
            // Every gathered session receives the order, including those with no line on the bill.
            // Any of them still lacking an end is closed at the order's creation time.
            foreach (var session in sessions)
            {
                session.OrderID = model.Id;
                session.OrderCode = model.BillCode;
                session.MemID = model.MemID;
                session.IsPay = 1;
                session.RefundableQty = 1;
                if (session.EndTime == 0)
                {
                    session.EndTime = model.CreateTime;
                }
                _OrderVenueDetailRepository.Update(session);
            }
            // Session points and net money are added on top of whatever the goods lines already
            // put into TotalPoint and Profit. The point sum is rounded again to PointPrecision.
            model.TotalPoint = CommonUtil.Precision(model.TotalPoint + sessions.Sum(p => p.Point), SysArguments.PointPrecision);
            model.Profit += sessions.Sum(p => p.TotalMoney);
            // Each venue is set once to status 3, even when several of its sessions were settled.
            SetVenueStatus(sessions.Select(p => p.VenueID).Distinct().ToList(), 3);

            // A refusal here comes after the sessions and venue statuses have already been updated
            // in the repositories. Only the count-card holds are released before returning.
            refused = PayConsumeOrder(s) ?? UseConsumeActivities(s, inputDto.Activities, (int)ActTypeEnum.消费) ?? UseConsumeConpons(s, inputDto.Conpons);
            if (refused != null)
            {
                ReleaseCountCards(countCardUseIds);
                return refused;
            }
            var result = EndConsumeSave(s, inputDto.APIVersionNumber, "HYCPXFTZ");
            // The holds are released whether or not the save ends with status 1.
            ReleaseCountCards(countCardUseIds);
            if (result.status == 1)
            {
                // The venue cache is dropped only after a successful save, so cached venue lists
                // pick up the new statuses.
                new VenueInfoService(_WorkContext).RemoveCacheList();
            }
            return result;
        }

        /// <summary>
        /// 场地开台逆向订单: a venue opened and paid at once (a countdown session): the venue must be
        /// idle; the order is a venue consume of the amount paid, its session runs from now for the
        /// time bought (HaveTime, minutes) and the venue is in use (2).
        /// </summary>
        public ToResultJson OpenInverseVenueConsumeOrder(InverseVenueConsumeDto inputDto, int IsSupplement = 0)
        {
            var venueId = inputDto.VenueID;
            // A venue that is missing or marked deleted is refused with 260202.
            var venue = _VenueInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == venueId && p.IsDelete == 0);
            if (venue == null)
            {
                return new ToResultJson(0, "260202");
            }
            // Only a venue in status 1 can be opened. Any other status is refused with 260205.
            if (venue.VenueStatus != 1)
            {
                return new ToResultJson(0, "260205");
            }
            // The amount paid is both the total and the discounted money. The bill carries only
            // payments, so no activities or coupons reach this order.
            var order = new ConsumeOrderInputDto { MemID = inputDto.MemID, TotalMoney = inputDto.TotalMoney, DiscountMoney = inputDto.TotalMoney };
            var bill = new ConsumeBillBaseDto { Payments = inputDto.Payments };
            ConsumeSave s;
            var refused = BeginConsumeSave(order, bill, inputDto.MemberPwd, null,
                (int)OrderTypeEnum.VenueConsume, BillTypeEnum.AreaOrder, IsSupplement, out s);
            if (refused != null)
            {
                return refused;
            }
            var model = s.Order;
            // The session is paid from the start and runs from the order's creation for HaveTime
            // minutes. For example, an order created at 14:00 with HaveTime 90 ends at 15:30.
            var session = new OrderVenueDetail
            {
                Id = IdWorker.Current.nextId(),
                OrderID = model.Id,
                OrderCode = model.BillCode,
                VenueID = venue.Id,
                VenueName = venue.VenueName,
                Price = inputDto.TotalMoney,
                TotalMoney = inputDto.TotalMoney,
                StartTime = model.CreateTime,
                EndTime = model.CreateTime.ToDateTimeByLong().AddMinutes(inputDto.HaveTime).ToLongValue(),
                HaveTime = inputDto.HaveTime,
                BillingTime = inputDto.HaveTime,
                ChargesType = inputDto.ChargesType,
                ComboID = inputDto.ComboID,
                CostPrice = inputDto.CostPrice,
                CostMemPrice = inputDto.CostMemPrice,
                MemID = model.MemID,
                CompID = model.CompID,
                IsPay = 1,
                RefundableQty = 1
            };
            // A countdown session stands alone, so it is its own main session.
            session.MainID = session.Id;
            if (s.Member.CardID != "0000" && s.Level != null)
            {
                session.IsPoint = 1;
                session.PointPercent = s.Level.PointPercent;
                session.Point = CommonUtil.Precision(session.TotalMoney * s.Percent * s.Level.PointPercent, SysArguments.PointPrecision);
            }
            // The order's points and count come from this single session.
            model.TotalPoint = session.Point;
            model.TotalNum = 1;
            _OrderVenueDetailRepository.Create(session);
            // The venue is put in use (2) before payment is attempted.
            SetVenueStatus(new List<string> { venue.Id }, 2);
            // One venue line points at the new session through IndustryObjectID and carries the
            // session's times and an empty staff list.
            s.VenueDetails = new List<VenueOrderDetailInputDto>
            {
                new VenueOrderDetailInputDto { BillCode = model.BillCode, GoodsID = venue.Id, GoodsName = venue.VenueName, Number = 1, TotalMoney = inputDto.TotalMoney, IndustryObjectID = session.Id, StartTime = session.StartTime, EndTime = session.EndTime, Staffs = new List<OrderStaffCommissionDto>() }
            };
            // Only payment follows. Activities and coupons are not applied on this path.
            refused = PayConsumeOrder(s);
            if (refused != null)
            {
                return refused;
            }
            var result = EndConsumeSave(s, inputDto.APIVersionNumber, "HYKSXFTZ");
            if (result.status == 1)
            {
                new VenueInfoService(_WorkContext).RemoveCacheList();
                // Only callers with APIVersionNumber 0 receive the ticket in the result's data.
                if (inputDto.APIVersionNumber == 0)
                {
                    result.data = GetInverseVenueCreateTicketMsg(model.Id);
                }
            }
            return result;
        }

        /// <summary>
        /// 开台小票: the ticket of an order (a paid or countdown opening: the order's own ticket) or
        /// of a session still open (its venue, start, the time it has run and its goods).
        /// </summary>
        public object GetInverseVenueCreateTicketMsg(string orderId)
        {
            // The id is tried first as a consume order. Only when no order matches is it tried as
            // a session id.
            var order = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId, false);
            if (order != null)
            {
                return CreateTicketMsg(order);
            }
            var session = _OrderVenueDetailRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            if (session == null)
            {
                return null;
            }
            // A single session found by id is ticketed up to the current time.
            return CreateVenueSessionTicket(new List<OrderVenueDetail> { session }, session.MemID, DateTime.Now.ToLongValue());
        }

        /// <summary>
        /// 场地预结小票: the open sessions of a venue (its main session and the charges named) up to
        /// the end time asked, with the goods ordered on them, for the member named.
        /// </summary>
        public object NewGetVenueCreateTicketMsg(TicketVenueDto dto)
        {
            // The main session id and any charge ids named are looked up directly. Rows whose
            // MainID is the main id are included as well, whether settled or not.
            var ids = new List<string> { dto.Id };
            if (dto.ChargeIds != null)
            {
                ids.AddRange(dto.ChargeIds);
            }
            var sessions = _OrderVenueDetailRepository.Get(p => p.CompID == _WorkContext.CompID && (ids.Contains(p.Id) || p.MainID == dto.Id)).ToList();
            if (!sessions.Any())
            {
                return null;
            }
            // With no end time asked, open sessions are charged up to now.
            return CreateVenueSessionTicket(sessions, dto.MemID, dto.EndTime > 0 ? dto.EndTime : DateTime.Now.ToLongValue());
        }

        /// <summary>
        /// Builds a dynamic ticket with order, details and member parts. The callers guarantee at
        /// least one session, since First() below throws on an empty list.
        /// </summary>
        private object CreateVenueSessionTicket(List<OrderVenueDetail> sessions, string memId, long endTime)
        {
            dynamic ticket = new ExpandoObject();
            // The earliest-starting session gives the ticket's Id and BillCode. BillCode is empty
            // while that session has no order code.
            var first = sessions.OrderBy(p => p.StartTime).First();
            var sessionIds = sessions.Select(p => p.Id).ToList();
            // The goods on the ticket are the order details whose IndustryObjectID is one of the
            // sessions.
            var goods = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && sessionIds.Contains(p.IndustryObjectID));
            // an open session is charged its time up to the end asked, as its bill would be; a settled one keeps its own figures
            var charges = sessions.ToDictionary(p => p.Id, p => string.IsNullOrEmpty(p.OrderID) ? VenueSessionCharge(p, endTime).DiscountMoney : p.TotalMoney);
            // The ticket total is the sum of the session charges plus the goods totals, with
            // TotalMoney and DiscountMoney equal. For example, sessions charged 40 and 25 with
            // goods of 15 total 80. No payments are listed.
            ticket.order = new OrderLogPrintOutputDto
            {
                Id = first.Id,
                BillCode = first.OrderCode ?? "",
                MemID = memId,
                CompID = _WorkContext.CompID,
                OrderType = (int)OrderTypeEnum.VenueConsume,
                ShopName = _WorkContext.ShopName,
                TotalMoney = charges.Values.Sum() + goods.Sum(p => p.TotalMoney),
                DiscountMoney = charges.Values.Sum() + goods.Sum(p => p.TotalMoney),
                Payments = new List<OrderPaymentPrintOutputDto>()
            };
            // Each open session is shown running to the asked end time, and each settled session
            // to its own end. Every session lists only the goods ordered on it.
            ticket.details = sessions.Select(p => new OrderVenueDetailPrintOutputDto
            {
                Id = p.Id,
                VenueID = p.VenueID,
                VenueName = p.VenueName,
                Price = p.Price,
                StartTime = p.StartTime,
                EndTime = p.OrderID == null || p.OrderID == "" ? endTime : p.EndTime,
                TotalMoney = charges[p.Id],
                SumTotalMoney = charges[p.Id],
                Point = p.Point,
                IsPay = p.IsPay,
                NoCharge = p.NoCharge,
                OrderVenueId = p.OrderVenueId,
                TimeLength = CommonUtil.GetTimeLength(p.StartTime, string.IsNullOrEmpty(p.OrderID) ? endTime : p.EndTime),
                TotalTimeLength = CommonUtil.GetTimeLength(p.StartTime, string.IsNullOrEmpty(p.OrderID) ? endTime : p.EndTime),
                Payments = new List<OrderPaymentPrintOutputDto>(),
                Details = goods.Where(g => g.IndustryObjectID == p.Id).Select(g => new OrderDetailPrintOutputDto
                {
                    GoodsType = g.GoodsType,
                    GoodsCode = g.GoodsCode,
                    GoodsName = g.GoodsName,
                    DiscountPrice = g.DiscountPrice,
                    Number = g.Number,
                    TotalMoney = g.TotalMoney
                }).ToList()
            }).ToList();
            // The member part is filled only when a member id is given and that member exists. It
            // carries just the card id, card name and mobile number.
            var member = string.IsNullOrEmpty(memId) ? null : _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == memId);
            ticket.member = member == null ? null : new { member.CardID, member.CardName, member.Mobile };
            return ticket;
        }

        /// <summary>
        /// Sets each found venue to the given status and stamps the modify time and the current
        /// user. It does not commit.
        /// </summary>
        private void SetVenueStatus(List<string> venueIds, int status)
        {
            foreach (var venue in _VenueInfoRepository.Get(p => p.CompID == _WorkContext.CompID && venueIds.Contains(p.Id)))
            {
                venue.VenueStatus = status;
                venue.ModifyTime = DateTime.Now.ToLongValue();
                venue.ModifyUid = _WorkContext.UID;
                _VenueInfoRepository.Update(venue);
            }
        }

        /// <summary>
        /// A save that takes count cards itself (and not for a caller) lets them go when it ends.
        /// </summary>
        private void ReleaseCountCards(List<string> countCardUseIds)
        {
            foreach (var cardId in countCardUseIds)
            {
                // Each hold is a cache entry keyed by the company code and the card id. Deleting
                // the entry lets the card be taken again.
                LuckCache.CacheInstance.StringDeleteNE(string.Format("MemberCountCardID:{0}:{1}", _WorkContext.CompCode, cardId));
            }
        }
    }
}
