/*
 * Stores one delivery rule setting per company, covering self-pickup, express and city delivery
 * options, fees and time windows. Save creates or overwrites that single record, commits, logs the
 * outcome and, on success, clears the company's cached copy. Reads go through a cached list loaded
 * by company. GetByID reduces that list to the single record, and GetDeliveryRuleSettingInfo maps
 * it into a DTO.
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
    /// 配送规则设置业务实现
    /// </summary>
    public class MPDeliveryRuleSettingService : ServiceBase
    {
        /// <summary>
        /// 配送规则设置
        /// </summary>
        private readonly IMPDeliveryRuleSettingRepository _MPDeliveryRuleSettingRepository;

        /// <summary>
        /// The repository shares the unit of work, so Save's Create or Update is written only by
        /// the later Commit.
        /// </summary>
        public MPDeliveryRuleSettingService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _MPDeliveryRuleSettingRepository = new MPDeliveryRuleSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 保存规则设置
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Save(MPDeliveryRuleSettingDto inputDto)
        {
            ToResultJson results = new ToResultJson();
            // SingleOrDefault assumes at most one setting per company; two rows for the same
            // company would make it throw. This read goes to the repository, not to the cache.
            var setting = _MPDeliveryRuleSettingRepository.Get(m => m.CompID == _WorkContext.CompID, null, true).SingleOrDefault();
            if (setting == null)
            {
                setting = new MPDeliveryRuleSetting();
                setting.InjectFrom(inputDto);
                setting.Id = IdWorker.Current.nextId();
                setting.CompID = _WorkContext.CompID;
                setting.CreateTime = DateTime.Now.ToLongValue();
                setting.CreateUid = _WorkContext.UID;
                _MPDeliveryRuleSettingRepository.Create(setting);
            }
            else
            {
                // InjectFrom copies the DTO's matching properties over the loaded record before
                // the modification time and user are stamped.
                setting.InjectFrom(inputDto);
                setting.ModifyTime = DateTime.Now.ToLongValue();
                setting.ModifyUid = _WorkContext.UID;
                _MPDeliveryRuleSettingRepository.Update(setting);
            }
            results.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log is written whether or not the commit succeeded, with the commit status
            // passed as the outcome byte.
            CreateLog(null, setting, ActionsType.insert, I18n.T("配送规则"), "", (byte)results.status);
            if (results.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 获取配送规则信息
        /// </summary>
        /// <returns></returns>
        public MPDeliveryRuleSettingDto GetDeliveryRuleSettingInfo()
        {
            // With no stored setting an empty DTO is returned rather than null, so callers always
            // get an object.
            var data = GetByID();
            if (data == null)
            {
                return new MPDeliveryRuleSettingDto();
            }
            else
            {
                MPDeliveryRuleSettingDto dto = new MPDeliveryRuleSettingDto();
                dto.Id = data.Id;
                dto.IsSelfTaking = data.IsSelfTaking;
                dto.IsExpressDelivery = data.IsExpressDelivery;
                dto.IsFree = data.IsFree;
                dto.FreeMinlimit = data.FreeMinlimit;
                dto.IsCityDelivery = data.IsCityDelivery;
                dto.RangeDelivery = data.RangeDelivery;
                dto.DeliveryMoney = data.DeliveryMoney;
                dto.DeliveryFee = data.DeliveryFee;
                dto.SelStartTime = data.SelStartTime;
                // A stored end time of 00:00 is shown as 24:00, so a window such as 08:00 to 00:00
                // reads as running to the end of the day. The same applies to the city delivery
                // window below.
                if (data.SelEndTime == "00:00")
                {
                    dto.SelEndTime = "24:00";
                }
                else
                {
                    dto.SelEndTime = data.SelEndTime;
                }

                dto.CityStartTime = data.CityStartTime;
                if (data.CityEndTime == "00:00")
                {
                    dto.CityEndTime = "24:00";
                }
                else
                {
                    dto.CityEndTime = data.CityEndTime;
                }
                return dto;
            }
        }

        /// <summary>
        /// 获取配送规则
        /// </summary>
        /// <returns></returns>
        public MPDeliveryRuleSetting GetByID()
        {
            // Throws if the cached list has more than one entry, as SingleOrDefault does, and
            // returns null when the list is empty.
            return GetAll().SingleOrDefault();
        }
        public List<MPDeliveryRuleSetting> GetAll()
        {
            return GetCacheList();
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:MPDeliveryRuleSetting:All");
        }
        #region 私有方法

        private List<MPDeliveryRuleSetting> GetCacheList()
        {
            // Keyed by the lowercased company code, matching RemoveCacheList; GetList runs only on
            // a cache miss.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:MPDeliveryRuleSetting:All", () =>
            {
                return GetList();
            });
        }

        private List<MPDeliveryRuleSetting> GetList()
        {
            return _MPDeliveryRuleSettingRepository.Get(p => p.CompID == _WorkContext.CompID);
        }
        #endregion
    }
}
