/*
 * Turns selected shopping cart rows into a saved mall consume order, and gathers everything the
 * payment page needs for an existing order. CreateOrderByShoppingCart loads the member's cart
 * rows, looks up their goods and specs, and prices each line through the member level discount. It
 * then passes the order, its details and the cart rows to OrderLogService for saving.
 * GetPayOrderInfo reads a saved order and its detail lines, adds images and spec names from
 * current goods data, and returns one anonymous object. That object combines member balance,
 * system arguments, delivery rule, shop address, group-buying data and the receiving address.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Common.Extensions;
using Luck.Common.Core;
using Luck.Common.Utility;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 描 述：公众号商城表 服务类
    /// </summary>
    public partial class MPShoppingMallService
    {
        /// <summary>
        ///  购物车创建订单信息
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="appId"></param>
        /// <param name="cartIds">逗号分隔超市购物车ID</param>
        /// <returns></returns>
        public ToResultJson CreateOrderByShoppingCart(string openId, string appId, string cartIds)
        {
            ToResultJson result = new ToResultJson();
            //会员信息
            var memInfo = new WxMemberService(_WorkContext).GetPersonalInfo(openId, appId);
            // GetPersonalInfo can yield null for a visitor without a member record; an empty DTO
            // is used so memInfo.Id can be read when the order is built without another null
            // check.
            if (memInfo == null)
            {
                memInfo = new WeChatMemCardDto();
            }
            bool hasError = false;
            string errorInfo = string.Empty;
            decimal FreightMoney = 0; decimal TotalMoney = 0;
            // cartIds must not be null or Split throws; parts are not trimmed, so "a, b" yields "
            // b", which matches no cart Id.
            string[] arrIds = cartIds.Split(',').ToArray();
            // Filtering by OpenID as well as CompID means ids from another member's cart are
            // dropped without an error, and a repeated id still matches its row only once.
            var shoppingCarts = _MPShoppingCartRepository.Get(p => p.CompID == _WorkContext.CompID && p.OpenID == openId&& arrIds.Contains(p.Id), null);
            if (shoppingCarts == null || !shoppingCarts.Any())
            {
                return new ToResultJson(0, "009905", "购物车商品信息不存在");
            }
            //获取商品信息
            var scgoodsIds = shoppingCarts.Select(p => p.GoodsID).ToArray();
            // Only goods with IsDelete == 0 are loaded, so a cart row whose goods were deleted
            // finds no model below and fails the whole order.
            var goods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && scgoodsIds.Contains(p.Id));
            // Only cart rows that carry a SpecsID contribute spec ids; rows without one are priced
            // from the goods record.
            var specsIds= shoppingCarts.Where(p => !string.IsNullOrWhiteSpace(p.SpecsID)).Select(p => p.SpecsID).ToArray();
            var specs = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && specsIds.Contains(p.Id));
            //会员价格
            var service = new WxMemberService(_WorkContext);
            var memLevelInfo = service.GetMPMemberLevel(openId,appId);
            List<ClassDiscountRulesModel> classRules = new List<ClassDiscountRulesModel>();
            // The rules are stored as text, and the literal "null" is treated like an empty value,
            // leaving classRules empty.
            if (memLevelInfo != null && !string.IsNullOrWhiteSpace(memLevelInfo.ClassDiscountRules)&&memLevelInfo.ClassDiscountRules!="null")
            {               
                classRules = memLevelInfo.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
            }
            List < ConsumeOrderDetailInputDto > details = new List<ConsumeOrderDetailInputDto>();
            foreach (var item in shoppingCarts)
            {
                var model = goods.Find(p => p.Id == item.GoodsID);
                if (model == null)
                {
                    // The loop stops at the first missing goods item; hasError makes the method
                    // return before anything is saved.
                    hasError = true;
                    errorInfo = "商品" + item.GoodsID + "信息不存在";
                    break;
                }
                GoodsSpecs ginfo = null;
                if (!string.IsNullOrWhiteSpace(item.SpecsID))
                {    
                    // A SpecsID with no live spec record leaves ginfo null, so that line quietly
                    // falls back to the goods price below.
                    ginfo = specs.FirstOrDefault(s => s.Id == item.SpecsID);
                }
                ConsumeOrderDetailInputDto detail = new ConsumeOrderDetailInputDto();
                detail.GoodsID = item.GoodsID;
                detail.GoodsCode = model.GoodsCode;
                detail.GoodsName = model.GoodsName;
                detail.GoodsType = model.GoodsType;
                if (ginfo != null)
                {
                    detail.SpecsId = ginfo.Id;
                    // Price and Specials come from the spec, while GoodsClass, IsDiscount and
                    // MinDiscount always come from the goods record.
                    detail.DiscountPrice = service.GetMemDiscountPrice(classRules, memLevelInfo, model.GoodsClass, ginfo.Price, model.IsDiscount, ginfo.Specials, model.MinDiscount);
                    // FreightMoney sums undiscounted list price times quantity and later becomes
                    // order.TotalMoney; a price of 20 with Number 3 adds 60.
                    FreightMoney += ginfo.Price * item.Number;
                }
                else
                {
                    detail.DiscountPrice = service.GetMemDiscountPrice(classRules, memLevelInfo, model.GoodsClass, model.Price, model.IsDiscount, model.Specials, model.MinDiscount);
                    FreightMoney += model.Price * item.Number;
                }
                detail.Number = item.Number;
                // The line total uses the discounted price; a DiscountPrice of 18 with Number 3
                // gives 54, which is added to the discounted TotalMoney.
                detail.TotalMoney = detail.DiscountPrice * item.Number;
                TotalMoney += detail.TotalMoney;
                details.Add(detail);
            }
            if (hasError)
            {
                return new ToResultJson(0, "009905", errorInfo);
            }
            var sysArgs = new SysArgumentService(_WorkContext).GetMallArgs();
            MPGoodsConsumeOrderInputDto order = new MPGoodsConsumeOrderInputDto();
            // No bill code is assigned in this method.
            order.BillCode = string.Empty;
            order.OrderType = 16;
            order.MemID = memInfo.Id;
            // Only the discounted sum is rounded to the mall's MoneyPrecision; TotalMoney is
            // stored as accumulated.
            order.DiscountMoney = CommonUtil.Precision(TotalMoney, sysArgs.MoneyPrecision);
            order.TotalMoney = FreightMoney;
            order.Source = 5;
            order.Status = 0;
            order.LogisticsWay = 1;
            order.OpenID = openId;
            //保存订单
            MPGoodsConsumeBillDto billDTO = new MPGoodsConsumeBillDto();
            billDTO.Order = order;
            billDTO.Details = details;
            var payService = new OrderLogService(_WorkContext);
            // The cart rows go along with the bill, and the save result is returned to the caller
            // unchanged.
            return payService.SaveMPMallConsumeOrder(billDTO, shoppingCarts);
        }

        /// <summary>
        /// 获得支付订单信息
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="appId"></param>
        /// <param name="orderCode">订单编号</param>
        /// <returns></returns> 
        public ToResultJson GetPayOrderInfo(string openId, string appId,string orderCode)
        {
            ToResultJson result = new ToResultJson();
            // memInfo may be null here; balance and points fall back to zero further down.
            var memInfo = new WxMemberService(_WorkContext).GetPersonalInfo(openId, appId);            
            var dto = new MPMallOrderPayDto();
            // Orders with IsResting equal to 1, or those of another member or company, are
            // reported as not found.
            var info = _OrderLogRepository.Single(p => p.BillCode == orderCode && p.CompID == _WorkContext.CompID && p.OpenID == openId&& p.IsResting != 1, true);
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            dto.Id = info.Id;
            dto.BillCode = info.BillCode;
            dto.TotalMoney = info.TotalMoney;
            dto.DiscountMoney = info.DiscountMoney;
            dto.CouponAmount = info.CouponAmount;
            dto.TotalPoint = info.TotalPoint;
            dto.Remark = info.Remark;
            dto.SingleAmount = info.SingleAmount;
            
            dto.OrderDetail = new List<MPMallOrderDetailPayDto>();
            var odInfos = _OrderDetailRepository.Get(p => p.OrderID == info.Id && p.CompID == _WorkContext.CompID, null);
            if (odInfos == null || !odInfos.Any())
            {
                return new ToResultJson(0, "009905", "订单商品信息不存在");
            }
            var odIds = odInfos.Select(p => p.GoodsID).ToArray();
            //获取商品信息
            var goods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && odIds.Contains(p.Id));
            var specsIds = odInfos.Where(p => !string.IsNullOrWhiteSpace(p.SpecsId)).Select(p => p.SpecsId).ToArray();
            var specs = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && specsIds.Contains(p.Id));
            // Price, quantity and totals are copied from the stored detail rows, not recomputed
            // from current goods prices.
            foreach (var item in odInfos)
            {
                GoodsSpecs ginfo = null;
                if (!string.IsNullOrWhiteSpace(item.SpecsId))
                {
                   ginfo = specs.FirstOrDefault(s => s.Id == item.SpecsId);
                }
               // model is null when the goods were deleted after ordering, hence the
               // null-conditional reads for Images and SpecsName.
               var model = goods.Find(p => p.Id == item.GoodsID);
               //获取商品
               MPMallOrderDetailPayDto detail = new MPMallOrderDetailPayDto();
               detail.GoodsID = item.GoodsID;
               detail.GoodsType = item.GoodsType;
               detail.GoodsCode = item.GoodsCode;
               detail.GoodsName = item.GoodsName;
               detail.DiscountPrice = item.DiscountPrice;
               detail.Number = item.Number;
               detail.TotalMoney = item.TotalMoney;
               detail.Images = model?.Images;
               detail.SpecsName = model?.SpecsName == null ? "" : model.SpecsName;
               detail.SpecsID = "";
               if (ginfo != null)
               {
                  // When the spec record exists, its formatted SpecsDetail replaces the
                  // goods-level spec name.
                  detail.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(ginfo.SpecsDetail);
                  detail.SpecsID = ginfo.Id;
               }
               detail.DiscountAmount = item.DiscountAmount;
               dto.OrderDetail.Add(detail);
            }
            decimal memBalance = 0;
            decimal memLPoint = 0;
            // Visitors without a member Id get zero balance and zero points in pointDeduction.
            if (memInfo != null && !string.IsNullOrWhiteSpace(memInfo.Id))
            {
                memBalance = memInfo.Money;
                memLPoint = memInfo.Point;
            }
            var sysArgs = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            var deliveryRule = new MPDeliveryRuleSettingService(_WorkContext).GetDeliveryRuleSettingInfo();
            var pointDeduction = new { PointOffsetCashPrecent = sysArgs.PointOffsetCashPrecent, IsEnableSecurityPwd = sysArgs.IsEnableSecurityPwd, MemBalance = memBalance, MemLeavePoint = memLPoint };            
            //门店地址信息
            var list = GetShopAddressPage(_WorkContext.MShopID);
            ShopAddressDto shopAddress = null;
            if (list != null && list.Any())
            {
                shopAddress = list.FirstOrDefault();
            }
            ShopInfoService _shopInfoService = new ShopInfoService(_WorkContext);
            var shopList = _shopInfoService.GetShopList();
            // ShopOption is 1 when there is at most one shop and 0 when there are several;
            // shopList itself must not be null.
            int isShowIndex = 1;
            if (shopList.Any()&& shopList.Count>1)
            {
                isShowIndex = 0;
            }
            //是否拼团
            var groupLog = _MpGroupBuyingLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == orderCode && p.OpenID == openId);
            // The placeholder has the same property names, order and types as the later objects,
            // so C# treats them as one anonymous type and the reassignments compile.
            var groupBuy = new { GroupId = "", GroupSettingId = "", WriteOffStartTime = "", WriteOffEndTime = "" };
            if (groupLog != null && !string.IsNullOrWhiteSpace(groupLog.Id))
            {
                 groupBuy = new { GroupId = groupLog.GroupID, GroupSettingId = groupLog.GroupSettingID, WriteOffStartTime = "", WriteOffEndTime = "" };

                //拼团是否自取
                var groupSetting = _MpGroupBuyingSettingRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == groupLog.GroupSettingID && p.SelfTaking == 1);
                if (groupSetting != null && !string.IsNullOrWhiteSpace(groupSetting.Id))
                {
                    // The times use their default ToString format.
                    groupBuy = new { GroupId = groupLog.GroupID, GroupSettingId = groupLog.GroupSettingID, WriteOffStartTime = groupSetting.WriteOffStartTime.ToString(), WriteOffEndTime = groupSetting.WriteOffEndTime.ToString() };
                }
            }
            // This lookup filters on the order Id alone.
            var reInfo = _MPMallOrderReceivingWayRepository.Find(p => p.OrderID == info.Id);
            MPMallOrderReceivingWayOutputDto reDto = new MPMallOrderReceivingWayOutputDto();
            if (reInfo != null)
            {
                reDto.InjectFrom(reInfo);
                // If either stored coordinate is zero or negative, the full address text is
                // geocoded. Only a response with status 0 is used, and the coordinates are set on
                // reDto only, not written back to the stored record.
                if (reInfo.Lat <= 0 || reInfo.Lng <= 0)
                {
                    var res = Net.GetAddressLocation($"{reDto.Province}{reDto.City}{reDto.Area}{reDto.Address}");
                    if (res != null && res.status == 0)
                    {
                        reDto.Lat = res.result.location.lat;
                        reDto.Lng = res.result.location.lng;
                    }
                }
            }
            result.status = 1;
            result.code = "000000";
            // ImageDomain falls back to an empty string when the app setting is missing.
            result.data = new { OrderPell = dto, PointDeduction = pointDeduction, DeliveryRule = deliveryRule, ShopInfo = shopAddress, GroupBuy= groupBuy, ReceivingWayInfo= reDto, ImageDomain = Configs.AppSettingsValue("ImageDomain",""), ShopOption = isShowIndex };
            return result;
        }
    }
}
