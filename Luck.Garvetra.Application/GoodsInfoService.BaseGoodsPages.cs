/*
 * Serves paged and unpaged goods lists for the current company. Each list is a query on the goods
 * repository that drops deleted rows and keeps rows whose CompID matches the work context. Every
 * method then applies the same shop rule, read from the cached system arguments: when goods are
 * not shared between shops and the current shop differs from MShopID, only rows of the current
 * shop or of MShopID stay. Paged methods apply their filters first, set total from the filtered
 * count, then order by Id and cut one 1-based page before projecting to DTOs.
 * SelectBaseGoodsInTable also fills a type label for each returned row.
 */
namespace Luck.Garvetra.Application
{
    using Luck.Common.Core;
    using Luck.Garvetra.Domain;
    using Luck.Garvetra.Domain.Entities;
    using Luck.Garvetra.DTO;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 商品管理服务类
    /// </summary>
    public partial class GoodsInfoService : ServiceBase
    {
        /// <summary>
        /// Returns every shelved, non-gift goods row of type 2, ordered by Sort ascending and,
        /// within equal Sort, newest CreateTime first.
        /// </summary>
        public List<BaseGoodsInfoDto> POSGetBaseServiceGoods()
        {
            // ToList runs the query here, so the shop filter below works on the loaded list, and
            // Where keeps the Sort and CreateTime order.
            var goodsList = _GoodsInfoRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0 && p.IsGift == 0 && p.GoodsType == 2 && p.IsShelf == 1).OrderBy(x => x.Sort).ThenByDescending(x => x.CreateTime).ToList();
            var sysarg = new Luck.Garvetra.Application.SysArgumentService(this._WorkContext).GetCacheByCompID();
            // When sysarg is null, or when ShopID equals MShopID, the shop rule is skipped and
            // goods of every shop in the company are returned.
            if (sysarg != null && sysarg.GoodsIsSharedBetweenShop == 0 && this._WorkContext.ShopID != this._WorkContext.MShopID)
            {
                goodsList = goodsList.Where(p => p.ShopID == this._WorkContext.ShopID || p.ShopID == this._WorkContext.MShopID).ToList();
            }
            var list = goodsList.Select(x => new BaseGoodsInfoDto
            {
                Id = x.Id,
                GoodsName = x.GoodsName,
                GoodsCode = x.GoodsCode,
            }).ToList();
            return list;
        }
        public List<BaseGoodsTableXPriceDto> SelectBaseGoodsXPriceInTable(int page, int rows, out int total, string key = "")
        {
            // Takes type-1 goods whatever their shelf state or gift flag, so gifts are listed with
            // their XPrice too.
            var result = _GoodsInfoRepository.GetAll()
                .Where(
                    p => p.CompID == this._WorkContext.CompID
                        && p.IsDelete == 0
                        && p.GoodsType == 1
                    );
            var sysarg = new Luck.Garvetra.Application.SysArgumentService(this._WorkContext).GetCacheByCompID();
            if (sysarg != null && sysarg.GoodsIsSharedBetweenShop == 0 && this._WorkContext.ShopID != this._WorkContext.MShopID)
            {
                result = result.Where(p => p.ShopID == this._WorkContext.ShopID || p.ShopID == this._WorkContext.MShopID);
            }
            if (!string.IsNullOrEmpty(key))
            {
                // A key matches a GoodsName or NameCode that contains it, or a GoodsCode equal to
                // it; for example, key "12" hits code "12" but not code "123".
                result = result.Where(p => p.GoodsName.Contains(key) || p.GoodsCode == key || p.NameCode.Contains(key));
            }
            // Counted after all filters and before paging, so total is the full number of matches
            // that a pager needs.
            total = result.Count();
            // Pages are 1-based: page 3 with rows 20 skips 40 rows and returns rows 41 to 60 in Id
            // order.
            var list = result.OrderBy(p => p.Id).Skip((page - 1) * rows).Take(rows)
                .Select(p => new BaseGoodsTableXPriceDto
                {
                    Id = p.Id,
                    GoodsCode = p.GoodsCode,
                    GoodsName = p.GoodsName,
                    NameCode = p.NameCode,
                    Price = p.Price,
                    IsGift = p.IsGift,
                    XPrice = p.XPrice,
                })
                .ToList();
            return list;
        }

