/*
 * Builds the opening data and the cart prices for the restaurant ordering page, working in the
 * company and shop held by _WorkContext. GetRestaurantInfo checks the shop and back-kitchen
 * config. When a desk number is given it checks the room and chooses which open order to reopen;
 * otherwise it looks up the caller's open scan order. It then reports which ordering and flavour
 * modules are enabled. RefreshRestaurantGoodsAmount reprices each cart line from goods, specs,
 * shop settings, flavours and the caller's member card. It returns stock, names and the enabled
 * payment methods. Both methods read the module list from SoftModuleJson split on commas, using
 * exact matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Server.Application;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Restaurant;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 餐饮-Service
    /// </summary>
    public partial class MPRestaurantService : BusinessService
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_WorkContext">WorkContext</param>
        public MPRestaurantService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
        }

        /// <summary>
        /// 获取餐饮信息
        /// </summary>
        /// <param name="openid"></param>
        /// <param name="deskno"></param>
        /// <returns></returns>
        public ToResultJson GetRestaurantInfo(string openid, string deskno)
        {
            // The shop always comes from _WorkContext.ShopID, not from any argument, so every
            // later query is tied to the context's shop.
            ShopInfoService shopService = new ShopInfoService(_WorkContext);
            var shopinfo = shopService.GetByID(_WorkContext.ShopID);
            if (shopinfo == null || string.IsNullOrWhiteSpace(shopinfo.Id))
            {
                return new ToResultJson(0, "500001");
            }
            // orderId stays empty unless an open order is matched below; the caller gets an empty
            // OrderId, not an error, when there is nothing to resume.
            string orderId = "";
            int type = 0;
            string roomId = "";
            string roomName = "";
            // The back-kitchen config is required even for scan ordering, because its EatForPay
            // value is returned in the result.
            var pars = new RestaurantService(_WorkContext).FindBackKitchenConfigInfo();
            if (pars == null)
            {
                return new ToResultJson(0, "500002");
            }
            // A non-blank desk number selects the room flow and sets Type 1; a blank one keeps
            // Type 0 and uses the scan-order lookup in the else branch.
            if (!string.IsNullOrWhiteSpace(deskno))
            {
                type = 1;//门店版
                var roomInfo = _RoomInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == deskno);
                if (roomInfo == null || string.IsNullOrWhiteSpace(roomInfo.Id))
                {
                    return new ToResultJson(0, "009905", "房台信息不存在");
                }
                // A room whose RoomStatus is 2 is rejected before any order on it is examined.
                if (roomInfo.RoomStatus == 2)
                {
                    return new ToResultJson(0, "009904", "房台状态异常");
                }
                //查询餐饮是否绑定了商品的未完结订单（非餐饮）
                var othorders = _OrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.RoomID == roomInfo.Id && p.Status == 0 && (p.IsResting == 3 || p.IsResting == 4) && p.RevokeState == 0);
                // The room may carry at most one open sales order of the kind filtered above. Two
                // or more give error 500101. With exactly one, the order is rejected only if it
                // has detail lines of GoodsType 4 or 5; otherwise the method carries on.
                if (othorders != null && othorders.Any())
                {
                    if (othorders.Count > 1)
                    {
                        return new ToResultJson(0, "500101");
                    }
                    var xorderId = othorders[0].Id;
                    //商品订单，要排除菜品订单
                    if (_OrderDetailRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OrderID == xorderId && (p.GoodsType == 4 || p.GoodsType == 5)))
                    {
                        return new ToResultJson(0, "500102");//有绑定商品订单
                    }
                }
                roomId = roomInfo.Id;
                roomName = roomInfo.RoomName;
                // Restaurant orders on this room and shop whose Status is 0 or 1 and whose
                // RestaurantStatus is neither 3 nor 4 are candidates for reopening.
                var orders = _RestaurantOrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.RoomID == roomInfo.Id && p.ShopID == shopinfo.Id && (p.Status == 0 || p.Status == 1) && p.RestaurantStatus != 3 && p.RestaurantStatus != 4);
                if (orders != null && orders.Any())
                {
                    var orderids = orders.Select(x => x.OrderId).Distinct().ToList();
                    // Candidates are kept only when their linked sales order is still open by the
                    // same Status, IsResting and RevokeState test used for the room check.
                    var othorders1 = _OrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && orderids.Contains(p.Id) && p.Status == 0 && (p.IsResting == 3 || p.IsResting == 4) && p.RevokeState == 0);
                    if (othorders1 != null && othorders1.Any())
                    {
                        var xorderidarr = othorders1.Select(p=>p.Id).ToArray();
                        orders = orders.Where(p => xorderidarr.Contains(p.OrderId)).ToList();
                        if (orders != null && orders.Any())
                        {
                            // If any candidate has OrderFlag 2, only a combined head row (Id equal
                            // to UnionOrderId) can be picked. When flag 2 rows exist but no head
                            // row does, orderId stays empty and flag 1 orders are not considered.
                            if (orders.Any(p => p.OrderFlag == 2))
                            {
                                //优先返回合并的订单
                                if (orders.Any(p => p.OrderFlag == 2 && p.Id == p.UnionOrderId))
                                {
                                    orderId = orders.FirstOrDefault(p => p.OrderFlag == 2 && p.Id == p.UnionOrderId).Id;
                                }
                            }
                            else if (orders.Any(p => p.OrderFlag == 1 && p.OpenID == openid))
                            {
                                // Without flag 2 orders, the caller's own flag 1 order is picked
                                // by matching openid; another guest's flag 1 order on the same
                                // room is not returned.
                                orderId = orders.FirstOrDefault(p => p.OrderFlag == 1 && p.OpenID == openid).Id;
                            }
                        }
                    }
                }
            }
            else
            {
                //扫码点餐
                var order = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.ShopID == shopinfo.Id && p.Status == 0 && p.OpenID == openid && p.OrderFlag == 0 && p.RestaurantStatus != 3 && p.RestaurantStatus != 4);
                // In the scan flow only a flag 0 order with Status 0 for this openid and shop
                // counts; the repository's Single returns it or a null or empty entity, both of
                // which leave orderId empty.
                if (order != null && !string.IsNullOrWhiteSpace(order.Id))
                {
                    orderId = order.Id;
                }
            }
            int isEnableBigPic = 0;
            int isEnableGoodsFlavor = 0;
            string[] modules = _WorkContext.SoftModuleJson.Split(',').ToArray();
            // IsEnableBigPic is 1 when both ordering modules are present, 2 or 3 when only one of
            // them is, and 0 when neither is.
            if (modules.Any(p => p == "restaurant.consume.shop.restaurantordinary") && modules.Any(p => p == "restaurant.consume.shop.restaurantroom"))
            {
                isEnableBigPic = 1;//显示点餐开关
            }
            else if (modules.Any(p => p == "restaurant.consume.shop.restaurantordinary"))
            {
                isEnableBigPic = 2;//普通点餐模块
            }
            else if (modules.Any(p => p == "restaurant.consume.shop.restaurantroom"))
            {
                isEnableBigPic = 3;//包间点餐模块
            }
            if (modules.Any(p => p == "goods.goodsflavor"))
            {
                isEnableGoodsFlavor = 1;
            }
            // ImageDomain comes from app settings with an empty default, so a missing setting
            // yields an empty string rather than a failure.
            var resultModel = new { ShopID = shopinfo.Id, ShopName = shopinfo.ShopName, Address = shopinfo.Address, LinkMobile = shopinfo.LinkMobile, CompID = _WorkContext.CompID, CompCode = _WorkContext.CompCode, CompName = _WorkContext.CompName, OrderId = orderId, RoomId = roomId, RoomName = roomName, ImageDomain = Configs.AppSettingsValue("ImageDomain", ""), Type = type, EatForPay = pars.EatForPay, IsEnableBigPic = isEnableBigPic, IsEnableGoodsFlavor = isEnableGoodsFlavor };
            return new ToResultJson(1, "000000", "", resultModel);
        }
        /// <summary>
        /// 刷新购物车价格
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson RefreshRestaurantGoodsAmount(MPRestaurantOrderPayDto dto)
        {
            ToResultJson resultJson = new ToResultJson();
            WxMemberService wxMemberService = new WxMemberService(_WorkContext);
            WeChatMemCardLevelDto cardLevelDto = null;
            // The member card is looked up by OpenID and AppID; a null result means the caller is
            // treated as a non-member and pays the plain price below.
            var weChatMemCardDto = wxMemberService.GetMPWeChatMemCardInfo(dto.OpenID, dto.AppID);
            List<ClassDiscountRulesModel> classDiscountRulesList = new List<ClassDiscountRulesModel>();
            if (weChatMemCardDto != null)
            {
                cardLevelDto = new WeChatMemCardLevelDto { Id = weChatMemCardDto.Id, CardID = weChatMemCardDto.CardID, LevelID = weChatMemCardDto.LevelID, LevelName = weChatMemCardDto.LevelName, DiscountPercent = weChatMemCardDto.DiscountPercent, ClassDiscountRules = weChatMemCardDto.ClassDiscountRules, IsEnjoyMemberPrice = weChatMemCardDto.IsEnjoyMemberPrice };
                // Class discount rules are stored as a string and converted to a list only when
                // not blank; otherwise the empty list is passed on to the discount calculation.
                if (!string.IsNullOrWhiteSpace(weChatMemCardDto.ClassDiscountRules))
                {
                    classDiscountRulesList = weChatMemCardDto.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
                }
            }
            // IsShowOrderUnionState and Type stay 0 when no desk number is sent; the config and
            // room checks run only for desk orders.
            int IsShowOrderUnionState = 0;
            string roomID = "";
            string roomName = "";
            int type = 0;
            if (!string.IsNullOrWhiteSpace(dto.DeskNo))
            {
                var pars = new RestaurantService(_WorkContext).FindBackKitchenConfigInfo();
                if (pars == null)
                {
                    return new ToResultJson(0, "500002");
                }
                var roomInfo = _RoomInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == dto.DeskNo);
                if (roomInfo == null || string.IsNullOrWhiteSpace(roomInfo.Id))
                {
                    return new ToResultJson(0, "009905", "房台信息不存在");
                }
                roomID = roomInfo.Id;
                roomName = roomInfo.RoomName;
                type = 1;//门店下单
                // Type becomes 2 only when EatForPay is 1, and only then is the combined head
                // order on the room looked up.
                if (pars.EatForPay == 1)
                {
                    type = 2;//堂食下单
                    var order = _RestaurantOrderLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.RoomID == roomInfo.Id && p.OrderFlag == 2 && p.UnionOrderId==p.Id && (p.Status == 0 || p.Status == 1) && p.RestaurantStatus != 3 && p.RestaurantStatus != 4);
                    if (order != null && !string.IsNullOrWhiteSpace(order.Id))
                    {
                        // State 1 means the combined head order has Status 0. State 2 means it has
                        // Status 1, and state 3 means Status 1 with the caller's OpenID equal to
                        // the order's OrderOpenID.
                        if (order.Status == 0)
                        {
                            IsShowOrderUnionState = 1;
                        }
                        else if (order.Status == 1)
                        {
                            IsShowOrderUnionState = 2;
                            if (dto.OpenID == order.OrderOpenID)
                            {
                                IsShowOrderUnionState = 3;
                            }
                        }
                        else
                        {
                            IsShowOrderUnionState = 0;
                        }
                    }
                }
            }
            // Lines whose input GoodsType is 5 are left out of the goods query. The loop only adds
            // lines whose goods were found, so these lines are dropped from GoodsList.
            string[] goodsIds = dto.GoodsList.Where(p => p.GoodsType != 5).Select(p => p.GoodsID).ToArray();
            var goodsInfos = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && goodsIds.Contains(p.Id));
            string[] specsIds = dto.GoodsList.Where(p => !string.IsNullOrWhiteSpace(p.SpecsID)).Select(p => p.SpecsID).ToArray();
            var goodsSpecsInfos = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && specsIds.Contains(p.Id));
            // Stock is read for the context shop only. A line with specs is matched on SpecsId; a
            // line without specs is matched on GoodsID.
            var goodsStockInfos = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && goodsIds.Contains(p.GoodsID));
            var resultGoods = new List<MPRestaurantOrderPayGoodsDto>();
            string[] modules1 = _WorkContext.SoftModuleJson.Split(',').ToArray();
            foreach (var item in dto.GoodsList)
            {
                GoodsSpecs goodsSpecsInfo = null;
                GoodsStock goodsStock = null;
                var goodsInfo = goodsInfos.FirstOrDefault(p => p.Id == item.GoodsID);
                if (goodsInfo != null)
                {
                    if (!string.IsNullOrWhiteSpace(item.SpecsID))
                    {
                        goodsSpecsInfo = goodsSpecsInfos.FirstOrDefault(s => s.Id == item.SpecsID);
                        goodsStock = goodsStockInfos.FirstOrDefault(p => p.SpecsId == item.SpecsID);
                    }
                    else
                    {
                        goodsStock = goodsStockInfos.FirstOrDefault(p => p.GoodsID == item.GoodsID);
                    }
                    // A specs row overrides the goods price and special price before the shop
                    // settings are applied, so shop-level prices start from the specs values.
                    if (goodsSpecsInfo != null)
                    {
                        goodsInfo.Price = goodsSpecsInfo.Price;
                        goodsInfo.Specials = goodsSpecsInfo.Specials;
                    }

                    //替换与门店关系的价格
                    decimal newPrice = goodsInfo.Price;
                    int newIsShelf = 1;
                    decimal newSpecials = goodsInfo.Specials;
                    // The shop-setting call receives price, specials and shelf flag by ref and may
                    // replace them; the possibly updated price and specials are written back onto
                    // goodsInfo.
                    new GoodsShopSettingService(_WorkContext).GetGoodsShopSettingInfoByShopID(goodsInfo.Id, item.SpecsID, goodsInfo.SellingPriceType, ref newPrice, ref newSpecials, ref newIsShelf, 1);
                    goodsInfo.Price = newPrice;
                    goodsInfo.Specials = newSpecials;

                    // Flavour surcharges count only when the flavour module is enabled and the
                    // goods allows flavours. Example: price 20 with flavours priced 2 and 3 gives
                    // item.Price 25.
                    decimal flavorTotalAmount = 0;
                    if (modules1.Any(p => p == "goods.goodsflavor") && goodsInfo.IsEnableGoodsFlavor == 1)
                    {
                        if (item.GoodsFlavorList != null && item.GoodsFlavorList.Any())
                        {
                            flavorTotalAmount = item.GoodsFlavorList.Sum(p => p.ItemPrice);
                        }
                    }
                    item.Price = goodsInfo.Price + flavorTotalAmount;
                    if (cardLevelDto != null)
                    {
                        // A member gets the card discount when the goods has no special price
                        // (Specials 0) or the card enjoys member price. Otherwise the special
                        // price plus the flavour surcharge is used, for example 18 plus 5 gives
                        // 23.
                        if (goodsInfo.Specials == 0 || cardLevelDto.IsEnjoyMemberPrice == 1)
                        {
                            item.Specials = wxMemberService.GetMemDiscountPrice(classDiscountRulesList, cardLevelDto, goodsInfo.GoodsClass, item.Price, goodsInfo.IsDiscount, goodsInfo.Specials, goodsInfo.MinDiscount);
                        }
                        else
                        {
                            item.Specials = goodsInfo.Specials + flavorTotalAmount;
                        }
                    }
                    else
                    {
                        // Without a member card the special price equals the full price, flavours
                        // included, so no discount applies.
                        item.Specials = item.Price;
                    }
                    // A missing stock row reports StockNum 0 instead of dropping the line.
                    if (goodsStock == null)
                    {
                        item.StockNum = 0;
                    }
                    else
                    {
                        item.StockNum = goodsStock.StockNum;
                    }
                    item.Images = goodsInfo.Images;
                    item.MeasureUnit = goodsInfo.MeasureUnit;
                    item.GoodsCode = goodsInfo.GoodsCode;
                    item.GoodsType = goodsInfo.GoodsType;
                    item.GoodsName = goodsInfo.GoodsName;
                    item.SpecsName = goodsInfo.SpecsName == null ? "" : goodsInfo.SpecsName;
                    // A specs description takes priority for SpecsName. Flavour text is built from
                    // the serialized flavour list only when there is no specs row; otherwise
                    // SpecsName is the goods' own specs name or an empty string.
                    if (goodsSpecsInfo != null)
                    {
                        item.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(goodsSpecsInfo.SpecsDetail);
                    }
                    else
                    {
                        if (modules1.Any(p => p == "goods.goodsflavor") && goodsInfo.IsEnableGoodsFlavor == 1)
                        {
                            if (item.GoodsFlavorList != null && item.GoodsFlavorList.Any())
                            {
                                item.SpecsName = new GoodsFlavorService(_WorkContext).GetGoodsFlavorStr(Newtonsoft.Json.JsonConvert.SerializeObject(item.GoodsFlavorList), false);
                            }
                        }
                    }
                    // The input line object itself is changed and returned, so GoodsList holds the
                    // caller's items with recalculated fields.
                    resultGoods.Add(item);
                }
            }
            var sysArguments = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            string wxpay = "0";
            // SingleOrDefault means a payment config with two entries for the same code throws
            // instead of being counted; a single entry sets that method's status to "1".
            if (sysArguments.PaymentConfig.SingleOrDefault(m => m.code == "002") != null)
            {
                wxpay = "1";
            }
            string alipay = "0";
            if (sysArguments.PaymentConfig.SingleOrDefault(m => m.code == "010") != null)
            {
                alipay = "1";
            }
            string unionpay = "0";
            if (sysArguments.PaymentConfig.SingleOrDefault(m => m.code == "003") != null)
            {
                unionpay = "1";
            }
            resultJson.status = 1;
            resultJson.code = "000000";
            // ArgsInfo passes the precision and security settings from the cached system arguments
            // along with the three payment status flags.
            resultJson.data = new
            {
                RoomID = roomID,
                RoomName = roomName,
                CardInfo = weChatMemCardDto,
                GoodsList = resultGoods,
                IsShowOrderUnionState = IsShowOrderUnionState,
                Type = type,
                ImageDomain = Configs.AppSettingsValue("ImageDomain", ""),
                ArgsInfo = new
                {
                    MoneyPrecision = sysArguments.MoneyPrecision,
                    PointPrecision = sysArguments.PointPrecision,
                    IsEnableSecurityPwd = sysArguments.IsEnableSecurityPwd,
                    PointOffsetCashPrecent = sysArguments.PointOffsetCashPrecent,
                    WeChatPayStatus = wxpay,
                    AliPayStatus = alipay,
                    UnionPayStatus = unionpay
                }
            };
            return resultJson;
        }
    }
}
