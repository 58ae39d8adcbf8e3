/*
 * Manages the technicians of a company's reservation module. It creates, edits, changes the state
 * of and soft-deletes them, lists them by page or by project, and counts how many bookings each
 * can still take in a time slot. Reads go through GetAll, which serves a per-company cached list
 * of technicians and drops soft-deleted rows unless asked not to. Each write fills an entity from
 * a DTO, stamps it through Create, Modify or Remove, and saves it with one _UnitOfWork.Commit. The
 * change is then logged with the commit outcome, and the cache is cleared only on success so the
 * next read reloads. Schedule and availability lookups skip the cache and run MySQL queries on the
 * read connection.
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
using System.Linq;

namespace Luck.Garvetra.Application
{
    public class ReservationTechnicianService : ServiceBase
	{
		#region Initialization
		private readonly IReservationTechnicianRepository _ReservationTechnicianRepository;
		private readonly IReservationOrderRepository _ReservationOrderRepository;
		private GarvetraDapperHelper _GarvetraDapperHelper;
		/// <summary>
		/// Both repositories are built on the same write and read contexts held by _UnitOfWork, so
		/// the single Commit in each write method saves what they queued. The Dapper helper is
		/// given the read connection string and runs the schedule queries.
		/// </summary>
		public ReservationTechnicianService(ChainWorkContext _WorkContext)
			: base(_WorkContext)
		{
			_ReservationTechnicianRepository = new ReservationTechnicianRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
			_ReservationOrderRepository = new ReservationOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
			_GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
		}
		#endregion

		/// <summary>
		/// The duplicate check runs against the cached, non-deleted list, so a staff member whose
		/// technician row was soft-deleted can be registered again.
		/// </summary>
		public ToResultJson Create(ReservationTechnicianDto inputDto)
		{
			//判断员工是否已拥有技师资格
			var model = GetAll().Find(m => m.StaffID == inputDto.StaffID && m.IsDelete == 0);
			if (model != null)
			{
				return new ToResultJson(ServiceResult.Failed, "250101");
			}

			ToResultJson result = new ToResultJson();
			//DTO转换模型
			ReservationTechnician entity = new ReservationTechnician();
			// InjectFrom copies the DTO's same-named properties onto the entity. The generated Id
			// is set afterwards, so any Id carried by the DTO is replaced.
			entity.InjectFrom(inputDto);
			entity.Id = IdWorker.Current.nextId(false);
			//调用创建方法,模型赋值
			entity.Create(_WorkContext.User);
			entity.SetTenantId(_WorkContext.User);
			//执行数据库插入
			_ReservationTechnicianRepository.Create(entity);

			//操作数据库,事物控制
			result.status = _UnitOfWork.Commit()?1:0;

			// The log is written whether or not the commit succeeded, with the status byte 1 or 0
			// recording the outcome.
			CreateLog(null, entity, ActionsType.Create, I18n.T("技师管理"), "", (byte)result.status);
			if (result.status == 1)
			{
				// Clearing the cached list makes the next GetAll reload from the repository, so
				// the new row is visible to later reads.
				RemoveCacheList();
				return new ToResultJson(ServiceResult.Success, "000000");
			}
			else
			{

				return new ToResultJson(ServiceResult.Failed, "009902");
			}
  
		}

		/// <summary>
		/// The duplicate check skips the row being edited, so saving with an unchanged StaffID
		/// passes. A clash is reported only when another non-deleted technician already uses that
		/// staff member.
		/// </summary>
		public ToResultJson Update(ReservationTechnicianDto inputDto)
		{
			//判断员工是否已拥有技师资格
			var model = GetAll().Find(m => m.StaffID == inputDto.StaffID && m.Id != inputDto.Id);
			if (model != null)
			{
				return new ToResultJson(ServiceResult.Failed, "250101");
			}

			ToResultJson result = new ToResultJson();
			ReservationTechnician entity = GetByID(inputDto.Id);
			if (entity == null)
			{
				return new ToResultJson(0, "250001");
			}
			// The snapshot must be taken before InjectFrom changes the entity, so that CreateLog
			// receives both the old and the new values.
			ReservationTechnician oldEntity = entity.DeepCopyByReflect<ReservationTechnician>();
			//DTO转换模型
			entity.InjectFrom(inputDto);
			//调用修改方法,模型赋值
			entity.Modify(_WorkContext.User);
			//执行数据库修改
			_ReservationTechnicianRepository.Update(entity);

			//操作数据库,事物控制
			result.status = _UnitOfWork.Commit()?1:0;
			
			CreateLog(oldEntity, entity, ActionsType.Update, I18n.T("技师管理"), "", (byte)result.status);
			if (result.status == 1)
			{
				RemoveCacheList();
				return new ToResultJson(ServiceResult.Success, "000000");
			}
			else
			{
				return new ToResultJson(ServiceResult.Failed, "009902");
			}
  
		}

		/// <summary>
		/// This state-only overload has no duplicate-staff check. InjectFrom copies only the
		/// properties that ReservationTechnicianUpdateStateDto carries, and the other fields keep
		/// their current values.
		/// </summary>
		public ToResultJson Update(ReservationTechnicianUpdateStateDto inputDto)
		{
			ToResultJson result = new ToResultJson();
			ReservationTechnician entity = GetByID(inputDto.Id);
			if (entity == null)
			{
				return new ToResultJson(0, "250001");
			}
			ReservationTechnician oldEntity = entity.DeepCopyByReflect<ReservationTechnician>();
			//DTO转换模型
			entity.InjectFrom(inputDto);
			//调用修改方法,模型赋值
			entity.Modify(_WorkContext.User);
			//执行数据库修改
			_ReservationTechnicianRepository.Update(entity);

			//操作数据库,事物控制
			result.status = _UnitOfWork.Commit()?1:0;
			
			CreateLog(oldEntity, entity, ActionsType.Update, I18n.T("技师管理"), "", (byte)result.status);
			if (result.status == 1)
			{
				RemoveCacheList();
				return new ToResultJson(ServiceResult.Success, "000000");
			}
			else
			{
				return new ToResultJson(ServiceResult.Failed, "009902");
			}
		}

		public ToResultJson Delete(string id)
		{
			ToResultJson result = new ToResultJson();
			ReservationTechnician model = GetByID(id);
			if (model == null)
			{
				return new ToResultJson(0, "250001");
			}
			// Orders are matched when their ResDate is at or after this value, so past bookings
			// never block deletion.
			long nowDate = DateTime.Now.ToShortValue();
			int[] state = new int[] { 0,1,4};
			// Only orders of the current company, assigned to this technician, with Status 0, 1 or
			// 4 are counted. Any such order aborts the delete before anything is changed.
			List<ReservationOrder> orderList= _ReservationOrderRepository.Get(x => x.CompID == _WorkContext.CompID && x.TecID == model.Id && x.ResDate >= nowDate && state.Contains(x.Status), null, true);
			if(orderList!=null && orderList.Count > 0)
            {
				return new ToResultJson(ServiceResult.Failed, "009902", "当前技师有预约订单");
            }
			//调用软删除方法,模型赋值
			model.Remove(_WorkContext.User);
			//修改
			_ReservationTechnicianRepository.Update(model);

			//操作数据库,事物控制
			result.status = _UnitOfWork.Commit()?1:0;

			CreateLog(null, model, ActionsType.Delete, I18n.T("技师管理"), "", (byte)result.status);
			if (result.status == 1)
			{
				RemoveCacheList();
				return new ToResultJson(ServiceResult.Success, "000000");
			}
			else
			{

				return new ToResultJson(ServiceResult.Failed, "009902");
			}
  
		}

		/// <summary>
		/// Pages are 1-based and limited to the current shop. With page 3 and rows 10, the first 20
		/// rows are skipped and the next 10 are returned, while total is the count of the whole
		/// shop list.
		/// </summary>
		public List<ReservationTechnicianOutputDto> GetByPaged(int page, int rows, out int total)
		{
			var query = GetAll().Where(p => p.ShopID == _WorkContext.ShopID);

			total = query.Count();
			StaffInfoService siService = new StaffInfoService(_WorkContext);
			// For each row the staff name is looked up through StaffInfoService. If no staff
			// record is found, a fixed placeholder text is used instead of a name.
			return query.Skip((page - 1) * rows).Take(rows).ToList().Select(m => new ReservationTechnicianOutputDto()
			{
				Id = m.Id,
				ShopID = m.ShopID,
				StaffID = m.StaffID,
				StaffName = siService.GetByID(m.StaffID) != null? siService.GetByID(m.StaffID).StaffName : "删除的员工",
				NickName = m.NickName,
				TechnicianState = m.TechnicianState,
				TechnicianTitle = m.TechnicianTitle,
				IsDelete = m.IsDelete,

			}).ToList();
		}

        /// <summary>
        /// Lists active technicians (TechnicianState 1) in the given shop whose Projects contain
        /// the item id. The result is paged in memory after the filter.
        /// </summary>
        public List<ReservationTechnicianWeDto> GetTecByGoodsId(int page, int rows, out int total,string id,string shopId)
        {
			// Here total is the full number of matches, counted before the page is cut.
			var matches = GetAll().Where(m => m.ShopID == shopId && m.Projects.Contains(id) && m.TechnicianState == 1).ToList();
			var query = matches.Skip((page - 1) * rows).Take(rows).ToList();

			total = matches.Count;
			return query.Select(m => new ReservationTechnicianWeDto()
			{
				Id = m.Id,
				NickName = m.NickName,
				Avatar = m.Avatar,
				TechnicianTitle = m.TechnicianTitle,
				Summary = m.Summary,

			}).ToList();
		}

		/// <summary>
		/// Returns true when the current company has at least one scheduling row for this staff
		/// member. Ids that are not all digits return false before any query runs.
		/// </summary>
		public bool HaveGroup(string staffId)
		{
			if (!IsNumericId(staffId))
			{
				return false;
			}
			// staffId has passed IsNumericId at this point, so only a digit string is placed into
			// the SQL text.
			string sql = $"SELECT * FROM tbl_reservation_staff_scheduling WHERE CompID={_WorkContext.CompID} AND StaffID={staffId}";
			List<ReservationStaffScheduling> list= _GarvetraDapperHelper.Instance.Get<ReservationStaffScheduling>(sql);
			if(list != null && list.Count > 0)
            {
				return true;
            }
			return false;
		}
		/// <summary>
		/// Same filter as GetTecByGoodsId but without paging. It fills only Id, NickName and
		/// StaffId.
		/// </summary>
		public List<ReservationTechnicianWeDto> BaseList(string itemId, string shopId)
		{
			var list = GetAll().Where(m => m.ShopID == shopId && m.Projects.Contains(itemId) && m.TechnicianState == 1).ToList();
			return list.Select(m => new ReservationTechnicianWeDto()
			{
				Id = m.Id,
				NickName = m.NickName,
				StaffId=m.StaffID

			}).ToList();
		}

		/// <summary>
		/// Returns the active technicians who offer the item and are scheduled on the given weekday
		/// and slot. Each result carries how many bookings are still open for that slot on resDate.
		/// </summary>
		public List<ReservationTechnicianWeDto> GetTecAndNumByGoodsId(string id, string shopId,string timeSoft,string week,long resDate)
        {
			ReservationItemService _ReservationItemService = new ReservationItemService(_WorkContext);
			ReservationOrderService _ReservationOrderService= new ReservationOrderService(_WorkContext);
			if (!IsNumericId(id) || !IsNumericId(shopId))
			{
				return new List<ReservationTechnicianWeDto>();
			}
			//通过时间段查询是否可以预约
			string timeSoft2= timeSoft.Split('-')[0];
			//得到第几个时间段
			var timeS = timeSoft2.Split(':');
			// Only the start of the slot is used. Minutes of "30" add half an hour and any other
			// minutes are dropped: "09:30-10:00" gives 9*60+30 = 570 minutes.
			int timeNum = Convert.ToInt32(timeS[0]) * 60;
			if (timeS[1] == "30")
            {
				timeNum += 30;
				
			}
			// Converts minutes into a half-hour slot index, so 570 / 30 = 19. The shift's TimeSlot
			// is then matched against this number.
			int timeChart = timeNum / 30;
			//计算当前小时左右周几排班的人根据人员和时间段判断
			string sql = $@"SELECT * FROM tbl_reservation_technician
WHERE Projects LIKE '%{id}%'  AND TechnicianState = 1 AND IsDelete = 0 AND CompID = {_WorkContext.CompID} AND ShopID={shopId}
AND StaffID IN(SELECT StaffID FROM tbl_reservation_staff_scheduling WHERE GroupID IN(SELECT Id FROM tbl_reservation_scheduling_group WHERE {GetWeek(week)} IN(SELECT Id FROM tbl_reservation_scheduling_shift WHERE TimeSlot LIKE '%{timeChart}%' AND CompID={_WorkContext.CompID}) AND CompID={_WorkContext.CompID}) AND CompID={_WorkContext.CompID})";
			// The query keeps technicians of this shop and company whose staff belong to a
			// scheduling group. That group's column for the weekday, from GetWeek, must point to a
			// shift whose TimeSlot contains the slot index.
			List<ReservationTechnician> models= _GarvetraDapperHelper.Instance.Get<ReservationTechnician>(sql);
			var itemModel=_ReservationItemService.GetByID(id);
			List<ReservationTechnicianWeDto> list= models.Select(m => new ReservationTechnicianWeDto()
			{
				Id = m.Id,
				NickName = m.NickName,
				Avatar = m.Avatar,
				TechnicianTitle = m.TechnicianTitle,
				Summary = m.Summary,
				ServiceNum = itemModel.AvailableTimes,

			}).ToList();
			//每个技师查看预约剩余多少
			foreach(var item in list)
            {
				// This counts orders for the same slot text, date, item and technician with Status
				// 0, 1 or 4. They are read from ReservationOrderService's GetAll.
				List<ReservationOrder> orderModels = _ReservationOrderService.GetAll().Where(m => m.TimeSlot == timeSoft && m.ResDate == resDate && m.ProjectID == id && m.TecID == item.Id && (m.Status == 0 || m.Status == 1 || m.Status == 4)).ToList();
                if (orderModels != null && orderModels.Count > 0)
                {
					// Capacity starts at the item's AvailableTimes and is reduced by the matching
					// orders, then floored at zero. For example, 3 available with 5 orders gives
					// -2, which becomes 0.
					item.ServiceNum = item.ServiceNum - orderModels.Count;
					if(item.ServiceNum < 0)
                    {
						item.ServiceNum = 0;
                    }
                }
            }
			return list;
		}
		/// <summary>
		/// Maps a Chinese weekday character, from 一 for Monday to 日 for Sunday, to the
		/// scheduling-group column holding that day's shift id.
		/// </summary>
		private string GetWeek(string weekday)
        {
			string weekNum = "";
			switch (weekday)
			{
				case "一": weekNum = "MondayTSID"; break;
				case "二": weekNum = "TuesdayTSID"; break;
				case "三": weekNum = "WednesdayTSID"; break;
				case "四": weekNum = "ThursdayTSID"; break;
				case "五": weekNum = "FridayTSID"; break;
				case "六": weekNum = "SaturdayTSID"; break;
				case "日": weekNum = "SundayTSID"; break;
			}
			return weekNum;
		}

		/// <summary>
		/// True only for a non-empty string made entirely of digits.
		/// </summary>
		private static bool IsNumericId(string value)
		{
			return !string.IsNullOrEmpty(value) && value.All(char.IsDigit);
		}

		public ReservationTechnicianDetailDto GetDetailByID(string id)
		{
			var model = GetAll().FirstOrDefault(p => p.Id == id);
			return new ReservationTechnicianDetailDto()
			{
				Id = model.Id,
				NickName = model.NickName,
				Avatar = model.Avatar,
				TechnicianTitle = model.TechnicianTitle,
				Summary = model.Summary,
				Content = model.Content,
				Projects = model.Projects,
				StaffID = model.StaffID,
			};
		}

		/// <summary>
		/// 根据id获取单条数据对象
		/// </summary>
		/// <param name="id">ID</param>
		/// <returns></returns>
		public ReservationTechnician GetByID(string id)
		{
			return GetAll().FirstOrDefault(p => p.Id == id);
		}

		/// <summary>
		/// Deleted rows are returned only when includeDelete is true. Otherwise rows with IsDelete
		/// other than 0 are filtered out of the cached list.
		/// </summary>
		public List<ReservationTechnician> GetAll(bool includeDelete = false)
		{
			if (includeDelete)
			{
				return GetCacheList();
			}
			else
			{
				return GetCacheList().Where(p => p.IsDelete == 0).ToList();
			}
		}
		public void RemoveCacheList()
		{
			// The key is built the same way as in GetCacheList, with the company code in lower
			// case, so this removes exactly that company's list.
			LuckCache.CacheInstance.Remove(string.Format("{0}:ReservationTechnician:All", _WorkContext.CompCode.ToLower()));
		}

		private List<ReservationTechnician> GetCacheList()
		{
			// On a cache miss the factory loads the list through GetList. The cached copy holds
			// deleted rows too, and GetAll filters them.
			var result = LuckCache.CacheInstance.Get(string.Format("{0}:ReservationTechnician:All", _WorkContext.CompCode.ToLower()), () =>
			{
				return GetList();
			});
			return result;
		}
		private List<ReservationTechnician> GetList()
		{
			// Loads every technician row for the current company, deleted or not.
			return _ReservationTechnicianRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
		}
	}
}