        /// <summary>
        /// filterDto must not be null; its flags narrow the base query step by step before counting
        /// and paging.
        /// </summary>
        public List<BaseGoodsTableDto> SelectBaseGoodsInTable(int page, int rows, out int total, BaseGoodsSearchDto filterDto)
        {
            var result = _GoodsInfoRepository.GetAll()
                .Where(
                    p => p.CompID == this._WorkContext.CompID
                        && p.IsDelete == 0
                    );
            // Only an isShelf of 1 restricts the list to shelved goods; any other value keeps both
            // shelved and unshelved goods.
            if (filterDto.isShelf == 1)
            {
                result = result.Where(
                    p => p.IsShelf == 1
                );
            }
            // isAll 0 keeps non-gifts, 2 keeps only gifts, and 3 keeps non-gifts that are not type
            // 3; any other value, such as 1, applies no gift filter.
            if (filterDto.isAll == 0)
            {
                result = result.Where(
                    p => p.IsGift == 0
                );
            }
            else if (filterDto.isAll == 2)
            {
                result = result.Where(
                    p => p.IsGift == 1
                );
            }
            else if (filterDto.isAll == 3)
            {
                result = result.Where(
                    p => p.IsGift == 0 && p.GoodsType != 3
                );
            }
            // isSpecs 1 keeps SpecsType 0 goods and also drops weighable ones unless isWeighable
            // is 1. Without isSpecs 1, an isWeighable of 1 keeps only weighable goods, and any
            // other value adds no filter.
            if (filterDto.isSpecs == 1)
            {
                if (filterDto.isWeighable == 1)
                {
                    result = result.Where(
                        p => p.SpecsType == 0
                    );
                }
                else
                {
                    result = result.Where(
                        p => p.SpecsType == 0 && p.IsWeighable == 0
                    );
                }
            }
            else
            {
                if (filterDto.isWeighable == 1)
                {
                    result = result.Where(
                        p => p.IsWeighable == 1
                    );
                }
            }
            var sysarg = new Luck.Garvetra.Application.SysArgumentService(this._WorkContext).GetCacheByCompID();
            if (sysarg != null && sysarg.GoodsIsSharedBetweenShop == 0 && this._WorkContext.ShopID != this._WorkContext.MShopID)
            {
                result = result.Where(p => p.ShopID == this._WorkContext.ShopID || p.ShopID == this._WorkContext.MShopID);
            }
            if (!string.IsNullOrEmpty(filterDto.key))
            {
                // Unlike the XPrice list, this search does not look at NameCode.
                result = result.Where(p => p.GoodsName.Contains(filterDto.key) || p.GoodsCode == filterDto.key);
            }
            if (!string.IsNullOrEmpty(filterDto.classid))
            {
                var goodsClassService = new GoodsClassService(this._WorkContext);
                // GetByClassId yields the class ids to accept, and goods whose GoodsClass is among
                // them are kept.
                var ids = goodsClassService.GetByClassId(filterDto.classid);
                result = result.Where(p => ids.Contains(p.GoodsClass));
            }
            total = result.Count();
            var list = result.OrderBy(p => p.Id).Skip((page - 1) * rows).Take(rows)
                .Select(p => new BaseGoodsTableDto
                {
                    Id = p.Id,
                    GoodsCode = p.GoodsCode,
                    GoodsName = p.GoodsName,
                    NameCode = p.NameCode,
                    Price = p.Price,
                    IsGift = p.IsGift,
                    GoodsType = p.GoodsType,
                    IsWeighable = p.IsWeighable,
                })
                .ToList();

            // Labels are set after paging, so at most rows items get a label. Types 5, 4, 3 and 2
            // each get a fixed label, and every other type is labelled by its specs and weighing
            // flags.
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    if (item.GoodsType == 5)
                    {
                        item.GoodsTypeName = "套餐";
                    }
                    else if (item.GoodsType == 4)
                    {
                        item.GoodsTypeName = "计次";
                    }
                    else if (item.GoodsType == 3)
                    {
                        item.GoodsTypeName = "计时";
                    }
                    else if (item.GoodsType == 2)
                    {
                        item.GoodsTypeName = "服务";
                    }
                    else
                    {
                        // SpecsType is not carried in the DTO, so the goods row is read again by
                        // Id through the filtered query, which costs one extra query per such
                        // item.
                        var goodsInfo = result.FirstOrDefault(x => x.Id == item.Id);
                        // SpecsType 1 is checked before weighing, so a row with SpecsType 1 and
                        // IsWeighable 1 gets the multi-spec label.
                        if (goodsInfo.SpecsType == 1)
                        {
                            item.GoodsTypeName = "多规格";
                        }
                        else
                        {
                            if (goodsInfo.IsWeighable == 1)
                            {
                                item.GoodsTypeName = "称重";
                            }
                            else
                            {
                                item.GoodsTypeName = "普通";
                            }
                        }
                    }
                }
            }

            return list;
        }

        public List<BaseGoodsTableDto> SelectBaseServiceGoodsPage(int page, int rows, out int total, string key = "", string classid = "")
        {
            // Uses the same base filter as GetServiceGoodsPage, but this variant can also filter
            // by class and returns Images and GoodsType.
            var result = _GoodsInfoRepository.GetAll()
                .Where(
                    p => p.CompID == this._WorkContext.CompID
                        && p.IsDelete == 0
                        && p.IsShelf == 1
                        && p.GoodsType == 2
                        && p.IsGift == 0
                    );
            var sysarg = new Luck.Garvetra.Application.SysArgumentService(this._WorkContext).GetCacheByCompID();
            if (sysarg != null && sysarg.GoodsIsSharedBetweenShop == 0 && this._WorkContext.ShopID != this._WorkContext.MShopID)
            {
                result = result.Where(p => p.ShopID == this._WorkContext.ShopID || p.ShopID == this._WorkContext.MShopID);
            }
            if (!string.IsNullOrEmpty(key))
            {
                // The key matches a GoodsName that contains it or a GoodsCode equal to it;
                // NameCode is not searched.
                result = result.Where(p => p.GoodsName.Contains(key) || p.GoodsCode == key);
            }
            if (!string.IsNullOrEmpty(classid))
            {
                var goodsClassService = new GoodsClassService(this._WorkContext);
                var ids = goodsClassService.GetByClassId(classid);
                result = result.Where(p => ids.Contains(p.GoodsClass));
            }
            total = result.Count();
            var list = result.OrderBy(p => p.Id).Skip((page - 1) * rows).Take(rows)
                .Select(p => new BaseGoodsTableDto
                {
                    Id = p.Id,
                    GoodsCode = p.GoodsCode,
                    GoodsName = p.GoodsName,
                    Images = p.Images,
                    NameCode = p.NameCode,
                    Price = p.Price,
                    IsGift = p.IsGift,
                    GoodsType = p.GoodsType,
                })
                .ToList();
            return list;
        }

        public List<ServiceGoodsBaseInfoDto> GetServiceGoodsPage(int page, int rows, out int total, string key = "")
        {
            var result = _GoodsInfoRepository.GetAll()
                .Where(
                    p => p.CompID == this._WorkContext.CompID
                        && p.IsDelete == 0
                        && p.IsGift == 0
                        && p.GoodsType == 2  //服务
                        && p.IsShelf == 1    //上架
                    );
            var sysarg = new Luck.Garvetra.Application.SysArgumentService(this._WorkContext).GetCacheByCompID();
            if (sysarg != null && sysarg.GoodsIsSharedBetweenShop == 0 && this._WorkContext.ShopID != this._WorkContext.MShopID)
            {
                result = result.Where(p => p.ShopID == this._WorkContext.ShopID || p.ShopID == this._WorkContext.MShopID);
            }
            if (!string.IsNullOrEmpty(key))
            {
                // Here NameCode must equal the key exactly, while GoodsName only needs to contain
                // it.
                result = result.Where(p => p.GoodsName.Contains(key) || p.GoodsCode == key || p.NameCode == key);
            }
            total = result.Count();
            // Page 1 with rows 10 takes the first 10 rows in Id order, while total still counts
            // every matching service goods row.
            var list = result.OrderBy(x => x.Id).Skip((page - 1) * rows).Take(rows).Select(x => new ServiceGoodsBaseInfoDto
            {
                Id = x.Id,
                GoodsCode = x.GoodsCode,
                GoodsName = x.GoodsName,
                NameCode = x.NameCode,
                Price = x.Price,
                IsGift = x.IsGift,
            }).ToList();
            return list;
        }
    }
}
