using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Venue;
using Luck.Common.Log4Net;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// A venue's session from its opening to its bill: opened on an idle venue (the venue is in
    /// use, 2), moved to another idle venue (the time run so far is priced on the venue left and
    /// kept as the session's time segments, tbl_order_venue_time), joined to another session's bill
    /// (its MainID), goods ordered on it kept as order lines pending on the session (OrderID and
    /// IndustryObjectID the session, no OrderCode); NewSaveVenueConsumeOrder settles them all.
    /// </summary>
    public partial class OrderLogService
    {
        /// <summary>
        /// 场地开台: a session starting now on an idle venue, for the member named (the guest
        /// when none); a time bought ahead (HaveTime, minutes) is its billing end.
        /// </summary>
        public ToResultJson OpenVenue(VenueOpenDto inputDto)
        {
            var venueId = inputDto.VenueID;
            var venue = _VenueInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == venueId && p.IsDelete == 0);
            if (venue == null)
            {
                return new ToResultJson(0, "260202");
            }
            if (venue.VenueStatus != 1)
            {
                return new ToResultJson(0, "260205");
            }
            var memId = inputDto.MemID;
            if (!string.IsNullOrWhiteSpace(memId) && !_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Id == memId && p.IsDelete == 0))
            {
                return new ToResultJson(0, "300001");
            }
            var now = DateTime.Now;
            var session = new OrderVenueDetail
            {
                Id = IdWorker.Current.nextId(),
                VenueID = venue.Id,
                VenueName = venue.VenueName,
                MemID = memId ?? "",
                StartTime = now.ToLongValue(),
                ChargesType = inputDto.ChargesType,
                HaveTime = inputDto.HaveTime,
                BillingTime = inputDto.HaveTime > 0 ? now.AddMinutes(inputDto.HaveTime).ToLongValue() : 0,
                ComboID = inputDto.ComboID,
                CostPrice = inputDto.CostPrice,
                CostMemPrice = inputDto.CostMemPrice,
                Price = inputDto.TotalMoney,
                TotalMoney = inputDto.TotalMoney,
                ShopID = _WorkContext.ShopID,
                CompID = _WorkContext.CompID,
                CreateTime = now.ToLongValue()
            };
            session.MainID = session.Id;
            _OrderVenueDetailRepository.Create(session);
            SetVenueStatus(new List<string> { venue.Id }, 2);
            int status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, session, ActionsType.Insert, I18n.T("场地开台"), venue.VenueName, (byte)status);
            if (status != 1)
            {
                return new ToResultJson(0, "009902");
            }
            VenueInUse(venue.Id);
            return new ToResultJson(1, "000000", "操作成功", session);
        }

        /// <summary>
        /// 场地换台: the open session (CurrentVenueID) moves to an idle venue; the time it ran on the
        /// venue left is priced by that venue's rule and kept, and that venue waits to be cleared (3).
        /// </summary>
        public ToResultJson ChangeVenue(VenueChangeDto inputDto)
        {
            var session = FindOpenVenueSession(inputDto.CurrentVenueID);
            if (session == null)
            {
                return new ToResultJson(0, "260208");
            }
            var targetId = inputDto.ChangedVenueID;
            var target = _VenueInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == targetId && p.IsDelete == 0);
            if (target == null)
            {
                return new ToResultJson(0, "260202");
            }
            if (target.VenueStatus != 1)
            {
                return new ToResultJson(0, "260205");
            }
            var run = PriceVenueRun(session, DateTime.Now.ToLongValue(), IsVenueMember(session.MemID));
            foreach (var segment in run.VenueTimeList)
            {
                _OrderVenueTimeRepository.Create(segment);
            }
            var left = session.VenueID;
            session.VenueID = target.Id;
            session.VenueName = target.VenueName;
            _OrderVenueDetailRepository.Update(session);
            SetVenueStatus(new List<string> { left }, 3);
            SetVenueStatus(new List<string> { target.Id }, 2);
            int status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, session, ActionsType.Update, I18n.T("场地换台"), target.VenueName, (byte)status);
            if (status != 1)
            {
                return new ToResultJson(0, "009902");
            }
            VenueInUse(target.Id);
            return new ToResultJson(1, "000000", "操作成功", session);
        }

        /// <summary>
        /// 场地联台: the open session UnionVenueID (with the sessions joined to it) joins the bill of
        /// the open session MainVenueID (of its main session, when that one is itself joined). The
        /// reply is the bill now: its sessions with their time charge so far, its pending goods and
        /// the sum of both.
        /// </summary>
        public ToResultJson VenueUnionBill(VenueUnionBillDto inputDto)
        {
            var main = FindOpenVenueSession(inputDto.MainVenueID);
            var union = FindOpenVenueSession(inputDto.UnionVenueID);
            if (main == null || union == null)
            {
                return new ToResultJson(0, "260208");
            }
            var mainId = string.IsNullOrEmpty(main.MainID) ? main.Id : main.MainID;
            var unionId = string.IsNullOrEmpty(union.MainID) ? union.Id : union.MainID;
            if (mainId == unionId)
            {
                return new ToResultJson(0, "009901", I18n.T("场地已在同一账单"));
            }
            foreach (var item in OpenVenueBill(unionId))
            {
                item.MainID = mainId;
                _OrderVenueDetailRepository.Update(item);
            }
            int status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, inputDto, ActionsType.Update, I18n.T("场地联台"), "", (byte)status);
            if (status != 1)
            {
                return new ToResultJson(0, "009902");
            }
            return new ToResultJson(1, "000000", "操作成功", GetVenueBillSum(mainId, DateTime.Now.ToLongValue()));
        }

        /// <summary>
        /// 保存场地商品: the goods ordered on an open session (Venue.Id) replace those pending on it;
        /// a member named on the session's line becomes the session's member.
        /// </summary>
        public ToResultJson SaveVenueRestingGoods(VenueRestingGoodsDto inputDto)
        {
            var session = inputDto.Venue == null ? null : FindOpenVenueSession(inputDto.Venue.Id);
            if (session == null)
            {
                return new ToResultJson(0, "260208");
            }
            var sessionId = session.Id;
            _OrderDetailRepository.Delete(p => p.CompID == _WorkContext.CompID && p.OrderID == sessionId && p.IndustryObjectID == sessionId && string.IsNullOrEmpty(p.OrderCode));
            var now = DateTime.Now.ToLongValue();
            var lines = new List<OrderDetail>();
            foreach (var item in inputDto.Details ?? new List<ConsumeOrderDetailInputDto>())
            {
                var line = new OrderDetail
                {
                    Id = IdWorker.Current.nextId(),
                    OrderID = sessionId,
                    OrderCode = "",
                    IndustryObjectID = sessionId,
                    GoodsID = item.GoodsID,
                    GoodsType = item.GoodsType,
                    GoodsCode = item.GoodsCode,
                    GoodsName = item.GoodsName,
                    SpecsId = item.SpecsId,
                    BatchCode = item.BatchCode,
                    Price = item.DiscountPrice,
                    Specials = item.Specials,
                    DiscountPrice = item.DiscountPrice,
                    Number = item.Number,
                    TotalMoney = item.TotalMoney,
                    DiscountAmount = item.DiscountAmount,
                    RefundableQty = item.Number,
                    IsModify = item.IsModify,
                    MinDiscount = item.MinDiscount,
                    Staff = item.Staffs == null ? null : JsonConvert.SerializeObject(item.Staffs),
                    CompID = _WorkContext.CompID,
                    CreateUid = _WorkContext.UID,
                    CreateTime = now
                };
                _OrderDetailRepository.Create(line);
                lines.Add(line);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.Venue.MemID) && inputDto.Venue.MemID != session.MemID)
            {
                session.MemID = inputDto.Venue.MemID;
                _OrderVenueDetailRepository.Update(session);
            }
            int status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, new { Venue = session, Details = lines }, ActionsType.Update, I18n.T("保存场地商品"), session.VenueName, (byte)status);
            if (status != 1)
            {
                return new ToResultJson(0, "009902");
            }
            return new ToResultJson(1, "000000", "操作成功", lines);
        }

        /// <summary>
        /// The venue's members and goods by the member whose session is open (the latest one).
        /// </summary>
        public ToResultJson GetVenueMemberAndGoodsInfoByMemID(string memId)
        {
            var session = _OrderVenueDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.MemID == memId && string.IsNullOrEmpty(p.OrderID) && p.EndTime == 0)
                .OrderByDescending(p => p.StartTime).FirstOrDefault();
            if (session == null)
            {
                return new ToResultJson(0, "260208");
            }
            return new OrderVenueDetailService(_WorkContext).GetVenueMemberAndGoodsInfo(session.VenueID);
        }

        /// <summary>
        /// 场地预结小票: the bill of the venue's open session up to now, each session with its time
        /// charge so far and its goods; null when the venue has no open session.
        /// </summary>
        public object GetVenueCreateTicketMsg(string venueId)
        {
            var session = _OrderVenueDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.VenueID == venueId && string.IsNullOrEmpty(p.OrderID) && p.EndTime == 0).FirstOrDefault();
            if (session == null)
            {
                return null;
            }
            return CreateVenueSessionTicket(OpenVenueBill(string.IsNullOrEmpty(session.MainID) ? session.Id : session.MainID), session.MemID, DateTime.Now.ToLongValue());
        }

        /// <summary>
        /// 场地结账优惠: the coupons' amounts on a venue bill, worked out as on a goods bill (each
        /// session line counts as its venue), given back on the bill's lines and order.
        /// </summary>
        public ToResultJson CalculateVenueConponAmount(CalculateVenueBillDto inputDto)
        {
            var venueLines = inputDto.Details ?? new List<VenueOrderDetailInputDto>();
            var bill = new CalculateConsumeBillDto
            {
                Order = inputDto.Order,
                Conpons = inputDto.Conpons,
                Details = venueLines.Select(p => new ConsumeOrderDetailInputDto
                {
                    GoodsID = p.GoodsID,
                    GoodsType = p.GoodsType,
                    GoodsCode = p.GoodsCode,
                    GoodsName = p.GoodsName,
                    Number = p.Number,
                    TotalMoney = p.TotalMoney,
                    DiscountAmount = p.DiscountAmount,
                    IndustryObjectID = p.IndustryObjectID
                }).ToList()
            };
            var result = CalculateConponAmountV2(bill);
            if (result.status != 1)
            {
                return result;
            }
            for (int i = 0; i < venueLines.Count; i++)
            {
                venueLines[i].CouponAmount = bill.Details[i].CouponAmount;
            }
            return new ToResultJson(1, "000000") { data = inputDto };
        }

        /// <summary>
        /// The time charge of a run of a session on one venue, from StartTime to EndTime, by the
        /// venue's rule: the minutes run (at least the rule's starting minutes) rounded up to its
        /// billing unit, each minute at the hour price of its time (a special slot of that weekday
        /// and time of day, else the rule's), a member at the member price where one is set; the
        /// charge held between the rule's least and most amounts (a member's own ones), what they
        /// add or take off put on the last segment. TotalMoney is the charge at the list prices,
        /// DiscountMoney the charge due; the segments are the runs of one price.
        /// </summary>
        public static VenueTimeMoney CalculateVenueTimeMoney(VenueTimeRule rule, VenueTimeDto run, bool isMember)
        {
            var result = new VenueTimeMoney { VenueTimeList = new List<OrderVenueTime>() };
            var start = run.StartTime.ToDateTimeByLong();
            int minutes = (int)Math.Ceiling((run.EndTime.ToDateTimeByLong() - start).TotalMinutes);
            if (rule == null || minutes <= 0)
            {
                return result;
            }
            minutes = Math.Max(minutes, rule.StartMinutes);
            if (rule.MinCalculateMinutes > 0)
            {
                minutes = (minutes + rule.MinCalculateMinutes - 1) / rule.MinCalculateMinutes * rule.MinCalculateMinutes;
            }
            var slots = string.IsNullOrWhiteSpace(rule.SpecialTimeSlot) ? new List<SpecialTimeDto>() : JsonConvert.DeserializeObject<List<SpecialTimeDto>>(rule.SpecialTimeSlot);
            OrderVenueTime segment = null;
            int segmentMinutes = 0;
            for (int i = 0; i <= minutes; i++)
            {
                var at = start.AddMinutes(i);
                var slot = i == minutes ? null : slots.FirstOrDefault(p => InSpecialTime(p, at));
                decimal price = slot == null ? rule.Price : slot.Price;
                decimal specials = slot == null ? rule.Specials : slot.Specials;
                if (segment != null && (i == minutes || segment.Price != price || segment.Specials != specials))
                {
                    segment.EndTime = at.ToLongValue();
                    segment.TotalPrice = Math.Round(segment.Price * segmentMinutes / 60, 2);
                    segment.TotalSpecials = Math.Round(segment.Specials * segmentMinutes / 60, 2);
                    result.VenueTimeList.Add(segment);
                    segment = null;
                }
                if (i == minutes)
                {
                    break;
                }
                if (segment == null)
                {
                    segmentMinutes = 0;
                    segment = new OrderVenueTime
                    {
                        Id = IdWorker.Current.nextId(),
                        VenueDetailID = run.MainID,
                        StartTime = at.ToLongValue(),
                        Price = price,
                        Specials = specials,
                        IsUseMem = isMember && specials > 0 ? 1 : 0,
                        LimitMinAmount = rule.LimitMinAmount,
                        LimitMaxAmount = rule.LimitMaxAmount,
                        LimitMinMemberAmount = rule.LimitMinMemberAmount,
                        LimitMaxMemberAmount = rule.LimitMaxMemberAmount,
                        CreateTime = DateTime.Now.ToLongValue()
                    };
                }
                segmentMinutes++;
            }
            decimal due = result.VenueTimeList.Sum(p => p.IsUseMem == 1 ? p.TotalSpecials : p.TotalPrice);
            decimal least = isMember ? rule.LimitMinMemberAmount : rule.LimitMinAmount;
            decimal most = isMember ? rule.LimitMaxMemberAmount : rule.LimitMaxAmount;
            decimal held = least > 0 && due < least ? least : most > 0 && due > most ? most : due;
            var last = result.VenueTimeList.Last();
            if (last.IsUseMem == 1)
            {
                last.TotalSpecials += held - due;
            }
            else
            {
                last.TotalPrice += held - due;
            }
            result.TotalMoney = result.VenueTimeList.Sum(p => p.TotalPrice);
            result.DiscountMoney = held;
            return result;
        }

        /// <summary>
        /// A special slot holds a time when its weekdays (1 Monday .. 7 Sunday; none: every day)
        /// name the day and the time of day lies from its start to its end (past midnight when the
        /// end is not after the start).
        /// </summary>
        private static bool InSpecialTime(SpecialTimeDto slot, DateTime at)
        {
            int day = at.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)at.DayOfWeek;
            if (!string.IsNullOrWhiteSpace(slot.Weeks) && !slot.Weeks.Split(',').Contains(day.ToString()))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(slot.StartTime) || string.IsNullOrWhiteSpace(slot.EndTime) || slot.Start < 0 || slot.End < 0)
            {
                return false;
            }
            int hhmm = at.Hour * 100 + at.Minute;
            return slot.Start < slot.End ? hhmm >= slot.Start && hhmm < slot.End : hhmm >= slot.Start || hhmm < slot.End;
        }

        /// <summary>
        /// A session's time charge up to the end given: the segments kept from the venues it left
        /// and the run on its venue since the last of them.
        /// </summary>
        private VenueTimeMoney VenueSessionCharge(OrderVenueDetail session, long end)
        {
            var sessionId = session.Id;
            var kept = _OrderVenueTimeRepository.Get(p => p.CompID == _WorkContext.CompID && p.VenueDetailID == sessionId).ToList();
            var run = PriceVenueRun(session, end, IsVenueMember(session.MemID), kept);
            run.VenueTimeList.InsertRange(0, kept);
            run.TotalMoney = run.VenueTimeList.Sum(p => p.TotalPrice);
            run.DiscountMoney = run.VenueTimeList.Sum(p => p.IsUseMem == 1 ? p.TotalSpecials : p.TotalPrice);
            return run;
        }

        /// <summary>
        /// The run of a session on its venue since its start or the last segment kept, priced by
        /// the venue's rule.
        /// </summary>
        private VenueTimeMoney PriceVenueRun(OrderVenueDetail session, long end, bool isMember, List<OrderVenueTime> kept = null)
        {
            var sessionId = session.Id;
            kept = kept ?? _OrderVenueTimeRepository.Get(p => p.CompID == _WorkContext.CompID && p.VenueDetailID == sessionId).ToList();
            long from = kept.Any() ? kept.Max(p => p.EndTime) : session.StartTime;
            var venueId = session.VenueID;
            var venue = _VenueInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == venueId);
            var ruleId = venue == null ? null : venue.RuleID;
            var rule = _VenueTimeRuleRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == ruleId && p.IsDelete == 0);
            var run = CalculateVenueTimeMoney(rule, new VenueTimeDto { StartTime = from, EndTime = end, VenueID = venueId, MainID = sessionId, MemID = session.MemID }, isMember);
            foreach (var segment in run.VenueTimeList)
            {
                segment.CompID = _WorkContext.CompID;
            }
            return run;
        }

        /// <summary>
        /// The bill of an open main session up to the end given: its sessions with their time
        /// charge, the goods pending on them and what all of it comes to.
        /// </summary>
        private object GetVenueBillSum(string mainId, long end)
        {
            var sessions = OpenVenueBill(mainId);
            var ids = sessions.Select(p => p.Id).ToList();
            var goods = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && ids.Contains(p.OrderID) && string.IsNullOrEmpty(p.OrderCode)).ToList();
            var lines = sessions.Select(p => new
            {
                p.Id,
                p.VenueID,
                p.VenueName,
                p.StartTime,
                p.MemID,
                TimeMoney = VenueSessionCharge(p, end).DiscountMoney,
                GoodsMoney = goods.Where(g => g.OrderID == p.Id).Sum(g => g.TotalMoney)
            }).ToList();
            return new
            {
                MainID = mainId,
                Sessions = lines,
                TimeMoney = lines.Sum(p => p.TimeMoney),
                GoodsMoney = lines.Sum(p => p.GoodsMoney),
                TotalMoney = lines.Sum(p => p.TimeMoney + p.GoodsMoney)
            };
        }

        /// <summary>
        /// The open sessions of a bill: its main session and those joined to it.
        /// </summary>
        private List<OrderVenueDetail> OpenVenueBill(string mainId)
        {
            return _OrderVenueDetailRepository.Get(p => p.CompID == _WorkContext.CompID && string.IsNullOrEmpty(p.OrderID) && p.EndTime == 0
                && (p.Id == mainId || p.MainID == mainId)).OrderBy(p => p.StartTime).ToList();
        }

        private OrderVenueDetail FindOpenVenueSession(string sessionId)
        {
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                return null;
            }
            return _OrderVenueDetailRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == sessionId && string.IsNullOrEmpty(p.OrderID) && p.EndTime == 0);
        }

        /// <summary>
        /// A session is a member's when its member is a card other than the guest card.
        /// </summary>
        private bool IsVenueMember(string memId)
        {
            return !string.IsNullOrWhiteSpace(memId) && _MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Id == memId && p.CardID != "0000");
        }

        /// <summary>
        /// A venue put in use: the venues' cache is cleared and its devices are told (they switch
        /// on when the venue setting says so); a device failure does not undo what was saved.
        /// </summary>
        private void VenueInUse(string venueId)
        {
            new VenueInfoService(_WorkContext).RemoveCacheList();
            try
            {
                new VenueDeviceService(_WorkContext).ConsumeVenueDeviceState(new ConsumeVenueDeviceStateDto { VenueID = venueId, Type = 1 });
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("场地设备开启失败:" + ex.Message);
            }
        }
    }
}
