/*
 * Reads and maintains booking settings rows for the current company and creates defaulted rows the
 * first time they are read. Create and Update map a ReservationSettingsDto onto the entity, store
 * the two time-slot lists as JSON strings, commit through the shared unit of work and write an
 * operation log with the commit status. Get and GetReservationSettings look up by company alone.
 * FindInfoByShopID looks up by company and shop, and on a miss it builds a default DTO with a
 * weekly schedule, runs it through Create and reads the row again. GetByID and GetAll rest on
 * GetList, so every id lookup stays inside the current company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Core;
using Omu.ValueInjecter;
using Luck.Common.Extensions;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 预约设置
    /// </summary>
    public class ReservationSettingsService : ServiceBase
    {
        #region [ DI ]
        /// <summary>
        /// All reads and writes of settings rows go through this repository, which uses the unit of
        /// work's write and read contexts.
        /// </summary>
        private readonly IReservationSettingsRepository _ReservationSettingsRepository;
        private GarvetraDapperHelper _GarvetraDapperHelper;
        public ReservationSettingsService(Server.Application.ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._ReservationSettingsRepository =
                    new ReservationSettingsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }
        #endregion
        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(ReservationSettingsDto inputDto)
        {
            // Only the status field of this object is used; the returned value is always a new
            // ToResultJson.
            ToResultJson result = new ToResultJson();
            ReservationSettings reservationsettings = new ReservationSettings();
            // InjectFrom copies the DTO properties whose names and types match. The time lists are
            // handled below because the entity keeps them as JSON strings.
            reservationsettings.InjectFrom(inputDto);
            // Only a non-empty list is serialized; for a null or empty list this method does not
            // touch the column.
            if (inputDto.ReservationTimeList!=null&&inputDto.ReservationTimeList.Count>0) {
                reservationsettings.ReservationTime = JsonConvert.SerializeObject(inputDto.ReservationTimeList);
            }

            if (inputDto.NoReservationTimeList != null && inputDto.NoReservationTimeList.Count > 0)
            {
                reservationsettings.NoReservationTime = JsonConvert.SerializeObject(inputDto.NoReservationTimeList);
            }
            // A new id is generated here, replacing any Id that InjectFrom copied from the DTO.
            reservationsettings.Id = IdWorker.Current.nextId();
            // Creation and tenant details are stamped from the current user before the row is
            // added to the repository.
            reservationsettings.Create(_WorkContext.User);
            reservationsettings.SetTenantId(_WorkContext.User);
            _ReservationSettingsRepository.Create(reservationsettings);
            // Status is 1 only when the commit succeeds. The same value goes to the log and picks
            // the returned code: "000000" on success, "009902" on failure.
            result.status = _UnitOfWork.Commit() ? 1 : 0; 
            // The log entry is written for both outcomes, carrying the status byte.
            CreateLog(null, reservationsettings, ActionsType.Create, I18n.T("预约设置管理"), "", (byte)result.status);// operate log
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(ReservationSettingsDto inputDto,bool isMessageNotice=false)
        {
            ToResultJson result = new ToResultJson();
            // GetByID searches only the current company's rows. An Id from another company returns
            // null, and the call then ends with an error result.
            ReservationSettings reservationsettings = GetByID(inputDto.Id);
            if (reservationsettings == null)
            {
                return new ToResultJson(0, "009902");
            }

            var oldInfo = reservationsettings.DeepCopyByReflect();
            // isMessageNotice picks which group of fields is written. When false, booking rules,
            // shop and time slots are written. When true, only reminder, notice and cloud printer
            // fields are written. Fields of the other group keep their stored values.
            if (!isMessageNotice)
            {
                // Fields are copied one by one instead of through InjectFrom, so the reminder and
                // printer fields already on the row are kept.
                reservationsettings.WithMostAdvanceDays = inputDto.WithMostAdvanceDays;
                reservationsettings.WithLeastAdvanceHour = inputDto.WithLeastAdvanceHour;
                reservationsettings.WithMostTimes = inputDto.WithMostTimes;
                reservationsettings.IsAllowCancelAfterPay = inputDto.IsAllowCancelAfterPay;
                reservationsettings.IsPayOther = inputDto.IsPayOther;
                reservationsettings.IsPayMoney = inputDto.IsPayMoney;
                reservationsettings.IsPayCash = inputDto.IsPayCash;
                reservationsettings.IsStaffAppointment = inputDto.IsStaffAppointment;
                reservationsettings.StaffAppellation = inputDto.StaffAppellation;
                reservationsettings.TypesettingStyle = inputDto.TypesettingStyle;
                // ShopID comes from the DTO, so an update can reassign the row to another shop.
                reservationsettings.ShopID = inputDto.ShopID;
                reservationsettings.HowHoursCancelReservation = inputDto.HowHoursCancelReservation;
                // Both JSON columns are cleared first, so a null or empty list in the DTO removes
                // the stored slots. Create, by contrast, leaves the column untouched in that case.
                reservationsettings.ReservationTime = null;
                reservationsettings.NoReservationTime = null;
                reservationsettings.IsAllowNoProject = inputDto.IsAllowNoProject;
                reservationsettings.TimeInterval = inputDto.TimeInterval;
                reservationsettings.AvailableTimes = inputDto.AvailableTimes;
                reservationsettings.IsSecondaryCard = inputDto.IsSecondaryCard;
                reservationsettings.IsArrivalStopPay = inputDto.IsArrivalStopPay;
                reservationsettings.Banner = inputDto.Banner;

                if (inputDto.ReservationTimeList != null && inputDto.ReservationTimeList.Count > 0)
                {
                    reservationsettings.ReservationTime = JsonConvert.SerializeObject(inputDto.ReservationTimeList);
                }

                if (inputDto.NoReservationTimeList != null && inputDto.NoReservationTimeList.Count > 0)
                {
                    reservationsettings.NoReservationTime = JsonConvert.SerializeObject(inputDto.NoReservationTimeList);
                }

            }
            else {
                // Only reminder, notice and printer settings change on this path; the time-slot
                // JSON and booking rules stay as stored.
                reservationsettings.IsSuccessRemind = inputDto.IsSuccessRemind;
                reservationsettings.IsToPointRemind = inputDto.IsToPointRemind;
                reservationsettings.IsOrderNotice = inputDto.IsOrderNotice;
                reservationsettings.IsShopSmsRemind = inputDto.IsShopSmsRemind;
                reservationsettings.RemindPhone = inputDto.RemindPhone;

                //打印机配置
                reservationsettings.IsCloudPrint = inputDto.IsCloudPrint;
                reservationsettings.EquipmentID = inputDto.EquipmentID;
                reservationsettings.WithAdvanceMinuteToRemind = inputDto.WithAdvanceMinuteToRemind;
                reservationsettings.IsNoticeStaff = inputDto.IsNoticeStaff;

            }

            // Modification details are stamped from the current user before the tracked entity is
            // handed to Update.
            reservationsettings.Modify(_WorkContext.User);
            _ReservationSettingsRepository.Update(reservationsettings);
            // Same status, logging and result-code pattern as Create.
            result.status = _UnitOfWork.Commit() ? 1 : 0; 
            CreateLog(null, reservationsettings, ActionsType.Modify, I18n.T("预约设置管理"), "", (byte)result.status);// operate log
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }


        /// <summary>
        /// 根据请求获取信息
        /// </summary>
        public ReservationSettings Get()
        {
            // Looks up by company alone with no shop condition, unlike FindInfoByShopID.
            var reservationSetting= _ReservationSettingsRepository.Single(p => p.CompID == _WorkContext.CompID ,true);
            // On a miss, a row with fixed defaults is created and committed so later calls find
            // it. The new object is returned whatever the commit outcome.
            if (reservationSetting == null) {
                reservationSetting = new ReservationSettings();
                // The default row gets a fresh id and no ShopID.
                reservationSetting.Id = IdWorker.Current.nextId();
                reservationSetting.IsAllowCancelAfterPay = 0;
                reservationSetting.IsPayCash = 1;
                reservationSetting.IsPayMoney = 1;
                reservationSetting.IsPayOther = 1;
                reservationSetting.IsSmsPush = 0;
                reservationSetting.IsWeChatPush = 0;
                reservationSetting.WithAdvanceMinuteToRemind = 60;
                reservationSetting.WithLeastAdvanceHour = 0;
                reservationSetting.WithMostAdvanceDays = 0;
                reservationSetting.WithMostTimes = 1;
                reservationSetting.IsAllowNoProject = 0;
                reservationSetting.TimeInterval = 0;
                reservationSetting.AvailableTimes = 0;
                reservationSetting.Create(_WorkContext.User);
                _ReservationSettingsRepository.Create(reservationSetting);
                _UnitOfWork.Commit();
            }
            return reservationSetting;
        }

        /// <summary>
        /// 根据请求获取信息
        /// </summary>
        public ReservationSettings GetReservationSettings()
        {
            // Uses the same lazy creation as Get, but the lookup goes through Find. The default
            // row also leaves out the IsAllowNoProject, TimeInterval and AvailableTimes values
            // that Get sets.
            var reservationSetting = _ReservationSettingsRepository.Find(p => p.CompID == _WorkContext.CompID);
            if (reservationSetting == null)
            {
                reservationSetting = new ReservationSettings();
                reservationSetting.Id = IdWorker.Current.nextId();
                reservationSetting.IsAllowCancelAfterPay = 0;
                reservationSetting.IsPayCash = 1;
                reservationSetting.IsPayMoney = 1;
                reservationSetting.IsPayOther = 1;
                reservationSetting.IsSmsPush = 0;
                reservationSetting.IsWeChatPush = 0;
                reservationSetting.WithAdvanceMinuteToRemind = 60;
                reservationSetting.WithLeastAdvanceHour = 0;
                reservationSetting.WithMostAdvanceDays = 0;
                reservationSetting.WithMostTimes = 1;
                reservationSetting.Create(_WorkContext.User);
                _ReservationSettingsRepository.Create(reservationSetting);
                _UnitOfWork.Commit();
            }
            return reservationSetting;
        }


        /// <summary>
        /// 根据门店ID查询详情
        /// </summary>
        public ReservationSettings FindInfoByShopID(string shopId="")
        {
            // A null, empty or whitespace shopId falls back to the shop of the current work
            // context.
            if (string.IsNullOrWhiteSpace(shopId)) {
                shopId = _WorkContext.ShopID;
                    
            }
            var reservationSetting = _ReservationSettingsRepository.Single(p => p.CompID == _WorkContext.CompID && p.ShopID == shopId,true);
            if (reservationSetting == null)
            {
                // Defaults are built as a DTO so that Create handles the id, creation stamps,
                // tenant, JSON serialization and logging. Some of them differ from Get's:
                // IsAllowCancelAfterPay is 1 here against 0, and TimeInterval is 30 against 0.
                ReservationSettingsDto reservationSettingsDto = new ReservationSettingsDto();
                reservationSettingsDto.IsAllowCancelAfterPay = 1;
                reservationSettingsDto.IsStaffAppointment = 0;
                reservationSettingsDto.TypesettingStyle = 0;
                reservationSettingsDto.ShopID = shopId;
                reservationSettingsDto.IsAllowNoProject = 0;
                reservationSettingsDto.AvailableTimes = 0;
                reservationSettingsDto.TimeInterval = 30;
                reservationSettingsDto.IsArrivalStopPay = 0;
                List<ReservationTimeDto> reservationTimeList = new List<ReservationTimeDto>();
                // Builds seven slots, index 0 to 6, labelled Monday through Sunday in that order.
                // Each slot is disabled and spans 00:00 to 24:00, and Create serializes the list
                // into ReservationTime.
                for (int i = 0; i < 7; i++)
                {
                    ReservationTimeDto reservationTime = new ReservationTimeDto();
                    reservationTime.IsEnable = 0;
                    reservationTime.StartTime = "00:00";
                    reservationTime.EndTime = "24:00";
                    switch (i)
                    {
                        case 0:
                            reservationTime.Cycle = "周一";
                            break;
                        case 1:
                            reservationTime.Cycle = "周二";
                            break;
                        case 2:
                            reservationTime.Cycle = "周三";
                            break;
                        case 3:
                            reservationTime.Cycle = "周四";
                            break;
                        case 4:
                            reservationTime.Cycle = "周五";
                            break;
                        case 5:
                            reservationTime.Cycle = "周六";
                            break;
                        case 6:
                            reservationTime.Cycle = "周日";
                            break;
                    }
                    reservationTimeList.Add(reservationTime);
                }

                reservationSettingsDto.ReservationTimeList = reservationTimeList;
                // Create's result is not examined. The row is read again so the caller gets the
                // stored entity; if the commit failed, the second lookup finds nothing and null is
                // returned.
                Create(reservationSettingsDto);
                reservationSetting = _ReservationSettingsRepository.Single(p => p.CompID == _WorkContext.CompID && p.ShopID == shopId,true);
            }
            return reservationSetting;
        }
        /// <summary>
        /// 根据ID获取信息
        /// </summary>
        public ReservationSettings GetByID(string id)
        {
            // GetList already filters by company, so an id that belongs to another company yields
            // null.
            return GetList().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// 获取全部信息
        /// </summary>
        public List<ReservationSettings> GetAll()
        {
            var reservationSettingsAll = GetList();
            // ToList runs the company-filtered query and materializes every matching row.
            return reservationSettingsAll.ToList();
        }

        private IQueryable<ReservationSettings> GetList()
        {
            // Base query for the id and list lookups, restricted to the current company's rows.
            return _ReservationSettingsRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID);
        }

    }
}
