/*
 * Reads goods specifications for the company in the work context and applies per-shop price
 * overrides to them. Every query filters by the context's CompID, and the three repositories are
 * built on the unit of work's write and read contexts. When the soft module list contains the
 * shop-setting module and a goods item has SellingPriceType 1, the current shop's GoodsShopSetting
 * rows replace a spec's Price and Specials. GetSpecsDetailStr separately turns a spec's JSON
 * detail into a display string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    public class GoodsSpecsService : ServiceBase
    {
        private readonly IGoodsSpecsRepository _GoodsSpecsRepository;
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        private readonly IGoodsShopSettingRepository _GoodsShopSettingRepository;

        /// <summary>
        /// The repositories share the unit of work from the base class, so they read and write
        /// through the same contexts.
        /// </summary>
        public GoodsSpecsService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsShopSettingRepository = new GoodsShopSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 获取 规格类型 拼接
        /// </summary>
        public string GetSpecsDetailStr(string SpecsDetail) 
        {
            // The JSON literal null yields a null list and returns early; an empty array falls
            // through to the final empty string.
            List<GoodsSpecsDetailDto> GoodsSpecsDetail = JsonConvert.DeserializeObject<List<GoodsSpecsDetailDto>>(SpecsDetail);
            if (GoodsSpecsDetail == null) 
            {
                return "";
            }
            // Values are joined in SoftNum order, not stored order: details with SoftNum 2 "Red"
            // and 1 "XL" give "XL,Red". Equal SoftNum values keep their JSON order because OrderBy
            // is stable.
            GoodsSpecsDetail = GoodsSpecsDetail.OrderBy(p => p.SoftNum).ToList();
            var SpecsDetailList = new List<String>();
            if (GoodsSpecsDetail != null && GoodsSpecsDetail.Count > 0) 
            {
                foreach (GoodsSpecsDetailDto Detail in GoodsSpecsDetail)
                {
                    SpecsDetailList.Add(Detail.SpecsValueName);
                }
                return string.Join(",", SpecsDetailList);
            }
            return "";
        }

        /// <summary>
        /// page is 1-based, and total receives the count of non-deleted specs before paging. A
        /// GoodsId that is unknown or belongs to another company gives total 0 and an empty list.
        /// </summary>
        public List<GoodsSpecsOutputDto> GetPageList(int page, int rows, out int total, string GoodsId)
        {
            var GoodsInfo = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == GoodsId, true);
            if (GoodsInfo == null) 
            {
                total = 0;
                return new List<GoodsSpecsOutputDto>();
            }
            List<GoodsSpecs> dataAll = _GoodsSpecsRepository.GetAll(true)
                .Where(m => m.CompID == _WorkContext.CompID && m.GoodsId.Equals(GoodsInfo.Id) && m.IsDelete == 0).ToList();
            total = dataAll.Count();
            // For page 2 with rows 10, this skips 10 specs and takes the next 10 from the
            // in-memory list.
            var data = dataAll.Skip((page - 1) * rows).Take(rows).ToList();
            var dataLst = data.Select(m => new GoodsSpecsOutputDto
            {
                Id = m.Id,
                GoodsId = m.GoodsId,
                SpecsDetail = m.SpecsDetail,
                SpecsNo = m.SpecsNo,
                XPrice = m.XPrice,
                Price = m.Price,
                Specials = m.Specials,
                IsDelete = m.IsDelete,
                CreateTime = m.CreateTime
            }).ToList();

            // Overrides apply only when the viewing shop differs from the goods' own shop, so the
            // owning shop sees the stored prices.
            if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && GoodsInfo.SellingPriceType == 1 
                && GoodsInfo.ShopID != _WorkContext.ShopID) 
            {
                var GoodsShopSetting = _GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.GoodsID == GoodsInfo.Id);
                if (GoodsShopSetting != null && GoodsShopSetting.Any()) 
                {
                    foreach (var item in dataLst)
                    {
                        // A spec with no setting row for this shop keeps its base Price and
                        // Specials. If several rows match, the first one is used.
                        if (GoodsShopSetting.Any(p => p.SpecsID == item.Id)) 
                        {
                            var GoodsShopSettingModel = GoodsShopSetting.FirstOrDefault(p => p.SpecsID == item.Id);
                            item.Price = GoodsShopSettingModel.Price;
                            item.Specials = GoodsShopSettingModel.Specials;
                        }
                    }
                }
            }
            return dataLst;
        }

        /// <summary>
        /// The filter matches on GoodsId, so the result holds every spec of the listed goods.
        /// </summary>
        public List<GoodsSpecs> GetGoodsSpecsByIds(List<string> ids) 
        {
            return _GoodsSpecsRepository.Get(m => m.CompID == _WorkContext.CompID && ids.Contains(m.GoodsId));
        }
        /// <summary>
        /// Returns an unexecuted query, so callers can add filters before it runs. Deleted specs
        /// are included.
        /// </summary>
        public IQueryable<GoodsSpecs> GetAll()
        {
            return _GoodsSpecsRepository.GetAll(true).Where(m => m.CompID == _WorkContext.CompID);
        }

        public List<GoodsSpecs> GetAllGoodsSpecs() 
        {
            var SpecsData = _GoodsSpecsRepository.GetAll(false).Where(m => m.CompID == _WorkContext.CompID).ToList();
            if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && SpecsData != null) 
            {
                // Goods and shop settings are fetched once for all distinct goods IDs and then
                // matched in memory for each spec.
                var goodsIds = SpecsData.Select(p => p.GoodsId).Distinct().ToList();
                var GoodsInfo = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.Id));
                var GoodsShopSetting = _GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID 
                    && goodsIds.Contains(p.GoodsID));
                foreach (var item in SpecsData)
                {
                    var goodsinfo = GoodsInfo.FirstOrDefault(p => p.Id == item.GoodsId);
                    // Unlike GetPageList, this does not compare against the goods' own ShopID. The
                    // override also copies IsEnableSpecs into IsEnable on the returned entities.
                    if (goodsinfo != null && goodsinfo.SellingPriceType == 1 && GoodsShopSetting != null && GoodsShopSetting.Any()) 
                    {
                        var GoodsShopSettingModel = GoodsShopSetting.FirstOrDefault(p => p.GoodsID == goodsinfo.Id && p.SpecsID == item.Id);
                        if (GoodsShopSettingModel != null) 
                        {
                            item.Price = GoodsShopSettingModel.Price;
                            item.Specials = GoodsShopSettingModel.Specials;
                            item.IsEnable = GoodsShopSettingModel.IsEnableSpecs;
                        }
                    }
                }
            }
            return SpecsData;
        }
    }
}
