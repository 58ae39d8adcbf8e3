/*
 * Reads goods records for the current company from the goods repository, always filtering by
 * _WorkContext.CompID and variously by delete, gift, shelf, type and shop flags. Some methods
 * return IQueryable so callers can add further filters before the query runs; others return lists.
 * GetAllGoods is the POS path: it narrows goods by shelf state, then by shelved goods classes,
 * then overwrites Price and Specials in memory from time rules or shop settings. Whether
 * "goods.manager.goodsshopsetting" appears in SoftModuleJson, and the shared-goods setting from
 * SysArgumentService, decide which shop's data applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using System.Linq.Expressions;
using Luck.Common.Redis;

namespace Luck.Garvetra.Application 
{ 
    public partial class GoodsInfoService : ServiceBase	//所有的业务类都应该从ServiceBase继承
    {
		/// <summary>
		/// 根据品类ID获取商品数据
		/// </summary>
		/// <param name="ClassId">品类ID</param>
		public List<ServiceGoodsBaseInfoDto> GetServiceGoodsByClassId(string ClassId)
		{
			//判断是否为共享门店
			var config = new SysArgumentService(_WorkContext).GetCacheByCompID();

			// Holds only the direct children of ClassId plus ClassId itself, so grandchild classes
			// are not searched; for class A with children B and C the list becomes [B, C, A].
			var Ids = new List<string>();

			//1）查找下级品类
			var classList = _GoodsClassRepository.Get(m => m.CompID == _WorkContext.CompID && m.IsDelete==0 && m.ParentID == ClassId);
			if (classList != null && classList.Count > 0)
			{
				Ids = classList.Select(m => m.Id).ToList();
			}

			//2）将自己拼进去
			Ids.Add(ClassId);

			// A value of 1 means goods are shared, so any shop in the company matches; otherwise
			// only goods owned by the current shop or by MShopID are returned, still limited to
			// non-gift, shelved goods of type 2.
			if (config.GoodsIsSharedBetweenShop == 1)
			{
				return _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID 
			    && p.IsDelete == 0 && p.IsGift == 0 && p.GoodsType == 2
				&& Ids.Contains(p.GoodsClass) && p.IsShelf==1).Select(x => new ServiceGoodsBaseInfoDto()
				{
					Id = x.Id,
					GoodsName = x.GoodsName,
					GoodsCode = x.GoodsCode,
					Price = x.Price,
					IsGift = x.IsGift
				}).ToList();
			}
			else
			{
				//1.当前门店 2.归属门店
                string[] shop = new string[] { _WorkContext.ShopID, _WorkContext.MShopID };
				return _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && shop.Contains(p.ShopID)
				&& p.IsDelete == 0 && p.IsGift == 0 && p.GoodsType == 2
				 && Ids.Contains(p.GoodsClass) && p.IsShelf == 1).Select(x => new ServiceGoodsBaseInfoDto()
				{
					Id = x.Id,
					GoodsName = x.GoodsName,
					GoodsCode = x.GoodsCode,
					Price = x.Price,
					IsGift = x.IsGift
				}).ToList();
			} 

        }

        /// <summary>
        /// 取得所有商品数据
        /// </summary>
        public IQueryable<GoodsInfo> GetGoodsAll()
        {
            // Applies no delete or gift filter, so deleted goods and gifts are included.
            return _GoodsInfoRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID);
        }

        /// <summary>
        /// 取得所有非变价商品（赠品、积分兑换不包括在内）
        /// </summary>
		/// <param name="existsDel">是否包含已经删除</param>
        public IQueryable<GoodsInfo> GetAll(bool existsDel=false)
        {
            // Gifts are excluded in both branches; existsDel only decides whether rows marked
            // deleted stay in.
            if (existsDel)
            {
                return _GoodsInfoRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.IsGift == 0);
            }
            return _GoodsInfoRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.IsGift == 0);
        }

        /// <summary>
        /// 取得商品（不论什么商品，只要没被打删除标记，全部取出）
        /// </summary>
        public IQueryable<GoodsInfo> GetGoodsInfoAll()
        {
            // Gifts are included here; only deleted rows are dropped.
            return _GoodsInfoRepository.GetAll(false).Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);
        }

		/// <summary>
		/// 获取所有赠品
		/// </summary>
		public List<GoodsInfo> GetAllGift()
		{
			// Returns only gifts that are both not deleted and on the shelf.
			return _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete==0 && p.IsGift==1 && p.IsShelf==1, null, false);
		}


        /// <summary>
        /// 取得所有商品(POS端)
        /// </summary>
        /// <param name="isAll">是否包含变价商品</param>
        public List<GoodsInfo> GetAllGoods(bool isAll=true)
        {
            // Every non-deleted goods row of the company is loaded into memory here, and all later
            // filters in this method run on that list.
            List<GoodsInfo> resultList = _GoodsInfoRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0).ToList();
            if (!isAll)
            {
                resultList = resultList.Where(p => p.IsGift == 0).ToList();
            }
            // The module is detected by a plain substring test on SoftModuleJson.
            if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting"))
            {
                var classRange = new SysArgumentService(_WorkContext).GetCacheByCompID();
                // The allowed ids are those from GetOnShelfGoodsIds plus every shelved,
                // non-deleted gift, so gifts pass this filter whatever the classRange settings
                // say.
                List<string> idslist = GetOnShelfGoodsIds(classRange);
                //赠品
                var giftIds = _GoodsInfoRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.IsGift != 0 && p.IsShelf == 1).Select(p => p.Id);
                idslist.AddRange(giftIds);
                // An empty id set means nothing may be sold, so an empty list is returned instead
                // of leaving the list unfiltered.
                if (idslist != null && idslist.Any())
                {
                    resultList = resultList.Where(p => idslist.Contains(p.Id)).ToList();
                }
                else
                {
                    return new List<GoodsInfo>();
                }
            }
            else
            {
                // Without the module, each goods row's own IsShelf flag decides.
                resultList = resultList.Where(p => p.IsShelf == 1).ToList();
            }

            if (resultList != null && resultList.Any())
            {
                //获取品类限制下的商品
                var classes = new GoodsClassService(_WorkContext).GetAll(false);
                // If no class is shelved, shelfClassIds is empty and the class filter below is
                // skipped, so goods are kept rather than all dropped.
                var shelfClassIds = classes.Where(p => p.IsShelf == 1).Select(p => p.Id).ToList();
                if (shelfClassIds != null && shelfClassIds.Any())
                {
                    //进一步过滤
                    resultList = resultList.Where(p => shelfClassIds.Contains(p.GoodsClass)).ToList();
                    if (resultList == null || !resultList.Any())
                    {
                        return new List<GoodsInfo>();
                    }
                }

                if (resultList != null && resultList.Any())
                {
                    // These shop-setting rows are only for the current shop and are used below for
                    // goods that are not time-based.
                    var shopsetting = _GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID);
                    //查询时段商品
                    var goodsids = resultList.Where(p => p.GoodsType == 3).Select(p => p.Id).ToList();
                    // Time rules for all type-3 goods are fetched in one query and then looked up
                    // per item with Find.
                    var timerules = _GoodsTimeRuleRepository.Get(x => goodsids.Contains(x.GoodsID) && x.CompID == _WorkContext.CompID);

                    foreach (var item in resultList)
                    {
                        // For a time-based goods item, a rule for the current shop is tried first,
                        // only when the module is on and SellingPriceType is 1; otherwise, or if
                        // none exists, the rule of the shop that owns the goods is used. Example:
                        // goods owned by shop S1, seen from S2 with SellingPriceType 1, takes S2's
                        // rule price if one exists, else S1's.
                        if (item.GoodsType == 3)
                        {
                            if (timerules != null)
                            {
                                GoodsTimeRule goodsrule = null;
                                if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting"))
                                {
                                    if (item.SellingPriceType == 1)
                                    {
                                        goodsrule = timerules.Find(p => p.GoodsID == item.Id && p.ShopID == _WorkContext.ShopID);
                                    }
                                }
                                if (goodsrule == null)
                                {
                                    goodsrule = timerules.Find(p => p.GoodsID == item.Id && p.ShopID == item.ShopID);
                                }
                                if (goodsrule != null)
                                {
                                    item.Price = goodsrule.Price;
                                }
                            }
                        }
                        else
                        {
                            //判断是否存在该商品的门店设置
                            if (item.SpecsType == 0 && shopsetting.Any(p => p.GoodsID == item.Id))
                            {
                                // Only goods with SpecsType 0 that have a setting row for this
                                // shop get Price and Specials from the first matching row, and
                                // only when the module is on and SellingPriceType is 1.
                                if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting"))
                                {
                                    if (item.SellingPriceType == 1)
                                    {
                                        var price = shopsetting.FirstOrDefault(p => p.GoodsID == item.Id);
                                        item.Price = price.Price;
                                        item.Specials = price.Specials;
                                    }
                                }
                            }
                        }
                    }

                }
                return resultList;
            }
            else
            {
                return new List<GoodsInfo>();
            }
        }

		/// <summary>
		/// 取得所有时段商品的信息
		/// </summary>
		public List<GoodsTimeRule> GetAllGoodsTimeRule()
		{
			var resultList = new List<GoodsTimeRule>();
			// Loads every non-deleted type-3 goods item and every time rule of the company, then
			// picks at most one rule per goods item.
			var goodsList = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.GoodsType == 3, null, false);
			var goodsTimeList = _GoodsTimeRuleRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
			if (goodsList != null && goodsList.Any())
			{
				foreach (var item in goodsList)
				{
					GoodsTimeRule goodsrule = null;
					if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting"))
					{
						// A current-shop rule is looked for only when the goods belong to another
						// shop; for goods the current shop owns, the owner lookup below finds the
						// same rule.
						if (item.SellingPriceType == 1 && item.ShopID != _WorkContext.ShopID)
						{
							goodsrule = goodsTimeList.FirstOrDefault(p => p.ShopID == _WorkContext.ShopID && p.GoodsID == item.Id);
						}
					}
					// A rule with Id 0 is treated like a missing one and replaced by the owning
					// shop's rule.
					if(goodsrule == null || goodsrule.Id==0)
					{
						goodsrule = goodsTimeList.FirstOrDefault(p => p.ShopID == item.ShopID && p.GoodsID == item.Id);
					}
					if (goodsrule != null)
					{
						resultList.Add(goodsrule);
					}
				}
			}
			return resultList;
		}

		/// <summary>
		/// 判断指定的名字是否已经被使用
		/// </summary>
		public bool IsExists(string name)
        {
            // Name uniqueness is checked only among non-deleted goods of the current shop, so
            // other shops may use the same name.
            return _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID== _WorkContext.ShopID && p.IsDelete == 0 && p.GoodsName == name).Any();
        }

		/// <summary>
		/// 获取本店商品数据
		/// </summary>
		public List<GoodsInfo> GetShopGoods()
		{
			//判断是否共享
			var config = new SysArgumentService(_WorkContext).GetCacheByCompID();
			// Goods are restricted to the current shop and MShopID only when sharing is off and
			// the two shops differ; a null config or sharing on returns non-gift goods from every
			// shop in the company.
			if (config != null && config.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
			{
				return _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.IsGift == 0  
				&& (p.ShopID == _WorkContext.MShopID || p.ShopID == _WorkContext.ShopID)).ToList();
			}
			else
			{
				return _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.IsGift == 0 ).ToList();
			}

		}
	}
} 
