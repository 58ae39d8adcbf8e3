/*
 * Serves the WeChat mini-program mall in two ways: re-pricing a client's cart against the
 * database, and paging a member's orders by status tab. RefreshShoppingCartAmount narrows the
 * requested goods by shop sharing, goods shelf status and class shelf status. It then fills each
 * surviving cart item in place with shop price, member price, stock and display fields taken from
 * goods, specs and shop settings. GetPersonOrderLogPage picks an order filter by tab and uses
 * MatchesGroupStatus to drop group-buy orders whose group state does not fit that tab. It then
 * pages the rest newest first and joins details, goods, specs, receiving way and group progress
 * into DTOs.
 */
using Luck.Garvetra.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.LogStrategy;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Common.Pay;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    /// <summary>
    ///微信小程序商场
    /// </summary>
    public partial class MPShoppingMallService : BusinessService
    {
        /// <summary>
        /// 查询刷新本地购物车的的商品
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson RefreshShoppingCartAmount(MpOrderPayDto inputDto)
        {
            var resultJson = new ToResultJson();
            //vip+查询
            var memberinfo = new WxMemberService(_WorkContext).GetPersonalInfo(inputDto.OpenID, inputDto.AppID);

            var goodsList = inputDto.GoodsList;
            string[] goodsIds = goodsList.Select(p => p.GoodsID).ToArray();
            // Loads goods of the current company that are not deleted and whose id appears in the
            // cart; an id sent more than once still loads a single row.
            var query = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0
             && goodsIds.Contains(p.Id));

            //商品共享
            var sysArg = new SysArgumentService(_WorkContext).GetCacheByCompID();
            // When no system argument row exists, no shop restriction is applied at all.
            if (sysArg != null)
            {
                //商品品牌没有设置共享，则只显示当前门店所属商品或默认门店所属商品
                if (sysArg.GoodsIsSharedBetweenShop == 0)
                {
                    // With sharing off, a store other than the default one sees its own goods plus
                    // the default store's goods; when ShopID equals MShopID no shop filter is
                    // applied here.
                    if (_WorkContext.ShopID != _WorkContext.MShopID)
                    {
                        query = query.Where(p => p.ShopID == _WorkContext.ShopID || p.ShopID == _WorkContext.MShopID).ToList();
                    }
                }
            }

            //商品上下架
            var OnShelfGoodsIds = new GoodsInfoService(_WorkContext).GetOnShelfGoodsIds(sysArg);
            // An empty on-shelf id list empties the result rather than skipping the filter, so the
            // whole cart comes back empty.
            if (OnShelfGoodsIds != null && OnShelfGoodsIds.Any())
            {
                query = query.Where(p => OnShelfGoodsIds.Contains(p.Id)).ToList();
            }
            else
            {
                query = new List<GoodsInfo>();
            }

            // 如果当前商品类别下架, 则用户端不显示该商品
            var classList = new GoodsClassService(_WorkContext).GetAll();
            // Only classes whose ShelvesStatus is 1 count; goods whose GoodsClass is not among
            // them are removed, and having no such class empties the result.
            var shelfClassIds = classList.Where(p => p.ShelvesStatus == 1).Select(p => p.Id).ToList();//NOTE:1为上架
            if (shelfClassIds != null && shelfClassIds.Any())
            {
                query = query.Where(p => shelfClassIds.Contains(p.GoodsClass)).ToList();
            }
            else
            {
                query = new List<GoodsInfo>();
            }

            // The early exit keeps the same success status, code and data shape as the normal
            // path, with an empty list, so callers read both results the same way.
            if (query == null || !query.Any())
            {
                resultJson.status = 1;
                resultJson.code = "000000";
                resultJson.data = new
                {
                    List = new List<MpOrderPayGoodsDto>(),
                    ImageDomain = Configs.AppSettingsValue("ImageDomain", ""),
                };
                return resultJson;
            }

            // Ids are narrowed to goods that passed every filter, so stock is read only for them;
            // specs are still looked up for every spec id the cart sent.
            goodsIds = query.Select(p => p.Id).ToArray();
            string[] specsIds = goodsList.Where(p => !string.IsNullOrWhiteSpace(p.SpecsID)).Select(p => p.SpecsID).ToArray();
            var speclist = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && specsIds.Contains(p.Id));
            // Stock is read for the current shop only, so goods stocked only in other shops end
            // with StockNum 0 below.
            var stockList = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && goodsIds.Contains(p.GoodsID));

            var wxMemberSrv = new WxMemberService(_WorkContext);

            //读取会员卡信息
            WeChatMemCardLevelDto authEntity = wxMemberSrv.GetMPMemberLevel(inputDto.OpenID, inputDto.AppID);
            //商品分类会员折扣比例
            List<ClassDiscountRulesModel> ClassModelList = new List<ClassDiscountRulesModel>();
            // The rules string is skipped when blank or the literal text null; ClassModelList then
            // stays empty and GetMemDiscountPrice receives no class rules.
            if (authEntity != null && !string.IsNullOrWhiteSpace(authEntity.ClassDiscountRules) && authEntity.ClassDiscountRules != "null")
            {
                ClassModelList = authEntity.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
            }

            var nlist = new List<MpOrderPayGoodsDto>();

            // Iterates the cart items, not the query, so output keeps the cart's order and every
            // cart line, duplicates included. Items whose goods were filtered out are dropped, and
            // the input DTOs themselves are filled and returned.
            foreach (var item in goodsList)
            {
                GoodsSpecs specs = null;
                GoodsStock stock = null;
                GoodsInfo info = query.FirstOrDefault(p => p.Id == item.GoodsID);
                if (info != null)
                {
                    if (!string.IsNullOrWhiteSpace(item.SpecsID))
                    {
                        // With a spec id, both the spec and its stock row are matched by that id.
                        specs = speclist.FirstOrDefault(s => s.Id == item.SpecsID);
                        //规格库存
                        stock = stockList.FirstOrDefault(p => p.SpecsId == item.SpecsID);
                    }
                    else
                    {
                        // Without a spec id, stock is the first stock row for the goods in this
                        // shop.
                        stock = stockList.FirstOrDefault(p => p.GoodsID == item.GoodsID);
                    }


                    // A found spec overrides Price and Specials on the loaded goods entity before
                    // shop settings run, so shop pricing starts from the spec's values.
                    if (specs != null)
                    {
                        info.Price = specs.Price;
                        info.Specials = specs.Specials;
                    }

                    // 读取门店销售价 门店 => 默认门店(商品主档中的门店为 默认门店) => 当前商品原价
                    var price = info.Price;
                    int GoodsClassDiscountType = 1;
                    var specials = info.Specials;
                    // Price, specials and GoodsClassDiscountType come back by ref from the shop
                    // settings for this goods and spec, following the fallback order in the
                    // comment above.
                    new GoodsShopSettingService(_WorkContext).GetGoodsShopSettingInfoByShopID(info.Id, item.SpecsID, info.SellingPriceType, ref price, ref specials, ref GoodsClassDiscountType, 1);
                    // Written back to the entity so the member-price call and the fallback below
                    // both read the shop-level values.
                    info.Price = price;
                    info.Specials = specials;
                    //会员价：有会员信息则读取会员价 => 读取特价
                    if (authEntity != null)
                    {
                        // With a member card, the cart price comes from GetMemDiscountPrice, which
                        // is given the class rules, the goods class, shop price, IsDiscount,
                        // specials and MinDiscount.
                        item.Specials = wxMemberSrv.GetMemDiscountPrice(ClassModelList, authEntity, info.GoodsClass, info.Price, info.IsDiscount, info.Specials, info.MinDiscount);
                    }
                    else
                    {
                        // Without a member card, the cart's Specials is set to the shop Price
                        // rather than to info.Specials.
                        item.Specials = info.Price;
                    }


                    if (stock == null)
                    {
                        // A missing stock row is reported as 0 in stock.
                        item.StockNum = 0;
                    }
                    else
                    {
                        item.StockNum = stock.StockNum;
                    }
                    item.Images = info.Images;
                    item.MeasureUnit = info.MeasureUnit;
                    item.GoodsCode = info.GoodsCode;
                    item.GoodsType = info.GoodsType;
                    item.GoodsName = info.GoodsName;
                    // SpecsName starts as the goods' own value, with null turned into empty, and
                    // is replaced below by text built from SpecsDetail when a spec was found.
                    item.SpecsName = info.SpecsName == null ? "" : info.SpecsName;
                    if (specs != null)
                    {
                        item.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(specs.SpecsDetail);
                    }

                    //商品兑换积分数量
                    item.ExchangePoint = info.ExchangePoint;
                    nlist.Add(item);
                }
            }
            resultJson.status = 1;
            resultJson.code = "000000";
            resultJson.data = new
            {
                List = nlist,
                ImageDomain = Configs.AppSettingsValue("ImageDomain", ""),
            };
            return resultJson;

        }

        /// <summary>
        /// 获取会员订单列表分页
        /// </summary>
        public List<MPPersonOrderLogDto> GetPersonOrderLogPage(int page, int rows, string openId, int status, out int total)
        {
            // total stays 0 when no order matches.
            total = 0;

            // Every branch shares a base filter: company, not deleted, order type Shopping,
            // GroupBuy or ApplyGroupBuy, this openId and mini-program source. Each tab adds its
            // order states, and any other status value, such as 99, adds none.
            Expression<Func<OrderLog, bool>> condition;

            ////待付款
            if (status == 1)
            {
                condition = p => p.CompID == _WorkContext.CompID && p.IsDelete == (int)E_IsDelete.Normal && (p.OrderType == (int)E_NetOrderType.Shopping || p.OrderType == (int)E_NetOrderType.GroupBuy || p.OrderType == (int)E_NetOrderType.ApplyGroupBuy) && p.OpenID == openId && p.Source == (int)E_OrderSource.OrderSubmitMP && p.Status == (int)E_NetOrderState.Wait;
            }
            //待收货
            else if (status == 2)
            {
                condition = p => p.CompID == _WorkContext.CompID && p.IsDelete == (int)E_IsDelete.Normal && (p.OrderType == (int)E_NetOrderType.Shopping || p.OrderType == (int)E_NetOrderType.GroupBuy || p.OrderType == (int)E_NetOrderType.ApplyGroupBuy) && p.OpenID == openId && p.Source == (int)E_OrderSource.OrderSubmitMP && p.Status == (int)E_NetOrderState.Delivering;
            }
            //待评价
            else if (status == 3)
            {
                // Tab 3 takes both Received and PartRejected orders.
                condition = p => p.CompID == _WorkContext.CompID && p.IsDelete == (int)E_IsDelete.Normal && (p.OrderType == (int)E_NetOrderType.Shopping || p.OrderType == (int)E_NetOrderType.GroupBuy || p.OrderType == (int)E_NetOrderType.ApplyGroupBuy) && p.OpenID == openId && p.Source == (int)E_OrderSource.OrderSubmitMP && (p.Status == (int)E_NetOrderState.Received || p.Status == (int)E_NetOrderState.PartRejected);
            }
            //已完成
            else if (status == 4)
            {
                condition = p => p.CompID == _WorkContext.CompID && p.IsDelete == (int)E_IsDelete.Normal && (p.OrderType == (int)E_NetOrderType.Shopping || p.OrderType == (int)E_NetOrderType.GroupBuy || p.OrderType == (int)E_NetOrderType.ApplyGroupBuy) && p.OpenID == openId && p.Source == (int)E_OrderSource.OrderSubmitMP && p.Status == (int)E_NetOrderState.Rated;
            }
            //已失败
            else if (status == 5)
            {
                // Tab 5 groups Rejected, Cancelled and Invalid orders together.
                condition = p => p.CompID == _WorkContext.CompID && p.IsDelete == (int)E_IsDelete.Normal && (p.OrderType == (int)E_NetOrderType.Shopping || p.OrderType == (int)E_NetOrderType.GroupBuy || p.OrderType == (int)E_NetOrderType.ApplyGroupBuy) && p.OpenID == openId && p.Source == (int)E_OrderSource.OrderSubmitMP && (p.Status == (int)E_NetOrderState.Rejected || p.Status == (int)E_NetOrderState.Cancelled || p.Status == (int)E_NetOrderState.Invalid);
            }
            else
            {
                condition = p => p.CompID == _WorkContext.CompID && p.IsDelete == (int)E_IsDelete.Normal && (p.OrderType == (int)E_NetOrderType.Shopping || p.OrderType == (int)E_NetOrderType.GroupBuy || p.OrderType == (int)E_NetOrderType.ApplyGroupBuy) && p.OpenID == openId && p.Source == (int)E_OrderSource.OrderSubmitMP;
            }

            // The full matching set is loaded into a list; a null or empty result returns an empty
            // list with total 0.
            var logs = _OrderLogRepository.Get(condition)?.ToList();
            if (logs == null || !logs.Any())
            {
                return new List<MPPersonOrderLogDto>();
            }

            // Group-state filtering happens before counting and paging, so total and the page
            // cover only orders the tab shows.
            logs = logs.Where(p => MatchesGroupStatus(p, status)).ToList();
            total = logs.Count();
            // Pages are 1-based: page 3 with rows 10 skips the 20 newest orders and takes the next
            // 10. Page 0 or less gives a negative skip, which Skip treats as 0.
            logs = logs.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).ToList();
            // These sequences come from the paged logs, so the detail, goods, specs and
            // receiving-way queries below are limited to this page.
            var orderCodes = logs.Select(p => p.BillCode);
            var orderids = logs.Select(p => p.Id);
            List<OrderDetail> detaillist = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && orderCodes.Contains(p.OrderCode));

            var goodsIds = detaillist.Select(p => p.GoodsID);
            var goodsList = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.Id));

            string[] specsIds = detaillist.Where(p => !string.IsNullOrWhiteSpace(p.SpecsId)).Select(p => p.SpecsId).ToArray();
            var specList = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && specsIds.Contains(p.Id));
            //物流方式
            IList<MPMallOrderReceivingWay> receiveList = _MPMallOrderReceivingWayRepository.Get(p => p.CompID == _WorkContext.CompID && orderids.Contains(p.OrderID));

            var dtos = new List<MPPersonOrderLogDto>();
            foreach (var log in logs)
            {
                // DiscountMoney is shown as the log's DiscountMoney minus SingleAmount, so 15 and
                // 5 give 10.
                var addDto = new MPPersonOrderLogDto
                {
                    Id = log.Id,
                    BillCode = log.BillCode,
                    OrderType = log.OrderType,
                    Status = log.Status,
                    DiscountMoney = log.DiscountMoney - log.SingleAmount,
                    CreateTime = log.CreateTime,
                    OrderDetailList = new List<MPPersonOrderDetailDto>()
                };

                if (addDto.OrderType == (int)E_NetOrderType.GroupBuy)
                {
                    // Same two lookups as MatchesGroupStatus: the buy log by bill code and buyer,
                    // then its group. Without either one, GroupState and GroupNumber keep their
                    // defaults.
                    var buylog = _MpGroupBuyingLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == log.BillCode && p.OpenID == log.OpenID);
                    if (buylog != null && !string.IsNullOrWhiteSpace(buylog.Id))
                    {
                        var grouplog = _MpGroupBuyingGroupLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == buylog.GroupID);
                        if (grouplog != null)
                        {
                            addDto.GroupState = (int)grouplog.GroupState;
                            // GroupNumber becomes the members still missing, so a group of 5 with
                            // 3 members gives 2.
                            addDto.GroupNumber = grouplog.GroupNumber - grouplog.MemberNumber;
                        }
                    }
                }


                // Details are tied to the order by bill code, not by order id.
                foreach (var itm in detaillist.Where(p => p.OrderCode == log.BillCode))
                {
                    GoodsSpecs specs = null;
                    if (!string.IsNullOrWhiteSpace(itm.SpecsId))
                    {
                        specs = specList.FirstOrDefault(s => s.Id == itm.SpecsId);
                    }
                    // GoodsID, GoodsCode and Images come from the goods row, while GoodsType,
                    // GoodsName, DiscountPrice and Number come from the detail row.
                    var goodsinfo = goodsList.Find(p => p.Id == itm.GoodsID);
                    var d = new MPPersonOrderDetailDto
                    {
                        GoodsID = goodsinfo.Id,
                        GoodsType = itm.GoodsType,
                        GoodsCode = goodsinfo.GoodsCode,
                        GoodsName = itm.GoodsName,
                        Images = goodsinfo.Images,
                        DiscountPrice = itm.DiscountPrice,
                        Number = itm.Number,
                        SpecsName = goodsinfo.SpecsName == null ? "" : goodsinfo.SpecsName,
                    };
                    if (specs != null)
                    {
                        // A found spec replaces the goods-level SpecsName with the text built from
                        // its SpecsDetail.
                        d.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(specs.SpecsDetail);
                    }
                    addDto.OrderDetailList.Add(d);

                }

                // Receiving ways are matched by order id; -1 marks an order without one.
                var receiveWay = receiveList.FirstOrDefault(p => p.OrderID == log.Id);
                if (receiveWay != null)
                {
                    addDto.LogisticsWay = receiveWay.LogisticsWay;
                }
                else
                {
                    addDto.LogisticsWay = -1;
                }

                //待成团：未成团
                if (status == 1 && addDto.GroupState == (int)E_GroupState.UnFinished && addDto.OrderType == (int)E_NetOrderType.GroupBuy)
                {
                    dtos.Add(addDto);
                }
                //待成团：已成团
                //待收货、待发货、团长待发货、团长待提单
                //已完成、已评价
                //已退款、已拒绝、已失败、已取消
                else if ((status == 2
                        || status == 3
                        || status == 4
                        || status == 5) && (addDto.GroupState == (int)E_GroupState.Finished && addDto.OrderType == (int)E_NetOrderType.GroupBuy))
                {
                    dtos.Add(addDto);
                }
                //否则为全部节点
                else if (addDto.OrderType != (int)E_NetOrderType.GroupBuy || status == 99)
                {
                    dtos.Add(addDto);
                }
            }

            return dtos;
        }

        /// <summary>
        /// Decides whether an order belongs to a tab by its group state. Orders that are not
        /// GroupBuy always pass, and so does tab 99. Otherwise it reads the buy log by bill code
        /// and buyer and then its group, and with either missing groupState stays 0. Tab 1 needs
        /// UnFinished, tabs 2 to 5 need Finished, and any other tab rejects group-buy orders. It
        /// runs for every group-buy order in the unpaged result.
        /// </summary>
        private bool MatchesGroupStatus(OrderLog log, int status)
        {
            if (log.OrderType != (int)E_NetOrderType.GroupBuy || status == 99)
            {
                return true;
            }
            int groupState = 0;
            var buylog = _MpGroupBuyingLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == log.BillCode && p.OpenID == log.OpenID);
            if (buylog != null && !string.IsNullOrWhiteSpace(buylog.Id))
            {
                var grouplog = _MpGroupBuyingGroupLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == buylog.GroupID);
                if (grouplog != null)
                {
                    groupState = (int)grouplog.GroupState;
                }
            }
            if (status == 1)
            {
                return groupState == (int)E_GroupState.UnFinished;
            }
            // For example, a finished group-buy under tab 3 returns true, and the same order under
            // tab 0 returns false.
            return (status == 2 || status == 3 || status == 4 || status == 5) && groupState == (int)E_GroupState.Finished;
        }

    }
}
