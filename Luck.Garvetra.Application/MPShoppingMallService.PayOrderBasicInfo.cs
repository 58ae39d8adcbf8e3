/*
 * Builds the data a mini-program mall checkout page needs and then prices its delivery.
 * GetPayOrderBasicInfo gathers the member's balance and points, system arguments, delivery
 * settings, the shop's first address, a headquarters flag, the requested goods with price and
 * stock, and the member's usable coupons into one result. GetPayOrderFreight takes a delivery area
 * code from a saved consignee address or from the request. It adds freight from rules templates
 * for goods linked to a template and fixed freight for goods set to a fixed amount. Success is
 * status 1 with code "000000", and freight failures return status 0 with code "009905".
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 商城接口业务层
    /// </summary>
    public partial class MPShoppingMallService : BusinessService
    {

        /// <summary>
        /// 查询订单结算所需基础信息
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetPayOrderBasicInfo(MpOrderPayDto inputDto)
        {
            ToResultJson jsonResult = new ToResultJson();
            //查询会员是否存在
            var wechatmemcard = new WxMemberService(_WorkContext).GetPersonalInfo(inputDto.OpenID, inputDto.AppID);
            //会员余额
            var memMoney = 0m;
            var memPoint = 0m;
            // Balance and points stay 0 when there is no member card or its Id is blank, so a
            // visitor without a card still gets a result.
            if (wechatmemcard != null && !string.IsNullOrWhiteSpace(wechatmemcard.Id))
            {
                memMoney = wechatmemcard.Money;
                memPoint = wechatmemcard.Point;
            }
            //查询系统参数
            var sysArguments = new SysArgumentService(_WorkContext).GetCacheByCompID(false);

            //查询送货设置
            var deliveryRuleSetting = new MPDeliveryRuleSettingService(_WorkContext).GetDeliveryRuleSettingInfo();

            // The property names of this anonymous object become keys in the returned data, so
            // renaming a variable here changes the response.
            var orderdto = new { sysArguments.PointOffsetCashPrecent, sysArguments.IsEnableSecurityPwd, memMoney, memPoint };
            //查询门店地址
            List<ShopAddressDto> list = this.GetShopAddressPage(_WorkContext.MShopID);
            // Only the first address in the list is used, and shopAddress stays null when the shop
            // has none.
            ShopAddressDto shopAddress = null;
            if (list != null && list.Any())
            {
                shopAddress = list.FirstOrDefault();
            }
            //是否属于总部公司
            ShopInfoService ismem = new ShopInfoService(_WorkContext);
            List<Domain.Entities.ShopInfo> hqlist = ismem.GetShopList();
            // ishq stays 1 unless the company has more than one shop, so a list of 3 shops gives 0
            // and a list of 1 gives 1.
            int ishq = 1;
            if (hqlist.Any() && hqlist.Count > 1)
            {
                ishq = 0;
            }

            //查询商品信息
            var goodsList = inputDto.GoodsList;

            // The requested goods IDs feed a single Contains filter per repository, so goods,
            // specs and stock are each loaded in one query instead of once per line.
            var goodsIds = goodsList.Select(p => p.GoodsID).ToArray();

            //商品信息集合
            var goodsinfos = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && goodsIds.Contains(p.Id));

            // Only order lines that name a spec add an ID here, so goods without specs are matched
            // on goods ID alone.
            var specsIds = goodsList.Where(p => !string.IsNullOrWhiteSpace(p.SpecsID)).Select(p => p.SpecsID).ToArray();

            //商品规格集合
            var goodsSpes = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && specsIds.Contains(p.Id));

            //商品库存集合
            var goodsStocks = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID&&p.ShopID==_WorkContext.ShopID && goodsIds.Contains(p.GoodsID));
            // This instance is kept because the loop below reuses it to compute the member
            // discount price.
            WxMemberService mebservice = new WxMemberService(_WorkContext);
            var memlevel = mebservice.GetMPMemberLevel(inputDto.OpenID, inputDto.AppID);
            var classdiscountRuleList = new List<ClassDiscountRulesModel>();
            // Class discount rules are parsed only when the string is non-blank and not the
            // literal "null", and otherwise an empty list is passed on.
            if (memlevel != null && !string.IsNullOrWhiteSpace(memlevel.ClassDiscountRules) && memlevel.ClassDiscountRules != "null")
                classdiscountRuleList = memlevel.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
            var dlist = new List<MpOrderPayGoodsDto>();
            foreach (var item in goodsList)
            {
                GoodsSpecs itemspec = null;
                GoodsStock itemstock = null;
                // Lines whose goods are not found, for example deleted or from another company,
                // are skipped. They appear neither in the returned list nor in the coupon
                // threshold total.
                var goodsItemInfo = goodsinfos.FirstOrDefault(p => p.Id == item.GoodsID);
                if (goodsItemInfo != null)
                {
                    if (!string.IsNullOrWhiteSpace(item.SpecsID))
                    {
                        itemspec = goodsSpes.FirstOrDefault(s => s.Id == item.SpecsID);
                        // With a spec, stock is matched by spec ID, and otherwise by goods ID.
                        // Either way the match is among stock rows of the current shop only.
                        itemstock = goodsStocks.FirstOrDefault(p => p.SpecsId == item.SpecsID);
                    }
                    else
                    {
                        itemstock = goodsStocks.FirstOrDefault(p => p.GoodsID == item.GoodsID);
                    }
                    // The special price sent in the request is the default, and a matching spec
                    // overrides both price and special price.
                    goodsItemInfo.Specials = item.Specials;
                    if (itemspec != null)
                    {
                        goodsItemInfo.Price = itemspec.Price;
                        goodsItemInfo.Specials = itemspec.Specials;
                    }
                    var tmpPrice = goodsItemInfo.Price;
                    var tmpdiscount = 1;
                    var tmpSpecials = goodsItemInfo.Specials;
                    // Price, special price and discount are passed by reference to the shop-level
                    // goods setting, and the values it leaves are written back onto the loaded
                    // goods entity.
                    new GoodsShopSettingService(_WorkContext).GetGoodsShopSettingInfoByShopID(goodsItemInfo.Id, item.SpecsID, goodsItemInfo.SellingPriceType, ref tmpPrice, ref tmpSpecials, ref tmpdiscount, 1);
                    
                    goodsItemInfo.Price = tmpPrice;
                    goodsItemInfo.Specials = tmpSpecials;
                    if (memlevel != null)
                    {
                        // item.Specials becomes the final unit price for the line. With a member
                        // level it comes from the class rules and level. Without one it is the
                        // plain Price, not the special price.
                        item.Specials = mebservice.GetMemDiscountPrice(classdiscountRuleList, memlevel, goodsItemInfo.GoodsClass, goodsItemInfo.Price, goodsItemInfo.IsDiscount, goodsItemInfo.Specials, goodsItemInfo.MinDiscount);
                    }
                    else
                    {
                        item.Specials = goodsItemInfo.Price;
                    }
                    //获取库存
                    if (itemstock == null)
                    {
                        // Stock is reported as 0 when no stock row exists and lowered to the
                        // available amount when less than ordered, for example 5 ordered against 3
                        // in stock gives 3. Otherwise the client's value is left as sent.
                        item.StockNum = 0m;
                    }
                    else if (itemstock.StockNum < item.GoodsNum)
                    {
                        item.StockNum = itemstock.StockNum;
                    }

                    item.GoodsCode = goodsItemInfo.GoodsCode;
                    item.GoodsType = goodsItemInfo.GoodsType;
                    dlist.Add(item);
                }
            }
            //可用优惠券
            var conponservice = new ConponService(_WorkContext);
            var goodsids = dlist.Select(x => x.GoodsID).ToList();
            // ponValue is the basket total used for coupon thresholds, so 2 × 10 plus 1 × 5.5
            // gives 25.5.
            decimal ponValue = dlist.Sum(p => p.GoodsNum * p.Specials);

            // Candidate coupons are limited to categories 1 and 2, the same categories the SQL
            // below filters on.
            var conponlist = conponservice.AllowConpon(goodsids, _WorkContext.ShopID).Where(x => x.Category == 1 || x.Category == 2); //优惠券
            List<MpCouponDto> dto = new List<MpCouponDto>();
            // Coupons are listed only when a member card was found, and otherwise the coupon list
            // in the result is empty.
            if (conponlist != null && conponlist.Any() && wechatmemcard != null)
            {

                //查询可用优惠券
                string comSql = @"SELECT s.`Id` AS ConponSendId , s.State ,s.Quota AS SendQuota ,s.StartTime,s.EndTime,s.ConponCode,c.* FROM  tbl_conpon_send_log s Inner JOIN tbl_conpon c ON s.`ConponID` = c.`Id` WHERE (s.state = 0 or s.state=2) AND c.IsDelete =0 AND c.CompID = @CompID AND s.`MemID` =@MemID AND (s.EndTime >=@NowTime && s.StartTime <= @NowTime) AND (c.Category=1 or c.Category=2) and s.IsTransferred = 0";
                // All active goods of the company are loaded so each coupon's DiscountGoodsCode
                // can be turned into a goods name.
                var goodsInfos = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);
                List<WxConponInfoDto> comlist;
                // The query runs on the read connection and returns the member's issued coupons
                // that are not transferred, have state 0 or 2, and whose send-log time window
                // contains now, joined to their coupon definition.
                using (var conn = new MySqlConnection(_WorkContext.ReadConnectString))
                {
                    comlist = conn.Query<WxConponInfoDto>(comSql, new { CompID = _WorkContext.CompID, MemID = wechatmemcard.Id, NowTime = DateTime.Now.ToShortValue() }).ToList();
                }
                var _wxlist = new List<WxConponInfoDto>();
                foreach (var item in comlist)
                {
                    //得到可用的优惠券信息
                    var tmpModel = conponlist.Where(x => x.Id == item.Id).FirstOrDefault();

                    // An issued coupon is kept only if its coupon ID is in the allowed candidate
                    // list and it passes CheckLimitDateTime with that candidate's time-limit
                    // settings.
                    if (tmpModel != null)
                    {
                        //判断是否满足限时使用规则
                        if (conponservice.CheckLimitDateTime(tmpModel.LimitDateTimeWay, tmpModel.LimitDateTime))
                        {
                            //判断是否满足使用条件
                            if (item.UseType == 1)  
                            {
                                // UseType 1 skips the spending threshold, and other types need
                                // ponValue of at least WithUseAmount, so a threshold of 20 against
                                // 25.5 passes. For DiscountWay 1 or 2, DiscountValue is replaced
                                // by the quota recorded on the send log.
                                if (item.DiscountWay == 2 || item.DiscountWay == 1)
                                {
                                    item.DiscountValue = item.SendQuota;

                                }
                                _wxlist.Add(item);
                            }
                            else if (ponValue >= item.WithUseAmount)
                            {
                                if (item.DiscountWay == 2 || item.DiscountWay == 1)  //折扣百分比 和面值
                                {
                                    item.DiscountValue = item.SendQuota;
                                }
                                _wxlist.Add(item);
                            }
                            
                        }
                    }
                }
                if (_wxlist != null && _wxlist.Any())
                {
                    foreach (var item in _wxlist)
                    {
                        // Fields are copied one by one. The validity times come from the send
                        // log's StartTime and EndTime, not from the coupon definition.
                        var mcd = new MpCouponDto();
                        mcd.Id = item.Id;
                        mcd.ConponSendId = item.ConponSendId;
                        mcd.Title = item.Title;
                        mcd.Category = item.Category;
                        mcd.DiscountWay = item.DiscountWay;
                        mcd.DiscountValue = item.DiscountValue;
                        mcd.DiscountStartValue = item.DiscountStartValue;
                        mcd.DiscountEndValue = item.DiscountEndValue;
                        mcd.DiscountGoodsCode = item.DiscountGoodsCode;
                        mcd.ValidType = item.ValidType;
                        mcd.ValidStartTime = item.StartTime;
                        mcd.ValidEndTime = item.EndTime;
                        mcd.ReceiveMode = item.ReceiveMode;
                        mcd.ReceiveCost = item.ReceiveCost;
                        mcd.IsLimitReceiveTotal = item.IsLimitReceiveTotal;
                        mcd.LimitReceiveTotal = item.LimitReceiveTotal;
                        mcd.IsLimitUse = item.IsLimitUse;
                        mcd.LimitUseDays = item.LimitUseDays;
                        mcd.LimitUseCount = item.LimitUseCount;
                        mcd.IsLimitReceive = item.IsLimitReceive;
                        mcd.LimitReceiveDays = item.LimitReceiveDays;
                        mcd.LimitReceiveCount = item.LimitReceiveCount;
                        mcd.LimitGoodsWay = item.LimitGoodsWay;
                        mcd.LimitGoods = item.LimitGoods;
                        mcd.State = item.State;
                        mcd.ConponCode = item.ConponCode;
                        // The name defaults to empty and is filled only when DiscountGoodsCode
                        // matches a loaded goods Id.
                        mcd.DiscountGoodsName = "";
                        if (!string.IsNullOrWhiteSpace(mcd.DiscountGoodsCode))
                        {
                            var tmpgood = goodsInfos.Where(o => o.Id == mcd.DiscountGoodsCode).FirstOrDefault();
                            if (tmpgood != null)
                            {
                                mcd.DiscountGoodsName = tmpgood.GoodsName;
                            }
                        }
                        dto.Add(mcd);
                    }
                }
            }

            jsonResult.status = 1;
            jsonResult.code = "000000";
            // The image domain comes from the ImageDomain setting, defaulting to an empty string,
            // and is returned with the data.
            jsonResult.data = (object)new { orderdto, deliveryRuleSetting, shopAddress, conponInfo = dto, goodsList = dlist, imagedomain = Configs.AppSettingsValue("ImageDomain", ""), ishq = ishq };
            return jsonResult;
        }

        /// <summary>
        /// 查询订单结算运费
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetPayOrderFreight(MpOrderFreightDto inputDto)
        {
            ToResultJson jsonResult = new ToResultJson();

            var consigneeAddressDto = new MPConsigneeAddressService(_WorkContext).GetMPConsigneeAddressInfo(inputDto.ConsigneeID);

            // When no saved address is found, the request's AreaCode builds a minimal address. If
            // that is also blank, the call fails.
            if (consigneeAddressDto == null || string.IsNullOrWhiteSpace(consigneeAddressDto.Id))
            {
                if (string.IsNullOrWhiteSpace(inputDto.AreaCode))
                {
                    return new ToResultJson(0, "009905", "收货地址信息不存在");
                }
                consigneeAddressDto = new MPConsigneeAddressDto { AreaCode = inputDto.AreaCode };
            }

            if (string.IsNullOrWhiteSpace(consigneeAddressDto.AreaCode))
            {
                return new ToResultJson(0, "009905", "收货地址区域编码信息不存在");
            }

            // A template city matches when its id equals any of these comma-separated parts.
            var arrAreaCode = consigneeAddressDto.AreaCode.Split(',').ToArray();

            var orderGoodsIds = inputDto.GoodsList.Select(p => p.GoodsID).ToArray();

            // Shelf records are filtered by company and goods only. If none remain, the order is
            // rejected as off shelf.
            List<MPMallShelvesGoods> shelvesGoodsList = _MPMallShelvesGoodsRepository.Get(p => p.CompID == _WorkContext.CompID && orderGoodsIds.Contains(p.GoodsID));
            if (shelvesGoodsList == null || !shelvesGoodsList.Any())
            {
                return new ToResultJson(0, "009905", "商品已下架");
            }
            // Goods with FreightTemplate 2 and a template ID use rules templates. Goods with
            // FreightTemplate 1 use their FixedFreight value below.
            var ftIds = shelvesGoodsList.Where(p => !string.IsNullOrWhiteSpace(p.FreightTemplateID) && p.FreightTemplate == 2).Select(p => p.FreightTemplateID).ToArray();

            List<MPFreightRulesTemplate> fts = _MPFreightRulesTemplateRepository.Get(p => ftIds.Contains(p.Id));

            var fixed_shelvesGoodsList = shelvesGoodsList.Where(p => p.FreightTemplate == 1).OrderByDescending(r => r.FixedFreight);

            decimal orderFreight = 0;
            decimal orderFreight_z = 0;
            bool flag = true;

            // Every template found must be active and cover the address, or the whole request
            // fails. With no templates and no fixed-freight goods, the call fails as having no
            // delivery area.
            if (fts != null && fts.Any())
            {
                foreach (var item in fts)
                {
                    flag = true;
                    if (item.IsDelete == 1)
                    {
                        return new ToResultJson(0, "009905", "此地区不支持快递");
                    }
                    if (string.IsNullOrWhiteSpace(item.ServiceArea))
                    {
                        return new ToResultJson(0, "009905", "很抱歉，商品未设置快递配送地区，请联系商家");
                    }
                    // ServiceArea is JSON in which City[i] is a group of cities priced by
                    // freight[i], so the two lists are paired by index.
                    var ftserviceArea = JsonConvert.DeserializeObject<MPFreightRulesServiceAreaDto>(item.ServiceArea);

                    for (var i = 0; i < ftserviceArea.City.Count(); i++)
                    {

                        if (flag)
                        {
                            // The first group containing any of the address codes decides the
                            // price for this template. The flag and break stop any later group
                            // from also charging.
                            var item2city = ftserviceArea.City[i].Where(p => arrAreaCode.Contains(p.id));
                            if (item2city != null && item2city.Any())
                            {
                                var goodsIds = shelvesGoodsList.Where(p => p.FreightTemplateID == item.Id).Select(p => p.GoodsID);
                                // goodscounts is the total quantity of all order lines whose goods
                                // use this template, so they share one first-price charge.
                                var goodscounts = inputDto.GoodsList.Where(p => goodsIds.Contains(p.GoodsID)).Sum(p => p.GoodsNum);
                                var ftserviceAreaFreightItem = ftserviceArea.freight[i];
                                // With FirstNumber 2, FirstPrice 10, ExtensionNumber 3,
                                // ExtensionPrice 4 and 7 units, 5 units are over. Ceil of 5/3 is
                                // 2, so freight is 10 + 8 = 18. Up to 2 units costs 10.
                                if ((decimal)ftserviceAreaFreightItem.FirstNumber >= goodscounts)
                                {
                                    orderFreight_z += (decimal)ftserviceAreaFreightItem.FirstPrice;
                                }
                                else
                                {
                                    orderFreight_z += (decimal)ftserviceAreaFreightItem.FirstPrice;
                                    var num1 = goodscounts - (decimal)ftserviceAreaFreightItem.FirstNumber;
                                    goodscounts = 0;
                                    // A zero ExtensionNumber skips the division, so only the first
                                    // price is charged.
                                    if (ftserviceAreaFreightItem.ExtensionNumber > 0 && num1 > 0)
                                    {
                                        goodscounts = Math.Ceiling(num1 / (decimal)ftserviceAreaFreightItem.ExtensionNumber);
                                    }
                                    if (goodscounts > 0 && ftserviceAreaFreightItem.ExtensionPrice > 0)
                                    {
                                        orderFreight_z += goodscounts * (decimal)ftserviceAreaFreightItem.ExtensionPrice;
                                    }
                                }

                                flag = false;
                                break;
                            }
                        }
                    }
                    // No city group matched the address, so this template cannot deliver there and
                    // the request fails.
                    if (flag)
                    {
                        return new ToResultJson(0, "009905", "此地区不支持快递");
                    }
                }
            }
            else if (fixed_shelvesGoodsList == null || !fixed_shelvesGoodsList.Any())
            {
                return new ToResultJson(0, "009905", "很抱歉，商品未设置快递配送地区，请联系商家");
            }


            if (fixed_shelvesGoodsList != null && fixed_shelvesGoodsList.Any())
            {
                // Fixed freight is added once per shelf record and is not multiplied by the
                // ordered quantity.
                decimal usergoodscounts = fixed_shelvesGoodsList.Sum(p => p.FixedFreight);
                orderFreight_z += usergoodscounts;
            }
            // The total is template freight plus fixed freight.
            orderFreight = orderFreight_z;
            //返回反馈信息
            jsonResult.status = 1;
            jsonResult.msg = "操作成功";
            jsonResult.code = "000000";
            // The data is the bare decimal freight total.
            jsonResult.data = orderFreight;
            return jsonResult;
        }

    }
}
