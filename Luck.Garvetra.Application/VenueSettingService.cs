/*
 * Keeps one venue setting record per shop, read through a company-wide cached list. Save decides
 * between create and edit by the current shop's record in that list. When open notice is on, Save
 * also recalculates the notice time of every open session in the shop. Save and the device-setting
 * update each commit the unit of work, write a log entry whatever the outcome, and clear the cache
 * only on success, so the next GetAllList reloads from the repository. GetOne returns the shop's
 * record, or builds a default one and stores it through Save.
 */
using Luck.Common.Core;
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

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 场地设置
    /// </summary>
    public class VenueSettingService : ServiceBase
    {
        private readonly IVenueSettingRepository _VenueSettingRepository;
        private readonly IOrderVenueDetailRepository _OrderVenueDetailRepository;
        private GarvetraDapperHelper _GarvetraDapperHelper;


        public VenueSettingService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _VenueSettingRepository = new VenueSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderVenueDetailRepository = new OrderVenueDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
        }
        
        #region 保存设置
        ///<summary>
        ///保存设置
        ///</summary>
        ///<param name="inputDto"></param>
        public ToResultJson Save(VenueSetting inputDto)
        {
            var json = new ToResultJson();
            // The cached list holds every setting of the company, so the match on the current
            // ShopID decides between create and edit.
            var model = GetAllList().Find(x => x.ShopID == _WorkContext.ShopID);
            if (model == null)
            {
                //创建模式
                model = new VenueSetting();
                model.InjectFrom(inputDto);
                // A fresh Id is generated, so any Id carried in by InjectFrom from the input is
                // discarded.
                model.Id = IdWorker.Current.nextId();

                _VenueSettingRepository.Create(model);
            }
            else
            {
                //编辑模式
                var oldId = model.Id;
                model.InjectFrom(inputDto);
                model.Id = oldId;
                _VenueSettingRepository.Update(model);
            }
            //修改开台提醒设置，则将开台明细里面提醒时间进行更新操作
            if (model.IsOpenNotice == 1)
            {
                // Open sessions are the ones whose EndTime is still 0, of this shop only, whose
                // settings these are. The read is tracked (true) so the updates below take
                // effect.
                List<OrderVenueDetail> OrderVenueDetailList = _OrderVenueDetailRepository.Get(x =>
                        x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.EndTime == 0, null, true);
                if (OrderVenueDetailList != null && OrderVenueDetailList.Count > 0)
                {
                    foreach (var item in OrderVenueDetailList)
                    {
                        if (item.ChargesType == 0)
                        { //计时，开台开始时间往后设定X分钟
                            // For ChargesType 0 the notice comes RrueMin minutes after the start
                            // time, and for any other type BackMin minutes after it. For example,
                            // a start of 12:00 with RrueMin 30 gives a NoticeTime of 12:30, stored
                            // as a long value.
                            item.NoticeTime = DateTime.Parse(item.StartTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss")).AddMinutes(Convert.ToDouble(model.RrueMin)).ToLongValue();
                        }
                        else
                        {
                            item.NoticeTime = DateTime.Parse(item.StartTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss")).AddMinutes(Convert.ToDouble(model.BackMin)).ToLongValue();
                        }
                        _OrderVenueDetailRepository.Update(item);
                    }
                }
            } 
            // One commit persists the setting together with all the session updates; status
            // becomes 1 on success and 0 otherwise.
            json.status = _UnitOfWork.Commit()? 1 : 0;
            // The log is written with the Create action type and no old data, even when an
            // existing record was edited.
            CreateLog(null, model, ActionsType.Create, I18n.T("场地设置"), "场地设置", (byte)json.status);
            if (json.status == 1)
            {
                // Clearing the cache only after a successful commit means the next read picks up
                // the saved record.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        #endregion
        #region 设备设置
        /// <summary>
        /// 更新场地设备设置信息
        /// 设备设置-开启定时开台（NO/YES）
        /// 设备设置-开启定时关台（NO/YES）
        /// 设备设置-关台设备延时(分钟)
        /// </summary>
        /// <returns></returns>
        public ToResultJson UpdateVenueDeviceSettingInfo(UpdateVenueDeviceSettingDto inputDto)
        {
            // GetOne may itself create and commit a default record when the shop has none yet.
            var model = GetOne();
            // A copy is taken before the fields change, so the log gets both the before and after
            // state.
            var oldData = model.DeepCopyByReflect();
            model.IsAutoOpen = inputDto.IsAutoOpen;
            model.IsAutoClose = inputDto.IsAutoClose;
            model.CloseDelayTime = inputDto.CloseDelayTime;
            _VenueSettingRepository.Update(model);
            var json = new ToResultJson();
            json.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(oldData, model, ActionsType.Edit, I18n.T("场地设置"), "场地设置", (byte)json.status);
            if (json.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        #endregion
        #region 常规调用
        ///<summary>
        ///清除缓存
        ///</summary>
        public void RemoveCacheList()
        {
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:VenueSetting:All");
        }

        public VenueSetting GetOne()
        {
            var model = GetAllList().Find(x => x.ShopID == _WorkContext.ShopID);
            if (model == null)
            {
                model = new VenueSetting();
                model.IsOpenNotice = 0;
                model.RrueMin = 0;
                model.BackMin = 0;
                model.IsFirstPay = 0;
                model.IsContain = 0;
                model.CompID = _WorkContext.CompID;
                model.ShopID = _WorkContext.ShopID;
                model.IsAutoOpen = 0;//设备设置-开启定时开台（NO/YES）
                model.IsAutoClose = 0;//设备设置-开启定时关台（NO/YES）
                model.CloseDelayTime = 0;//设备设置-关台设备延时(分钟)
                // This Save runs with IsOpenNotice 0, so no sessions are touched. On success the
                // shop's record is re-read from the reloaded cache; on failure the unsaved default
                // is returned.
                if (Save(model).status == 1)
                    model = GetAllList().Find(x => x.ShopID == _WorkContext.ShopID) ?? model;
            }
            return model;
        }
        #endregion
        #region 缓存数据
        /// <summary>
        /// 获取列表信息
        /// </summary>
        /// <returns></returns>
        public List<VenueSetting> GetAllList()
        {
            // The cache is keyed per company code, so all shops of a company share one list.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:VenueSetting:All", () => GetList());
        }

        /// <summary>
        /// 获取数据列表
        /// </summary>
        /// <returns></returns>
        private List<VenueSetting> GetList()
        {
            // Loads every setting of the current company, with no shop filter.
            return this._VenueSettingRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
        #endregion
    }
}
