/*
 * Manages a company's delivery contact records (name and mobile) for the current work context. The
 * paged lookup reads the repository directly by company and OpenID. Single lookup, update and
 * delete go through a per-company cached list, which is loaded from the repository on first use.
 * Every write commits the unit of work and clears that cached list only on success, so the next
 * read reloads it.
 */
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 配送信息业务类
    /// </summary>
    public class MPDeliveryInfoService : ServiceBase
    {
        /// <summary>
        /// 提货信息仓储
        /// </summary>
        private readonly IMPDeliveryInfoRepository _MPDeliveryInfoRepository;

        /// <summary>
        /// The repository is built on the base class's unit of work contexts, so Create, Update and
        /// Delete here take effect only when _UnitOfWork.Commit runs.
        /// </summary>
        public MPDeliveryInfoService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._MPDeliveryInfoRepository = new MPDeliveryInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 分页获取提货信息列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="openId"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MPDeliveryInfoDto> GetDeliveryInfoPage(int page, int rows,string openId, out int total)
        {
            // total stays 0 when nothing matches, and an empty list is returned instead of null.
            total = 0;
            var results = this._MPDeliveryInfoRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.OpenID == openId);
            if (results == null || !results.Any())
            {
                return new List<MPDeliveryInfoDto>();
            }

            // total counts all matches before paging. Results are sorted newest first and page is
            // 1-based: page 2 with rows 10 skips 10 records and returns the 11th to 20th.
            total = results.Count();
            return results.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).Select(p => new MPDeliveryInfoDto 
            { 
                Id=p.Id,
                DeliveryName=p.DeliveryName,
                DeliveryMobile=p.DeliveryMobile,
                OpenID=p.OpenID
            }).ToList();
        }

        /// <summary>
        /// 获取配送信息
        /// </summary>
        public MPDeliveryInfoDto GetDeliveryInfo(string Id)
        {
            MPDeliveryInfoDto inputDto = null;
            // Reads the company-wide cached list, so the match is by Id alone and not by OpenID;
            // null is returned when no entry has that Id.
            var deliveryInfo = GetCacheList().FirstOrDefault(p => p.Id == Id);
            if (deliveryInfo != null)
            {
                inputDto = new MPDeliveryInfoDto();
                inputDto.InjectFrom(deliveryInfo);
            }
            return inputDto;
        }

        /// <summary>
        /// 新增修改提货信息
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson SaveDeliveryInfo(MPDeliveryInfoDto inputDto)
        {
            ToResultJson results = new ToResultJson();
            // An empty or whitespace Id means a new record: it gets a generated Id, the context's
            // company and the current time, whatever the DTO carried.
            if (string.IsNullOrWhiteSpace(inputDto.Id))
            {
                var deliveryInfo = new MPDeliveryInfo();
                deliveryInfo.InjectFrom(inputDto);
                deliveryInfo.Id = IdWorker.Current.nextId();
                deliveryInfo.CompID = _WorkContext.CompID;
                deliveryInfo.CreateTime = DateTime.Now.ToLongValue();

                this._MPDeliveryInfoRepository.Create(deliveryInfo);
                results.status = _UnitOfWork.Commit() ? 1 : 0;
                if (results.status == 1)
                {
                    RemoveCacheList();
                    results.code = "000000";
                    results.msg = "新增提货信息成功";
                }
                else
                {
                    results.code = "009902";
                    results.msg = "新增提货信息失败";
                }
            }
            else
            {
                // SingleOrDefault throws if the cached list held two entries with the same Id.
                // Only the name and mobile are copied onto the cached entity; other fields keep
                // their stored values.
                var deliveryInfo = GetCacheList().SingleOrDefault(p => p.Id == inputDto.Id);
                if (deliveryInfo == null || string.IsNullOrWhiteSpace(deliveryInfo.Id))
                {
                    return new ToResultJson(0, "009903", "提货信息不存在");
                }


                deliveryInfo.DeliveryName = inputDto.DeliveryName;
                deliveryInfo.DeliveryMobile = inputDto.DeliveryMobile;

                this._MPDeliveryInfoRepository.Update(deliveryInfo);

                results.status = _UnitOfWork.Commit() ? 1 : 0;
                if (results.status == 1)
                {
                    RemoveCacheList();
                    results.code = "000000";
                    results.msg = "修改提货信息成功";
                }
                else
                {
                    results.code = "009902";
                    results.msg = "修改提货信息失败";
                }
            }
            return results;
        }

        /// <summary>
        /// 删除提货信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DelDeliveryInfo(string Id)
        {
            ToResultJson results = new ToResultJson();
            var deliveryInfo = GetCacheList().FirstOrDefault(p => p.Id == Id);
            if (deliveryInfo == null)
            {
                return new ToResultJson(0, "009905", "提货信息不存在");
            }

            // The entity passed to Delete comes from the cached list, not from a fresh query.
            this._MPDeliveryInfoRepository.Delete(deliveryInfo);
            results.status = _UnitOfWork.Commit() ? 1 : 0;
            if (results.status == 1)
            {
                RemoveCacheList();
                results.code = "000000";
                results.msg = "删除提货信息成功";
            }
            else
            {
                results.code = "009902";
                results.msg = "删除提货信息失败";
            }
            return results;
        }

        /// <summary>
        /// 获取缓存中的提货信息列表，若不存在则载入
        /// </summary>
        /// <returns></returns>
        public List<MPDeliveryInfo> GetCacheList()
        {
            // The key uses the lowercased company code, e.g. code ABC gives
            // abc:MPDeliveryInfo:All. The loader runs only when the key is absent, and it fetches
            // every record of the company.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:MPDeliveryInfo:All", () =>
            {
                return this._MPDeliveryInfoRepository.Get(p => p.CompID == _WorkContext.CompID);
            });
        }
        /// <summary>
        /// 清除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // Must use the same key as GetCacheList, or writes would leave a stale list in the
            // cache.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:MPDeliveryInfo:All");
        }
    }
}
