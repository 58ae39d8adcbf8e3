/*
 * Reads, creates, updates and deletes consignee addresses for the current company and a given
 * OpenID. Most lookups go through GetCacheList, a cached list of all of the company's addresses.
 * Every commit that succeeds is followed by RemoveCacheList, so the next read reloads from the
 * repository. Missing coordinates are filled in by passing the joined province, city, area and
 * address text to GetAddressLocation, and the result is kept only when it is non-null with status
 * 0. Marking an address as default clears the default flag on that user's other addresses within
 * the same commit.
 */
using Luck.Common.Extensions;
using Luck.Common.Utility;
using static Luck.Common.Utility.Net;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微信收货地址服务
    /// </summary>
    public class MPConsigneeAddressService : ServiceBase
    {
        /// <summary>
        /// Every change staged through this repository is saved by a later _UnitOfWork.Commit call
        /// in the same method.
        /// </summary>
        private readonly IMPConsigneeAddressRepository _MPConsigneeAddressRepository;

        public MPConsigneeAddressService(ChainWorkContext _WorkContext)
            : base(_WorkContext) 
        {
            // Built over the unit of work's write and read contexts, so Update, Create and Delete
            // here are saved by the same Commit calls used below.
            this._MPConsigneeAddressRepository = new MPConsigneeAddressRepository<GarvetraDbContext>(this._UnitOfWork.Context,this._UnitOfWork.ReadContext);
        }

        /// <summary>
        /// Reads from the repository, not the cache. It filters by company and openId and sorts
        /// default addresses first. Page is 1-based: page 2 with rows 10 skips 10 rows and takes
        /// the next 10.
        /// </summary>
        public List<MPConsigneeAddressDto> GetConsiigneeAddressPage(int page, int rows,string openId, out int total)
        {
            // The out value must be assigned before the early empty return.
            total = 0;
            var data = this._MPConsigneeAddressRepository.Get(p => p.CompID == this._WorkContext.CompID && p.OpenID == openId, null, true);
            if (data == null || !data.Any())
            {
                return new List<MPConsigneeAddressDto>();
            }
            // Total counts every matching address before paging, so callers can work out the page
            // count.
            total = data.Count();
            return data.OrderByDescending(p=>p.IsDefault).Skip((page - 1) * rows).Take(rows).Select(p => new MPConsigneeAddressDto() {
                Id = p.Id,
                Name = p.Name,
                Mobile = p.Mobile,
                Province = p.Province,
                City = p.City,
                Area = p.Area,
                Address = p.Address,
                OpenID = p.OpenID,
                IsDefault = p.IsDefault,
                CreateTime = p.CreateTime,
                AreaCode = p.AreaCode,
                CompID = p.CompID
            }).ToList();
        }

        /// <summary>
        /// 根据Id获取地址详情
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public MPConsigneeAddressDto GetMPConsigneeAddressInfo(string Id)
        {
            MPConsigneeAddressDto model = null;
            // Returns null when the Id is not in the company's cached list.
            var info = GetCacheList().FirstOrDefault(p=>p.Id==Id);
            if (info!=null)
            {
                //经纬度为空，利用地址获取经纬度
                if (info.Lat <= 0 || info.Lng <= 0) {
                    AddressGeocoder addr_location = GetAddressLocation(string.Format("{0}{1}{2}{3}", info.Province, info.City, info.Area, info.Address));
                    if (addr_location != null && addr_location.status == 0)
                    {
                        info.Lat = addr_location.result.location.lat;
                        info.Lng = addr_location.result.location.lng;

                        // The cached entity is changed in place and then saved. The cache is
                        // cleared afterwards so later reads see the stored row.
                        this._MPConsigneeAddressRepository.Update(info);
                        this._UnitOfWork.Commit();
                        RemoveCacheList();
                    }
                }
                model = new MPConsigneeAddressDto();
                // ValueInjecter copies properties with matching names and types from the entity
                // into the DTO.
                model.InjectFrom(info);
            }
            return model;
        }

        /// <summary>
        /// 获取默认地址详情
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public MPConsigneeAddressDto GetDefaultAddressInfo(string openId)
        {
            // The cache only holds the current company's rows, so matching on OpenID and the
            // default flag stays within the company.
            var info = GetCacheList().FirstOrDefault(p => p.OpenID == openId && p.IsDefault == (byte)IsDefaultField.IsDefault_1);
            MPConsigneeAddressDto model = null;
            if (info != null)
            {
                //经纬度为空，利用地址获取经纬度
                if (info.Lat <= 0 || info.Lng <= 0)
                {
                    AddressGeocoder addr_location = GetAddressLocation(string.Format("{0}{1}{2}{3}", info.Province, info.City, info.Area, info.Address));
                    if (addr_location != null && addr_location.status == 0)
                    {
                        info.Lat = addr_location.result.location.lat;
                        info.Lng = addr_location.result.location.lng;

                        this._MPConsigneeAddressRepository.Update(info);
                        this._UnitOfWork.Commit();
                        RemoveCacheList();
                    }
                }

                model = new MPConsigneeAddressDto();
                model.InjectFrom(info);
            }
            return model;
        }

        /// <summary>
        /// 保存地址
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson SaveConsiigneeAddress(MPConsigneeAddressInputDto inputDto)
        {
            ToResultJson result = new ToResultJson();
            // An empty or whitespace Id means a new address; any other Id updates an existing one.
            if (string.IsNullOrWhiteSpace(inputDto.Id))
            {
                //新增
                var model = new MPConsigneeAddress();
                model.InjectFrom(inputDto);
                // The server sets Id, CompID and CreateTime, overriding anything injected from the
                // input.
                model.Id = IdWorker.Current.nextId();
                model.CompID = _WorkContext.CompID;
                model.CreateTime = DateTime.Now.ToLongValue();

                if (model.IsDefault == (byte)IsDefaultField.IsDefault_1)
                {
                    //将其他的默认地址变成非默认
                    var olist = GetCacheList().Where(p => p.OpenID == model.OpenID && p.CompID==this._WorkContext.CompID).ToList();
                    foreach (var item in olist)
                    {
                        item.IsDefault = (byte)IsDefaultField.IsDefault_0;
                        _MPConsigneeAddressRepository.Update(item);
                    }
                }
                //利用地址获取经纬度
                AddressGeocoder addr_location = GetAddressLocation(string.Format("{0}{1}{2}{3}", model.Province, model.City, model.Area, model.Address));
                if (addr_location != null && addr_location.status == 0)
                {
                    model.Lat = addr_location.result.location.lat;
                    model.Lng = addr_location.result.location.lng;
                }

                this._MPConsigneeAddressRepository.Create(model);

                // Status is 1 only when the commit succeeds. Codes: "000000" means success and
                // "009902" means the commit failed.
                result.status = this._UnitOfWork.Commit() ? 1 : 0;
                if (result.status == 1)
                {
                    // The cache is cleared only after a successful commit, so a failed save leaves
                    // the cached list as it was.
                    RemoveCacheList();
                    result.code = "000000";
                    result.msg = "新增地址成功";
                }
                else
                {
                    result.code = "009902";
                    result.msg = "新增地址失败";
                }
            }
            else
            { 
                //修改
                var info = GetCacheList().FirstOrDefault(p => p.Id == inputDto.Id);
                // An unknown Id, or a cached row with a blank Id, returns status 0 with code
                // "009903".
                if (info == null || string.IsNullOrWhiteSpace(info.Id))
                {
                    return new ToResultJson(0, "009903", "地址信息不存在");
                }
                // Only these fields come from the input. OpenID, CompID, CreateTime and Id keep
                // their stored values.
                info.Name = inputDto.Name;
                info.Mobile = inputDto.Mobile;
                info.Province = inputDto.Province;
                info.City = inputDto.City;
                info.Area = inputDto.Area;
                info.AreaCode = inputDto.AreaCode;
                info.IsDefault = inputDto.IsDefault;
                info.Address = inputDto.Address;

                //利用地址获取经纬度
                AddressGeocoder addr_location = GetAddressLocation(string.Format("{0}{1}{2}{3}", info.Province, info.City, info.Area, info.Address));
                if (addr_location != null && addr_location.status == 0)
                {
                    info.Lat = addr_location.result.location.lat;
                    info.Lng = addr_location.result.location.lng;
                }


                // The edited row is staged before the other defaults are cleared. Both changes are
                // saved by the single commit below.
                this._MPConsigneeAddressRepository.Update(info);

                if (inputDto.IsDefault == (byte)IsDefaultField.IsDefault_1)
                {
                    //将其他的默认地址变成非默认
                    var olist = GetCacheList().Where(p => p.OpenID == info.OpenID && p.CompID == info.CompID && p.Id != info.Id)?.ToList();
                    if (olist != null)
                    {
                        foreach (var item in olist)
                        {
                            item.IsDefault = (byte)IsDefaultField.IsDefault_0;
                            _MPConsigneeAddressRepository.Update(item);
                        }
                    }
                }

                // Same result codes as the create path, with an update message.
                result.status = this._UnitOfWork.Commit() ? 1 : 0;
                if (result.status == 1)
                {
                    RemoveCacheList();
                    result.code = "000000";
                    result.msg = "修改地址成功";
                }
                else
                {
                    result.code = "009902";
                    result.msg = "修改地址失败";
                }
            }
            return result;
        }

        /// <summary>
        /// 删除地址
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DelConsiigneeAddress(string Id)
        {
            ToResultJson result = new ToResultJson();
            var info = GetCacheList().FirstOrDefault(p=>p.Id==Id);
            // A missing address returns status 0 with code "009905" and does not touch the
            // repository.
            if (info == null)
            {
                return new ToResultJson(0,"009905","地址信息不存在");
            }
            // The cached entity itself is passed to Delete, and the cache is cleared only if the
            // commit succeeds.
            this._MPConsigneeAddressRepository.Delete(info);
            
            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                RemoveCacheList();
                result.code = "000000";
                result.msg = "删除地址成功";
            }
            else
            {
                result.code = "009902";
                result.msg = "删除地址失败";
            }
            return result;
        }

        /// <summary>
        /// The cache key is the company code in lower case plus a fixed suffix; for example,
        /// CompCode "ABC" gives "abc:MPConsigneeAddress:All". On a miss, the loader fetches every
        /// address of the current company. Callers change the returned entities directly and pass
        /// them to the repository.
        /// </summary>
        public List<MPConsigneeAddress> GetCacheList()
        {
            return LuckCache.CacheInstance.Get<List<MPConsigneeAddress>>(string.Format("{0}:MPConsigneeAddress:All", this._WorkContext.CompCode.ToLower()),()=> { 
                return this._MPConsigneeAddressRepository.Get(p => p.CompID == this._WorkContext.CompID, null, false); 
            });
        }

        /// <summary>
        /// 清除商城收货地址缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // The key must be built exactly as in GetCacheList, or the cached list would not be
            // removed and reads would return stale data.
            LuckCache.CacheInstance.Remove(string.Format("{0}:MPConsigneeAddress:All", this._WorkContext.CompCode.ToLower()));
        }
    }

}
