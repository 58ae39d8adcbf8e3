/*
 * Manages the reservation scheduling groups of the current company: create, edit, soft delete,
 * paged and selection lists, and lookup by id. Every read goes through GetAll, which reads a
 * company-wide list cached under the lower-cased company code and loaded by GetList on a cache
 * miss. Each write method follows the same order: validate against the cached list, change the
 * entity, commit through the unit of work, write an operation log, and clear the cache only when
 * the commit succeeds. Delete is refused while staff schedules still reference the group.
 */
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO.Reservation;
using Luck.Server.Application;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 预约班组服务
    /// </summary>
    public class ReservationSchedulingGroupService : ServiceBase
    {
        /// <summary>
        /// 预约班组
        /// </summary>
        private readonly IReservationSchedulingGroupRepository _ReservationSchedulingGroupRepository;

        /// <summary>
        /// dapper
        /// </summary>
        GarvetraDapperHelper _GarvetraDapperHelper;

        /// <summary>
        /// 预约班组服务
        /// </summary>
        /// <param name="context">上下文</param>
        public ReservationSchedulingGroupService(ChainWorkContext context) : base(context)
        {
            // The repository shares the unit of work's write and read contexts, so its Create and
            // Update calls are stored only when _UnitOfWork.Commit runs.
            _ReservationSchedulingGroupRepository = new ReservationSchedulingGroupRepository<GarvetraDbContext>(
                _UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The Dapper helper targets MySql and uses the read connection string, not the write
            // one.
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 新增预约班组
        /// </summary>
        /// <param name="inputDto">预约班组输入类</param>
        /// <returns></returns>
        public ToResultJson Create(ReservationSchedulingGroupDto inputDto)
        {
            // 班组名称
            if (GetAll().Find(delegate (ReservationSchedulingGroup m) { return m.GroupName == inputDto.GroupName; }) != null)
            {
                // The name check runs on GetAll, so it covers every non-deleted group in the
                // company, not just the current shop. The match is exact string equality, so "Day"
                // and "day" count as different names.
                return new ToResultJson(0, "240201");//班组名称已存在
            }
            var toResultJson = new ToResultJson();
            var entity = new ReservationSchedulingGroup();
            // InjectFrom copies properties with matching names from the DTO. The next line then
            // replaces the Id with a generated one, so any Id in the input is ignored.
            entity.InjectFrom(inputDto);
            entity.Id = IdWorker.Current.nextId();
            // Creator and tenant are stamped from the current user before the entity is handed to
            // the repository.
            entity.Create(_WorkContext.User);
            entity.SetTenantId(_WorkContext.User);
            _ReservationSchedulingGroupRepository.Create(entity);
            // The commit result becomes the status that the log call and the branch below both
            // use.
            toResultJson.status = _UnitOfWork.Commit() ? (int)ResultCodes.Success : (int)ResultCodes.Defeated;
            //写操作日志
            CreateLog(null, entity, ActionsType.Add, I18n.T("预约班组"), "", (byte)toResultJson.status);
            if (toResultJson.status == (int)ResultCodes.Success)
            {
                // Dropping the company's cached list makes the next GetAll reload it from the
                // repository, so the new group shows up.
                RemoveCacheList();
                return new ToResultJson((int)ResultCodes.Success, "000000");
            }
            else
            {
                return new ToResultJson((int)ResultCodes.Defeated, "009902");
            }
        }

        /// <summary>
        /// 修改预约班组
        /// </summary>
        /// <param name="inputDto">预约班组输入类</param>
        /// <returns></returns>
        public ToResultJson Update(ReservationSchedulingGroupDto inputDto)
        {
            // 班组名称
            if (GetAll().Find(delegate (ReservationSchedulingGroup m) { return m.GroupName == inputDto.GroupName && m.Id != inputDto.Id; }) != null)
            {
                // The group's own Id is excluded, so saving a group with its current name passes.
                // Renaming group A to "Day" while group B is already called "Day" is rejected.
                return new ToResultJson(0, "240201");//班组名称已存在
            }
            var toResultJson = new ToResultJson();
            // The entity comes from the cached list through GetAll, so a soft-deleted group counts
            // as missing.
            var entity = GetByID(inputDto.Id);
            if (entity == null)
            {
                return new ToResultJson(0, "240001");//不存在该预约班组
            }
            // The copy is taken before InjectFrom so the log receives the values as they were
            // before the edit.
            var oldjson = entity.DeepCopyByReflect();
            entity.InjectFrom(inputDto);
            entity.Modify(_WorkContext.User);
            _ReservationSchedulingGroupRepository.Update(entity);
            toResultJson.status = _UnitOfWork.Commit() ? (int)ResultCodes.Success : (int)ResultCodes.Defeated;
            //写操作日志
            CreateLog(oldjson, entity, ActionsType.Edit, I18n.T("预约班组"), "", (byte)toResultJson.status);
            if (toResultJson.status == (int)ResultCodes.Success)
            {
                RemoveCacheList();
                return new ToResultJson((int)ResultCodes.Success, "000000");
            }
            else
            {
                return new ToResultJson((int)ResultCodes.Defeated, "009902");
            }
        }

        /// <summary>
        /// 删除预约班组
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            ToResultJson toResultJson = new ToResultJson();
            var model = GetByID(id);
            if (model == null)
            {
                return new ToResultJson(0, "240001");//不存在该预约班组
            }
            // A group is kept while any staff scheduling record has a GroupID equal to this
            // group's Id.
            var bll = new ReservationStaffSchedulingService(_WorkContext);
            var lists = bll.GetAll().Where(m => m.GroupID == model.Id).ToList();
            if (lists != null && lists.Count > 0)//是否存在员工排班
            {
                return new ToResultJson(0, "240301");//该预约班组已存在员工排班,不允许删除
            }
            // The row is marked through Remove and saved with Update rather than deleted from the
            // repository.
            model.Remove(_WorkContext.User);
            _ReservationSchedulingGroupRepository.Update(model);
            toResultJson.status = _UnitOfWork.Commit() ? (int)ResultCodes.Success : (int)ResultCodes.Defeated;
            //写操作日志
            CreateLog(null, model, ActionsType.Delete, I18n.T("预约班组"), "", (byte)toResultJson.status);
            if (toResultJson.status == (int)ResultCodes.Success)
            {
                RemoveCacheList();
                return new ToResultJson((int)ResultCodes.Success, "000000");
            }
            else
            {
                return new ToResultJson((int)ResultCodes.Defeated, "009902");
            }
        }

        /// <summary>
        /// 预约班组分页
        /// </summary>
        /// <param name="page">页</param>
        /// <param name="rows">行</param>
        /// <param name="total">数量</param>
        /// <returns></returns>
        public List<ReservationSchedulingGroupDto> GetPageList(int page, int rows, out int total)
        {
            // Only the current shop's groups are paged, even though the cache holds the whole
            // company.
            var iqryList = GetAll().Where(p => p.ShopID == _WorkContext.ShopID);
            // total counts all matching groups before paging, so the caller can work out the page
            // count.
            total = iqryList.Count();
            // Pages start at 1. For example, page 3 with rows 10 skips 20 groups and takes up to
            // 10. The list is materialised before mapping, and the mapping copies the time-slot id
            // and name for each weekday.
            return iqryList
                .Skip((page - 1) * rows)
                .Take(rows).ToList().Select(m => new ReservationSchedulingGroupDto()
                {
                    Id = m.Id,
                    ShopID = m.ShopID,
                    GroupName = m.GroupName,

                    MondayTSID = m.MondayTSID,
                    MondayTSName = m.MondayTSName,
                    TuesdayTSID = m.TuesdayTSID,
                    TuesdayTSName = m.TuesdayTSName,
                    WednesdayTSID = m.WednesdayTSID,
                    WednesdayTSName = m.WednesdayTSName,
                    ThursdayTSID = m.ThursdayTSID,
                    ThursdayTSName = m.ThursdayTSName,
                    FridayTSID = m.FridayTSID,
                    FridayTSName = m.FridayTSName,
                    SaturdayTSID = m.SaturdayTSID,
                    SaturdayTSName = m.SaturdayTSName,
                    SundayTSID = m.SundayTSID,
                    SundayTSName = m.SundayTSName,
                }).ToList();
        }

        /// <summary>
        /// 获取预约班组选择列表
        /// </summary>
        /// <returns></returns>
        public List<ReservationSchedulingGroupSelDto> GetSelList()
        {
            // Uses the same shop filter as GetPageList but returns only the id and name, for
            // pickers.
            return GetAll().Where(p => p.ShopID == _WorkContext.ShopID).Select(m => new ReservationSchedulingGroupSelDto()
            {
                Id = m.Id,
                GroupName = m.GroupName
            }).ToList();
        }

        /// <summary>
        /// 根据预约班组Id获取一个预约班组
        /// </summary>
        /// <param name="id">预约班组id</param>
        /// <returns>实体</returns>
        public ReservationSchedulingGroup GetByID(string id)
        {
            // Returns null when the id is unknown or the group is soft-deleted.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// 获取所有预约班组(有缓存)
        /// </summary>
        /// <param name="includeDelete"></param>
        /// <returns></returns>
        public List<ReservationSchedulingGroup> GetAll(bool includeDelete = false)
        {
            // With includeDelete the cached list is returned as it is, including entries whose
            // IsDelete is not 0.
            if (includeDelete)
                return GetCacheList();
            // Builds a new filtered list, leaving the cached list unchanged.
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }

        /// <summary>
        /// 清缓存数据
        /// </summary>
        public void RemoveCacheList()
        {
            // The key format has to match GetCacheList exactly, or clearing would miss the cached
            // entry.
            var cacheKey = string.Format("{0}:ReservationSchedulingGroup:All", _WorkContext.CompCode.ToLower());
            LuckCache.CacheInstance.Remove(cacheKey);
        }

        /// <summary>
        /// 获得缓存集合(无筛选条件)
        /// </summary>
        /// <returns></returns>
        private List<ReservationSchedulingGroup> GetCacheList()
        {
            // The factory passed to Get calls GetList, which loads the data when nothing is stored
            // under this key.
            var cacheKey = string.Format("{0}:ReservationSchedulingGroup:All", _WorkContext.CompCode.ToLower());
            return LuckCache.CacheInstance.Get<List<ReservationSchedulingGroup>>(cacheKey, () => GetList());
        }

        /// <summary>
        /// 获取所有预约班组
        /// </summary>
        /// <returns></returns>
        private List<ReservationSchedulingGroup> GetList()
        {
            // Loads every group of the company, across all shops and including deleted rows. The
            // callers then filter by shop or IsDelete.
            return _ReservationSchedulingGroupRepository.Get(p => p.CompID == _WorkContext.CompID);
        }
    }
}
