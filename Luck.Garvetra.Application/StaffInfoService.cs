/*
 * Manages staff records for the current company: creating, editing, soft-deleting, binding an
 * OpenID, reading them as lists, trees and pages, and making a staff QR image. Add, Update and
 * Delete stage changes through repositories and save them with _UnitOfWork.Commit. UpdateOpenID
 * instead runs update SQL through the write Dapper helper. Most reads come from a per-company
 * cached list built by GetCacheList and filtered by GetAllList, so each successful write calls
 * RemoveCacheList and the next read rebuilds the list. Add and Update share one check on automatic
 * commission types: each chosen type must match an enabled authorisation flag and must not already
 * be bound to another staff member with the same ascription user and shop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using QRCoder;
using Luck.Common.Extensions;
using Luck.Garvetra.CacheStrategy.Redis;

namespace Luck.Garvetra.Application
{
	/// <summary>
	/// Uses _WorkContext and _UnitOfWork, which are not declared in this class and so come from
	/// ServiceBase. Every repository below is built on that unit of work's Context and ReadContext.
	/// </summary>
	public class StaffInfoService : ServiceBase
	{
        //员工
        private readonly IStaffInfoRepository _StaffInfoRepository;
        //员工分类
        private readonly IStaffClassRepository _StaffClassRepository;

        /// <summary>
        /// Read by Update and Delete to find order logs where this staff member is the opener
        /// (OpenStaffID), which block a shop change or a delete.
        /// </summary>
        private readonly IOrderLogRepository _OrderLogRepository;
        //此对象用来替代单例（不支持多数据库）
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// Write-side helper built on ConnectString, while the helper above uses ReadConnectString.
        /// Only UpdateOpenID writes through this one; the raw-SQL reads use the read helper.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperWriteHelper;
        /// <summary>
        /// Technician links for reservations. Update deletes a staff member's links when the shop
        /// changes, and reads them to find pending reservation orders.
        /// </summary>
        private readonly IReservationTechnicianRepository _ReservationTechnicianRepository;
        /// <summary>
        /// Queried in Update for orders with Status 0 whose TecID is one of the staff member's
        /// technician link Ids.
        /// </summary>
        private readonly IReservationOrderRepository _ReservationOrderRepository;
        /// <summary>
        /// Used by Delete to remove the staff member's scheduling rows in the same commit as the
        /// staff update.
        /// </summary>
        private readonly IReservationStaffSchedulingRepository _ReservationStaffSchedulingRepository;
        /// <summary>
        /// Initializes a new instance of the <see cref="StaffInfoService" /> class.
        /// </summary>
        /// <param name="_WorkContext">The _ work context.</param>
        public StaffInfoService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Both Dapper helpers target MySQL. Raw SQL reads go to the read connection and the
            // OpenID batch goes to the main connection.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, ConnectString: _WorkContext.ReadConnectString);
            _GarvetraDapperWriteHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, ConnectString: _WorkContext.ConnectString);
            // Each repository gets the same unit of work's write and read contexts, so one
            // _UnitOfWork.Commit call saves what several repositories staged during a method.
            _StaffInfoRepository = new StaffInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _StaffClassRepository = new StaffClassRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationTechnicianRepository = new ReservationTechnicianRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationOrderRepository = new ReservationOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationStaffSchedulingRepository = new ReservationStaffSchedulingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// Adds the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>ToResultJson.</returns>
        public ToResultJson Add(CreateStaffInfoInputDto model)
		{
			//判断传值是否合法
			if (string.IsNullOrWhiteSpace(model.ShopID))
				return new ToResultJson(0, "009902");//传参无效
            // Collects one message per selected automatic type whose required authorisation flag
            // is 0. The messages are joined with the full-width semicolon in the appended text.
            var errMessage = string.Empty;
            // Both the ascription user and the type list must be non-empty for any check to run.
            // Otherwise the staff member is saved with whatever binding values the model carries,
            // unchecked.
            if (!string.IsNullOrEmpty(model.AscriptionUserID) && !string.IsNullOrEmpty(model.AutomaticCommissionType))
            {
                MasterService _MasterService = new MasterService(_WorkContext);
                _MasterService.GetByID(model.AscriptionUserID);
                // The type list is comma-separated ids: "1,3" gives ["1","3"]. An id outside 1–5
                // skips both switches, but its duplicate query still runs and adds nothing to
                // either list.
                List<string> AutomaticCommissionTypes = new List<string>(model.AutomaticCommissionType.Split(','));
                List<CommissionRepeatStaffInfoDto> commissionRepeatStaffInfoList = new List<CommissionRepeatStaffInfoDto>();
                for (int i = 0; i < AutomaticCommissionTypes.Count; i++)
                {
                    var AutomaticCommissionTypeId = AutomaticCommissionTypes[i];
                    // errMessage collects which commission authorisation each selected automatic
                    // type needs. If it is not empty after the loop, the save is refused before
                    // the duplicate check.
                    switch (AutomaticCommissionTypeId)
                    {
                        // Required flags: ids 1 and 5 need IsPay, id 2 needs IsReg, ids 3 and 4
                        // need IsCount. For example, IsPay 0 with types "1,5" adds two messages.
                        case "1":
                            if (model.IsPay == 0)//提成授权没选择消费就不能在自动提成中选择自助买单
                                errMessage += "提成授权中需要先勾选消费提成才能在自动提成中勾选自助买单；";
                            break;
                        case "2":
                            if (model.IsReg == 0)//提成授权没选择售卡就不能在自动提成中选择会员开卡
                                errMessage += "提成授权中需要先勾选售卡提成才能在自动提成中勾选会员开卡；";
                            break;
                        case "3":
                            if (model.IsCount == 0)//提成授权没选择充值充次就不能在自动提成中选择会员充值或充次
                                errMessage += "提成授权中需要先勾选充值充次才能在自动提成中勾选会员充值；";
                            break;
                        case "4":
                            if (model.IsCount == 0)//提成授权没选择充值充次就不能在自动提成中选择会员充值或充次
                                errMessage += "提成授权中需要先勾选充值充次才能在自动提成中勾选会员充次；";
                            break;
                        case "5":
                            if (model.IsPay == 0)//提成授权没选择消费就不能在自动提成中选择收银消费
                                errMessage += "提成授权中需要先勾选消费提成才能在自动提成中勾选收银消费；";
                            break;
                        default:
                            break;
                    }
                    // Finds live staff in the same company and shop, bound to the same ascription
                    // user, whose stored type string contains this id as a substring. A stored
                    // "1,3" matches both id "1" and id "3".
                    var existStaff = _StaffInfoRepository.Get(p => p.AscriptionUserID == model.AscriptionUserID && p.CompID == _WorkContext.CompID && p.ShopID == model.ShopID && p.AutomaticCommissionType.Contains(AutomaticCommissionTypeId) && p.IsDelete == 0, null, true);
                    // These five buffers are reset on every id, and the inner switch fills only
                    // the one matching the current id. Each pass of the outer loop therefore adds
                    // at most one CommissionRepeatStaffInfoDto.
                    var automaticCommissionStaffName = string.Empty;//自助买单
                    var memberOpenCardStaffName = string.Empty;//会员开卡
                    var memberRechargeStaffName = string.Empty;//会员充值
                    var memberSecondtimeStaffName = string.Empty;//会员充次
                    var checkOutStaffName = string.Empty;//收银消费
                    if (existStaff != null && existStaff.Count > 0)
                    {
                        // Each clashing staff name is appended with a trailing comma. Two clashes
                        // on id "2" give "Li,Wang,".
                        foreach (var item in existStaff)
                        {
                            switch (AutomaticCommissionTypeId)
                            {
                                case "1":
                                    automaticCommissionStaffName += item.StaffName + ",";
                                    break;
                                case "2":
                                    memberOpenCardStaffName += item.StaffName + ",";
                                    break;
                                case "3":
                                    memberRechargeStaffName += item.StaffName + ",";
                                    break;
                                case "4":
                                    memberSecondtimeStaffName += item.StaffName + ",";
                                    break;
                                case "5":
                                    checkOutStaffName += item.StaffName + ",";
                                    break;
                                default:
                                    break;
                            }
                        }
                        // The non-blank guard means the buffer holds at least one comma. Cutting
                        // at LastIndexOf(",") drops only the trailing one, so "Li,Wang," becomes
                        // "Li,Wang".
                        if (!string.IsNullOrWhiteSpace(automaticCommissionStaffName))
                        {
                            commissionRepeatStaffInfoList.Add(new CommissionRepeatStaffInfoDto
                            {
                                CommissionType = "自助买单",
                                RepeatStaff = automaticCommissionStaffName.Substring(0, automaticCommissionStaffName.LastIndexOf(","))
                            });
                        }
                        if (!string.IsNullOrWhiteSpace(memberOpenCardStaffName))
                        {
                            commissionRepeatStaffInfoList.Add(new CommissionRepeatStaffInfoDto
                            {
                                CommissionType = "会员开卡",
                                RepeatStaff = memberOpenCardStaffName.Substring(0, memberOpenCardStaffName.LastIndexOf(","))
                            });
                        }
                        if (!string.IsNullOrWhiteSpace(memberRechargeStaffName))
                        {
                            commissionRepeatStaffInfoList.Add(new CommissionRepeatStaffInfoDto
                            {
                                CommissionType = "会员充值",
                                RepeatStaff = memberRechargeStaffName.Substring(0, memberRechargeStaffName.LastIndexOf(","))
                            });
                        }
                        if (!string.IsNullOrWhiteSpace(memberSecondtimeStaffName))
                        {
                            commissionRepeatStaffInfoList.Add(new CommissionRepeatStaffInfoDto
                            {
                                CommissionType = "会员充次",
                                RepeatStaff = memberSecondtimeStaffName.Substring(0, memberSecondtimeStaffName.LastIndexOf(","))
                            });
                        }
                        if (!string.IsNullOrWhiteSpace(checkOutStaffName))
                        {
                            commissionRepeatStaffInfoList.Add(new CommissionRepeatStaffInfoDto
                            {
                                CommissionType = "收银消费",
                                RepeatStaff = checkOutStaffName.Substring(0, checkOutStaffName.LastIndexOf(","))
                            });
                        }
                    }
                }
                // The authorisation messages are checked first. When both problems exist, the
                // caller sees only the flag messages, under status 0 and code "000000", and the
                // duplicate list is not returned.
                if (!string.IsNullOrEmpty(errMessage))
                    return new ToResultJson(0, "000000", errMessage);
                // Duplicates come back under code "000001", with the per-type clash list in the
                // data object's Where property, and nothing is saved.
                if (commissionRepeatStaffInfoList.Count > 0)
                    return new ToResultJson(0, "000001", "存在重复绑定的员工", new { Where = commissionRepeatStaffInfoList });
            }

            // The Id is taken from IdWorker.Current.nextId() and does not come from the model. The
            // model's Id is ignored on create.
            var entity = new StaffInfo
            {
                Id = IdWorker.Current.nextId(),
                StaffName = model.StaffName,
                Mobile = model.Mobile,
                ShopID = model.ShopID,
                ClassID = model.ClassID,
                Address = model.Address,
                IsCount = model.IsCount,
                IsPay = model.IsPay,
                IsReg = model.IsReg,
                IsSales = model.IsSales,
                IsCombo = model.IsCombo,
                IsOils = model.IsOils,
                Sex = model.Sex,
                AscriptionUserID = model.AscriptionUserID,
                AutomaticCommissionType = model.AutomaticCommissionType,
                Described = model.Described
            };
            // The company and creator come from the request context, so a caller cannot place the
            // staff member in another company through the model.
            entity.CompID = _WorkContext.CompID;
            entity.CreateUid = _WorkContext.UID;
            entity.Create(_WorkContext.User);//调用定义新增时的基本信息
            _StaffInfoRepository.Create(entity);//生成EF实体
            var _WhetherSucceed = new ToResultJson();
            //执行数据库事务并赋值
            _WhetherSucceed.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log is written whether or not the commit succeeded, with the status byte
            // recording the outcome.
            CreateLog(model, null, ActionsType.Add, I18n.T("员工新增"), "", (byte)_WhetherSucceed.status);//记录日志
			if (_WhetherSucceed.status == 1)
			{
				// The cache is cleared only after a successful commit, so the next GetAllList
				// reloads the company's staff including the new row.
				RemoveCacheList();
				return new ToResultJson(1, "000000");//操作成功
			}
			// A failed commit returns code "009902", the same code as the missing-ShopID case at
			// the top.
			return new ToResultJson(0, "009902");//操作失败
		}

		/// <summary>
		/// Updates the specified model.
		/// </summary>
		/// <param name="model">The model.</param>
		/// <returns>ToResultJson.</returns>
		public ToResultJson Update(CreateStaffInfoInputDto model)
		{
			// Looks up the record by Id inside the current company. No match returns status 0 with
			// a "not found" message before any validation.
			var _StaffInfo = _StaffInfoRepository.GetAll(true).FirstOrDefault(p => p.Id == model.Id && p.CompID == _WorkContext.CompID);
			//判断传值是否合法
			if (_StaffInfo == null)
				return new ToResultJson(0, "000000","您修改的数据未找到");

            //详细处理
            var _OldStaffInfo = _StaffInfo.DeepCopyByReflect();
            // A snapshot of the record was taken on the line above because _StaffInfo is changed
            // in place below, and the log needs the pre-edit values.
            var errMessage = string.Empty;
            // Runs the same authorisation and duplicate checks as Add, with the same order of
            // early returns.
            if (!string.IsNullOrEmpty(model.AscriptionUserID)&& !string.IsNullOrEmpty(model.AutomaticCommissionType))
            {
                MasterService _MasterService = new MasterService(_WorkContext);
                _MasterService.GetByID(model.AscriptionUserID); 
                List<string> AutomaticCommissionTypes = new List<string>(model.AutomaticCommissionType.Split(','));
                List<CommissionRepeatStaffInfoDto> commissionRepeatStaffInfoList = new List<CommissionRepeatStaffInfoDto>();
                for (int i = 0; i < AutomaticCommissionTypes.Count; i++)
                {
                    var AutomaticCommissionTypeId = AutomaticCommissionTypes[i];
                    // errMessage collects which commission authorisation each selected automatic
                    // type needs. If it is not empty after the loop, the save is refused before
                    // the duplicate check.
                    switch (AutomaticCommissionTypeId)
                    {
                        case "1":
                            if (model.IsPay == 0)//提成授权没选择消费就不能在自动提成中选择自助买单
                                errMessage += "提成授权中需要先勾选消费提成才能在自动提成中勾选自助买单；";
                            break;
                        case "2":
                            if (model.IsReg == 0)//提成授权没选择售卡就不能在自动提成中选择会员开卡
                                errMessage += "提成授权中需要先勾选售卡提成才能在自动提成中勾选会员开卡；";
                            break;
                        case "3":
                            if (model.IsCount == 0)//提成授权没选择充值充次就不能在自动提成中选择会员充值或充次
                                errMessage += "提成授权中需要先勾选充值充次才能在自动提成中勾选会员充值；";
                            break;
                        case "4":
                            if (model.IsCount == 0)//提成授权没选择充值充次就不能在自动提成中选择会员充值或充次
                                errMessage += "提成授权中需要先勾选充值充次才能在自动提成中勾选会员充次；";
                            break;
                        case "5":
                            if (model.IsPay == 0)//提成授权没选择消费就不能在自动提成中选择收银消费
                                errMessage += "提成授权中需要先勾选消费提成才能在自动提成中勾选收银消费；";
                            break;
                        default:
                            break;
                    }
                    // Differs from Add by excluding the record being edited (p.Id != model.Id), so
                    // the staff member's own saved binding does not count as a clash.
                    var existStaff = _StaffInfoRepository.Get(p => p.AscriptionUserID == model.AscriptionUserID && p.CompID == _WorkContext.CompID && p.ShopID == model.ShopID && p.AutomaticCommissionType.Contains(AutomaticCommissionTypeId) && p.Id!=model.Id && p.IsDelete == 0, null, true);
                    var automaticCommissionStaffName = string.Empty;//自助买单
                    var memberOpenCardStaffName = string.Empty;//会员开卡
                    var memberRechargeStaffName = string.Empty;//会员充值
                    var memberSecondtimeStaffName = string.Empty;//会员充次
                    var checkOutStaffName = string.Empty;//收银消费
                    if (existStaff != null && existStaff.Count > 0)
                    {
                        foreach (var item in existStaff)
                        {
                            switch (AutomaticCommissionTypeId)
                            {
                                case "1":
                                    automaticCommissionStaffName += item.StaffName + ",";
                                    break;
                                case "2":
                                    memberOpenCardStaffName += item.StaffName + ",";
                                    break;
                                case "3":
                                    memberRechargeStaffName += item.StaffName + ",";
                                    break;
                                case "4":
                                    memberSecondtimeStaffName += item.StaffName + ",";
                                    break;
                                case "5":
                                    checkOutStaffName += item.StaffName + ",";
                                    break;
                                default:
                                    break;
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(automaticCommissionStaffName))
                        {
                            commissionRepeatStaffInfoList.Add(new CommissionRepeatStaffInfoDto
                            {
                                CommissionType = "自助买单",
                                RepeatStaff = automaticCommissionStaffName.Substring(0, automaticCommissionStaffName.LastIndexOf(","))
                            });
                        }
                        if (!string.IsNullOrWhiteSpace(memberOpenCardStaffName))
                        {
                            commissionRepeatStaffInfoList.Add(new CommissionRepeatStaffInfoDto
                            {
                                CommissionType = "会员开卡",
                                RepeatStaff = memberOpenCardStaffName.Substring(0, memberOpenCardStaffName.LastIndexOf(","))
                            });
                        }
                        if (!string.IsNullOrWhiteSpace(memberRechargeStaffName))
                        {
                            commissionRepeatStaffInfoList.Add(new CommissionRepeatStaffInfoDto
                            {
                                CommissionType = "会员充值",
                                RepeatStaff = memberRechargeStaffName.Substring(0, memberRechargeStaffName.LastIndexOf(","))
                            });
                        }
                        if (!string.IsNullOrWhiteSpace(memberSecondtimeStaffName))
                        {
                            commissionRepeatStaffInfoList.Add(new CommissionRepeatStaffInfoDto
                            {
                                CommissionType = "会员充次",
                                RepeatStaff = memberSecondtimeStaffName.Substring(0, memberSecondtimeStaffName.LastIndexOf(","))
                            });
                        }
                        if (!string.IsNullOrWhiteSpace(checkOutStaffName))
                        {
                            commissionRepeatStaffInfoList.Add(new CommissionRepeatStaffInfoDto
                            {
                                CommissionType = "收银消费",
                                RepeatStaff = checkOutStaffName.Substring(0, checkOutStaffName.LastIndexOf(","))
                            });
                        }
                    }
                }
                // Flag errors again take priority over duplicates, and both return before any
                // field of _StaffInfo is changed.
                if (!string.IsNullOrEmpty(errMessage))
                    return new ToResultJson(0, "000000", errMessage);
                if (commissionRepeatStaffInfoList.Count > 0)
                    return new ToResultJson(0, "000001", "存在重复绑定的员工", new { Where = commissionRepeatStaffInfoList });
            }

            // A shop change normalises the binding fields so that null or empty model values are
            // stored as "". It then runs three blocking checks before the move is allowed.
            if (model.ShopID!= _StaffInfo.ShopID)
            {
                if (string.IsNullOrEmpty(model.AscriptionUserID))
                    _StaffInfo.AscriptionUserID = "";
                else
                    _StaffInfo.AscriptionUserID = model.AscriptionUserID;
                if (string.IsNullOrEmpty(model.AutomaticCommissionType))
                    _StaffInfo.AutomaticCommissionType = "";
                else
                    _StaffInfo.AutomaticCommissionType = model.AutomaticCommissionType;
                //此员工是技师，关联预约技师，预约单后要制止修改，否则垮门店的预约会有问题
                var _TechnicianList = _ReservationTechnicianRepository.Get(p => p.CompID == _WorkContext.CompID && p.StaffID==model.Id,null,true);
                if (_TechnicianList.Count>0)
                {
                    // Each link is fetched again by Id and staged for deletion. If a later check
                    // returns early, Commit is never reached in this call, so these deletes are
                    // not committed here.
                    foreach(var tech in _TechnicianList)
                    {
                        var _Reser = _ReservationTechnicianRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == tech.Id,true);
                        _ReservationTechnicianRepository.Delete(_Reser);
                    }

                    // The ids collected are the technician link Ids, not the staff Id, because
                    // reservation orders reference the link through TecID. Any such order with
                    // Status 0 blocks the move.
                    var techIds = _TechnicianList.Select(s => s.Id).ToList();
                    if (_ReservationOrderRepository.Get(p => p.CompID == _WorkContext.CompID && techIds.Contains(p.TecID) && p.Status == 0, null, true).Count > 0)
                    {
                        return new ToResultJson(0, "370001", "该员工存在未完成的预约订单，无法修改门店！");
                    }
                }
                // Raw SQL on the read connection. The staff Id passes through EscapeSql and CompID
                // is inserted as-is. Any commission log row for this staff member blocks the shop
                // change.
                string sql = $"select * from tbl_order_commission_log  where CompID={_WorkContext.CompID} and StaffID='{EscapeSql(model.Id)}'";
                List<OrderCommissionLog> list1 = _GarvetraDapperHelper.Instance.Get<OrderCommissionLog>(sql);

                if (list1!=null&& list1.Count>0)
                {
                    return new ToResultJson(0, "370002", "该员工存在挂单(提成员工)，无法修改门店！");
                }

                // Also blocks the move when the staff member opened an order log whose IsResting
                // is anything other than the 结账 value of OrderLogStatusEnum.
                if (_OrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OpenStaffID == model.Id && p.IsResting != (int)OrderLogStatusEnum.结账,null,true).Count > 0)
                {
                    return new ToResultJson(0, "370003", "该员工存在挂单（开单人），无法修改门店！");
                }
                
            }
            else
            {
                // When the shop is unchanged, the binding fields are copied exactly as sent,
                // including null. There is no conversion to "" here.
                _StaffInfo.AscriptionUserID = model.AscriptionUserID;
                _StaffInfo.AutomaticCommissionType = model.AutomaticCommissionType;
            }
            // These assignments run only after every early return has been passed. Writing ShopID
            // here is what moves the staff member once the checks allow it.
            _StaffInfo.StaffName = model.StaffName;
            _StaffInfo.Mobile = model.Mobile;
            _StaffInfo.ShopID = model.ShopID;
            _StaffInfo.ClassID = model.ClassID;
            _StaffInfo.Address = model.Address;
            _StaffInfo.IsCount = model.IsCount;
            _StaffInfo.IsPay = model.IsPay;
            _StaffInfo.IsReg = model.IsReg;
            _StaffInfo.IsSales = model.IsSales;
            _StaffInfo.IsCombo = model.IsCombo;
            _StaffInfo.IsOils = model.IsOils;
            _StaffInfo.Sex = model.Sex;
            _StaffInfo.Described = model.Described;

            // Modify stamps the editing user before the entity is staged with Update. The commit
            // below saves it together with any technician link deletes.
            _StaffInfo.Modify(_WorkContext.User);
            _StaffInfoRepository.Update(_StaffInfo);

			// Commit's boolean becomes 1 or 0. That value drives both the success branch and the
			// status byte in the failure log.
			int count = _UnitOfWork.Commit() ? 1 : 0;
			if (count == 1)
			{
                RemoveCacheList();
                // The technician service cache is cleared as well, because the shop-change branch
                // may have deleted technician links that it caches.
                new ReservationTechnicianService(_WorkContext).RemoveCacheList();
				// _OldStaffInfo holds the values from before the edits, and model holds the new
				// ones, so the log records both sides of the change.
				CreateLog(_OldStaffInfo, model, ActionsType.EditData, I18n.T("员工修改"), null, 1);//记录日志
				return new ToResultJson(1, "000000");//操作成功
			}

			// On failure the log status is 0 and no cache is cleared, so cached reads still show
			// the old data.
			CreateLog(_OldStaffInfo, model, ActionsType.EditData, I18n.T("员工修改"), status: (byte)count);
			return new ToResultJson(0, "000000", "修改数据失败");
		}

		/// <summary>
		/// Deletes the specified identifier.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>ToResultJson.</returns>
		public ToResultJson Delete(string id)
		{
			// Looks up the record by Id inside the current company. A miss returns status 0 with a
			// message before any checks.
			var _StaffInfo = _StaffInfoRepository.GetAll(true).FirstOrDefault(p => p.Id == id && p.CompID == _WorkContext.CompID);
			//判断传值是否合法
			if (_StaffInfo == null)
				return new ToResultJson(0, "000000", "您修改的数据未找到");

            // Refuses the delete while the staff member opened any order log with IsResting 2, 3
            // or 4, RevokeState 0 and Status 0.
            if (_OrderLogRepository.Contains(x => x.CompID == _WorkContext.CompID && (x.IsResting == 2 || x.IsResting == 3 || x.IsResting == 4) && x.RevokeState == 0 && x.Status == 0 && x.OpenStaffID == id))
                return new ToResultJson(0, "000000", "删除失败，该员工有挂单单据");

            //处理ReservationStaffScheduling表里的数据
            var _ReservationStaffSchedulingService = new ReservationStaffSchedulingService(_WorkContext);
            // This in-memory list only decides whether to issue the delete below. The delete
            // itself is scoped by both CompID and StaffID.
            List<ReservationStaffScheduling> listtemp = _ReservationStaffSchedulingService.GetAll(false).Where(m => m.StaffID == id).ToList();
            if (listtemp != null && listtemp.Count > 0)
            {
                // Stages a delete of all of this staff member's scheduling rows in the company.
                // These rows are saved by the same Commit as the staff update.
                _ReservationStaffSchedulingRepository.Delete(p => p.CompID == _WorkContext.CompID && p.StaffID == id);
            }

            // The staff row is passed to Update after Remove rather than to the repository's
            // Delete, so the row stays in tbl_staff.
            _StaffInfo.Remove(_WorkContext.User);
            _StaffInfoRepository.Update(_StaffInfo);

            // One commit covers both the scheduling deletes and the staff update.
            int count = _UnitOfWork.Commit() ? 1 : 0;

            if (count == 1)
            {
                //清除缓存
                RemoveCacheList();
                // Both the staff cache and the scheduling service's cache are cleared, since rows
                // behind each changed.
                _ReservationStaffSchedulingService.RemoveCacheList();
                // The logged entity is the one after Remove has been applied to it.
                CreateLog(_StaffInfo, null, ActionsType.DelData, I18n.T("员工删除操作"), null, 1);//记录日志
                return new ToResultJson(1, "000000");//操作成功
            }

            CreateLog(_StaffInfo, null, ActionsType.DelData, I18n.T("员工删除操作"), status: (byte)count);
            return new ToResultJson(0, "000000", "数据处理失败");
        }
        
        /// <summary>
        /// Updates the open identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="openId">The open identifier.</param>
        /// <returns>ToResultJson.</returns>
        public ToResultJson UpdateOpenID(string id, string openId)
		{
			// Reads from the cached company list including deleted staff, so a deleted staff
			// member can still receive an OpenID.
			var _StaffInfo = GetAllList(true).FirstOrDefault(p => p.Id == id);
			if (_StaffInfo == null)
				return new ToResultJson(0, "000000", "您修改的数据未找到");

            // When the OpenID is unchanged, the method skips to the final success result with no
            // SQL and no log.
            if (_StaffInfo.OpenID != openId)
            {
                List<string> sqlList = new List<string>();
                // Keeps each OpenID on one staff member. If A holds "x" and B is given "x", A's
                // OpenID is set to "" and B's to "x" in the same batch.
                var ExistStaffInfo = GetAllList(true).FirstOrDefault(p => p.OpenID == openId);
                if (ExistStaffInfo != null)
                {
                    ExistStaffInfo.OpenID = "";
                    // Builds an update for tbl_staff keyed on the record Id, with OpenID passed as
                    // the column argument. It goes into the batch before the target staff member's
                    // update.
                    sqlList.Add(ExistStaffInfo.GetUpdateSql("tbl_staff", $"Id='{ExistStaffInfo.Id}'", "OpenID"));
                }
                _StaffInfo.OpenID = openId;
                sqlList.Add(_StaffInfo.GetUpdateSql("tbl_staff", $"Id='{_StaffInfo.Id}'", "OpenID"));
                // Runs outside _UnitOfWork through the write helper. ExecuteList's boolean becomes
                // 1 or 0.
                int count = _GarvetraDapperWriteHelper.Instance.ExecuteList(sqlList) ? 1 : 0;
                if (count == 1)
                {
                    // The cached objects were changed in place above, and clearing the cache makes
                    // the next read reload from the database.
                    RemoveCacheList();
                    CreateLog(null, _StaffInfo, ActionsType.EditData, I18n.T("员工修改OpenID"), null, 1);//记录日志
                    return new ToResultJson(1, "000000");//操作成功
                }

                CreateLog(null, _StaffInfo, ActionsType.EditData, I18n.T("员工修改OpenID"), status: (byte)count);
                return new ToResultJson(0, "000000", "修改数据失败");
            }

            // An unchanged OpenID still reports success (status 1).
            return new ToResultJson(1, "000000");
        }

		/// <summary>
		/// Gets the by identifier.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>StaffInfoOutputDto.</returns>
		public StaffInfoOutputDto GetByID(string id)
		{
			// Searches the cached list including deleted staff, so a deleted staff member can
			// still be returned.
			var model = GetAllList(true).FirstOrDefault(p => p.Id == id);
			if (model != null)
			{
				var _StaffInfoOutputDto = new StaffInfoOutputDto();
				// InjectFrom copies properties whose names and types match. ClassId and CreateTime
				// are set by hand because the entity uses ClassID and a long time value.
				_StaffInfoOutputDto.InjectFrom(model);
                _StaffInfoOutputDto.ClassId = model.ClassID;
                _StaffInfoOutputDto.CreateTime = model.CreateTime.ToDateTimeStrByLong();
                var _StaffClass = _StaffClassRepository.Get(p => p.Id == model.ClassID && p.CompID == _WorkContext.CompID, null, true);
                // When no class matches, ClassName is an empty string rather than null.
                _StaffInfoOutputDto.ClassName = _StaffClass.Any() ? _StaffClass.FirstOrDefault().ClassName : "";
                var _Shop = new ShopInfoService(_WorkContext).GetByID(model.ShopID);
				if (_Shop!=null)
				{
					_StaffInfoOutputDto.ShopName = _Shop.ShopName;
				}
				else
				{
					// A shop lookup that returns null gives the placeholder name instead of
					// leaving ShopName empty.
					_StaffInfoOutputDto.ShopName = "店铺无效";
				}
                // Unlike GetByOpenId, this method fills CompName from the request context.
                _StaffInfoOutputDto.CompName = _WorkContext.CompName;
                return _StaffInfoOutputDto;
			}
			return null;
		}

        public StaffInfoOutputDto GetByOpenId(string openid)
        {
            // Uses the default GetAllList, which drops deleted staff, so a deleted staff member's
            // OpenID does not resolve. Returns null when nothing matches.
            var model = GetAllList().FirstOrDefault(p => p.OpenID == openid);
            if (model != null)
            {
                var _StaffInfoOutputDto = new StaffInfoOutputDto();
                _StaffInfoOutputDto.InjectFrom(model);
                _StaffInfoOutputDto.ClassId = model.ClassID;
                _StaffInfoOutputDto.CreateTime = model.CreateTime.ToDateTimeStrByLong();
                var _StaffClass = _StaffClassRepository.Get(p => p.Id == model.ClassID && p.CompID == _WorkContext.CompID, null, true);
                _StaffInfoOutputDto.ClassName = _StaffClass.Any() ? _StaffClass.FirstOrDefault().ClassName : "";
                var _Shop = new ShopInfoService(_WorkContext).GetByID(model.ShopID);
                if (_Shop != null)
                {
                    _StaffInfoOutputDto.ShopName = _Shop.ShopName;
                }
                else
                {
                    _StaffInfoOutputDto.ShopName = "店铺无效";
                }
                
                return _StaffInfoOutputDto;
            }
            return null;
        }

        /// <summary>
        /// Gets the staff list.
        /// </summary>
        /// <returns>List&lt;StaffInfo&gt;.</returns>
        public List<StaffInfo> GetAllList(bool includeDelete = false)
        {
            // With includeDelete, the cached company list is returned without filtering. Otherwise
            // a new list of rows whose IsDelete equals DeleteEnum.Normal is built.
            if (includeDelete)
            {
                return GetCacheList();
            }
            return GetCacheList().Where(p => p.IsDelete == (byte)DeleteEnum.Normal).ToList();
            
        }

        public void RemoveCacheList()
        {
            //转换为小写再赋值
            var compCode = _WorkContext.CompCode.ToLower();
            // This key must match the one in GetCacheList. A CompCode of "ABC" gives
            // "abc:Staff:All" in both methods.
            LuckCache.CacheInstance.Remove($"{compCode}:Staff:All");
        }

        private List<StaffInfo> GetCacheList()
        {
            //转换为小写再赋值
            var compCode = _WorkContext.CompCode.ToLower();
            // On a cache miss the factory loads every staff row of the company, deleted ones
            // included, so GetAllList can decide whether to filter them.
            return LuckCache.CacheInstance.Get($"{compCode}:Staff:All", () =>
            {
                return _StaffInfoRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
            });
        }

        /// <summary>
        /// 根据类型获取员工列表
        /// </summary>
        /// <param name="staffType">N.StaffTypeEnum 员工类型</param>
        /// <param name="ignoreNull">是否忽略空的分类 默认true 忽略</param>
        /// <returns></returns>
        public List<ZtreeBaseModel> GetZTreeStaff(StaffTypeEnum staffType, bool ignoreNull = true)
        {
            // Builds a flat node list for a tree. Class nodes have parentId "0" and isNode 1, and
            // staff nodes point at their ClassID with isNode 0.
            var result = new List<ZtreeBaseModel>();
            var staffClassService = new StaffClassService(_WorkContext);
            var staffClassList = staffClassService.GetAllList();
            var staffList = GetAllList();
            // Outside the main shop (ShopID differs from MShopID) only the current shop's staff
            // are kept. In the main shop, all of the company's staff are kept.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                staffList = staffList.Where(p => p.ShopID == _WorkContext.ShopID).ToList();
            }
            // 消费 and 售卡 apply the same condition, IsSales or IsPay equal to 1. Any other type,
            // such as 结算人, applies no flag filter.
            switch (staffType)
            {
                case StaffTypeEnum.前台:
                    staffList = staffList.Where(p => p.IsReg == (byte)(YesOrNo.Yes)).ToList();
                    break;
                case StaffTypeEnum.消费:
                    staffList = staffList.Where(p => p.IsSales == 1 || p.IsPay == 1).ToList();
                    break;
                case StaffTypeEnum.售卡:
                    staffList = staffList.Where(p => p.IsPay == 1 || p.IsSales == 1).ToList();
                    break;
                case StaffTypeEnum.市场:
                    staffList = staffList.Where(p => p.IsCount == 1).ToList();
                    break;
                default:
                    break;
            }
            // The empty-class filter runs after the shop and type filters, so it drops classes
            // with no remaining staff. A staff member whose ClassID matches no listed class is
            // still added, with a parent that has no node.
            if (ignoreNull)
            {
                //忽略空员工分类
                staffClassList = staffClassList.Where(p => staffList.Any(p2 => p2.ClassID == p.Id)).ToList();
            }

            foreach (var sclass in staffClassList)
            {
                result.Add(new ZtreeBaseModel
                {
                    id = sclass.Id,
                    name = sclass.ClassName,
                    parentId = "0",
                    isNode = (byte)1
                });
            }
            foreach (var staff in staffList)
            {
                result.Add(new ZtreeBaseModel
                {
                    id = staff.Id,
                    name = staff.StaffName,
                    parentId = staff.ClassID,
                    isNode = (byte)0
                });
            }
            return result;
        }

        /// <summary>
        /// 获取员工树
        /// </summary>
        /// <param name="ignoreNull">是否忽略空的分类 默认true 忽略</param>
        /// <returns></returns>
        public List<ZtreeBaseModel> StaffZtree( bool ignoreNull = true)
        {
            // Same tree as GetZTreeStaff with no staff type filter: shop restriction, optional
            // removal of empty classes, then class nodes followed by staff nodes.
            var result = new List<ZtreeBaseModel>();
            var staffClassService = new StaffClassService(_WorkContext);
            var staffClassList = staffClassService.GetAllList();
            var staffList = GetAllList();
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                staffList = staffList.Where(p => p.ShopID == _WorkContext.ShopID).ToList();
            }
            if (ignoreNull)
            {
                //忽略空员工分类
                staffClassList = staffClassList.Where(p => staffList.Any(p2 => p2.ClassID == p.Id)).ToList();
            }

            foreach (var sclass in staffClassList)
            {
                result.Add(new ZtreeBaseModel
                {
                    id = sclass.Id,
                    name = sclass.ClassName,
                    parentId = "0",
                    isNode = (byte)1
                });
            }
            foreach (var staff in staffList)
            {
                result.Add(new ZtreeBaseModel
                {
                    id = staff.Id,
                    name = staff.StaffName,
                    parentId = staff.ClassID,
                    isNode = (byte)0
                });
            }
            return result;
        }

        /// <summary>
        /// 员工基础列表
        /// </summary>
        /// <returns></returns>
        public List<StaffInfoBaseDto> BaseList() 
        {
            //过滤店铺
            List<StaffInfo> staffList = new List<StaffInfo>();
            // Applies the same main-shop rule as the tree builders: a branch shop sees its own
            // staff, and the main shop sees all of them.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                staffList = GetAllList().Where(m => m.ShopID == _WorkContext.ShopID).ToList();
            }
            else
            {
                staffList = GetAllList();
            }
            var result = staffList.Select(p => new StaffInfoBaseDto
            {
                Id = p.Id,
                StaffClassId = p.ClassID,
                StaffName = p.StaffName
            }).ToList();
            // The class list is loaded once and matched in memory. A staff member with an unknown
            // class gets an empty ClassName.
            var classList = new StaffClassService(_WorkContext).BaseList();
            foreach (var item in result)
            {
                var cc = classList.FirstOrDefault(p => p.Id == item.StaffClassId);
                item.ClassName = cc != null ? cc.ClassName : string.Empty;
            }
            return result;
        }

        /// <summary>
        /// 获取没有预约配置的技师列表
        /// </summary>
        /// <returns></returns>
        public List<StaffInfoBaseDto> BaseNoTecList(string id)
        {
            // Limited to the current shop in every case, without the main-shop exception used by
            // BaseList.
            var staffList = GetAllList().Where(m=>m.ShopID== _WorkContext.ShopID);
            var result = new List<StaffInfoBaseDto>();
            var _ReservationTechnicianService = new ReservationTechnicianService(_WorkContext);
            foreach (var item in staffList)
            {
                // Technician links are read inside the loop, once per staff member.
                var list = _ReservationTechnicianService.GetAll(false).Where(m => m.StaffID == item.Id).ToList();
                // A staff member is kept when it has no technician link. The staff member with the
                // given id is kept even when it has links.
                if (item.Id.Equals(id)||list==null|| list.Count==0)
                {
                    StaffInfoBaseDto model = new StaffInfoBaseDto();
                    model.Id = item.Id;
                    model.StaffClassId = item.ClassID;
                    model.StaffName = item.StaffName;
                    result.Add(model);
                }
            }
            return result;
        }

        /// <summary>
        /// 根据typeid获取员工列表 0：! 前台 1：! 消费 2：! 售卡 3：! 市场
        /// </summary>
        /// <param name="staffType">员工类型</param>
        /// <param name="staffName">员工名称</param>
        /// <returns></returns>
        public List<StaffInfoBaseDto> GetListByStaffType(StaffTypeEnum staffType, string staffName)
        {
            // Always limited to the current shop, even in the main shop.
            var data = GetAllList().Where(p => p.ShopID == _WorkContext.ShopID);//店铺过滤
            switch (staffType)
            {
                case StaffTypeEnum.前台:
                    data = data.Where(p => p.IsReg == (byte)(YesOrNo.Yes)).ToList();//去除attr为0的数据
                    break;
                case StaffTypeEnum.消费:
                    data = data.Where(p => p.IsSales == (byte)YesOrNo.Yes || p.IsPay == (byte)YesOrNo.Yes).ToList();//去除attr为0的数据
                    break;
                case StaffTypeEnum.售卡:
                    data = data.Where(p => p.IsPay == (byte)YesOrNo.Yes || p.IsSales == (byte)YesOrNo.Yes).ToList();//去除attr为0的数据
                    break;
                case StaffTypeEnum.市场:
                    data = data.Where(p => p.IsCount == (byte)YesOrNo.Yes).ToList();//去除attr为0的数据
                    break;
                
                // 结算人 keeps only staff with IsPay set. 售卡 and 消费 above use the same two-flag
                // condition.
                case StaffTypeEnum.结算人:
                    data = data.Where(p => p.IsPay == (byte)YesOrNo.Yes).ToList();//去除attr为0的数据
                    break;
                default:
                    break;
            }
            if (!string.IsNullOrWhiteSpace(staffName))
            {
                // Name matching is a substring match on StaffName, for example "王" matches "王小明".
                data = data.Where(p => p.StaffName.Contains(staffName)).ToList();
            }
            // Results are ordered by ClassID so that staff of one class appear together.
            data = data.OrderBy(o => o.ClassID).ToList();
            var staffList=data.Select(p => new StaffInfoBaseDto
            {
                Id = p.Id,
                StaffClassId = p.ClassID,
                StaffName = p.StaffName
            }).ToList();
            var classList= new StaffClassService(_WorkContext).BaseList();
            foreach (var item in staffList)
            {
                var cc = classList.FirstOrDefault(p => p.Id == item.StaffClassId);
                item.ClassName = cc != null ? cc.ClassName : string.Empty;
            }
            
            return staffList;
        }


        /// <summary>
        /// 员工人员列表
        /// </summary>
        /// <returns></returns>
        public List<StaffInfoBaseDto> GetBaseList()
        {
            // Returns only current-shop staff with IsPay equal to 1, grouped by ClassID, and
            // includes Sex, which the other base lists leave out.
            var staffList = GetAllList().Where(p => p.ShopID == _WorkContext.ShopID&&p.IsPay==1).OrderBy(o => o.ClassID).Select(p => new StaffInfoBaseDto
            {
                Id = p.Id,
                StaffClassId = p.ClassID,
                StaffName = p.StaffName,
                Sex=p.Sex
            }).ToList();

            var classList = new StaffClassService(_WorkContext).BaseList();
            foreach (var item in staffList)
            {
                var cc = classList.FirstOrDefault(p => p.Id == item.StaffClassId);
                item.ClassName = cc != null ? cc.ClassName : string.Empty;
            }
            return staffList;
        }

        /// <summary>
        /// 根据typeid获取员工树列表 0：! 前台 1：! 消费 2：! 售卡 3：! 市场 
        /// </summary>
        /// <param name="staffType">员工类型</param>
        /// <returns></returns>
        public List<StaffTreeDto> GetTreeByStaffType(StaffTypeEnum staffType, string staffName)
        {
            // Unlike GetListByStaffType, this switch has no 结算人 case, so that type and any other
            // unlisted type fall through with no flag filter.
            var data = GetAllList().Where(p => p.ShopID == _WorkContext.ShopID);
            switch (staffType)
            {
                case StaffTypeEnum.前台:
                    data = data.Where(p => p.IsReg == (byte)(YesOrNo.Yes)).ToList();//去除attr为0的数据
                    break;
                case StaffTypeEnum.消费:
                    data = data.Where(p => p.IsSales == (byte)YesOrNo.Yes || p.IsPay == (byte)YesOrNo.Yes).ToList();//去除attr为0的数据
                    break;
                case StaffTypeEnum.售卡:
                    data = data.Where(p => p.IsPay == (byte)YesOrNo.Yes || p.IsSales == (byte)YesOrNo.Yes).ToList();//去除attr为0的数据
                    break;
                case StaffTypeEnum.市场:
                    data = data.Where(p => p.IsCount == (byte)YesOrNo.Yes).ToList();//去除attr为0的数据
                    break;
            }
            if (!string.IsNullOrWhiteSpace(staffName))
            {
                data = data.Where(p => p.StaffName.Contains(staffName)).ToList();
            }

            if (data.Any())
            {
                var staffList = data.OrderBy(o => o.ClassID).Select(p => new StaffInfoBaseDto
                {
                    Id = p.Id,
                    StaffClassId = p.ClassID,
                    StaffName = p.StaffName
                }).ToList();
                // The class ids may repeat, one per staff member; they are only used for
                // membership tests.
                var classList = staffList.Select(p => p.StaffClassId).ToList();

                // The tree keeps the order of StaffClassService.BaseList, not the staff order. A
                // staff member whose class is missing from that list does not appear anywhere in
                // the tree.
                var treeList = new StaffClassService(_WorkContext).BaseList().Where(p => classList.Contains(p.Id)).Select(p => new StaffTreeDto
                {
                    Id = p.Id,
                    ClassName = p.ClassName,
                }).ToList();
                if (treeList.Any())
                {
                    treeList.ForEach(p =>
                    {
                        // Each class node receives the staff in its class, keeping their ClassID
                        // ordering.
                        if (staffList.Any(o => o.StaffClassId == p.Id))
                        {
                            p.Staffs = staffList.Where(o => o.StaffClassId == p.Id).ToList();
                        }

                    });
                }
                return treeList;
            }
            // When no staff remain after filtering, an empty list is returned rather than null.
            return new List<StaffTreeDto>();

        }

        /// <summary>
        /// 分页列表按条件查询
        /// </summary>
        /// <param name="pageSize">每页多少行</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="staffName">姓名</param>
        /// <param name="records">总行数</param>
        /// <param name="shopId">是否根据店铺查询</param>
        /// <param name="staffClassId">员工类型.</param>
        /// <returns>List&lt;StaffInfoOutputDto&gt;.</returns>
        public List<StaffInfoOutputDto> PageList(int pageIndex, int pageSize, out int records, string staffName = default(string), string shopId = default(string), string staffClassId = default(string))
		{
			// Pages in memory over the cached, non-deleted staff of the company. Optional filters
			// apply only when they are non-empty.
			var response = GetAllList().AsEnumerable();
			if (!string.IsNullOrEmpty(staffName))
				response = response.Where(p => p.StaffName.Contains(staffName));
			if (!string.IsNullOrEmpty(shopId))
				response = response.Where(p => p.ShopID == shopId);
			if (!string.IsNullOrEmpty(staffClassId))
				response = response.Where(p => p.ClassID == staffClassId);
			// records is counted after filtering and before paging, so it is the total across all
			// pages.
			records = response.Count();
			// pageIndex is 1-based: pageIndex 2 with pageSize 10 skips 10 and takes 10. With
			// pageIndex 0, Skip receives a negative count, which LINQ treats as zero.
			var staticInfoData = response.OrderBy(p => p.Id).Skip((pageIndex - 1) * pageSize).Take(pageSize).Select(p => new StaffInfoOutputDto
			{
				Id = p.Id,
                IsCombo=p.IsCombo,
				Address = p.Address,
				IsCount = p.IsCount,
				IsPay = p.IsPay,
				IsReg = p.IsReg,
				IsSales = p.IsSales,
				Mobile = p.Mobile,
				ShopId = p.ShopID,
				ClassId = p.ClassID,
				StaffName = p.StaffName,
				ShopName = "",
				ClassName ="",
				IsOils = p.IsOils,
                Sex = p.Sex,
                AscriptionUserID=p.AscriptionUserID,
                AscriptionUserName="",
                AutomaticCommissionType=p.AutomaticCommissionType,
                Described=p.Described
            }).ToList();

            // Each row on the page triggers its own class, shop and, when bound, master lookup,
            // each through a newly created service.
            foreach (var p in staticInfoData)
            {
                //员工分类
                var classInfo = new StaffClassService(_WorkContext).FindById(p.ClassId);
                if (classInfo != null)
                {
                    p.ClassName = classInfo.ClassName;
                }
                else
                {
                    // A class lookup that returns null yields the placeholder class name rather
                    // than an empty string.
                    p.ClassName = "员工分类失效";
                }
                //店铺
                var _Shop = new ShopInfoService(_WorkContext).GetByID(p.ShopId);
                if (_Shop != null)
                {
                    p.ShopName = _Shop.ShopName;
                }
                else
                {
                    p.ShopName = "店铺无效";
                }
                // AscriptionUserName stays "" when there is no binding or when the master lookup
                // returns null.
                if (!string.IsNullOrWhiteSpace(p.AscriptionUserID))
                {
                    var masterInfo = new MasterService(_WorkContext).GetByID(p.AscriptionUserID);
                    if (masterInfo != null)
                    {
                        p.AscriptionUserName = masterInfo.UserName;
                    }
                }
            }
            return staticInfoData;

		}

        /// <summary>
        /// 分页列表按条件查询
        /// </summary>
        /// <returns>List&lt;SearchStaffInfoResultDto&gt;.</returns>
        public List<SearchStaffInfoResultDto> PageLists(SearchStaffInfoDto dto, out int total)
        {
            // Builds the WHERE clause as text. Name and shop values pass through EscapeSql, and
            // the name is wrapped for a LIKE substring match.
            StringBuilder whereSql = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(dto.staffName))
            {
                whereSql.AppendFormat(" AND a.StaffName LIKE '%{0}%'", EscapeSql(dto.staffName));
            }
            if (!string.IsNullOrWhiteSpace(dto.shopId))
            {
                whereSql.AppendFormat(" AND a.ShopId='{0}' ", EscapeSql(dto.shopId));
            }
            whereSql.AppendFormat(" AND a.CompID='{0}' ", _WorkContext.CompID);
            // The offset is (page - 1) * rows, with page below 1 treated as offset 0. page 3 with
            // rows 20 gives LIMIT 40,20, ordered newest first.
            whereSql.AppendFormat(" ORDER BY a.CreateTime desc  LIMIT {0},{1}", dto.page < 1 ? 0 : (dto.page - 1) * dto.rows, dto.rows);
            // SQL_CALC_FOUND_ROWS with SELECT FOUND_ROWS() makes MySQL report the row count
            // without the LIMIT. The LEFT JOIN keeps staff with no master link, with Role shown as
            // 0 through ifnull.
            var sql = $@"select SQL_CALC_FOUND_ROWS a.Id StaffId,a.ShopId,(select ShopName from tbl_shop c where c.Id=a.shopid) ShopName,a.StaffName,ifnull(b.Role,0) Role,
                                        (select UserAccount from tbl_user c where c.Id=b.MasterId) UserAccount,b.MasterId,b.Id StaffMasterId
                                        from tbl_staff a
                                        LEFT JOIN tbl_staff_master b on a.Id=b.StaffId
                                        WHERE 1=1 and a.IsDelete=0 {whereSql.ToString()};  SELECT FOUND_ROWS() as total;";
            // GetPaged reads the page rows and the total from the two statements in this single
            // SQL text.
            return _GarvetraDapperHelper.Instance.GetPaged<SearchStaffInfoResultDto>(sql, out total);
        }

        /// <summary>
        /// 分页列表按条件查询(app中使用)
        /// </summary>
        /// <param name="records">总行数</param>
        /// <param name="shopId">是否根据店铺查询</param>
        /// <returns>List&lt;StaffInfoOutputDto&gt;.</returns>
        public List<StaffInfoOutputDto> PageList(string shopId, out int records)
        {
            // The app version has no paging. It returns every non-deleted company staff member,
            // optionally limited to one shop, with records equal to the list length.
            var response = GetAllList().AsEnumerable();
            if (!string.IsNullOrEmpty(shopId))
                response = response.Where(p => p.ShopID == shopId);
            records = response.Count();
            var staticInfoData = response.OrderBy(p => p.Id).Select(p => new StaffInfoOutputDto
            {
                Id = p.Id,
                IsCombo = p.IsCombo,
                Address = p.Address,
                IsCount = p.IsCount,
                IsPay = p.IsPay,
                IsReg = p.IsReg,
                IsSales = p.IsSales,
                Mobile = p.Mobile,
                ShopId = p.ShopID,
                ClassId = p.ClassID,
                StaffName = p.StaffName,
                ShopName = "",
                ClassName = "",
                IsOils = p.IsOils,
                CreateTime = p.CreateTime.ToDateTimeStrByLong()
            }).ToList();
            if (staticInfoData.Any())
            {
                
                // Class names are resolved only for the class ids present in this result.
                var classList = staticInfoData.Select(p => p.ClassId).ToList();
                var treeList = new StaffClassService(_WorkContext).BaseList().Where(p => classList.Contains(p.Id)).Select(p => new StaffTreeDto
                {
                    Id = p.Id,
                    ClassName = p.ClassName,
                }).ToList();
                staticInfoData.ForEach(p =>
                {
                    // A ClassId with no match yields null, because DefaultIfEmpty supplies the
                    // default string.
                    p.ClassName =  treeList != null? treeList.Where(o => o.Id == p.ClassId).Select(it => it.ClassName).DefaultIfEmpty().FirstOrDefault():"未知";
                });
            }
            return staticInfoData;

        }

        /// <summary>
        /// 创建店铺员工二维码
        /// </summary>
        /// <param name="murl">二维码扫描URL</param>
        /// <param name="id">店铺员工ID</param>
        /// <returns>ToResultJson.</returns>
        public ToResultJson CreateStaffQrCode(string murl, string id)
        {
            // Status starts at 0 and becomes 1 only after storage returns a non-empty folder path.
            ToResultJson resultJson = new ToResultJson() { status = 0 };
            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            QRCodeGenerator.ECCLevel eccLevel= QRCodeGenerator.ECCLevel.Q;
            // Error correction level Q is used. GetGraphic(15) draws each QR module as 15 pixels.
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(murl, eccLevel);
            QRCode qrCode = new QRCode(qrCodeData);
            Bitmap bitMap = qrCode.GetGraphic(15);
            MemoryStream ms = new MemoryStream();
            // The bitmap is encoded as JPEG into memory, rewound to position 0, and copied into a
            // byte array of the stream's length.
            bitMap.Save(ms, ImageFormat.Jpeg);
            byte[] byteImage = new Byte[ms.Length];
            
            ms.Position = 0;
            ms.Read(byteImage, 0, (int)ms.Length);
            ms.Close();
            // The image is uploaded as Base64 under the name "{CompID}_{id}.jpg". CompID 12 and id
            // "abc" give "12_abc.jpg", so a second call for the same staff member uses the same
            // name.
            string folderUrl = Garvetra.Core.LuckObjectStorage.ObjectStorageInstance.GetFolderUrl((byte)(LuckOSSType.Mch), _WorkContext.CompID, $"{_WorkContext.CompID.ToString()}_{id}.jpg", Convert.ToBase64String(byteImage));
            // The public URL is the ImageDomain setting, or "" when it is unset, followed by the
            // returned folder path.
            string imgUrl = Garvetra.Core.Configs.AppSettingsValue("ImageDomain", "") + folderUrl; 
            if (!string.IsNullOrEmpty(folderUrl))
            {
                resultJson.status = 1;
                resultJson.code = "000000";
                resultJson.data = new
                {
                    murl,
                    imgUrl
                };

            }
            // On failure, status stays 0 and code and data are not set by this method.
            return resultJson;
        }

        /// <summary>
        /// 获取员工信息
        /// </summary>
        /// <param name="userid">The userid.</param>
        /// <param name="type">提成类型id(0:按业绩提成1:自动提成2:按排序提成).</param>
        /// <param name="IsReg">开单员工.</param>
        /// <param name="IsPay">消费员工.</param>
        /// <param name="IsCount">市场员工.</param>
        /// <returns>List&lt;StaffInfoOutputDto&gt;.</returns>
        public List<StaffInfoOutputDto> GetStaffAutomaticCommissionType(string userid,string type,int IsReg,int IsPay, int IsCount)
        {
            // Filters by company, current shop, non-deleted rows and the ascription user. The type
            // is matched with LIKE '%type%', a substring test on the stored comma list.
            string whereSQl = " and CompID=" + _WorkContext.CompID + " and ShopID='" + _WorkContext.ShopID + "' and IsDelete=0 and AscriptionUserID='" + EscapeSql(userid) + "' and AutomaticCommissionType like '%"+ EscapeSql(type) + "%'";
            // Each flag adds an equality test only when it is greater than 0. IsPay 1 adds "and
            // IsPay=1", while 0 leaves that flag unrestricted.
            if (IsReg > 0)
            {
                whereSQl += " and IsReg=" + IsReg;
            }
            if (IsPay > 0)
            {
                whereSQl += " and IsPay=" + IsPay;
            }
            if (IsCount > 0)
            {
                whereSQl += " and IsCount=" + IsCount;
            }
            var sql = $@"select * from tbl_staff where 1=1" + whereSQl;
            List<StaffInfoOutputDto> _StaffInfoList = _GarvetraDapperHelper.Instance.Get<StaffInfoOutputDto>(sql);
            // The query always runs, but the caller gets null rather than a list when the
            // company's SoftModuleJson lacks "staff.automaticcommission".
            if (!_WorkContext.SoftModuleJson.Contains("staff.automaticcommission"))
                _StaffInfoList = null;
            return _StaffInfoList;
        }

        /// <summary>
        /// 按照员工masterId获取关联的员工列表
        /// </summary>
        /// <param name="masterId"></param>
        /// <returns></returns>
        public List<StaffInfo> GetStaffListByMatserId(string masterId)
        {
            // Reads the repository directly, not the cache. Returns live company staff bound to
            // this master id who have IsCount equal to 1.
            return _StaffInfoRepository.GetAll(true).Where(p => p.IsCount == 1 && p.AscriptionUserID == masterId && p.CompID == _WorkContext.CompID&&p.IsDelete==0).ToList();
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles backslashes and single quotes for embedding inside quoted SQL text. O'Brien
            // becomes O''Brien. A null input returns null, which string interpolation writes as
            // empty.
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
