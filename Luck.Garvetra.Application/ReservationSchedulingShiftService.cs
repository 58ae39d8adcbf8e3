/*
 * Manages a shop's reservation shifts and turns their stored time-slot indexes into half-hour
 * "HH:mm-HH:mm" ranges for booking screens. Create, Update and Delete validate against the
 * company-wide cached shift list, write through repositories that share the unit of work's
 * context, commit once, log the outcome, and on success clear the cache so the next GetAll
 * reloads. Update also copies a renamed shift's name into every scheduling group that references
 * it. GetByTimeSoftSql and GetBySql run raw MySQL joins from shift to group to staff scheduling,
 * format slots through GetAllTime, and GetBySql subtracts pending orders from each slot's
 * availability.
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
using System.Linq;
using System.Collections.Generic;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 商家预约设置---预约班次表逻辑实现层
    /// </summary>
    public class ReservationSchedulingShiftService : ServiceBase
    {
        /// <summary>
        /// Built on the unit of work's write and read contexts, so changes made through it are
        /// saved by the same _UnitOfWork.Commit call as the group changes in Update.
        /// </summary>
        private readonly IReservationSchedulingShiftRepository _ReservationSchedulingShiftRepository;
        /// <summary>
        /// Used only by Update to save renamed group rows; because it shares _UnitOfWork.Context,
        /// those updates commit together with the shift update.
        /// </summary>
        private readonly IReservationSchedulingGroupRepository _ReservationSchedulingGroupRepository;

        /// <summary>
        /// Created against the read connection string for MySQL.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// 构造函数
        /// </summary>
        public ReservationSchedulingShiftService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Both repositories get the same contexts, which is what lets a single Commit cover
            // shift and group writes.
            _ReservationSchedulingShiftRepository = new ReservationSchedulingShiftRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationSchedulingGroupRepository = new ReservationSchedulingGroupRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySQL, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 添加
        /// </summary>
        public ToResultJson Create(ReservationSchedulingShiftInputDto inputDto)
        {
            // GetAll already drops soft-deleted rows and holds only this company's shifts; the
            // extra ShopID test keeps names unique per shop, so two shops may reuse a name.
            var Existing = GetAll().Find(m => m.ShiftName == inputDto.ShiftName && m.ShopID == _WorkContext.ShopID && m.IsDelete == 0);
            if (Existing != null)
            {
                return new ToResultJson(0, "240101");
            }
            // TimeSlot is compared as a whole string, so "16,17," and "17,16," count as different
            // shifts; only an exact duplicate of the slot list is refused.
            var ExistingTime = GetAll().Where(m => m.TimeSlot == inputDto.TimeSlot && m.ShopID == _WorkContext.ShopID && m.IsDelete == 0).ToList();
            if (ExistingTime != null && ExistingTime.Count > 0)
            {
                return new ToResultJson(0, "240102");
            }
            ToResultJson toResultJson = new ToResultJson();
            ReservationSchedulingShift ReservationSchedulingShift = new ReservationSchedulingShift();
            // Copies matching properties from the DTO, after which Id, creator fields and tenant
            // are set so DTO values cannot replace them.
            ReservationSchedulingShift.InjectFrom(inputDto);
            ReservationSchedulingShift.Id = Garvetra.Core.IdWorker.Current.nextId(false);
            ReservationSchedulingShift.Create(_WorkContext.User);
            ReservationSchedulingShift.SetTenantId(_WorkContext.User);
            _ReservationSchedulingShiftRepository.Create(ReservationSchedulingShift);
            // The status is taken from the commit result and also passed to CreateLog, so the log
            // records both successful and failed attempts.
            toResultJson.status = _UnitOfWork.Commit() ? (int)ResultType.Success : (int)ResultType.Fail;
            CreateLog(null, ReservationSchedulingShift, ActionsType.Create, Core.I18n.T("预约班次"), "", (byte)toResultJson.status);
            if (toResultJson.status == (int)ResultType.Success)
            {
                // The cache is cleared only after a successful commit; otherwise GetAll would keep
                // serving the list without the new shift.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 修改
        /// </summary>
        public ToResultJson Update(ReservationSchedulingShiftInputDto inputDto)
        {
            // Same uniqueness rules as Create, but the shift's own Id is excluded so saving it
            // with its unchanged name or slots does not collide with itself.
            var Existing = GetAll().Find(m => m.ShiftName == inputDto.ShiftName && m.Id != inputDto.Id && m.ShopID == _WorkContext.ShopID && m.IsDelete == 0);
            if (Existing != null)
            {
                return new ToResultJson(0, "240101");
            }
            var ExistingTime = GetAll().Where(m => m.TimeSlot == inputDto.TimeSlot && m.Id != inputDto.Id && m.ShopID == _WorkContext.ShopID && m.IsDelete == 0).ToList();
            if (ExistingTime != null && ExistingTime.Count > 0)
            {
                return new ToResultJson(0, "240102");
            }
            ToResultJson toResultJson = new ToResultJson();
            // Looked up only after the duplicate checks pass, so an unknown Id with a clashing
            // name returns the duplicate code, not the not-found code.
            ReservationSchedulingShift model = GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(0, "240001");
            }
            // Copy taken before InjectFrom overwrites the model, giving CreateLog the old and new
            // values to compare.
            ReservationSchedulingShift OldReservationSchedulingShift = model.DeepCopyByReflect();//旧预约班次对象
            model.InjectFrom(inputDto);
            model.Modify(_WorkContext.User);
            _ReservationSchedulingShiftRepository.Update(model);
            //联系班组-改班次名称
            ReservationSchedulingGroupService reservationSchedulingGroupService = new ReservationSchedulingGroupService(_WorkContext);
            // A group stores a shift Id per weekday; any group naming this shift on at least one
            // day is collected for the name sync.
            var ReservationSchedulingGroupList = reservationSchedulingGroupService.GetAll().Where(m => m.MondayTSID == model.Id || m.TuesdayTSID == model.Id || m.WednesdayTSID == model.Id || m.ThursdayTSID == model.Id || m.FridayTSID == model.Id
                || m.SaturdayTSID == model.Id || m.SundayTSID == model.Id).ToList();
            if (ReservationSchedulingGroupList != null && ReservationSchedulingGroupList.Count > 0)
            {
                foreach (var item in ReservationSchedulingGroupList)
                {
                    // Each weekday of the group that uses this shift is renamed independently, so
                    // a group that uses it on several days gets the new name on all of them.
                    bool flag = false;
                    // The name test skips days already carrying the new name, so an unchanged
                    // ShiftName leaves every group untouched.
                    if (item.MondayTSID == model.Id && !item.MondayTSName.Equals(model.ShiftName))
                    {
                        flag = true;
                        item.MondayTSName = model.ShiftName;
                    }
                    if (item.TuesdayTSID == model.Id && !item.TuesdayTSName.Equals(model.ShiftName))
                    {
                        flag = true;
                        item.TuesdayTSName = model.ShiftName;
                    }
                    if (item.WednesdayTSID == model.Id && !item.WednesdayTSName.Equals(model.ShiftName))
                    {
                        flag = true;
                        item.WednesdayTSName = model.ShiftName;
                    }
                    if (item.ThursdayTSID == model.Id && !item.ThursdayTSName.Equals(model.ShiftName))
                    {
                        flag = true;
                        item.ThursdayTSName = model.ShiftName;
                    }
                    if (item.FridayTSID == model.Id && !item.FridayTSName.Equals(model.ShiftName))
                    {
                        flag = true;
                        item.FridayTSName = model.ShiftName;
                    }
                    if (item.SaturdayTSID == model.Id && !item.SaturdayTSName.Equals(model.ShiftName))
                    {
                        flag = true;
                        item.SaturdayTSName = model.ShiftName;
                    }
                    if (item.SundayTSID == model.Id && !item.SundayTSName.Equals(model.ShiftName))
                    {
                        flag = true;
                        item.SundayTSName = model.ShiftName;
                    }
                    // Only groups where at least one day changed are passed to the repository,
                    // keeping unrelated rows out of the commit.
                    if (flag)
                    {
                        _ReservationSchedulingGroupRepository.Update(item);
                    }
                }
            }
            // One commit saves the shift and all touched groups; if it fails, neither set of
            // changes is persisted.
            toResultJson.status = _UnitOfWork.Commit() ? (int)ResultType.Success : (int)ResultType.Fail;
            CreateLog(OldReservationSchedulingShift, model, ActionsType.Update, Core.I18n.T("预约班次"), "", (byte)toResultJson.status);
            if (toResultJson.status == (int)ResultType.Success)
            {
                // Only the shift cache key is cleared here.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 删除
        /// </summary>
        public ToResultJson Delete(string id)
        {
            ToResultJson toResultJson = new ToResultJson();
            // GetByID only finds non-deleted shifts of the current shop, so deleting an
            // already-deleted Id returns the not-found code.
            ReservationSchedulingShift model = GetByID(id);
            if (model == null)
            {
                return new ToResultJson(0, "240001");
            }
            //已被班组使用的班次不能删除
            ReservationSchedulingGroupService reservationSchedulingGroupService = new ReservationSchedulingGroupService(_WorkContext);
            // Any group referencing the shift on any weekday blocks the delete, keeping group rows
            // from pointing at a removed shift.
            var ReservationSchedulingGroupList = reservationSchedulingGroupService.GetAll().Where(m => m.MondayTSID == model.Id || m.TuesdayTSID == model.Id || m.WednesdayTSID == model.Id || m.ThursdayTSID == model.Id || m.FridayTSID == model.Id
                || m.SaturdayTSID == model.Id || m.SundayTSID == model.Id).ToList();
            if (ReservationSchedulingGroupList != null && ReservationSchedulingGroupList.Count > 0)
            {
                return new ToResultJson(0, "240202");
            }

            // Soft delete: Remove marks the entity and the row is saved with Update rather than
            // removed from the table.
            model.Remove(_WorkContext.User);
            _ReservationSchedulingShiftRepository.Update(model);
            toResultJson.status = _UnitOfWork.Commit() ? (int)ResultType.Success : (int)ResultType.Fail;
            CreateLog(null, model, ActionsType.Delete, Core.I18n.T("预约班次"), "", (byte)toResultJson.status);
            if (toResultJson.status == (int)ResultType.Success)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        /// <summary>
        /// 分页查询班次列表
        /// </summary>
        public List<ReservationSchedulingShiftOutputDto> GetPageList(int page, int rows, out int total)
        {
            // GetAll has already removed soft-deleted shifts, so the page and total hold only live
            // shifts of this shop.
            var query = GetAll().Where(p => p.ShopID == _WorkContext.ShopID);
            // The total counts every matching shift before paging, for the pager.
            total = query.Count();
            // Pages start at 1: page 2 with rows 10 skips 10 items and takes the next 10; page 0
            // would give a negative skip.
            var ReservationSchedulingShiftList = query.Skip((page - 1) * rows).Take(rows).ToList();
            List<ReservationSchedulingShiftOutputDto> resultlist = new List<ReservationSchedulingShiftOutputDto>();

            foreach (var item in ReservationSchedulingShiftList)
            {
                ReservationSchedulingShiftOutputDto reservationSchedulingShiftOutputDto = new ReservationSchedulingShiftOutputDto();
                reservationSchedulingShiftOutputDto.Id = item.Id;
                reservationSchedulingShiftOutputDto.ShopID = item.ShopID;
                reservationSchedulingShiftOutputDto.ShiftName = item.ShiftName;
                string timeslot = "";
                if (!string.IsNullOrWhiteSpace(item.TimeSlot))
                {
                    // TimeSlot holds comma-separated half-hour indexes, often with a trailing
                    // comma, which is trimmed so no empty last entry remains.
                    var timeArry = item.TimeSlot.TrimEnd(',').Split(',');
                    foreach (var str in timeArry)
                    {
                        if (!string.IsNullOrWhiteSpace(str))
                        {
                            // recdate 0 turns off the lead-time filter in GetAllTime, so every
                            // index is listed and the null setting is never read; "16,17," becomes
                            // "08:00-08:30 08:30-09:00".
                            timeslot += GetAllTime(str, 0, null) + " ";
                        }
                    }
                }
                reservationSchedulingShiftOutputDto.TimeSlot = timeslot.TrimEnd(' ');
                reservationSchedulingShiftOutputDto.IsDelete = item.IsDelete;
                resultlist.Add(reservationSchedulingShiftOutputDto);
            }
            return resultlist;
        }
        /// <summary>
        /// 根据班次时间 查询符合条件的列表
        /// </summary>
        public List<string> GetByTimeSoftSql(string weekday, string itemId, long recdate, string shopId)
        {

            List<string> resultlist = new List<string>();
            // Joins each shift to the groups that use it on the given weekday (column chosen by
            // GetWeek), then to staff assigned to those groups, keeping staff who are active,
            // non-deleted technicians in the shop whose Projects text contains itemId.
            string sql = $"SELECT s.* FROM tbl_reservation_scheduling_shift s " +
                        $"LEFT JOIN tbl_reservation_scheduling_group g ON g.{GetWeek(weekday)}=s.Id " +
                        $"LEFT JOIN tbl_reservation_staff_scheduling d ON d.GroupID=g.Id " +
                        $"WHERE d.StaffID IN(SELECT StaffID FROM tbl_reservation_technician " +
                        $"WHERE Projects LIKE '%{EscapeSqlValue(itemId)}%'  AND TechnicianState=1 AND IsDelete=0 AND ShopID='{EscapeSqlValue(shopId)}') AND s.ShopID='{EscapeSqlValue(shopId)}' AND s.CompID={_WorkContext.CompID}";

            // Runs on the read connection, outside the unit of work, so uncommitted changes from
            // this request are not visible.
            var ReservationSchedulingShiftList = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<ReservationSchedulingShift>(sql);

            string timeall = "";
            if (ReservationSchedulingShiftList != null && ReservationSchedulingShiftList.Count > 0)
            {
                foreach (var item in ReservationSchedulingShiftList)
                {
                    // Every returned shift's slot list is joined into one string; the same shift
                    // can appear once per matching staff member.
                    timeall = timeall + item.TimeSlot + ",";
                }
            }
            var settingsService = new ReservationSettingsService(_WorkContext);
            // Distinct removes indexes repeated across shifts or staff; order is first appearance,
            // not time order, and empty pieces from trailing commas are skipped below.
            var timearry = timeall.TrimEnd(',').Split(',').Distinct().ToArray();
            var setting = settingsService.Get(); 
            foreach (var str in timearry)
            {
                if (!string.IsNullOrWhiteSpace(str)) {
                    // With a real recdate, GetAllTime returns an empty string for slots inside the
                    // shop's minimum advance time, so those slots are left out of the result.
                    var slotText = GetAllTime(str, recdate, setting);
                    if (!string.IsNullOrWhiteSpace(slotText))
                    {
                        resultlist.Add(slotText);
                    }
                }
            }
            return resultlist;
        }
        /// <summary>
        /// 根据班组班次获取时间列表
        /// </summary>
        public List<ReservationSchedulingShiftHaveTimeDto> GetBySql(string weekday, string staffId,string tecId, string itemId, long recdate, string shopId, int type)
        {
            List<ReservationSchedulingShiftHaveTimeDto> resultlist = new List<ReservationSchedulingShiftHaveTimeDto>();
            ReservationItem itemModel;
            //先判断技师是否已绑定排班
            if (new ReservationTechnicianService(_WorkContext).HaveGroup(staffId))
            {
                // Same shift-group-staff join as GetByTimeSoftSql, but limited to one staff
                // member's groups for the weekday.
                string sql = $"SELECT s.* FROM tbl_reservation_scheduling_shift s " +
                          $"LEFT JOIN tbl_reservation_scheduling_group g ON g.{GetWeek(weekday)}=s.Id " +
                          $"LEFT JOIN tbl_reservation_staff_scheduling d ON d.GroupID=g.Id " +
                          $"WHERE d.StaffID='{EscapeSqlValue(staffId)}' AND s.ShopID='{EscapeSqlValue(shopId)}' AND s.CompID={_WorkContext.CompID}";
                var ReservationSchedulingShiftList = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<ReservationSchedulingShift>(sql);
                var itemService = new ReservationItemService(_WorkContext);
                var orderService = new ReservationOrderService(_WorkContext);
                var settingsService = new ReservationSettingsService(_WorkContext);
                itemModel = itemService.GetByID(itemId);
                // Only pending orders count against capacity (to be used, to be confirmed, to be
                // assigned) for this project, technician and date; other statuses free the slot.
                var OrderList = orderService.GetAll().Where(m => m.ProjectID == itemModel.Id && m.TecID == tecId && m.ResDate == recdate && (m.Status == (int)ReservationState.ToBeUsed || m.Status == (int)ReservationState.ToBeConfirmed
                    || m.Status == (int)ReservationState.ToBeAssigned)).ToList();
                //获查时间间隔  商家设置
                var setting = settingsService.Get();
                // type 0 returns one DTO per shift with only its own slots; any other type returns
                // a single DTO covering the whole day.
                if (type == 0)
                {
                    foreach (var item in ReservationSchedulingShiftList)
                    {
                        ReservationSchedulingShiftHaveTimeDto reservationSchedulingShiftHaveTimeDto = new ReservationSchedulingShiftHaveTimeDto();
                        reservationSchedulingShiftHaveTimeDto.Id = item.Id;
                        reservationSchedulingShiftHaveTimeDto.ShopID = item.ShopID;
                        reservationSchedulingShiftHaveTimeDto.ShiftName = item.ShiftName;
                        reservationSchedulingShiftHaveTimeDto.IsDelete = item.IsDelete;
                        reservationSchedulingShiftHaveTimeDto.aviList = new List<TimeSlotAndAvailable>();
                        if (!string.IsNullOrWhiteSpace(item.TimeSlot))
                        {
                            var timeArry = item.TimeSlot.Split(',');
                            foreach (var str in timeArry)
                            {
                                if (!string.IsNullOrWhiteSpace(str))
                                {
                                    TimeSlotAndAvailable timeSlotAndAvailable = new TimeSlotAndAvailable();
                                    // Each slot starts with capacity 1, so one pending order fills
                                    // it.
                                    timeSlotAndAvailable.Available = 1; 
                                    // Slots already past, or within the advance-hour window, come
                                    // back empty and are dropped from aviList entirely rather than
                                    // shown as unavailable.
                                    string slotText = GetAllTime(str, recdate, setting);
                                    if (!string.IsNullOrWhiteSpace(slotText))
                                    {
                                        timeSlotAndAvailable.TimeSlot = slotText;
                                        reservationSchedulingShiftHaveTimeDto.aviList.Add(timeSlotAndAvailable);
                                    }
                                }
                            }
                        }
                        //查询服务商Id和技师 c存在的订单
                        if (OrderList != null && OrderList.Count > 0)
                        {  
                            foreach (var l in reservationSchedulingShiftHaveTimeDto.aviList)
                            {
                                // Orders are matched on the formatted range text, so an order's
                                // TimeSlot must be stored as the same "HH:mm-HH:mm" string
                                // GetAllTime produces.
                                var slotOrders = OrderList.Where(m => m.TimeSlot == l.TimeSlot).ToList();
                                if (slotOrders != null && slotOrders.Count > 0)
                                {
                                    // Several orders in one slot would drive the count negative,
                                    // so it is clamped to 0; with capacity 1, any order makes the
                                    // slot unavailable.
                                    l.Available -= slotOrders.Count;
                                    if (l.Available < 0)
                                    {
                                        l.Available = 0;
                                    }
                                }
                            }
                        }
                        resultlist.Add(reservationSchedulingShiftHaveTimeDto);
                    }
                }
                else {
                    ReservationSchedulingShiftHaveTimeDto reservationSchedulingShiftHaveTimeDto = new ReservationSchedulingShiftHaveTimeDto();
                    reservationSchedulingShiftHaveTimeDto.aviList = new List<TimeSlotAndAvailable>();
                    // The 48 indexes cover a full day in 30-minute steps, index 0 at 00:00 and 47
                    // at 23:30.
                    var TimeList = "0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,29,30,31,32,33,34,35,36,37,38,39,40,41,42,43,44,45,46,47";
                    var TimeArrylist= TimeList.Split(',');
                    foreach (var str in TimeArrylist)
                    {
                        if (!string.IsNullOrWhiteSpace(str))
                        {
                            TimeSlotAndAvailable timeSlotAndAvailable = new TimeSlotAndAvailable();
                            timeSlotAndAvailable.Available = 0;
                            // Only the first returned shift's slot list marks slots as available;
                            // indexes from other rows are not considered.
                            if (ReservationSchedulingShiftList != null && ReservationSchedulingShiftList.Count > 0 && !string.IsNullOrWhiteSpace(ReservationSchedulingShiftList[0].TimeSlot))
                            {
                                var timeArry = ReservationSchedulingShiftList[0].TimeSlot.Split(',');
                                foreach (var s in timeArry)
                                {
                                    if (s== str)
                                    {
                                        timeSlotAndAvailable.Available = 1;
                                    }
                                }
                            }
                            // recdate 0 skips the lead-time check, so all 48 slots appear and
                            // those outside the shift stay at 0 instead of being removed.
                            string slotText = GetAllTime(str, 0, setting);
                            if (!string.IsNullOrWhiteSpace(slotText))
                            {
                                timeSlotAndAvailable.TimeSlot = slotText;
                                reservationSchedulingShiftHaveTimeDto.aviList.Add(timeSlotAndAvailable);
                            }
                        } 
                    }
                    //查询服务商Id和技师 c存在的订单
                    if (OrderList != null && OrderList.Count > 0)
                    {
                        foreach (var l in reservationSchedulingShiftHaveTimeDto.aviList)
                        {
                            // Same order subtraction as the type 0 branch, applied to the
                            // whole-day list.
                            var slotOrders = OrderList.Where(m => m.TimeSlot == l.TimeSlot).ToList();
                            if (slotOrders != null && slotOrders.Count > 0)
                            {
                                l.Available -= slotOrders.Count;
                                if (l.Available < 0)
                                {
                                    l.Available = 0;
                                }
                            }
                        }
                    }
                    resultlist.Add(reservationSchedulingShiftHaveTimeDto);
                }  
            }
            return resultlist;
        }
        /// <summary>
        /// 根据日期 获取对应的班次
        /// </summary>
        public string GetWeek(string weekday)
        {
            string week = "";
            // Maps a Chinese weekday character to the group column holding that day's shift Id;
            // any other input returns an empty string, which is put straight into the join
            // condition by the SQL callers.
            switch (weekday)
            {
                case "一":
                    week = "MondayTSID";
                    break;
                case "二":
                    week = "TuesdayTSID";
                    break;
                case "三":
                    week = "WednesdayTSID";
                    break;
                case "四":
                    week = "ThursdayTSID";
                    break;
                case "五":
                    week = "FridayTSID";
                    break;
                case "六":
                    week = "SaturdayTSID";
                    break;
                case "日":
                    week = "SundayTSID";
                    break;
            }
            return week;
        }
        /// <summary>
        /// 设置预约时间
        /// </summary>
        public string GetAllTime(string x, long recdate, ReservationSettings setting)
        {
            string timelist = "";
            // Each index is a 30-minute step from midnight: "17" gives 510 minutes, i.e. 08:30.
            // Convert.ToInt32 throws for non-numeric text.
            int i = Convert.ToInt32(x) * 30;
            TimeSpan timeStart, timestart;
            timeStart = new TimeSpan(0, i, 0);//起始时间

                // Filtering only happens for a real date; callers passing 0 get the plain
                // formatted range and may pass a null setting.
                if (recdate > 0)
                {
                    // The current date is turned into the same long form as recdate so the two can
                    // be compared directly.
                    long nowlong = DateTime.Now.ToShortValue();
                    bool flag = false;
                    DateTime dt = DateTime.Now;
                    // The advance hours are added only when recdate is today or later; for an
                    // earlier date the flag stays false and every slot is returned.
                    if (nowlong <= recdate && setting.WithLeastAdvanceHour >= 0)
                    {
                        dt = dt.AddHours(setting.WithLeastAdvanceHour);
                        flag = true;
                    }
                    // Seconds are dropped, so the cut-off is compared at minute precision.
                    TimeSpan timeNow = new TimeSpan(dt.Hour, dt.Minute, 0);//当前时间加上间隔时间
                    if (flag)
                    {
                        // A slot survives if recdate is after the cut-off day, or on that day with
                        // a start at or after the cut-off time. Example: now 07:10 with 2 advance
                        // hours gives 09:10, so 09:00 is dropped and 09:30 kept; if the added
                        // hours pass midnight, every slot of today is dropped.
                        if (!(recdate > dt.ToShortValue() || (recdate == dt.ToShortValue() && timeStart >= timeNow)))
                        {
                            return "";
                        }
                    }
                }
                // Hours and minutes are padded by hand to two digits, giving "08:30" rather than
                // "8:30".
                if (timeStart.Hours < 10)
                {
                    timelist = "0" + timeStart.Hours.ToString() + ":";
                }
                else
                {
                    timelist = timeStart.Hours.ToString() + ":";
                }
                if (timeStart.Minutes < 10)
                {
                    timelist = timelist + "0" + timeStart.Minutes.ToString();
                }
                else
                {
                    timelist += timeStart.Minutes.ToString();
                }
                timelist += "-";
                // The end is start plus 30 minutes. For index 47 this is 1440 minutes, a TimeSpan
                // of one day whose Hours and Minutes are 0, so the range reads "23:30-00:00".
                timestart = new TimeSpan(0, i + 30, 0);
                if (timestart.Hours < 10)
                {
                    timelist = timelist + "0" + timestart.Hours.ToString() + ":";
                }
                else
                {
                    timelist = timelist + timestart.Hours.ToString() + ":";
                }
                if (timestart.Minutes < 10)
                {
                    timelist = timelist + "0" + timestart.Minutes.ToString();
                }
                else
                {
                    timelist += timestart.Minutes.ToString();
                }
            return timelist;
        }
        /// <summary>
        /// 根据Id获取
        /// </summary>
        public ReservationSchedulingShift GetByID(string id)
        {
            // Searches the non-deleted cached list, so soft-deleted shifts and other shops' shifts
            // return null.
            return GetAll().FirstOrDefault(p => p.Id == id && p.ShopID == _WorkContext.ShopID);
        }

        /// <summary>
        /// 获取全部
        /// </summary>
        public List<ReservationSchedulingShift> GetAll(bool includeDelete = false)
        {
            // With includeDelete the cached list itself is returned, including soft-deleted rows;
            // otherwise a new filtered list is built.
            if (includeDelete)
                return GetCacheList();
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }

        /// <summary>
        /// 移除缓存列表
        /// </summary>
        public void RemoveCacheList()
        {
            // The key depends only on the lowercased company code, so one cache entry holds every
            // shop's shifts for the company; every successful write must clear it.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:ReservationSchedulingShift:All");
        }

        private List<ReservationSchedulingShift> GetCacheList()
        {
            // GetList is given as the loader for this key.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:ReservationSchedulingShift:All", () => { return GetList(); });
        }

        private List<ReservationSchedulingShift> GetList()
        {
            // Loads all company shifts, deleted ones included, so GetAll can offer them when
            // includeDelete is true.
            return _ReservationSchedulingShiftRepository.Get(p => p.CompID == _WorkContext.CompID);
        }

        private static string EscapeSqlValue(string value)
        {
            // Escapes text for use inside a quoted MySQL string literal; a null input returns
            // null, which string interpolation writes as empty text.
            return value == null ? null : global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }
    }
}
