/*
 * Manages a member's mall delivery addresses: reading them, choosing the default, deleting and
 * saving. Every read goes through GetCacheList, which keeps all of the company's addresses under
 * one cache key and loads them from the repository when the key is missing. The write methods
 * change entities taken from that list, send them to the repository and commit the unit of work.
 * Only after a successful commit do they call RemoveCacheList, so the next read reloads from the
 * database. Each write method also writes a log entry with the commit result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微商城地址 服务类
    /// </summary>
    public class WxMallConsigneeAddressService : ServiceBase
    {        
        /// <summary>
        /// Repository built over the unit of work's contexts, so its changes are saved by
        /// _UnitOfWork.Commit.
        /// </summary>
        private readonly IWxMallConsigneeAddressRepository _wx_mall_consignee_addressRepository;
        /// <summary>
        /// 构造函数
        /// </summary>

        public WxMallConsigneeAddressService(ChainWorkContext _WorkContext): base(_WorkContext)
        {
            _wx_mall_consignee_addressRepository = new WxMallConsigneeAddressRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        /// <summary>
        /// 根据ID获取地址信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public WxMallConsigneeAddressDto GetAddressByID(string id)
        {
            WxMallConsigneeAddressDto dto = null;

            // Looks up by Id across the whole company list, with no member filter, and returns
            // null when nothing matches.
            var item = GetCacheList().FirstOrDefault(p => p.Id == id);
            if (item != null)
            {
                dto = new WxMallConsigneeAddressDto();
                // InjectFrom copies the properties that share a name and type from the entity onto
                // the DTO.
                dto.InjectFrom(item);
            }
            return dto;
        }
        /// <summary>
        /// 地址列表
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public List<WxMallConsigneeAddressDto> GetAddress(string memId)
        {
            // IsDefault is 1 or 0, so sorting it in descending order puts the member's default
            // address first.
            return GetCacheList().Where(p => p.MemID == memId).OrderByDescending(p => p.IsDefault).Select(p => new WxMallConsigneeAddressDto
            {
                Id = p.Id,
                MemID = p.MemID,
                Consignee = p.Consignee,
                Mobile = p.Mobile,
                Province = p.Province,
                City = p.City,
                Area = p.Area,
                Address = p.Address,
                ZipCode = p.ZipCode,
                IsDefault = p.IsDefault,
                CreateTime = p.CreateTime,
                AreaCode = p.AreaCode,
            }).ToList();
        }
        /// <summary>
        /// 获取默认地址
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public WxMallConsigneeAddressDto GetDefaultAddress(string memId)
        {
            // Returns the first address the member has flagged as default, or null if the member
            // has none.
            var item = GetCacheList().FirstOrDefault(p => p.MemID == memId && p.IsDefault == 1);
            WxMallConsigneeAddressDto dto = null;
            if (item != null)
            {
                dto = new WxMallConsigneeAddressDto();
                dto.InjectFrom(item);
            }
            return dto;
        }
        /// <summary>
        /// 设置默认地址
        /// </summary>
        /// <param name="id"></param>
        /// <param name="memId"></param>
        /// <returns></returns>
        public ToResultJson SetDefaultAddress(string id, string memId)
        {
            var resultJson = new ToResultJson();

            // Matching on both Id and MemID means a member can only change the default among their
            // own addresses.
            var existItem = GetCacheList().FirstOrDefault(p => p.Id == id && p.MemID == memId);
            if (existItem == null)
            {
                return new ToResultJson(0, "151501", "地址信息不存在");
            }
            //设置默认地址
            existItem.IsDefault = 1;
            // The chosen address is marked as default first, and every other address of the member
            // is then set to 0, so at most one default is left.
            _wx_mall_consignee_addressRepository.Update(existItem);
            //其余地址设置为非默认
            var defaultAddress = GetCacheList().Where(p => p.Id != id && p.MemID == memId).ToList();
            foreach (var item in defaultAddress)
            {
                item.IsDefault = 0;
                _wx_mall_consignee_addressRepository.Update(item);
            }

            // Status is 1 only when the commit succeeds. The cache is cleared only then, so on
            // failure the cached list stays as it is.
            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (resultJson.status == 1)
            {
                RemoveCacheList();
            }
            else
            {
                resultJson.msg = "设置默认地址失败";
            }
            // The log records the target address and the status, whether the commit succeeded or
            // failed.
            CreateLog(null, existItem, ActionsType.update, I18n.T("设置默认地址"), "设置默认地址", (byte)resultJson.status);
            return resultJson;
        }
        /// <summary>
        /// 删除地址
        /// </summary>
        /// <param name="id"></param>
        /// <param name="memId"></param>
        /// <returns></returns>
        public ToResultJson DeleteAddress(string id, string memId)
        {
            var resultJson = new ToResultJson();

            var existItem = GetCacheList().FirstOrDefault(p => p.Id == id && p.MemID == memId);
            if (existItem == null)
            {
                return new ToResultJson(0, "151501", "地址信息不存在");
            }
            // The default address can't be deleted. The member must first make another address the
            // default.
            if (existItem.IsDefault == 1)
            {
                return new ToResultJson(0, "151502", "默认地址不能删除");
            }
            _wx_mall_consignee_addressRepository.Delete(existItem);

            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (resultJson.status == 1)
            {
                RemoveCacheList();
            }
            else
            {
                resultJson.msg = "删除地址失败";
            }
            CreateLog(null, existItem, ActionsType.update, I18n.T("删除地址"), "删除地址", (byte)resultJson.status);
            return resultJson;
        }
        /// <summary>
        /// 保存地址信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson SaveAddress(WxMallConsigneeAddressInputDto dto)
        {
            var resultJson = new ToResultJson();
            var item = new WxMallConsigneeAddress();

            // This query is deferred, so each later Any or Where reads the cached list again when
            // it runs.
            var list = GetCacheList().Where(p => p.MemID == dto.MemID);

            if (string.IsNullOrEmpty(dto.Id))
            {
                item.InjectFrom(dto);
                // A member's first address, or a new address when none is marked default, becomes
                // the default automatically.
                if (!list.Any(p => p.IsDefault == 1))
                {
                    item.IsDefault = 1;
                }
                // New records get a generated Id, the current time and the company ID of the
                // current context.
                item.Id = IdWorker.Current.nextId();
                item.CreateTime = DateTime.Now;
                item.CompID = _WorkContext.CompID;
                _wx_mall_consignee_addressRepository.Create(item);
            }
            else
            {
                // An update has to match both the given Id and the member, otherwise the "not
                // found" code 151501 is returned.
                var existItem = GetCacheList().FirstOrDefault(p => p.Id == dto.Id && p.MemID == dto.MemID);
                if (existItem == null)
                {
                    return new ToResultJson(0, "151501", "地址信息不存在");
                }
                existItem.InjectFrom(dto);
                // After the input is copied over, the existing address becomes the default if the
                // member still has no default.
                if (!list.Any(p => p.IsDefault == 1))
                {
                    existItem.IsDefault = 1;
                }
                item = existItem;
                _wx_mall_consignee_addressRepository.Update(item);
            }
            // When the saved address is the default, every other address of the member is cleared.
            // Example: A is the default and B is saved with IsDefault 1, so A is set to 0.
            if (item.IsDefault == 1)
            {
                var defaultAddress = list.Where(p => p.Id != item.Id);
                foreach (var defaultItem in defaultAddress)
                {
                    defaultItem.IsDefault = 0;
                    _wx_mall_consignee_addressRepository.Update(defaultItem);
                }
            }
            // All the creates and updates above are saved in a single commit.
            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (resultJson.status == 1)
            {
                RemoveCacheList();
            }
            else
            {
                resultJson.msg = "修改失败";
            }
            CreateLog(null, dto, ActionsType.update, I18n.T("保存地址"), "保存地址", (byte)resultJson.status);
            return resultJson;
        }
        public List<WxMallConsigneeAddress> GetCacheList()
        {
            // The key uses the company code in lower case, so "ABC" gives
            // "abc:WxMallConsigneeAddress:All". When the key is missing, the factory loads every
            // address whose CompID matches the context.
            var data = LuckCache.CacheInstance.Get(string.Format("{0}:WxMallConsigneeAddress:All", _WorkContext.CompCode.ToLower()), () =>
            {
                return _wx_mall_consignee_addressRepository.Get(p => p.CompID == _WorkContext.CompID);
            });
            return data;
        }
        public void RemoveCacheList()
        {
            // Removes the same key that GetCacheList builds, so the next read reloads the whole
            // company list.
            LuckCache.CacheInstance.Remove(string.Format("{0}:WxMallConsigneeAddress:All", _WorkContext.CompCode.ToLower()));
        }

    }
}
