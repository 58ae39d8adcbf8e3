/*
 * Builds the data needed to open a bill from a reservation. It loads the reservation for the
 * current company and rejects it when it is missing or its Status is neither 0 nor 3. It then
 * fills a ReservationOpenOrderInfoOutDto step by step: prepayment figures come from
 * AdvanceChargeService, keyed by the reservation's BillCode, and member data is added only after
 * its level and account are found. Item lines come from count-card deposit records or, when there
 * are none, from the billing mode, each path applying the same shop and time-rule price overrides.
 * A failed check returns an error result and drops the partly filled DTO.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using QRCoder;

using Newtonsoft.Json;
using System.Data;
using Dapper;
using System.Linq.Expressions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Redis;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.DTO;
using Luck.Garvetra.SMS;
using Luck.Common.Pay;
using Luck.Utils.Printer;

namespace Luck.Garvetra.Application
{
    public partial class ReservationOrderService : BusinessService
    {

        /// <summary>
        /// 预约开单信息查询
        /// </summary>
        /// <returns></returns>
        public ToResultJson FindReservationOpenOrderInfo(string Id)
        {
            // The lookup is filtered by the company in the work context as well as by Id, so a
            // reservation Id belonging to another company is treated the same as a missing one.
            ReservationOrder orderinfo = this._ReservationOrderRepository.Single(p => p.CompID == this._WorkContext.CompID && p.Id == Id, true);
            // Both a null result and a record with a blank Id count as not found, and both give
            // the same 009905 result.
            if (orderinfo == null || string.IsNullOrWhiteSpace(orderinfo.Id))
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            // Only Status 0 or 3 can go on to be opened. Every other status stops here before any
            // DTO is built or any other service is called.
            if (orderinfo.Status != 0 && orderinfo.Status != 3)
            {
                return new ToResultJson(0, "250507");//预约订单已生成订单
            }
            // Room, staff and member fields start empty or zero, and Details starts as an empty
            // list. They keep these defaults unless a later branch fills them, so a reservation
            // with no project or no member still returns a complete DTO.
            ReservationOpenOrderInfoOutDto info = new ReservationOpenOrderInfoOutDto();
            info.ReservationOrderID = orderinfo.Id;
            info.BillCode = orderinfo.BillCode;
            info.RoomID = "";
            info.RoomName = "";
            info.OpenStaffID = "";
            info.OpenStaffName = "";
            info.IsMem = 0;
            info.MemberInfo = null;
            info.Details = new List<ReservationOrderItemInfoOutDto>();
            // Three separate AdvanceChargeService instances are made for these lines. Each call
            // depends only on the reservation BillCode, so the calls don't rely on one another's
            // order.
            info.IsDeleteMember = new AdvanceChargeService(this._WorkContext).CheckIsDeleteMember(orderinfo.BillCode); //检查是否存在删除会员表身份的记录  只要有一条这样的记录预约订单就不能支付了
            info.AdvanceChargeNum = new AdvanceChargeService(this._WorkContext).GetAdvanceChargeNum(orderinfo.BillCode);// 已预付次数
            // The prepaid amount is read straight from the reservation row, while the prepayment
            // count and the deposit flag come from the advance charge records. The two sources are
            // not cross-checked here.
            info.AdvanceChargeAmount = orderinfo.AdvanceChargeAmount; // 已收预付款金额
            info.IsAdvanceCharge = new AdvanceChargeService(this._WorkContext).IsExistDeposit(orderinfo.BillCode);
            // CreateTime is stored as a number. NumberToDate formats it as "yyyy-MM-dd HH:mm:ss"
            // text, and DateTime.Parse reads that text back, so the parse depends on the formatted
            // text being a valid date.
            DateTime dt = DateTime.Parse(orderinfo.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
            TimeSpan sp = DateTime.Now.Subtract(dt);
            // The value is the number of seconds from creation up to now, not a countdown. For
            // example, created at 10:00:00 and read at 10:05:30 gives 330. It grows with each call
            // and would go negative only if CreateTime lay in the future.
            info.SurplusDuration = Convert.ToInt32(sp.TotalSeconds);// 剩余时长
            // When the company has no member config, IsEnableSecurityPwd keeps the DTO's default
            // value.
            var sysMemberConfigModel = _SysMemberConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
            if (sysMemberConfigModel != null)
            {
                info.IsEnableSecurityPwd = sysMemberConfigModel.IsEnableSecurityPwd;
            }
            // Price takes the reservation's OldMoney and TotalAmount its TotalMoney. Neither is
            // recalculated from the item lines built below.
            info.Price = orderinfo.OldMoney;
            info.TotalAmount = orderinfo.TotalMoney;
            #region 会员相关
            // The card with CardID "0000" is loaded first so that a reservation pointing at it is
            // handled like one with no member: the block below is skipped, IsMem stays 0 and
            // MemberInfo stays null.
            var memberDefaultModel = this._MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(orderinfo.MemID) && orderinfo.MemID != memberDefaultModel.Id)
            {
                // The member must not be deleted and must belong to the current company. Otherwise
                // the whole request fails with 300001, even though the reservation itself is
                // valid.
                MemCard member = this._MemCardRepository.Single(p => p.Id == orderinfo.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
                if (member == null)
                {
                    return new ToResultJson(0, "300001");//会员信息不存在
                }
                // State 1 blocks the member from being used here. The CardID check repeats the
                // "0000" exclusion made before entering this block.
                if (member.CardID != "0000" && member.State == 1)
                {   // 会员信息中的禁用状态
                    return new ToResultJson(0, "300031");
                }
                // The current time is turned into the same numeric form used for comparison with
                // PassDate. A PassDate of 0 skips the expiry test, so such a card never expires by
                // this check.
                long shortNow = DateTimeExtension.ToShortValue(DateTime.Now);
                if (member.CardID != "0000" && member.PassDate != 0 && member.PassDate < shortNow)
                {   // 会员到期
                    return new ToResultJson(0, "300137"); //会员已停用或已到期
                }
                // The level and the account are both required. Missing either one returns its own
                // error code instead of an incomplete MemberInfo.
                MemberLevel levelmodel = this._MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == member.LevelID);
                if (levelmodel == null)
                {
                    return new ToResultJson(0, "300101");//会员级别不存在
                }
                MemberAccount account = this._MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == member.Id);
                if (account == null)
                {
                    return new ToResultJson(0, "300002");//会员账户信息不存在
                }
                // IsMem is set only after all member checks pass, so a 1 here always comes with a
                // filled MemberInfo.
                info.IsMem = 1;
                // MemberInfo merges three records: identity and birthday fields from the card,
                // discount and point rules from the level, and balances from the account.
                // IsDaughterCard is fixed at 0 in this method, and IsExistPwd is 1 only when the
                // card's PassWord is non-empty.
                info.MemberInfo = new DaughterCardMemberQuickDto
                {
                    Avatar = member.Avatar,
                    CardID = member.CardID,
                    CardName = member.CardName,
                    PlateNumber = member.PlateNumber,
                    ClassDiscountRules = levelmodel.ClassDiscountRules,
                    DiscountPercent = levelmodel.DiscountPercent,
                    Id = member.Id,
                    BirthdayType = member.BirthdayType,
                    BirthdayYear = member.BirthdayYear,
                    BirthdayMonth = member.BirthdayMonth,
                    BirthdayDay = member.BirthdayDay,
                    LevelID = levelmodel.Id,
                    LevelName = levelmodel.LevelName,
                    Mobile = member.Mobile,
                    Money = account.Money,
                    GiveMoney = account.GiveMoney,
                    Point = account.Point,
                    PointPercent = levelmodel.PointPercent,
                    RemainingCount = account.RemainingCount,
                    State = member.State,
                    PassDate = member.PassDate,
                    IsDaughterCard = 0,
                    IsExistPwd = string.IsNullOrEmpty(member.PassWord) ? 0 : 1,
                    IsEnjoyMemberPrice = levelmodel.IsEnjoyMemberPrice,
                    LevelIdentifying = levelmodel.LevelIdentifying
                };
            }
            #endregion
            // Item lines, deposit settings, room and staff are built only when IsNoProject is 0.
            // For any other value Details stays an empty list and the room and staff fields stay
            // empty strings.
            if (orderinfo.IsNoProject == 0)
            {
                // These stay empty when ProjectID is blank or the reservation item isn't found.
                // Every goods lookup below then uses the empty GoodsID.
                string GoodsID = "";
                string projectRoomID = "";
                string projectRoomName = "";
                if (!string.IsNullOrWhiteSpace(orderinfo.ProjectID))
                {
                    // The reservation item supplies the goods used for every item line, and the
                    // room used in self-service mode.
                    var projectmodel = this._ReservationItemRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.Id == orderinfo.ProjectID).FirstOrDefault();
                    if (projectmodel != null)
                    {
                        GoodsID = projectmodel.GoodsID;
                        projectRoomID = projectmodel.RoomID;
                        projectRoomName = projectmodel.RoomName;
                    }
                }
                // The deposit payment setting depends on the shop, the member and the goods
                // together. It is fetched before the billing-mode checks, so a staff error below
                // still stops the request after this call.
                info.DepositPaySetting = new AdvanceChargeService(this._WorkContext).GetDepositPaySetting(orderinfo.ShopID, orderinfo.MemID, GoodsID);
                // BillMode 0 resolves a serving staff member. Any other value takes the room from
                // the reservation item instead.
                if (orderinfo.BillMode == 0)
                {  // 服务模式
                    // A blank TecID skips the staff lookup, leaving OpenStaffID and OpenStaffName
                    // as empty strings without an error.
                    if (!string.IsNullOrWhiteSpace(orderinfo.TecID))
                    {
                        // A technician must exist and have TechnicianState 1. Any other state
                        // returns 250015 with a localized message, so the client has to choose
                        // another staff member before opening the bill.
                        var tecModel = new ReservationTechnicianService(this._WorkContext).GetByID(orderinfo.TecID);
                        if (tecModel == null)
                        {
                            return new ToResultJson(0, "250505"); //关联单项或商品的服务员工信息缺失
                        }
                        else if (tecModel.TechnicianState != 1)
                        {
                            return new ToResultJson(0, "250015", I18n.T("服务员工已休息","zh_CN"));//服务员工已休息,请重新选择服务员工
                        }
                        // The technician's StaffID must point to a staff record of this company
                        // that isn't deleted. Otherwise 250505 is returned, the same code used for
                        // a missing technician.
                        var modelstaff = _StaffInfoRepository.Find(x => x.CompID == _WorkContext.CompID && x.Id == tecModel.StaffID && x.IsDelete == 0);
                        if (modelstaff == null)
                        {
                            return new ToResultJson(0, "250505");//关联单项或商品的服务员工信息缺失！"
                        }
                        info.OpenStaffID = modelstaff.Id;
                        info.OpenStaffName = modelstaff.StaffName;
                    }
                }
                else {   // 自助模式
                    // In self-service mode the room comes only from the reservation item. When no
                    // item was found, RoomID and RoomName are set back to empty strings.
                    info.RoomID = projectRoomID;
                    info.RoomName = projectRoomName;
                }
                // 查询次卡分配详情
                var tmp = new AdvanceChargeService(this._WorkContext).GetCardCountDepositList(orderinfo.BillCode);
                // When any count-card deposit records exist, only this path builds item lines. The
                // service-mode and self-service branches below are else branches of this check, so
                // they run only when the list is null or empty, even if this path ends up adding
                // nothing.
                if( tmp != null && tmp.Count() > 0 )
                {
                    foreach(var item in tmp)
                    {
                        // Only records with Status 0 and a non-blank SecondaryCardDetail produce
                        // lines. Other records are skipped silently.
                        if(item.Status == 0 && !string.IsNullOrWhiteSpace(item.SecondaryCardDetail))
                        {
                            var tmpCardtLst = new List<SecondaryCardDetailDto>(); //会员次卡信息
                            // SecondaryCardDetail holds a JSON array of card allocations. The
                            // empty list created above is replaced by the deserialized one.
                            tmpCardtLst = JsonConvert.DeserializeObject<List<SecondaryCardDetailDto>>(item.SecondaryCardDetail);
                            foreach (var t1 in tmpCardtLst)
                            {
                                // Each allocation adds one line per deducted use. For example, one
                                // allocation with CountDeductionNum 2 and another with 1 give up
                                // to three lines in total.
                                if(t1.CountDeductionNum > 0)
                                {
                                    for(int i=0; i<t1.CountDeductionNum; i++)
                                    {
                                        // The goods record is read again on every pass with the
                                        // same GoodsID, so every count-card line describes the
                                        // reservation's goods, whichever card it is charged to.
                                        GoodsInfo goodsinfo = this._GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == GoodsID, true);
                                        if (goodsinfo != null)
                                        {
                                            // Each line gets a fresh detailID from IdWorker, so
                                            // lines made from the same goods stay distinct in
                                            // Details.
                                            ReservationOrderItemInfoOutDto add = new ReservationOrderItemInfoOutDto
                                            {
                                                Id = goodsinfo.Id,
                                                detailID = IdWorker.Current.nextId(),
                                                GoodsType = goodsinfo.GoodsType,
                                                GoodsCode = goodsinfo.GoodsCode,
                                                GoodsName = goodsinfo.GoodsName,
                                                GoodsClass = goodsinfo.GoodsClass,
                                                Price = goodsinfo.Price,
                                                Images = goodsinfo.Images,
                                                IsPoint = goodsinfo.IsPoint,
                                                PointType = goodsinfo.PointType,
                                                MinDiscount = goodsinfo.MinDiscount,
                                                IsDiscount = goodsinfo.IsDiscount,
                                                MeasureUnit = goodsinfo.MeasureUnit,
                                                Specials = goodsinfo.Specials,
                                                IsWeighable = goodsinfo.IsWeighable,
                                                SpecsType = goodsinfo.SpecsType,
                                                IsEnableGoodsFlavor = goodsinfo.IsEnableGoodsFlavor,
                                                SpecsName = goodsinfo.SpecsName,
                                                TimeGoodsStartPrice = 0, // 时段（开始）加价
                                            };
                                            // When the reservation itself carries a CountID,
                                            // GoodsType is overwritten with 4 after the copy from
                                            // the goods record. The time-rule test below still
                                            // reads goodsinfo.GoodsType, not this field.
                                            if (!string.IsNullOrWhiteSpace(orderinfo.CountID))
                                            {  // 会员次卡内项目
                                                add.GoodsType = 4;
                                            }
                                            // This path reads the goods class through
                                            // GoodsClassService, while the two branches below read
                                            // it through the repository. Either way only ParentID
                                            // is used.
                                            var _goodsclassModel = new GoodsClassService(_WorkContext).GetByID(goodsinfo.GoodsClass);
                                            if (_goodsclassModel != null)
                                            {
                                                add.ParentGoodsClassID = _goodsclassModel.ParentID;
                                            }
                                            // For GoodsType 3, the price comes from a time rule. A
                                            // rule for the current shop is tried first, but only
                                            // when the goods.manager.goodsshopsetting module is
                                            // enabled, SellingPriceType is 1 and the goods belongs
                                            // to another shop. Otherwise, or when that lookup
                                            // finds nothing, the rule of the goods' own shop is
                                            // used.
                                            if (goodsinfo.GoodsType == 3)
                                            {   // 时段项目
                                                GoodsTimeRule gtrModel = null;
                                                if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsinfo.SellingPriceType == 1 && goodsinfo.ShopID != _WorkContext.ShopID)
                                                {
                                                    gtrModel = this._GoodsTimeRuleRepository.Single((p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == this._WorkContext.ShopID), true);
                                                }
                                                if (gtrModel == null)
                                                {
                                                    gtrModel = this._GoodsTimeRuleRepository.Single((p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == goodsinfo.ShopID), true);
                                                }
                                                if (gtrModel != null)
                                                {
                                                    // A found time rule always replaces the goods price.
                                                    // The start surcharge is copied only when StartPrice
                                                    // is above 0 and StartMinMinutes is 0; otherwise
                                                    // TimeGoodsStartPrice keeps the 0 set above.
                                                    add.Price = gtrModel.Price;
                                                    if (gtrModel.StartPrice > 0 && gtrModel.StartMinMinutes == 0)
                                                    {
                                                        add.TimeGoodsStartPrice = gtrModel.StartPrice;
                                                    }
                                                }
                                            }
                                            else if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsinfo.SellingPriceType == 1 && goodsinfo.ShopID != _WorkContext.ShopID)
                                            {
                                                // For goods that are not time-based, the same
                                                // module, SellingPriceType and other-shop test
                                                // selects the current shop's setting. When it exists
                                                // it replaces both the price and Specials; when it
                                                // doesn't, the goods' own values stay.
                                                GoodsShopSetting gssModel = this._GoodsShopSettingRepository.Single(p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == this._WorkContext.ShopID, true);
                                                if (gssModel != null)
                                                {
                                                    add.Price = gssModel.Price;
                                                    add.Specials = gssModel.Specials;
                                                }
                                            }
                                            // A line is added only when the allocation's CountID
                                            // resolves to a member count card. A card that can't
                                            // be found drops all of that allocation's lines
                                            // without an error.
                                            var mcmodel = new MemberCountCardService(_WorkContext).FindMemberCountCard(t1.CountID);
                                            if (mcmodel != null)
                                            {
                                                // Lines from this path carry the count card's Id and
                                                // IsCardCount true, which marks them apart from the
                                                // false set on lines built in the two branches
                                                // below.
                                                add.MemberCountCardID = mcmodel.Id;
                                                add.IsCardCount = true;
                                                info.Details.Add(add);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }   // 预约项目是登记项目，不是计次项目
                else if (orderinfo.BillMode == 0)
                {  // 服务模式
                    // Service mode builds one template line from the reservation's goods. If the
                    // goods is deleted or not found, no lines are added and the request still
                    // succeeds.
                    GoodsInfo goodsinfo = this._GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == GoodsID, true);
                    if (goodsinfo != null)
                    {
                        ReservationOrderItemInfoOutDto add = new ReservationOrderItemInfoOutDto
                        {
                            Id = goodsinfo.Id,
                            detailID = IdWorker.Current.nextId(),
                            GoodsType = goodsinfo.GoodsType,
                            GoodsCode = goodsinfo.GoodsCode,
                            GoodsName = goodsinfo.GoodsName,
                            GoodsClass = goodsinfo.GoodsClass,
                            Price = goodsinfo.Price,
                            Images = goodsinfo.Images,
                            IsPoint = goodsinfo.IsPoint,
                            PointType = goodsinfo.PointType,
                            MinDiscount = goodsinfo.MinDiscount,
                            IsDiscount = goodsinfo.IsDiscount,
                            MeasureUnit = goodsinfo.MeasureUnit,
                            Specials = goodsinfo.Specials,
                            IsWeighable = goodsinfo.IsWeighable,
                            SpecsType = goodsinfo.SpecsType,
                            IsEnableGoodsFlavor = goodsinfo.IsEnableGoodsFlavor,
                            SpecsName = goodsinfo.SpecsName,
                            TimeGoodsStartPrice = 0, // 时段（开始）加价
                            IsCardCount = false
                        };
                        // The same CountID override to GoodsType 4 as in the count-card path is
                        // applied here.
                        if (!string.IsNullOrWhiteSpace(orderinfo.CountID))
                        {  // 会员次卡内项目
                            add.GoodsType = 4;
                        }
                        var _goodsclassModel = this._GoodsClassRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == goodsinfo.GoodsClass, true);
                        if (_goodsclassModel != null)
                        {
                            add.ParentGoodsClassID = _goodsclassModel.ParentID;
                        }
                        // Time rules and shop settings are chosen in the same order as in the
                        // count-card path, so price changes must be kept in step across the three
                        // copies.
                        if (goodsinfo.GoodsType == 3)
                        {   // 时段项目
                            GoodsTimeRule gtrModel = null;
                            if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsinfo.SellingPriceType == 1 && goodsinfo.ShopID != _WorkContext.ShopID)
                            {
                                gtrModel = this._GoodsTimeRuleRepository.Single((p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == this._WorkContext.ShopID), true);
                            }
                            if (gtrModel == null)
                            {
                                gtrModel = this._GoodsTimeRuleRepository.Single((p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == goodsinfo.ShopID), true);
                            }
                            if (gtrModel != null)
                            {
                                add.Price = gtrModel.Price;
                                if (gtrModel.StartPrice > 0 && gtrModel.StartMinMinutes == 0)
                                {
                                    add.TimeGoodsStartPrice = gtrModel.StartPrice;
                                }
                            }
                        }
                        else if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsinfo.SellingPriceType == 1 && goodsinfo.ShopID != _WorkContext.ShopID)
                        {
                            GoodsShopSetting gssModel = this._GoodsShopSettingRepository.Single(p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == this._WorkContext.ShopID, true);
                            if (gssModel != null)
                            {
                                add.Price = gssModel.Price;
                                add.Specials = gssModel.Specials;
                            }
                        }
                        //有几个人 后面就添加几个项目
                        for (int i = 0; i < orderinfo.CustomerNum; i++)
                        {
                            // The first pass adds the template itself, and later passes add copies
                            // made by a JSON round trip, so no two entries share one object. For
                            // example, CustomerNum 3 gives three equal lines with three different
                            // detailIDs, while CustomerNum 0 or less adds none.
                            var line = i == 0 ? add : JsonConvert.DeserializeObject<ReservationOrderItemInfoOutDto>(JsonConvert.SerializeObject(add));
                            // Copies would otherwise keep the template's detailID, so each one
                            // gets a new id.
                            if (i > 0) line.detailID = IdWorker.Current.nextId();
                            info.Details.Add(line);
                        }
                    }
                }
                else
                {   // 自助模式
                    // Self-service mode builds the same kind of line from the reservation's goods,
                    // with IsCardCount false.
                    GoodsInfo goodsinfo = this._GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == GoodsID, true);
                    if (goodsinfo != null)
                    {
                        ReservationOrderItemInfoOutDto add = new ReservationOrderItemInfoOutDto
                        {
                            Id = goodsinfo.Id,
                            detailID = IdWorker.Current.nextId(),
                            GoodsType = goodsinfo.GoodsType,
                            GoodsCode = goodsinfo.GoodsCode,
                            GoodsName = goodsinfo.GoodsName,
                            GoodsClass = goodsinfo.GoodsClass,
                            Price = goodsinfo.Price,
                            Images = goodsinfo.Images,
                            IsPoint = goodsinfo.IsPoint,
                            PointType = goodsinfo.PointType,
                            MinDiscount = goodsinfo.MinDiscount,
                            IsDiscount = goodsinfo.IsDiscount,
                            MeasureUnit = goodsinfo.MeasureUnit,
                            Specials = goodsinfo.Specials,
                            IsWeighable = goodsinfo.IsWeighable,
                            SpecsType = goodsinfo.SpecsType,
                            IsEnableGoodsFlavor = goodsinfo.IsEnableGoodsFlavor,
                            SpecsName = goodsinfo.SpecsName,
                            TimeGoodsStartPrice = 0, // 时段（开始）加价
                            IsCardCount = false
                        };
                        // The CountID override, goods class and price selection below behave the
                        // same way as in the service-mode branch.
                        if (!string.IsNullOrWhiteSpace(orderinfo.CountID))
                        {  // 会员次卡内项目
                            add.GoodsType = 4;
                        }
                        var _goodsclassModel = this._GoodsClassRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == goodsinfo.GoodsClass, true);
                        if (_goodsclassModel != null)
                        {
                            add.ParentGoodsClassID = _goodsclassModel.ParentID;
                        }
                        if (goodsinfo.GoodsType == 3)
                        {   // 时段项目
                            GoodsTimeRule gtrModel = null;
                            if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsinfo.SellingPriceType == 1 && goodsinfo.ShopID != _WorkContext.ShopID)
                            {
                                gtrModel = this._GoodsTimeRuleRepository.Single((p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == this._WorkContext.ShopID), true);
                            }
                            if (gtrModel == null)
                            {
                                gtrModel = this._GoodsTimeRuleRepository.Single((p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == goodsinfo.ShopID), true);
                            }
                            if (gtrModel != null)
                            {
                                add.Price = gtrModel.Price;
                                if (gtrModel.StartPrice > 0 && gtrModel.StartMinMinutes == 0)
                                {
                                    add.TimeGoodsStartPrice = gtrModel.StartPrice;
                                }
                            }
                        }
                        else if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsinfo.SellingPriceType == 1 && goodsinfo.ShopID != _WorkContext.ShopID)
                        {
                            GoodsShopSetting gssModel = this._GoodsShopSettingRepository.Single(p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsinfo.Id && p.ShopID == this._WorkContext.ShopID, true);
                            if (gssModel != null)
                            {
                                add.Price = gssModel.Price;
                                add.Specials = gssModel.Specials;
                            }
                        }
                        // Unlike service mode, self-service adds exactly one line whatever the
                        // CustomerNum.
                        info.Details.Add(add);
                    }
                }
            }
            //预约订单预付款日志表
            List<AdvanceChargeLogListDto> advanceChargeLogList = new AdvanceChargeService(this._WorkContext).GetAdvanceChargeLogsLists(orderinfo.BillCode).ToList();
            // Each prepayment log entry for the BillCode is copied field by field into the output
            // type. An empty result gives an empty AdvanceChargeLogsList rather than leaving it
            // unset.
            if (advanceChargeLogList != null)
            {
                List<AdvanceChargeLogsLists> advanceChargeLogsLists = new List<AdvanceChargeLogsLists>();
                foreach (var item in advanceChargeLogList)
                {
                    advanceChargeLogsLists.Add(new AdvanceChargeLogsLists
                    {
                        Id = item.Id,
                        BillCode = item.BillCode,
                        ReservationBillCode = item.ReservationBillCode,
                        PaymentAmount = item.PaymentAmount,
                        PaymentCode = item.PaymentCode,
                        PaymentCreateTime = item.PaymentCreateTime,
                        ChangeType = item.ChangeType,
                        MemID = item.MemID,
                        ShopID = item.ShopID,
                        PaymentCodeName = item.PaymentCodeName,
                    });
                }
                // The log list is attached after any item lines, so it appears in successful
                // results whether or not items were built.
                info.AdvanceChargeLogsList = advanceChargeLogsLists;
            }

            // The success result uses status 1, code 000000 and an empty message, with the filled
            // DTO as its data.
            return new ToResultJson(1, "000000", "", info);
        }
    }
}
