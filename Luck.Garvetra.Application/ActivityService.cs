/*
 * Manages discount activities for the current company: creating, editing, enabling and
 * soft-deleting them, and listing those that apply to a shop, member, oil and date. Writes check
 * the level, shop and oil restrictions, rewrite their id lists against live data, save through one
 * shared unit of work, and log the entity before and after the change. After a successful commit
 * they drop the company's cached activity list. Every activity read goes through GetAll, which
 * serves the list GetList loads and hides deleted rows unless asked. The listing methods narrow
 * that list in memory and map the rows to output DTOs, parsing the coupon and combo JSON columns.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The activity list this service reads lives in the shared cache under a key built from the
    /// company code, so every result depends on _WorkContext's CompID, CompCode and ShopID.
    /// </summary>
    public class ActivityService : ServiceBase
    {
        private readonly IActivityRepository _ActivityRepository;
        private readonly IShopInfoRepository _ShopInfoRepository;
        private readonly IMemberLevelRepository _MemberLevelRepository;

        /// <summary>
        /// Holds the microsite recharge links that point at an activity; UpdateEnable and Delete
        /// queue their removal alongside the activity update.
        /// </summary>
        private readonly IMpHomeSettingRechargeRepository _IMpHomeSettingRechargeRepository;
        /// <summary>
        /// Built for the MySql database type on the work context's read connection string.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// Builds every repository on _UnitOfWork's write and read contexts, so changes queued on
        /// any of them are saved or lost together by the single Commit each write method calls.
        /// </summary>
        public ActivityService(Luck.Server.Application.ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _ActivityRepository = new ActivityRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ShopInfoRepository = new ShopInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberLevelRepository = new MemberLevelRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IMpHomeSettingRechargeRepository = new MpHomeSettingRechargeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);            

            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// Validates the restriction lists, rewrites them against existing data, assigns a new id
        /// and saves the activity. A committed save returns status 1 with code 000000; anything
        /// else returns status 0 with an error code.
        /// </summary>
        public ToResultJson Create(ActivityInputDto inputDto)
        {
            ToResultJson toResultJson = new ToResultJson();

            // These empty checks run on the raw DTO before defaulting, so they only catch an
            // explicit way of 2. The defaults below then turn an unset way of 0 into 1, the value
            // the list filters treat as unrestricted.
            if (inputDto.LimitLevelWay == 2 && string.IsNullOrWhiteSpace(inputDto.LimitLevel))
            {
                //选择部分会员等级时，会员等级参数不能为空"
                return new ToResultJson(0, "140101");
            }

            if (inputDto.LimitShopWay == 2 && string.IsNullOrWhiteSpace(inputDto.LimitShop))
            {
                //选择部分门店时，门店不能为空
                return new ToResultJson(0, "140102");
            }
            if (inputDto.LimitLevelWay == 0)
            {
                inputDto.LimitLevelWay = 1;
            }
            if (inputDto.LimitShopWay == 0)
            {
                inputDto.LimitShopWay = 1;
            }
            // Update applies the same default to LimitOilWay.
            if (inputDto.LimitOilWay == 0)
            {
                inputDto.LimitOilWay = 1;
            }
            Activity activity = new Activity();
            // InjectFrom copies the DTO's properties onto the new entity by matching name and
            // type, so entity fields the DTO lacks keep their defaults.
            activity.InjectFrom(inputDto);

            if (activity.LimitLevelWay == 2)
            {
                //选择部分会员
                string[] levelStr = activity.LimitLevel.Split(new char[] { ',' });
                // Only ids that exist as undeleted levels of this company survive. If at least one
                // matches, LimitLevel is rewritten to those ids joined by commas, so "L3,Lx" with
                // Lx unknown becomes "L3". The request is rejected only when none match.
                if (_MemberLevelRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && levelStr.Contains(p.Id)))
                {
                    //存在的值重新排序处理
                    activity.LimitLevel = _MemberLevelRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && levelStr.Contains(p.Id)).Select(p => p.Id).ToList().Join(",");
                }
                else
                {
                    //所选会员等级不存在
                    return new ToResultJson(0, "140101"); //无效的会员等级信息
                }

            }

            if (activity.LimitShopWay == 2)
            {
                //选择部分门店
                if (string.IsNullOrWhiteSpace(activity.LimitShop))
                {
                    //门店不能为空
                    return new ToResultJson(0, "140102");
                }
                // Same rule as for levels: unknown shop ids are dropped and the rest rejoined, and
                // the request fails only when none of the ids exist.
                string[] shopStr = activity.LimitShop.Split(new char[] { ',' });
                if (_ShopInfoRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && shopStr.Contains(p.Id)))
                {
                    //存在的值重新排序处理
                    activity.LimitShop = _ShopInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && shopStr.Contains(p.Id)).Select(p => p.Id).ToList().Join(",");
                }
                else
                {
                    //所选门店不存在
                    return new ToResultJson(0, "140102"); //无效的门店信息
                }
            }

            // Oil limits are checked only for ActType 5; for other types LimitOil is saved as
            // sent.
            if (activity.ActType == 5 && activity.LimitOilWay == 2)
            {
                //选择部分油品
                if (string.IsNullOrWhiteSpace(activity.LimitOil))
                {
                    //油品不能为空
                    return new ToResultJson(0, "140105");
                }
                string[] oilStr = activity.LimitOil.Split(new char[] { ',' });
                // Oil ids are checked against the list GetOilGoodAll returns, not against a
                // repository of this unit of work.
                var oilData = new OilsService().GetOilGoodAll(false);
                if (oilData.Where(p => oilStr.Contains(p.Id)).Any())
                {
                    //存在的值重新排序处理
                    activity.LimitOil =
                        oilData.Where(p => oilStr.Contains(p.Id)).Select(p => p.Id).ToList().Join(",");
                    // The list is wrapped in commas, e.g. "12,3" becomes ",12,3,", so
                    // BindActivityListSelect can test one oil with Contains(",3,") without ",1,"
                    // matching inside ",12,".
                    activity.LimitOil = "," + activity.LimitOil + ",";
                }
                else
                {
                    //所选油品不存在
                    return new ToResultJson(0, "140105"); //无效的油品信息
                }
            }

            // The id comes from IdWorker.Current, so any Id copied from the DTO by InjectFrom is
            // overwritten here.
            activity.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
            activity.Create(this._WorkContext.User);
            _ActivityRepository.Create(activity);

            // The log entry is written whether or not the commit succeeded, with the status byte
            // recording the outcome. The cache is cleared only on success.
            toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, activity, ActionsType.Add, I18n.T("优惠活动"), string.Format("新增优惠活动【{0}】", activity.ActName), (byte)toResultJson.status);
            if (toResultJson.status == 1)
            {
                //更新缓存  
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// Applies the same checks and rewriting as Create to the stored entity found by id.
        /// GetByID reads through GetAll without deleted rows, so updating a deleted activity
        /// returns 140001.
        /// </summary>
        public ToResultJson Update(ActivityInputDto inputDto)
        {
            ToResultJson toResultJson = new ToResultJson();

            if (inputDto.LimitLevelWay == 2 && string.IsNullOrWhiteSpace(inputDto.LimitLevel))
            {
                //选择部分会员等级时，会员等级参数不能为空"
                return new ToResultJson(0, "140101");
            }
            if (inputDto.LimitShopWay == 2 && string.IsNullOrWhiteSpace(inputDto.LimitShop))
            {
                //选择部分门店时，门店不能为空
                return new ToResultJson(0, "140102");
            }
            if (inputDto.LimitLevelWay == 0)
            {
                inputDto.LimitLevelWay = 1;
            }
            if (inputDto.LimitShopWay == 0)
            {
                inputDto.LimitShopWay = 1;
            }
            if (inputDto.LimitOilWay == 0)
            {
                inputDto.LimitOilWay = 1;
            }
            var model = GetByID(inputDto.Id);
            if (model == null) return new ToResultJson(0, "140001");

            // The entity comes from the cached list and InjectFrom below changes it in place, so a
            // deep copy is taken first to give CreateLog the values from before the edit.
            var oldModel = model.DeepCopyByReflect();
            // Every DTO property with a matching entity property overwrites it, including the
            // restriction lists that the checks below then rewrite again.
            model.InjectFrom(inputDto);
            if (model.LimitLevelWay == 2)
            {
                //选择部分会员
                string[] levelStr = model.LimitLevel.Split(new char[] { ',' });
                if (_MemberLevelRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && levelStr.Contains(p.Id)))
                {
                    //存在的值重新排序处理
                    model.LimitLevel = _MemberLevelRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && levelStr.Contains(p.Id)).Select(p => p.Id).ToList().Join(",");
                }
                else
                {
                    //所选会员等级不存在
                    return new ToResultJson(0, "140101"); //无效的会员等级信息
                }
            }

            if (model.LimitShopWay == 2)
            {
                //选择部分门店
                if (string.IsNullOrWhiteSpace(model.LimitShop))
                {
                    //门店不能为空
                    return new ToResultJson(0, "140102");
                }
                string[] shopStr = model.LimitShop.Split(new char[] { ',' });
                if (_ShopInfoRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && shopStr.Contains(p.Id)))
                {
                    //存在的值重新排序处理
                    model.LimitShop = _ShopInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && shopStr.Contains(p.Id)).Select(p => p.Id).ToList().Join(",");
                }
                else
                {
                    //所选门店不存在
                    return new ToResultJson(0, "140102"); //无效的门店信息
                }
            }
            if (model.ActType == 5 && model.LimitOilWay == 2)
            {
                //选择部分油品
                if (string.IsNullOrWhiteSpace(model.LimitOil))
                {
                    //油品不能为空
                    return new ToResultJson(0, "140105");
                }
                string[] oilStr = model.LimitOil.Split(new char[] { ',' });
                var oilData = new OilsService().GetOilGoodAll(false);
                if (oilData.Where(p => oilStr.Contains(p.Id)).Any())
                {
                    //存在的值重新排序处理
                    model.LimitOil =
                        oilData.Where(p => oilStr.Contains(p.Id)).Select(p => p.Id).ToList().Join(",");
                    // Wrapped in commas as in Create, which the ",id," match in
                    // BindActivityListSelect relies on.
                    model.LimitOil = "," + model.LimitOil + ",";
                }
                else
                {
                    //所选油品不存在
                    return new ToResultJson(0, "140105"); //无效的油品信息
                }
            }

            model.Modify(this._WorkContext.User);
            _ActivityRepository.Update(model);

            toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            // Passing both the old copy and the edited entity lets the log record what changed.
            CreateLog(oldModel, model, ActionsType.Modify, I18n.T("优惠活动"), string.Format("修改优惠活动【{0}】", model.ActName), (byte)toResultJson.status);
            if (toResultJson.status == 1)
            {
                //更新缓存  
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson UpdateEnable(ActivityEnableDto inputDto)
        {
            ToResultJson toResultJson = new ToResultJson();
            // Looked up through the cached, undeleted list, so a deleted activity cannot be
            // re-enabled and returns 140001.
            var model = GetByID(inputDto.Id);
            if (model == null) return new ToResultJson(0, "140001");
            var oldModel = model.DeepCopyByReflect();
            // The new IsEnable value arrives here, copied from the DTO by property name.
            model.InjectFrom(inputDto);
            model.Modify(this._WorkContext.User);
            _ActivityRepository.Update(model);
            //停用时删除当前活动下所有的微营销充值链接
            if (model.IsEnable == 0)
            {
                // The link deletion is only queued. It is saved by the same Commit as the
                // activity, so disabling and unlinking succeed or fail together.
                _IMpHomeSettingRechargeRepository.Delete(m => m.CompID == this._WorkContext.CompID && m.ActivityID == model.Id);
            }
            toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(oldModel, model, ActionsType.Modify, I18n.T("优惠活动管理"), "", (byte)toResultJson.status);
            if (toResultJson.status == 1)
            {
                //更新缓存  
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            ToResultJson toResultJson = new ToResultJson();

            var model = GetByID(id);
            if (model == null) return new ToResultJson(0, "140001");

            // The row is saved with Update rather than deleted from the repository. It stays in
            // GetList's results and is hidden only by GetAll's IsDelete filter.
            model.Remove(this._WorkContext.User);
            _ActivityRepository.Update(model);            
            //删除当前活动下所有的微营销充值链接
            if (model.IsDelete == 1)
            {
                // Links are queued for deletion only when Remove has left IsDelete at 1, and they
                // are saved by the same Commit.
                _IMpHomeSettingRechargeRepository.Delete(m => m.CompID == this._WorkContext.CompID && m.ActivityID == model.Id);
            }
            toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            // No copy is taken before the change, so the log receives null as the old value.
            CreateLog(null, model, ActionsType.Delete, I18n.T("优惠活动管理"), "", (byte)toResultJson.status);
            if (toResultJson.status == 1)
            {
                //更新缓存  
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// Filters the cached undeleted list in memory. A negative activityType skips the type
        /// filter, and a non-empty activityName keeps names containing it as a case-sensitive
        /// substring. total counts the filtered rows before paging. page is 1-based, so page 3 with
        /// rows 10 skips 20 and takes 10, newest CreateTime first.
        /// </summary>
        public List<Activity> GetByPaged(int page, int rows, int activityType, string activityName, out int total)
        {
            var entities = this.GetAll().AsEnumerable();
            if (activityType >= 0)
            {
                //过滤活动类型
                entities = entities.Where(p => p.ActType == activityType);
            }
            if (!string.IsNullOrEmpty(activityName))
            {
                entities = entities.Where(p => p.ActName.Contains(activityName));
            }
            total = entities.Count();

            return entities.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).ToList();
        }

        /// <summary>
        /// 获取微营销小程序可用的充值活动
        /// </summary>
        /// <returns></returns>
        public List<Activity> GetTopUpActivity()
        {
            //充值活动条件：
            //1. 充值类型
            //2. 未删除 
            //3. 启用状态
            //4. 全部门店或当前门店可用
            return this.GetAll().Where(p => 
            p.ActType == (int)ActTypeEnum.充值 && 
            p.IsDelete == 0 && p.IsEnable == 1 &&
            (p.LimitShopWay ==1 || (p.LimitShopWay == 2 && p.LimitShop.Contains(_WorkContext.ShopID)))
            ).OrderBy(p=>p.Id).ToList();
        }

        /// <summary>
        /// 获取微营销小程序可用的消费活动
        /// </summary>
        /// <returns></returns>
        public List<Activity> GetConsumeActivity()
        {
            //消费活动条件：
            //1. 消费活动
            //2. 未删除 
            //3. 启用状态
            //4. 全部门店或当前门店可用
            return this.GetAll().Where(p =>
            p.ActType == (int)ActTypeEnum.消费 &&
            p.IsDelete == 0 && p.IsEnable == 1 &&
            (p.LimitShopWay == 1 || (p.LimitShopWay == 2 && p.LimitShop.Contains(_WorkContext.ShopID)))
            ).OrderBy(p => p.Id).ToList();
        }

        /// <summary>
        /// Searches only the current company's undeleted activities through the cache. It returns
        /// null when the id is absent or deleted, which each caller in this class turns into
        /// 140001.
        /// </summary>
        public Activity GetByID(string id)
        {
            return this.GetAll().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// 优惠活动列表，默认不含已删除
        /// </summary>
        /// <returns></returns>
        public List<Activity> GetAll(bool includeDelete = false)
        {
            // includeDelete true returns what GetCacheList gives without filtering; false builds a
            // new filtered list on each call.
            List<Activity> activities;
            if (includeDelete) { activities = GetCacheList(); }
            else { activities = GetCacheList().Where(p => p.IsDelete == 0).ToList(); }
            return activities;
        }

        /// <summary>
        /// 清除当前租户的活动列表缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // The key is the lower-cased company code plus ":Activity:All", so "ABC" gives
            // "abc:Activity:All". It must stay identical to the key in GetCacheList, or writes
            // would stop clearing the list that reads use.
            string cacheKey = string.Format("{0}:Activity:All", _WorkContext.CompCode.ToLower());
            LuckCache.CacheInstance.Remove(cacheKey);
        }

        /// <summary>
        /// 获取当前租户的活动列表，为空时读取数据库并加入缓存
        /// </summary>
        /// <returns></returns>
        private List<Activity> GetCacheList()
        {
            // Built exactly as in RemoveCacheList, so each company has one cached list that every
            // successful write clears.
            string cacheKey = string.Format("{0}:Activity:All", _WorkContext.CompCode.ToLower());
            return LuckCache.CacheInstance.Get(cacheKey, () =>
            {
                return GetList(); ;
            });
        }

        private List<Activity> GetList()
        {
            // Loads all of the company's activities, deleted ones included, so the same cached
            // list can serve GetAll(true).
            return _ActivityRepository.Get(p => p.CompID == _WorkContext.CompID, null, false).ToList();
        }

        /// <summary>
        /// ChineseLunisolarCalendar numbers a leap year's months 1 to 13, and GetLeapMonth gives
        /// the number of the inserted month. Subtracting one from it and every later month maps the
        /// year back onto 1 to 12. With leap month 7, a repeat of the sixth, months 7 and 8 become
        /// 6 and 7, so the leap month shares the number of the month it repeats.
        /// </summary>
        private static int GetLunarMonth(System.Globalization.ChineseLunisolarCalendar calendar, DateTime date)
        {
            int month = calendar.GetMonth(date);
            int leapMonth = calendar.GetLeapMonth(calendar.GetYear(date));
            return (leapMonth > 0 && month >= leapMonth) ? month - 1 : month;
        }

        /// <summary>
        /// Lists undeleted activities of one type whose IsEnable equals the filter's, newest first.
        /// It sorts before counting and paging, then returns one page as DTOs with the JSON columns
        /// parsed.
        /// </summary>
        public List<ActivityOutputDto> GetAllActivityListPage(int page, int rows, out int total,ActivityFilterDto inputDto)
        {
            total = 0;
            var entities = GetAll().AsEnumerable().Where(p=>p.ActType == inputDto.ActType && p.IsDelete == 0 && p.IsEnable == inputDto.IsEnable);
            var list = entities.OrderByDescending(o => o.CreateTime).ToList(); //一开始就调整业务对象顺序
            total = list.Count();
            // Page is 1-based: page 2 with rows 15 returns items 16 to 30 of the sorted list.
            List<Activity> data = list.Skip((page - 1) * rows).Take(rows).ToList();
            if (data != null)
            {
                // GiveConpon is parsed from JSON as stored. An empty or null GiveCountCombo is
                // passed to the parser as an empty string.
                return data.Select(p => new ActivityOutputDto
                {
                    Id = p.Id,
                    ActName = p.ActName,
                    ActType = p.ActType,
                    LimitUsedAmount = p.LimitUsedAmount,
                    IsGiveMoney = p.IsGiveMoney,
                    GiveMoney = p.GiveMoney,
                    IsGivePoint = p.IsGivePoint,
                    GivePoint = p.GivePoint,
                    IsGiveConpon = p.IsGiveConpon,
                    GiveConpon = JsonConvert.DeserializeObject<List<ActivityGiveConponDto>>(p.GiveConpon),
                    IsReduceAmount = p.IsReduceAmount,
                    ReduceAmount = p.ReduceAmount,
                    ValidType = p.ValidType,
                    ValidStartTime = p.ValidStartTime,
                    ValidEndTime = p.ValidEndTime,
                    ValidDays = p.ValidDays,
                    ActIsDouble = p.ActIsDouble,
                    PointIsDouble = p.PointIsDouble,
                    SubIsDouble = p.SubIsDouble,
                    IsEnable = p.IsEnable,
                    AccountType = p.AccountType,
                    IsGiveCountCombo = p.IsGiveCountCombo,
                    GiveCountCombo = JsonConvert.DeserializeObject<List<ActivityGiveCountComboDto>>(string.IsNullOrEmpty(p.GiveCountCombo) ? "" : p.GiveCountCombo)
                }).ToList();
            }
            
            return null;
        }

        /// <summary>
        /// Lists enabled activities of one type usable at the current shop. When MemID names an
        /// existing member, it also filters by that member's level and birthday; without MemID only
        /// activities open to all levels remain. It pages without sorting, so rows come in
        /// cached-list order.
        /// </summary>
        public List<ActivityOutputDto> GetActivityListSelect(int page, int rows, out int total, ActivityFilterDto inputDto)
        {
            total = 0;
            // The shop test, like the level test below, uses IndexOf on a comma-joined id string,
            // which is a substring test rather than a whole-id comparison.
            var entities = GetAll().AsEnumerable().Where(p => p.ActType == inputDto.ActType &&
            p.IsEnable == 1 && 
            (p.LimitShopWay == 1 || p.LimitShop.IndexOf(_WorkContext.ShopID) > -1)
            );
            List<Activity> data = null;
            //会员信息获取
            if (!string.IsNullOrEmpty(inputDto.MemID))
            {
                // If MemID is set but no member is found, neither the level filter nor the
                // birthday filter below is applied.
                MemCard mem = new MemCardService(_WorkContext).GetByID(inputDto.MemID);
                if (mem != null && !string.IsNullOrEmpty(mem.Id))
                {
                    //会员等级校验
                    entities = entities.Where(p =>
                        p.LimitLevelWay == 1 ||
                        p.LimitLevel.IndexOf(mem.LevelID) > -1
                    );
                    //生日有效期活动需要校验当前会员生日
                    if (mem.BirthdayYear != 0)
                    {
                        if (mem.BirthdayYear > 0 && mem.BirthdayMonth > 0 && mem.BirthdayDay > 0)
                        {
                            // The stored month and day are placed in the current year. A day past
                            // the end of the month becomes its last day; a month out of range throws.
                            DateTime birthday = new DateTime(DateTime.Now.Year, mem.BirthdayMonth, Math.Min(mem.BirthdayDay, DateTime.DaysInMonth(DateTime.Now.Year, mem.BirthdayMonth)));
                            // For a solar birthday the test is simply whether today's date equals
                            // the birthday placed in the current year.
                            DateTime now = DateTime.Now;
                            // BirthdayType 0 means a lunar birthday. Today is converted to its
                            // lunar month and day, then compared with the stored month and day.
                            if (mem.BirthdayType == 0)
                            {
                                //农历处理
                                var chineseCalendar = new System.Globalization.ChineseLunisolarCalendar();
                                var day = chineseCalendar.GetDayOfMonth(DateTime.Now);
                                var month = GetLunarMonth(chineseCalendar, DateTime.Now);
                                // now becomes birthday on a lunar match and DateTime.MinValue
                                // otherwise, so the single date comparison below serves both
                                // calendars.
                                now = (month == mem.BirthdayMonth && day == mem.BirthdayDay) ? birthday : DateTime.MinValue;
                            }
                            if (birthday.Date != now.Date)
                            {
                                //不是生日，过滤生日有效期活动
                                entities = entities.Where(p => p.ValidType != (byte)ActValidTypeEnum.生日期质保);
                            }
                        }
                        else
                        {
                            //无生日信息，过滤生日有效期活动
                            entities = entities.Where(p => p.ValidType != (byte)ActValidTypeEnum.生日期质保);
                        }
                    }
                    else {
                        //无生日信息，过滤生日有效期活动
                        entities = entities.Where(p => p.ValidType != (byte)ActValidTypeEnum.生日期质保);
                    }
                }
            }
            else
            {
                //会员等级校验
                entities = entities.Where(p =>
                    p.LimitLevelWay == 1 
                );
            }
            // total counts the filtered rows before Skip and Take; page is 1-based.
            total = entities.Count();
            data = entities.Skip((page - 1) * rows).Take(rows).ToList();
            if (data != null)
            {
                return data.Select(p => new ActivityOutputDto
                {
                    Id = p.Id,
                    ActName = p.ActName,
                    ActType = p.ActType,
                    LimitUsedAmount = p.LimitUsedAmount,
                    IsGiveMoney = p.IsGiveMoney,
                    GiveMoney = p.GiveMoney,
                    IsGivePoint = p.IsGivePoint,
                    GivePoint = p.GivePoint,
                    IsGiveConpon = p.IsGiveConpon,
                    GiveConpon = JsonConvert.DeserializeObject<List<ActivityGiveConponDto>>(p.GiveConpon),
                    IsReduceAmount = p.IsReduceAmount,
                    ReduceAmount = p.ReduceAmount,
                    ValidType = p.ValidType,
                    ValidStartTime = p.ValidStartTime,
                    ValidEndTime = p.ValidEndTime,
                    ValidDays = p.ValidDays,
                    IsGiveCountCombo = p.IsGiveCountCombo,
                    GiveCountCombo = JsonConvert.DeserializeObject<List<ActivityGiveCountComboDto>>(string.IsNullOrEmpty(p.GiveCountCombo) ? "" : p.GiveCountCombo)
                }).ToList();
            }

            return null;
        }

        /// <summary>
        /// Returns the activities that apply right now. Rows are filtered by type, enabled flag and
        /// shop, then member level and birthday, then oil for type 5, then the validity period at
        /// the current time. Results are ordered by LimitUsedAmount, largest first. Returns null
        /// when a member is requested for a non-daughter card but not found.
        /// </summary>
        public List<ActivityOutputDto> BindActivityListSelect(ActivityFilterDto inputDto)
        {
            IEnumerable<Activity> entities = Enumerable.Empty<Activity>();
            // Type 5 starts from all enabled type-5 and consumption activities, which the oil
            // filter further down keeps.
            if(inputDto.ActType == 5)
            {
                entities = GetAll().AsEnumerable().Where(p => (p.ActType == inputDto.ActType || p.ActType == (int)ActTypeEnum.消费) &&            
                    p.IsEnable == 1 &&               
                    (p.LimitShopWay == 1 || p.LimitShop.IndexOf(_WorkContext.ShopID) > -1) 
                    );
            }
            else if(inputDto.ActType == (byte)ActTypeEnum.充值)
            {
                // AccountType -1 takes recharge activities of every account type; any other value
                // must equal the activity's AccountType.
                if (inputDto.AccountType == -1)
                {
                    entities = GetAll().AsEnumerable().Where(p => p.ActType == inputDto.ActType &&                  
                     p.IsEnable == 1 &&
                     (p.LimitShopWay == 1 || p.LimitShop.IndexOf(_WorkContext.ShopID) > -1)
                     );
                }
                else
                {
                    entities = GetAll().AsEnumerable().Where(p => p.ActType == inputDto.ActType && p.AccountType == inputDto.AccountType &&
                     p.IsEnable == 1 &&
                     (p.LimitShopWay == 1 || p.LimitShop.IndexOf(_WorkContext.ShopID) > -1)
                     );
                }
            }
            else
            {
                // The consumption branch at the oil filter below can only match when this first
                // query includes consumption rows. For type 5 it includes them.
                entities = GetAll().AsEnumerable().Where(p => p.ActType == inputDto.ActType &&
                  p.IsEnable == 1 &&
                  (p.LimitShopWay == 1 || p.LimitShop.IndexOf(_WorkContext.ShopID) > -1)
                );
            }

            // Set only for a found member on a non-daughter card whose birthday month and day
            // match today; it gates the birthday-valid activities in the loop below.
            bool IsBirthday = false;
            //会员信息获取
            if (!string.IsNullOrEmpty(inputDto.MemID) && inputDto.IsDaughterCard == 0)
            {
                MemCard mem = new MemCardService(_WorkContext).GetByID(inputDto.MemID);
                if (mem != null && !string.IsNullOrEmpty(mem.Id))
                {
                    //会员等级校验
                    entities = entities.Where(p =>
                        p.LimitLevelWay == 1 ||
                        p.LimitLevel.IndexOf(mem.LevelID) > -1
                    );
                    //生日有效期活动需要校验当前会员生日
                    if (mem.BirthdayYear > 0 && mem.BirthdayMonth > 0 && mem.BirthdayDay > 0)
                    {
                        int birthMonth = mem.BirthdayMonth;
                        int birthDay = mem.BirthdayDay;
                        int nowMonth = DateTime.Now.Month;
                        int nowDay = DateTime.Now.Day;
                        // For a lunar birthday the stored solar date is converted to a lunar month
                        // and day, then compared with today's lunar month and day.
                        if (mem.BirthdayType == 0)
                        {
                            //农历处理
                            DateTime solarDate = DateTime.Parse(string.Format("{0}-{1}-{2}", mem.BirthdayYear, mem.BirthdayMonth, mem.BirthdayDay));
                            var chinaDate = new System.Globalization.ChineseLunisolarCalendar();
                            birthDay = chinaDate.GetDayOfMonth(solarDate);
                            birthMonth = GetLunarMonth(chinaDate, solarDate);
                            nowDay = chinaDate.GetDayOfMonth(DateTime.Now);
                            nowMonth = GetLunarMonth(chinaDate, DateTime.Now);
                        }
                        // Only month and day are compared, so the match recurs every year in
                        // either calendar.
                        if (birthMonth == nowMonth)
                        {
                            if (birthDay == nowDay)
                            {
                                IsBirthday = true;
                            }
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                //会员等级校验
                entities = entities.Where(p =>
                    p.LimitLevelWay == 1
                );
            }
            // Type 5 requests keep consumption activities unchanged, type 5 activities without an
            // oil limit, and type 5 activities whose wrapped LimitOil contains the requested oil.
            // OilID "3" matches ",12,3," through ",3,".
            if (inputDto.ActType == 5)
            {
                //优惠限用油枪类型
                entities = entities.Where(p =>
                    p.ActType == (int)ActTypeEnum.消费 ||
                    (p.ActType == 5 && p.LimitOilWay == 1 && string.IsNullOrEmpty(p.LimitOil)) ||
                    (p.ActType == 5 && p.LimitOilWay == 2 && p.LimitOil != null && p.LimitOil.Contains("," + inputDto.OilID + ","))
                );
            }

            var data = new List<Activity>();
            // The date-range case compares ValidStartTime and ValidEndTime with this value, so
            // they must be stored in the form ToLongValue produces.
            var now = DateTime.Now.ToLongValue();
            // DayOfWeek counts Sunday as 0, so weekly ValidDays use 0 to 6.
            var weekDay = (int)DateTime.Now.DayOfWeek;
            // Day of month 1 to 31, compared with monthly ValidDays as text, so an entry "05"
            // would not match the 5th.
            var mDay = DateTime.Now.Day;
            foreach (var x in entities.ToList())
            {
                // ValidType values with no case here fall through the switch, so activities with
                // such a ValidType are never returned.
                switch (x.ValidType)
                {
                    case (int)ActValidTypeEnum.时间范围://指定日期范围
                        // Both bounds are inclusive.
                        if (x.ValidStartTime <= now && x.ValidEndTime >= now)
                        {
                            data.Add(x);
                        }
                        break;
                    case (int)ActValidTypeEnum.星期范围://每周
                        // ValidDays is a comma list; on a Monday, weekDay 1 matches "1,3,5".
                        if ((x.ValidDays.Split(new char[] { ',' })).ToList().Any(y => y == weekDay.ToString()))
                        {
                            data.Add(x);
                        }
                        break;
                    case (int)ActValidTypeEnum.日期范围://每月
                        if ((x.ValidDays.Split(new char[] { ',' })).ToList().Any(y => y == mDay.ToString()))
                        {
                            data.Add(x);
                        }
                        break;
                    case (int)ActValidTypeEnum.生日期质保://会员生日当天
                        if (IsBirthday)
                        {
                            data.Add(x);
                        }
                        break;
                }
            }
            if (entities != null)
            {
                return data.OrderByDescending(x=>x.LimitUsedAmount).Select(p => new ActivityOutputDto
                {
                    Id = p.Id,
                    ActName = p.ActName,
                    ActType = p.ActType,
                    LimitUsedAmount = p.LimitUsedAmount,
                    IsGiveMoney = p.IsGiveMoney,
                    GiveMoney = p.GiveMoney,
                    ActIsDouble = p.ActIsDouble,
                    SubIsDouble = p.SubIsDouble,
                    PointIsDouble=p.PointIsDouble,
                    IsGivePoint = p.IsGivePoint,
                    GivePoint = p.GivePoint,
                    IsGiveConpon = p.IsGiveConpon,
                    GiveConpon = JsonConvert.DeserializeObject<List<ActivityGiveConponDto>>(p.GiveConpon),
                    IsReduceAmount = p.IsReduceAmount,
                    ReduceAmount = p.ReduceAmount,
                    ValidType = p.ValidType,
                    ValidStartTime = p.ValidStartTime,
                    ValidEndTime = p.ValidEndTime,
                    ValidDays = p.ValidDays,
                    CreateTime=p.CreateTime,
                    AccountType =p.AccountType,
                    IsGiveCountCombo = p.IsGiveCountCombo,
                    GiveCountCombo = JsonConvert.DeserializeObject<List<ActivityGiveCountComboDto>>(string.IsNullOrEmpty(p.GiveCountCombo) ? "" : p.GiveCountCombo)
                }).ToList();
            }
            return null;
        }

        /// <summary>
        /// Picks which shop's details to return for a requested shop. It uses the shop itself if
        /// ShopMerchantCodeService lists merchant codes for it, or if PaySignKey, PayTerminalID and
        /// PayMerchantCode are all set; otherwise it uses the work context's MShopID. Only the
        /// chosen shop's id, name, address and mobile are returned.
        /// </summary>
        public Luck.Garvetra.DTO.ShopDetail GetShopDetails(string Id)
        {
            //当前门店信息
            var newShopDetail = new Luck.Garvetra.DTO.ShopDetail();
            string ShopID = "";
            var currentShopModel = new ShopInfoService(_WorkContext).GetByID(Id);
            var shopMerchantList = new ShopMerchantCodeService(_WorkContext).GetShopMerchantList(Id);
            if (shopMerchantList != null && shopMerchantList.Any())
            {
                ShopID = Id;
            }
            else
            {
                if (!string.IsNullOrEmpty(currentShopModel.PaySignKey) && !string.IsNullOrEmpty(currentShopModel.PayTerminalID) && !string.IsNullOrEmpty(currentShopModel.PayMerchantCode))
                {
                    ShopID = Id;
                }
                else
                {
                    ShopID = _WorkContext.MShopID;
                }

            }
            // Loaded again by the chosen id, which differs from Id when the MShopID fallback
            // applies.
            var shopEntitie = new ShopInfoService(_WorkContext).GetByID(ShopID);
            newShopDetail.Id = shopEntitie.Id;
            newShopDetail.ShopName = shopEntitie.ShopName;
            newShopDetail.Address = shopEntitie.Address;
            newShopDetail.LinkMobile = shopEntitie.LinkMobile;
            return newShopDetail;
        }

    }
}
