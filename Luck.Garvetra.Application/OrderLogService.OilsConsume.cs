/*
 * Saves an oil consume bill on top of the shared consume save. It opens the save state with
 * BeginConsumeSave and writes one order detail and one oil detail per oil line. It then takes the
 * giveaway goods and deducts the member's oil-account payments. PayConsumeOrder, the activities
 * and the coupons follow, in that order, and EndConsumeSave closes the bill. Any step that returns
 * a non-null ToResultJson ends the save with that answer. The ConsumeSave object carries the
 * order, member, account, payments and details between these steps.
 */
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// Position matters: index 0, 1 and 2 pick the petrol, diesel and gas balances in the
        /// payment loop below, and index + 1 is passed to UpdateMemberMoney.
        /// </summary>
        private static readonly string[] OilsAccountPayCodes = { "006", "007", "008" };

        /// <summary>
        /// An oil bill: one line an oil gun's fill (its oil, class and gun in the oil detail), priced
        /// by the shop's oil goods, pointed by the oil discount of the member's level; paid also
        /// from the member's petrol (006), diesel (007) or gas (008) account; the goods given away
        /// with it out of stock. The balance left on the oil's own account is kept on the order.
        /// </summary>
        internal ToResultJson SaveOilsConsumeBill(OilsOrderDto inputDto, int IsSupplement)
        {
            // An empty or null detail list is refused before BeginConsumeSave runs.
            if (inputDto.Details == null || !inputDto.Details.Any())
            {
                return new ToResultJson(0, "300049");
            }
            ConsumeSave s;
            // Fills s through its out parameter; a non-null result means the save was refused and
            // is returned as is.
            var refused = BeginConsumeSave(inputDto.Order, inputDto, inputDto.MemberPwd, inputDto.DaughterID,
                (int)OrderTypeEnum.OilsConsume, BillTypeEnum.OilOrder, IsSupplement, out s);
            if (refused != null)
            {
                return refused;
            }
            var model = s.Order;
            model.OpenID = inputDto.OpenID;
            // Shop and plate from the input only overwrite the order's values when they are not
            // blank.
            if (!string.IsNullOrWhiteSpace(inputDto.ShopID))
            {
                model.ShopID = inputDto.ShopID;
            }
            if (!string.IsNullOrWhiteSpace(inputDto.PlateNumber))
            {
                model.PlateNumber = inputDto.PlateNumber;
            }
            s.OilsDetails = inputDto.Details;
            var oilsService = new OilsOrderService(_WorkContext);
            // Overwritten on every oil line, so after the loop it holds the last line's class id,
            // which later picks the balance kept on the order.
            string oilClassID = "";
            foreach (var item in inputDto.Details)
            {
                var detail = new OrderDetail();
                detail.InjectFrom(item);
                detail.Id = IdWorker.Current.nextId();
                detail.Create(_WorkContext.User);
                detail.CompID = model.CompID;
                detail.CreateTime = model.CreateTime;
                detail.OrderID = model.Id;
                detail.OrderCode = model.BillCode;
                // The whole filled quantity starts as refundable.
                detail.RefundableQty = item.Number;
                detail.IsWriteOff = 1;
                detail.GoodsType = (int)OrderDetailGoodsTypeEnum.Oils;
                // A null staff list is stored as an empty JSON array, not as null.
                detail.Staff = JsonConvert.SerializeObject(item.Staffs ?? new List<OrderStaffCommissionDto>());
                var goodsId = item.GoodsID;
                var shopId = model.ShopID;
                // The price source is looked up per line in the order's shop. When none is found,
                // the line keeps the unit and price injected from the input and gets no class.
                var oils = _OilsGoodsRepository.Single(p => p.CompID == _WorkContext.CompID && p.ShopID == shopId && p.OilGoodID == goodsId, false);
                var oilsDetail = new OilsOrderDetail
                {
                    Id = IdWorker.Current.nextId(),
                    OrderID = model.Id,
                    OrderCode = model.BillCode,
                    OilsID = item.GoodsID,
                    GoodsName = item.GoodsName,
                    OilGunID = item.OilGunID,
                    OilGunNum = item.OilGunNum,
                    CompID = model.CompID,
                    CreateTime = model.CreateTime,
                    DiscountInfo = inputDto.OilsDiscountInfo == null ? "" : JsonConvert.SerializeObject(inputDto.OilsDiscountInfo)
                };
                if (oils != null)
                {
                    detail.Unit = oils.Unit;
                    // While IsTimeLimitPriceChange is 0 the normal UnitPrice applies; any other
                    // value uses OilsSpecial.
                    detail.Price = oils.IsTimeLimitPriceChange == 0 ? oils.UnitPrice : oils.OilsSpecial;
                    detail.PurchasePrice = oils.PurchasePrice;
                    // Margin after discounts and coupon at purchase cost. For example, 300 total,
                    // 20 discount, 10 coupon and 35 units at a purchase price of 7.5 give 270 −
                    // 262.5 = 7.5.
                    detail.Profit = item.TotalMoney - item.DiscountAmount - item.CouponAmount - oils.PurchasePrice * item.Number;
                    // Loads the full class list for every line and matches it by the goods'
                    // ClassID; an unknown class leaves empty id and name.
                    var oilClass = new Luck.Server.Application.OilsService().GetOilClassAll(false).FirstOrDefault(p => p.Id == oils.ClassID);
                    oilsDetail.OilsClassID = oilClass == null ? "" : oilClass.Id;
                    oilsDetail.OilsClassName = oilClass == null ? "" : oilClass.ClassName;
                }
                // Only a member whose CardID is not "0000" earns points; such a member also cannot
                // pay from oil accounts below.
                if (s.Member.CardID != "0000")
                {
                    var discount = oilsService.FindConsumeOilsDiscountInfo(new OilsDiscountFilter { LevelID = s.Member.LevelID, OilGoodID = item.GoodsID });
                    if (discount != null)
                    {
                        OilsDiscountDto rule = null;
                        if (discount.SpecialDiscountList != null)
                        {
                            // Prefers the highest ThresholdType 0 tier met by the order total,
                            // then the highest ThresholdType 1 tier met by the account's Money.
                            // With type 0 tiers at 100 and 500 and an order total of 350, the 100
                            // tier wins.
                            rule = discount.SpecialDiscountList.Where(p => p.ThresholdType == 0 && p.ConsumThreshold <= model.TotalMoney).OrderByDescending(p => p.ConsumThreshold).FirstOrDefault()
                                ?? discount.SpecialDiscountList.Where(p => p.ThresholdType == 1 && p.ConsumThreshold <= s.Account.Money).OrderByDescending(p => p.ConsumThreshold).FirstOrDefault();
                        }
                        // With no special tier met, the level's base discount itself is the rule.
                        rule = rule ?? discount;
                        if (rule.Point > decimal.Zero)
                        {
                            // Money actually paid on the line, scaled by s.Percent.
                            var realMoney = (item.TotalMoney - item.DiscountAmount - item.CouponAmount) * s.Percent;
                            detail.IsPoint = 1;
                            // With PointType 1, points are units × Point, and the unit count is
                            // truncated first: 35.6 litres at 2 gives 70. Otherwise they are money
                            // ÷ Point: 270 at 10 gives 27. The result is rounded to
                            // PointPrecision.
                            detail.Point = CommonUtil.Precision(rule.PointType == 1 ? (int)item.Number * rule.Point : realMoney / rule.Point, SysArguments.PointPrecision);
                        }
                    }
                }
                // Links the order detail to its oil detail row.
                detail.IndustryObjectID = oilsDetail.Id;
                oilClassID = oilsDetail.OilsClassID;
                _OilsOrderDetailRepository.Create(oilsDetail);
                _OrderDetailRepository.Create(detail);
                s.Details.Add(detail);
            }
            // Order totals are recomputed from the saved details once all lines are in.
            model.TotalNum = s.Details.Sum(p => p.Number);
            model.Profit = s.Details.Sum(p => p.Profit);
            model.TotalPoint = CommonUtil.Precision(s.Details.Sum(p => p.Point), SysArguments.PointPrecision);

            foreach (var gift in inputDto.GiveawayList ?? new List<OilsGiveawayInfoDto>())
            {
                var line = new ConsumeOrderDetailInputDto { GoodsID = gift.GoodsID, GoodsCode = gift.GoodsCode, GoodsName = gift.GoodsName, GoodsType = gift.GoodsType, Number = gift.GiveawayNum };
                // Only ordinary goods take stock, and a stock refusal aborts the save. Every gift,
                // ordinary or not, gets a giveaway log.
                if (gift.GoodsType == (int)OrderDetailGoodsTypeEnum.Ordinary)
                {
                    refused = TakeGoodsStock(model, line, true);
                    if (refused != null)
                    {
                        return refused;
                    }
                }
                var giveaway = new GoodsGiveawayLog
                {
                    Id = long.Parse(IdWorker.Current.nextId()),
                    OrderID = model.Id,
                    BillCode = model.BillCode,
                    MemID = model.MemID,
                    GoodsID = gift.GoodsID,
                    GoodsCode = gift.GoodsCode,
                    GoodsName = gift.GoodsName,
                    GoodsType = gift.GoodsType,
                    GiveawayNum = gift.GiveawayNum,
                    Remark = I18n.T("加油赠送"),
                    CreateUid = _WorkContext.UID,
                    CreateTime = model.CreateTime,
                    ShopID = model.ShopID,
                    CompID = model.CompID
                };
                _GoodsGiveawayLogRepository.Create(giveaway);
            }

            //油品账户支付
            for (int i = 0; i < OilsAccountPayCodes.Length; i++)
            {
                var code = OilsAccountPayCodes[i];
                // All positive payments with this code are summed. A code with no such payment is
                // skipped, so a bill without oil-account payments skips this loop entirely.
                decimal amount = s.Payments.Where(p => p.PaymentCode == code && p.PayAmount > 0).Sum(p => p.PayAmount);
                if (amount <= 0)
                {
                    continue;
                }
                if (s.Member.CardID == "0000")
                {
                    return new ToResultJson(0, "300039");
                }
                decimal balance = i == 0 ? s.Account.PetrolMoney : i == 1 ? s.Account.DieselOilMoney : s.Account.NaturalGasMoney;
                // Online payments skip the balance check; an offline amount above the chosen oil
                // balance refuses the bill.
                if (!s.IsOnline && amount > balance)
                {
                    return new ToResultJson(0, "300033");
                }
                UpdateMemberMoney(model, s.Account, MoneyChangeTypeEnum.消费扣减, amount, I18n.T("会员油品账户余额支付扣减余额"), s.IsOnline, i + 1);
            }
            // Each step only runs while the one before returned null, so activities and coupons
            // are applied only after payment succeeds.
            refused = PayConsumeOrder(s) ?? UseConsumeActivities(s, inputDto.Activities, (int)ActTypeEnum.油品, (int)ActTypeEnum.消费) ?? UseConsumeConpons(s, inputDto.Conpons);
            if (refused != null)
            {
                return refused;
            }
            // Class "1", "2" and "3" pick the petrol, diesel and gas balances, read after the
            // deductions above. Any other class, including a null one from a line without oil
            // goods, stores 0.
            model.CurrentOilMoney = oilClassID == "1" ? s.Account.PetrolMoney : oilClassID == "2" ? s.Account.DieselOilMoney : oilClassID == "3" ? s.Account.NaturalGasMoney : 0;
            return EndConsumeSave(s, inputDto.APIVersionNumber, "HYYPXFTZ");
        }
    }
}
