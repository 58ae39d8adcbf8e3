/*
 * Manages the rooms of the current shop and company: listing, adding one or queueing a batch add,
 * editing, soft-deleting, changing status and moving an order to another room, along with each
 * room's optional ordering QR code. Reads go through a per-company cached list filled by GetList,
 * while writes are staged on repositories that share the base class unit of work and end in one
 * _UnitOfWork.Commit per method. A room's QR code lives in two places: a local
 * RestaurantQRCodeConfig row and a binding in the external registry, reached through
 * RestaurantService.SaveV8RestaurantQRCode, whose failures are only logged. Throughout,
 * GenerateType 0 (generated number) pairs with Classify 1 and GenerateType 1 (caller-supplied
 * code) with Classify 0.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Restaurant;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Server.Application;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 房台信息服务类
    /// </summary>
    public class RoomInfoService : ServiceBase
    {
        #region DI


        private readonly IRoomInfoRepository _RoomInfoRepository;
        private readonly IRestaurantQRCodeConfigRepository _RestaurantQRCodeConfigRepository;
        private readonly IOrderLogRepository _OrderLogRepository;

        protected readonly IRestaurantOrderLogRepository _RestaurantOrderLogRepository;
        protected readonly IRestaurantOrderDetailRepository _RestaurantOrderDetailRepository;
        protected readonly IDoTaskLogRepository _DoTaskLogRepository;

        private readonly ServerDapperHelper _ServerDapperHelper;
        private readonly ServerDapperHelper _ServerWriteDapperHelper;

        #endregion

        public RoomInfoService(Luck.Server.Application.ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Every repository is built on the same _UnitOfWork.Context and ReadContext from the
            // base class, so changes staged through any of them stay pending on that shared
            // context until a method calls _UnitOfWork.Commit.
            this._RoomInfoRepository = new RoomInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._RestaurantQRCodeConfigRepository = new RestaurantQRCodeConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._RestaurantOrderLogRepository = new Domain.Repository.Restaurant.RestaurantOrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._RestaurantOrderDetailRepository = new RestaurantOrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._DoTaskLogRepository = new DoTaskLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The two helpers differ only in connection string: the first uses the read connection
            // string and the second the write one.
            _ServerDapperHelper = new ServerDapperHelper(Luck.Common.Core.DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
            _ServerWriteDapperHelper = new ServerDapperHelper(Luck.Common.Core.DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);

        }
        #region 方法
        #region 列表查询

        /// <summary>
        /// 获取房台信息列表
        /// </summary>
        /// <param name="regionId">区域ID</param>
        /// <param name="roomName">房台名称</param>
        /// <returns></returns>
        public List<RoomInfoDto> GetRoomInfoList(string regionId, string roomName)
        {
            // Narrows the whole-company cache to the current shop's live rows (IsDelete 0). The
            // cache also holds deleted rows and other shops' rooms, because GetList filters on
            // CompID alone.
            IEnumerable<RoomInfo> query = GetCacheList().Where(p => p.ShopID == _WorkContext.ShopID && p.IsDelete == 0);
            // Blank or whitespace filters are ignored, so passing both filters empty returns every
            // live room in the shop.
            if (!string.IsNullOrWhiteSpace(regionId))
            {
                query = query.Where(p => p.RegionID == regionId);
            }
            if (!string.IsNullOrWhiteSpace(roomName))
            {
                // Substring match with string.Contains, which is ordinal and case-sensitive. For
                // example, roomName "A" matches "A01" and "BA" but not "a01".
                query = query.Where(p => p.RoomName.Contains(roomName));
            }
            // Newest rooms come first. Only four fields are projected, so QR code details are not
            // part of the list; FindRoomInfo supplies them for one room.
            var list = query.OrderByDescending(p => p.CreateTime)
                .Select(p => new RoomInfoDto() { Id = p.Id, RoomName = p.RoomName, RegionID = p.RegionID, RoomStatus = p.RoomStatus }).ToList();

            return list;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson SaveRoomInfo(RoomInfoInputDto model)
        {
            ToResultJson result = new ToResultJson();
            //检验一下房台名在此门店是否存在
            bool exist = IsExistVenueName(model);
            // A duplicate name rejects both add and edit before any repository call is made.
            if (exist)
            {
                return new ToResultJson(0, "009905", "房台名称已存在");
            }
            RoomInfo data = new Domain.Entities.RoomInfo();
            // A blank Id means a new room. Any other value is treated as an edit, and
            // UpdateRoomInfo looks that Id up in the cache.
            if (string.IsNullOrWhiteSpace(model.Id))
            {
                result = AddRoomInfo(model);
            }
            else
            {
                result = UpdateRoomInfo(model);
            }
            // Runs after either branch regardless of its result; the next GetCacheList call
            // reloads the company's rooms from the repository.
            RemoveCacheList();
            return result;
        }
        #region 批量新增房台

        /// <summary>
        /// Queues a batch room add instead of creating rooms here. The input is serialized to JSON
        /// into a DoTaskLog row of type 批量新增房台 with state 等待运行, and no room is created by this
        /// method.
        /// </summary>
        public ToResultJson SaveRoomInfos(RoomInfoInputsDto model)
        {
            ToResultJson result = new ToResultJson();

            // Allows only one batch-add task per company at a time. A waiting, running or paused
            // task of this type for the same CompID blocks a new one, whichever shop it came from.
            if (_DoTaskLogRepository.Contains(it => (it.TaskState == (int)DoTaskState.等待运行 || it.TaskState == (int)DoTaskState.正在运行 || it.TaskState == (int)DoTaskState.暂停任务)
            && it.CompID == _WorkContext.CompID
            && it.TaskType == (int)DoTaskType.批量新增房台))
            {
                // This early result sets status and msg but leaves code unset.
                result.status = 0;
                result.msg = "每个企业同时只能添加一个批量任务";
                return result;
            }

            _DoTaskLogRepository.Create(new Domain.Entities.DoTaskLog()
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                TaskState = (int)DoTaskState.等待运行,
                CreateTime = DateTime.Now.ToLongValue(),
                CreateUid = _WorkContext.UID,
                MainCloumns = model.ToJson(),
                ShopID = _WorkContext.ShopID,
                TaskName = "批量新增房台",
                TaskType = (int)DoTaskType.批量新增房台,
            });
            // Commit writes the task row. True gives status 1 with code 000000; anything else
            // gives status 0 with code 009902.
            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = "添加失败！";
            }
            else
            {
                result.code = "000000";
                result.msg = "已添加至任务管理，请等待任务处理！";
            }

            return result;
        }


        #endregion


        #region 添加

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson AddRoomInfo(RoomInfoInputDto model)
        {
            // InjectFrom copies same-named properties from the input, then the lines below
            // overwrite Id, RoomStatus, CompID, ShopID, IsDelete and the create audit fields.
            // Values for these sent in the DTO therefore never reach the stored room.
            RoomInfo data = new RoomInfo();
            data.InjectFrom(model);
            data.Id = IdWorker.Current.nextId();
            data.RoomStatus = (int)RoomStatus.空闲;
            data.CompID = _WorkContext.CompID;
            data.ShopID = _WorkContext.ShopID;
            data.IsDelete = 0;
            data.CreateUid = _WorkContext.User.UID;
            data.CreateTime = DateTime.Now.ToLongValue();
            _RoomInfoRepository.Create(data);

            // Holds the registry binding for a new code. Its Id stays empty unless a code is
            // chosen below, and that emptiness decides after the commit whether the registry is
            // written at all.
            V8RestaurantCodesDto restaurantQRCode = new V8RestaurantCodesDto();
            // RestaurantCodeType 0 means no QR code, 1 generates a fresh number, and 2 binds the
            // code the caller supplies in RestaurantCode.
            if (model.RestaurantCodeType > 0)
            {
                //1 生成点餐二维码  2 根据绑定 点餐二维码 插入记录
                string code = "";
                //0 创建默认 1 桌台创建
                int GenerateType = 0; ;
                if (model.RestaurantCodeType == 1)
                {
                    code = "";
                    // Draws numbers until one passes the Order check with status 1. A number that
                    // fails is cleared and another is drawn, so the loop ends only once a usable
                    // number is found.
                    while (string.IsNullOrWhiteSpace(code))
                    {
                        code = new BusinessService(_WorkContext).GetRestaurantQRCodeNumber();
                        var isexist = new RestaurantService(_WorkContext).CheckV8RestaurantCodes(code, (int)V8RestaurantQRCodesType.Order);
                        if (isexist.status != 1)
                        {
                            code = "";
                        }
                    }
                    // A generated code is stored with GenerateType 0 and sent to the registry with
                    // Classify 1. The bound case below uses the opposite pair, GenerateType 1 with
                    // Classify 0.
                    GenerateType = 0;
                    restaurantQRCode.Classify = 1;
                }
                else if (model.RestaurantCodeType == 2)
                {
                    code = model.RestaurantCode;
                    // A missing code returns 990201 with no message, before any commit is
                    // attempted.
                    if (string.IsNullOrWhiteSpace(code))
                    {
                        return new ToResultJson(0, "990201");
                    }
                    var isexist = new RestaurantService(_WorkContext).CheckV8RestaurantCodes(code, (int)V8RestaurantQRCodesType.Bind);
                    // The caller's code must pass the Bind check. Otherwise that check's own
                    // result is handed back to the caller unchanged.
                    if (isexist.status != 1)
                    {
                        return isexist;
                    }

                    GenerateType = 1;
                    restaurantQRCode.Classify = 0;
                }
                #region 授权库绑定点餐二维码
                // DeskNo carries the new room's Id, which links the registry entry back to this
                // room.
                restaurantQRCode.Id = code;
                restaurantQRCode.CompCode = _WorkContext.CompCode;
                restaurantQRCode.ShopId = _WorkContext.ShopID;
                restaurantQRCode.DeskNo = data.Id;
                #endregion

                // Local record of the room's code. RoomID ties it to the room, QRCodePath is
                // whatever CreateaRestaurantQrcode returns for the number, and Pattern is 1 in
                // every config row this class creates.
                RestaurantQRCodeConfig item = new RestaurantQRCodeConfig()
                {
                    Id = IdWorker.Current.nextId().ToLong(),
                    QRCodeNumber = code,
                    QRCodePath = new RestaurantService(_WorkContext).CreateaRestaurantQrcode("", code),
                    Pattern = 1,
                    RoomID = data.Id,
                    GenerateType = GenerateType,
                    ShopID = _WorkContext.ShopID,
                    CompID = _WorkContext.CompID,
                    CreateUid = _WorkContext.UID,
                    CreateTime = DateTime.Now.ToLongValue()
                };
                _RestaurantQRCodeConfigRepository.Create(item);

            }
            ToResultJson result = new ToResultJson();
            // Commit writes the room and, when present, its QR config row. The registry is written
            // only after this succeeds.
            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = "添加失败！";
            }
            else
            {
                result.code = "000000";
                result.msg = "添加成功！";

                //提交成功再保存
                if (!string.IsNullOrWhiteSpace(restaurantQRCode.Id))
                {
                    try
                    {
                        //第一种情况保存点单，第二种保存备用
                        new RestaurantService(_WorkContext).SaveV8RestaurantQRCode(restaurantQRCode, restaurantQRCode.Classify);
                    }
                    catch (Exception ex)
                    {
                        //打个日志就好；
                        LoggerHelper.Error("保存点餐二维码成功，保存授权库绑定二维码信息失败" + ex.Message, ex);
                    }

                }
            }

            // An add has no previous state, so null is logged as the old object beside the input
            // model. The log is written on success and failure alike, with the status cast to a
            // byte.
            CreateLog(null, model, ActionsType.添加, I18n.T("添加房台"), result.msg, (byte)result.status);

            return result;
        }

        #endregion

        #region 修改

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson UpdateRoomInfo(RoomInfoInputDto model)
        {
            // Looks the room up in the cached list, not the repository. A room missing from the
            // cache or soft-deleted is reported as not found with 009905.
            var data = GetCacheList().Find(p => p.Id == model.Id && p.IsDelete == 0);
            if (data == null || string.IsNullOrWhiteSpace(data.Id))
            {
                return new ToResultJson(0, "009905", "房台信息不存在");
            }

            // An occupied room (RoomStatus.占用) cannot be edited; any other status passes this
            // guard.
            if (data.RoomStatus == (int)RoomStatus.占用)
            {
                return new ToResultJson(0, "009901", "房台使用中,不可修改");
            }
            // Snapshot taken before the changes below, used as the old object in the operation
            // log.
            RoomInfo oldobj = data.DeepCopyByReflect();
            // Only the name, region and modify audit fields change on the room itself; its status
            // is left as it was.
            data.RoomName = model.RoomName;
            data.RegionID = model.RegionID;
            data.ModifyTime = DateTime.Now.ToLongValue();
            data.ModifyUid = _WorkContext.User.UID;
            _RoomInfoRepository.Update(data);

            V8RestaurantCodesDto restaurantQRCode = new V8RestaurantCodesDto();

            // Find returns the room's config row or null, matched on company, shop and room. The
            // branches below compare its GenerateType with the requested RestaurantCodeType.
            var restaurantQRCodeConfigModel = _RestaurantQRCodeConfigRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == data.ShopID && p.RoomID == data.Id);

            // Type 0 with an existing code removes the local row and unbinds the registry entry.
            // The unbind type follows how the code was made: 解除绑定 for a generated code, 解除绑定非点单二维码
            // for a bound one. Type 0 with no code leaves QR data untouched.
            if (model.RestaurantCodeType == 0 && restaurantQRCodeConfigModel != null)
            {
                //删除授权库绑定点单二维码
                _RestaurantQRCodeConfigRepository.Delete(restaurantQRCodeConfigModel);
                //删除授权库绑定点单二维码
                try
                {
                    // Unbinding sends the number with blank CompCode, ShopId and DeskNo. Here the
                    // second argument is a V8RestaurantQRCodeSaveType member, not the Classify
                    // value passed when binding.
                    restaurantQRCode = new V8RestaurantCodesDto();
                    restaurantQRCode.Id = restaurantQRCodeConfigModel.QRCodeNumber;
                    restaurantQRCode.CompCode = "";
                    restaurantQRCode.ShopId = "";
                    restaurantQRCode.DeskNo = "";

                    if (restaurantQRCodeConfigModel.GenerateType == 0)
                    {
                        restaurantQRCode.Classify = 1;
                        new RestaurantService(_WorkContext).SaveV8RestaurantQRCode(restaurantQRCode, (int)V8RestaurantQRCodeSaveType.解除绑定);
                    }
                    else
                    {
                        restaurantQRCode.Classify = 0;
                        new RestaurantService(_WorkContext).SaveV8RestaurantQRCode(restaurantQRCode, (int)V8RestaurantQRCodeSaveType.解除绑定非点单二维码);
                    }

                }
                catch (Exception ex)
                {
                    //打个日志就好；
                    LoggerHelper.Error("删除房台二维码成功，保存授权库绑定二维码信息失败" + ex.Message, ex);
                }


            }

            // 1 生成点餐二维码  2 根据绑定 点餐二维码 插入记录 GenerateType  0 生成 1 绑定二维码
            else if (model.RestaurantCodeType == 1)
            {
                // A room that already has a generated code keeps it unchanged. A new number is
                // made only when the room has no code, or has a bound code that is released first.
                if (restaurantQRCodeConfigModel == null || restaurantQRCodeConfigModel.GenerateType == 1)
                {
                    //变更
                    restaurantQRCode = new V8RestaurantCodesDto();
                    if (restaurantQRCodeConfigModel != null && restaurantQRCodeConfigModel.GenerateType == 1)
                    {
                        //解除绑定 授权库绑定非点单二维码
                        _RestaurantQRCodeConfigRepository.Delete(restaurantQRCodeConfigModel);
                        //删除授权库绑定非点单二维码
                        try
                        {
                            restaurantQRCode = new V8RestaurantCodesDto();
                            restaurantQRCode.Id = restaurantQRCodeConfigModel.QRCodeNumber;
                            restaurantQRCode.CompCode = "";
                            restaurantQRCode.ShopId = "";
                            restaurantQRCode.DeskNo = "";
                            new RestaurantService(_WorkContext).SaveV8RestaurantQRCode(restaurantQRCode, (int)V8RestaurantQRCodeSaveType.解除绑定非点单二维码);

                        }
                        catch (Exception ex)
                        {
                            //打个日志就好；
                            LoggerHelper.Error("删除房台二维码成功，保存授权库绑定二维码信息失败" + ex.Message, ex);
                        }
                    }

                    // Same draw-and-check loop as in AddRoomInfo: it repeats until a number passes
                    // the Order check.
                    string code = "";
                    while (string.IsNullOrWhiteSpace(code))
                    {
                        code = new BusinessService(_WorkContext).GetRestaurantQRCodeNumber();
                        var isexist = new RestaurantService(_WorkContext).CheckV8RestaurantCodes(code, (int)V8RestaurantQRCodesType.Order);
                        if (isexist.status != 1)
                        {
                            code = "";
                        }
                    }

                    #region 授权库绑定点餐二维码
                    restaurantQRCode = new V8RestaurantCodesDto();
                    restaurantQRCode.Id = code;
                    restaurantQRCode.CompCode = _WorkContext.CompCode;
                    restaurantQRCode.ShopId = data.ShopID;
                    restaurantQRCode.DeskNo = data.Id;
                    restaurantQRCode.Classify = 1;
                    #endregion

                    // GenerateType 0 marks this row as a generated code, matching the Classify 1
                    // set on the registry binding above.
                    RestaurantQRCodeConfig item = new RestaurantQRCodeConfig()
                    {
                        Id = IdWorker.Current.nextId().ToLong(),
                        QRCodeNumber = code,
                        QRCodePath = new RestaurantService(_WorkContext).CreateaRestaurantQrcode("", code),
                        Pattern = 1,
                        RoomID = data.Id,
                        GenerateType = 0,
                        ShopID = data.ShopID,
                        CompID = data.CompID,
                        CreateUid = _WorkContext.UID,
                        CreateTime = DateTime.Now.ToLongValue()
                    };
                    _RestaurantQRCodeConfigRepository.Create(item);

                    // This registry write happens before the local commit further below. If the commit
                    // fails, the registry still holds the new binding.
                    try
                    {
                        //第一种情况保存点单，第二种保存备用
                        new RestaurantService(_WorkContext).SaveV8RestaurantQRCode(restaurantQRCode, restaurantQRCode.Classify);
                    }
                    catch (Exception ex)
                    {
                        //打个日志就好；
                        LoggerHelper.Error("保存房台二维码成功，保存授权库绑定二维码信息失败" + ex.Message, ex);
                    }
                }
            }
            else if (model.RestaurantCodeType == 2)
            {
                // Type 2 always replaces any existing code with the caller's code, whether the old
                // one was generated or bound.
                var code = model.RestaurantCode;
                if (string.IsNullOrWhiteSpace(code))
                {
                    return new ToResultJson(0, "990201");
                }
                //变更
                if (restaurantQRCodeConfigModel != null)
                {
                    // The release depends on the old row. A generated code (GenerateType 0) is
                    // unbound with 解除绑定 and Classify 1; a bound code with 解除绑定非点单二维码 and Classify
                    // 0.
                    if (restaurantQRCodeConfigModel.GenerateType == 0)
                    {
                        //删除授权库绑定点单二维码
                        _RestaurantQRCodeConfigRepository.Delete(restaurantQRCodeConfigModel);
                        //删除授权库绑定点单二维码
                        try
                        {
                            restaurantQRCode = new V8RestaurantCodesDto();
                            restaurantQRCode.Id = restaurantQRCodeConfigModel.QRCodeNumber;
                            restaurantQRCode.CompCode = "";
                            restaurantQRCode.ShopId = "";
                            restaurantQRCode.DeskNo = "";
                            restaurantQRCode.Classify = 1;
                            new RestaurantService(_WorkContext).SaveV8RestaurantQRCode(restaurantQRCode, (int)V8RestaurantQRCodeSaveType.解除绑定);

                        }
                        catch (Exception ex)
                        {
                            //打个日志就好；
                            LoggerHelper.Error("删除房台二维码成功，保存授权库绑定二维码信息失败" + ex.Message, ex);
                        }

                    }
                    else { 
                        //删除授权库绑定非点单二维码
                        _RestaurantQRCodeConfigRepository.Delete(restaurantQRCodeConfigModel);
                        //删除授权库绑定点单二维码
                        try
                        {
                            restaurantQRCode = new V8RestaurantCodesDto();
                            restaurantQRCode.Id = restaurantQRCodeConfigModel.QRCodeNumber;
                            restaurantQRCode.CompCode = "";
                            restaurantQRCode.ShopId = "";
                            restaurantQRCode.DeskNo = "";


                                restaurantQRCode.Classify = 0;
                                new RestaurantService(_WorkContext).SaveV8RestaurantQRCode(restaurantQRCode, (int)V8RestaurantQRCodeSaveType.解除绑定非点单二维码);

                        }
                        catch (Exception ex)
                        {
                            //打个日志就好；
                            LoggerHelper.Error("删除房台二维码成功，保存授权库绑定二维码信息失败" + ex.Message, ex);
                        }
                    }
                }

                // The check below returns before the commit; when it does, the registry binding
                // released above is restored first.

                var isexist = new RestaurantService(_WorkContext).CheckV8RestaurantCodes(code, (int)V8RestaurantQRCodesType.Bind);
                if (isexist.status != 1)
                {
                    if (restaurantQRCodeConfigModel != null)
                    {
                        try
                        {
                            restaurantQRCode = new V8RestaurantCodesDto();
                            restaurantQRCode.Id = restaurantQRCodeConfigModel.QRCodeNumber;
                            restaurantQRCode.CompCode = _WorkContext.CompCode;
                            restaurantQRCode.ShopId = data.ShopID;
                            restaurantQRCode.DeskNo = data.Id;
                            // Maps the old row's GenerateType back to its Classify: 0 gives 1, and
                            // any other value gives 0. The save type 修改 rewrites the binding with
                            // this room's company, shop and desk.
                            restaurantQRCode.Classify = restaurantQRCodeConfigModel.GenerateType == 0 ? 1 : 0;
                            new RestaurantService(_WorkContext).SaveV8RestaurantQRCode(restaurantQRCode, (int)V8RestaurantQRCodeSaveType.修改);
                        }
                        catch (Exception ex)
                        {
                            //打个日志就好；
                            LoggerHelper.Error("恢复授权库绑定二维码信息失败" + ex.Message, ex);
                        }
                    }
                    // Returns the Bind check's own result without committing, so the config row
                    // deletion staged above stays uncommitted.
                    return isexist;
                }
                #region 授权库绑定点餐二维码
                restaurantQRCode = new V8RestaurantCodesDto();
                restaurantQRCode.Id = code;
                restaurantQRCode.CompCode = _WorkContext.CompCode;
                restaurantQRCode.ShopId = data.ShopID;
                restaurantQRCode.DeskNo = data.Id;
                restaurantQRCode.Classify = 0;
                #endregion

                // GenerateType 1 marks the caller-supplied code, matching the Classify 0 set on
                // the binding above.
                RestaurantQRCodeConfig item = new RestaurantQRCodeConfig()
                {
                    Id = IdWorker.Current.nextId().ToLong(),
                    QRCodeNumber = code,
                    QRCodePath = new RestaurantService(_WorkContext).CreateaRestaurantQrcode("", code),
                    Pattern = 1,
                    RoomID = data.Id,
                    GenerateType = 1,
                    ShopID = data.ShopID,
                    CompID = data.CompID,
                    CreateUid = _WorkContext.UID,
                    CreateTime = DateTime.Now.ToLongValue()
                };
                _RestaurantQRCodeConfigRepository.Create(item);

                try
                {
                    new RestaurantService(_WorkContext).SaveV8RestaurantQRCode(restaurantQRCode, restaurantQRCode.Classify);
                }
                catch (Exception ex)
                {
                    //打个日志就好；
                    LoggerHelper.Error("保存房台二维码成功，保存授权库绑定二维码信息失败" + ex.Message, ex);
                }

            }




            ToResultJson result = new ToResultJson();
            // One commit covers the room update and any config delete or create staged above.
            // UpdateRoomInfo does not clear the cache itself; SaveRoomInfo does that after it
            // returns.
            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = "修改失败！";
            }
            else
            {
                result.code = "000000";
                result.msg = "修改成功！";
            }
            // Logged with the pre-edit snapshot and the edited entity, on success and failure
            // alike.
            CreateLog(oldobj, data, ActionsType.修改, I18n.T("修改房台"), result.msg, (byte)result.status);
            return result;
        }
        #endregion

        /// <summary>
        /// 获取详情
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson FindRoomInfo(string Id)
        {
            ToResultJson result = new ToResultJson();
            // Reads through the cache like the edit and delete paths, so a room soft-deleted with
            // IsDelete 1 is reported as not found.
            var data = GetCacheList().Find(p => p.Id == Id && p.IsDelete == 0);
            if (data == null || string.IsNullOrWhiteSpace(data.Id))
            {
                return new ToResultJson(0, "009905", "房台信息不存在");
            }
            var dto = new RoomInfoQRCodeDto();
            dto.Id = data.Id;
            dto.RoomName = data.RoomName;
            dto.RegionID = data.RegionID;
            dto.RoomStatus = data.RoomStatus;
            //授权库默认点餐二维码扩展
            dto.RestaurantCodeType = 0;
            var restaurantQRCodeConfigModel = _RestaurantQRCodeConfigRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == data.ShopID && p.RoomID == data.Id);
            // RestaurantCodeType is derived from the stored GenerateType, reversing the save-side
            // mapping: no config gives 0, GenerateType 0 gives 1, GenerateType 1 gives 2. Any
            // other GenerateType leaves 0 but still fills in the code and path.
            if (restaurantQRCodeConfigModel != null)
            {
                //0 创建默认 1 桌台创建
                if (restaurantQRCodeConfigModel.GenerateType == 0)
                {
                    dto.RestaurantCodeType = 1;
                }
                else if(restaurantQRCodeConfigModel.GenerateType == 1)
                {
                    dto.RestaurantCodeType = 2;
                }
                dto.RestaurantCode = restaurantQRCodeConfigModel.QRCodeNumber;
                dto.RestaurantCodePath = restaurantQRCodeConfigModel.QRCodePath;

                // The default scan URL is the WeChatDomain setting plus /mp/restaurant?code= and
                // the number. For example, domain D and number 123 give D/mp/restaurant?code=123,
                // and an unset setting leaves the URL starting at /mp.
                string weburl = Configs.AppSettingsValue("WeChatDomain", "");
                string ewmUrl = weburl + "/mp/restaurant?code=" + restaurantQRCodeConfigModel.QRCodeNumber;

                //查询代理账号
                CompList comp = new CompService().FindCompInfoByID(_WorkContext.CompID);
                // When the company has an agent account whose agent record has a non-empty
                // SProgramURL, that URL replaces the default. For example, S with number 123 gives
                // S?code=123; otherwise the WeChatDomain form stays.
                if (comp != null && !string.IsNullOrEmpty(comp.AgentAccount))
                {
                    //查询代理小程序
                    CollectMoneyAuthorizationInfoDto authorizationInfoDto = new CompService().GetAgentAppIdAndSecret(comp.AgentAccount);
                    if (authorizationInfoDto != null && !string.IsNullOrEmpty(authorizationInfoDto.SProgramURL))
                    {
                        ewmUrl = authorizationInfoDto.SProgramURL + "?code=" + restaurantQRCodeConfigModel.QRCodeNumber;
                    }
                }

                dto.QRCodeUrl = ewmUrl;
            }


            // Success is returned whenever the room exists. The payload wraps the DTO together
            // with the ImageDomain setting.
            result.status = 1;
            result.code = "000000";
            result.data = new { Data = dto, ImageDomain = Configs.AppSettingsValue("ImageDomain", "") };
            return result;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Id">数据主键</param>
        public ToResultJson DelRoomInfo(string Id)
        {
            ToResultJson result = new ToResultJson();
            // Uses the same lookup and occupied-room guard as UpdateRoomInfo: a missing room gives
            // 009905 and an occupied one gives 009901.
            var data = GetCacheList().Find(p => p.Id == Id && p.IsDelete == 0);
            if (data == null || string.IsNullOrWhiteSpace(data.Id))
            {
                return new ToResultJson(0, "009905", "房台信息不存在");
            }
            if (data.RoomStatus == (int)RoomStatus.占用)
            {
                return new ToResultJson(0, "009901", "房台使用中,不可删除");
            }
            RoomInfo oldobj = data.DeepCopyByReflect();
            // Soft delete: the row stays with IsDelete 1 and delete audit fields. It therefore
            // remains in the company cache but is skipped by the lookups in this class, which all
            // require IsDelete 0.
            data.IsDelete = 1;
            data.DeleteTime = DateTime.Now.ToLongValue();
            data.DeleteUid = _WorkContext.User.UID;
            _RoomInfoRepository.Update(data);
            // The room's QR config row is removed with the room, and its registry entry is unbound
            // using the same GenerateType-based choice as UpdateRoomInfo. A failing registry call
            // is only logged.
            var restaurantQRCodeConfigModel = _RestaurantQRCodeConfigRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == data.ShopID && p.RoomID == data.Id);
            if (restaurantQRCodeConfigModel != null)
            {
                _RestaurantQRCodeConfigRepository.Delete(restaurantQRCodeConfigModel);
                //解除绑定点单二维码
                try
                {
                    var restaurantQRCode = new V8RestaurantCodesDto();
                    restaurantQRCode.Id = restaurantQRCodeConfigModel.QRCodeNumber;
                    restaurantQRCode.CompCode = "";
                    restaurantQRCode.ShopId = "";
                    restaurantQRCode.DeskNo = "";

                    if (restaurantQRCodeConfigModel.GenerateType == 0)
                    {
                        restaurantQRCode.Classify = 1;
                        new RestaurantService(_WorkContext).SaveV8RestaurantQRCode(restaurantQRCode, (int)V8RestaurantQRCodeSaveType.解除绑定);
                    }
                    else
                    {
                        restaurantQRCode.Classify = 0;
                        new RestaurantService(_WorkContext).SaveV8RestaurantQRCode(restaurantQRCode, (int)V8RestaurantQRCodeSaveType.解除绑定非点单二维码);
                    }
                }
                catch (Exception ex)
                {
                    //打个日志就好；
                    LoggerHelper.Error("删除房台二维码成功，保存授权库绑定二维码信息失败" + ex.Message, ex);
                }
            }

            
            // The cache key is removed only after a successful commit; a failed delete leaves the
            // key in place.
            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = "删除失败！";
            }
            else
            {
                result.code = "000000";
                result.msg = "删除成功！";
                RemoveCacheList();
            }
            // Logged under ActionsType.修改 with the 删除房台 label, holding the snapshot and the
            // soft-deleted entity.
            CreateLog(oldobj, data, ActionsType.修改, I18n.T("删除房台"), result.msg, (byte)result.status);
            return result;
        }

        /// <summary>
        /// 修改状态
        /// </summary>
        /// <param name="Id">房台id</param>
        /// <param name="state">状态</param>
        /// <returns></returns>
        public ToResultJson ModifyRoomState(string Id, int state)
        {
            ToResultJson result = new ToResultJson();
            // Unlike edit and delete, there is no occupied-room guard here. The state value is
            // written as given and becomes the room's RoomStatus.
            var data = GetCacheList().Find(p => p.Id == Id && p.IsDelete == 0);
            if (data == null || string.IsNullOrWhiteSpace(data.Id))
            {
                return new ToResultJson(0, "009905", "房台信息不存在");
            }
            RoomInfo oldobj = data.DeepCopyByReflect();
            data.RoomStatus = state;
            data.ModifyTime = DateTime.Now.ToLongValue();
            data.ModifyUid = _WorkContext.User.UID;
            _RoomInfoRepository.Update(data);
            // On success the cache key is removed, so the next GetCacheList call reloads the room
            // with its new status.
            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = "修改失败！";
            }
            else
            {
                result.code = "000000";
                result.msg = "修改成功！";
                RemoveCacheList();
            }
            CreateLog(oldobj, data, ActionsType.修改, I18n.T("修改房台状态"), result.msg, (byte)result.status);
            return result;
        }

        /// <summary>
        /// 切换房台主要用于开台主要用于开台
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public ToResultJson SwitchRoom(string roomId, string orderId)
        {
            // Reads the target room straight from the repository, not the cache, limited to the
            // company and to live rows. The shop is not part of this filter.
            var roomInfo = _RoomInfoRepository.Find(p => p.CompID == _WorkContext.CompID
            && p.Id == roomId
            && p.IsDelete == 0);
            if (roomInfo == null || string.IsNullOrWhiteSpace(roomInfo.Id))
            {
                return new ToResultJson(0, "009905", "房台信息不存在");
            }

            var order = _OrderLogRepository.Find(p => p.CompID == _WorkContext.CompID
              && p.Id == orderId);
            if (order == null || string.IsNullOrWhiteSpace(order.Id))
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }

            // Snapshot of the order before it moves, used as the old object in the log.
            OrderLog oldobj = order.DeepCopyByReflect();
            // Moving an order to the room it already uses is rejected with 009904 before anything
            // is staged.
            if (roomInfo.Id == order.RoomID)
            {
                return new ToResultJson(0, "009904", "切换房台的与当前房台一致");
            }

            // For a 点餐单 order, every restaurant order log row and detail row of this order gets
            // the new RoomID, with DeskNo set to the room's name rather than its Id. The details
            // loop sits inside the null check on the log rows.
            if (order.OrderType == (int)OrderType.点餐单)
            {
                //点餐单切换房台；跟着也要切换的,查询餐饮收银记录
                var restaurantOrder = _RestaurantOrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderId == order.Id, null, true);
                if (restaurantOrder != null)
                {
                    foreach (var item in restaurantOrder)
                    {
                        item.RoomID = roomInfo.Id;
                        item.DeskNo = roomInfo.RoomName;
                        _RestaurantOrderLogRepository.Update(item);
                    }

                    //修改点餐单详情
                    foreach (var item in _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == order.Id, null, true))
                    {
                        item.RoomID = roomInfo.Id;
                        item.DeskNo = roomInfo.RoomName;
                        _RestaurantOrderDetailRepository.Update(item);
                    }
                }
            }
            // The target room is set to RoomStatus.占用 whatever its current status.
            roomInfo.RoomStatus = (int)RoomStatus.占用;
            _RoomInfoRepository.Update(roomInfo);
            // Only free the room the order is leaving if no other order in this company still uses
            // it. Such an order is one that is ordered or opened (已下单 or 已开台), not revoked, and
            // not this order. The check reads order.RoomID, which still holds the old room here.
            // Moving the order.RoomID assignment after this block above it would make the check test the target room
            // instead.
            if (!_OrderLogRepository.GetAll().Any(p => p.CompID == _WorkContext.CompID && p.Id != order.Id && (p.IsResting == (int)OrderRestState.已下单 || p.IsResting == (int)OrderRestState.已开台) && p.RevokeState == 0 && p.RoomID == order.RoomID))
            {
                // The old room is released only if it is found among the company's live rooms by
                // the order's current RoomID.
                var roominfo_another = _RoomInfoRepository.Find(p => p.CompID == _WorkContext.CompID
                && p.IsDelete == 0
                && p.Id == order.RoomID);
                if (roominfo_another != null && !string.IsNullOrWhiteSpace(roominfo_another.Id))
                {
                    roominfo_another.RoomStatus = (int)RoomStatus.空闲;
                    _RoomInfoRepository.Update(roominfo_another);
                }
            }
            // The order's room is changed only after the old room has been checked and released.
            // The check for other orders in the old room above depends on this order of steps.
            order.RoomID = roomInfo.Id;
            order.RoomName = roomInfo.RoomName;
            _OrderLogRepository.Update(order);
            ToResultJson result = new ToResultJson();
            // One commit writes the order, both room status changes and any restaurant rows. The
            // cache key is cleared only on success.
            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = "切换房台失败！";
            }
            else
            {
                result.code = "000000";
                result.msg = "切换房台成功！";
                RemoveCacheList();
            }
            // The log records the order, not the rooms, as both the old and new object.
            CreateLog(oldobj, order, ActionsType.修改, I18n.T("切换房台"), result.msg, (byte)result.status);
            return result;
        }

        #endregion
        #region 缓存

        /// <summary>
        /// 获取缓存
        /// </summary>
        /// <returns></returns>
        public List<RoomInfo> GetCacheList()
        {
            // The cache key is the lowercased CompCode plus :RoomInfo:All; for example, code AbC
            // gives abc:RoomInfo:All. On a miss, GetList fills it with every room of the company,
            // deleted or not, across all shops.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:RoomInfo:All", () => { return GetList(); });
        }


        /// <summary>
        /// 删除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // Removes the same key GetCacheList builds, so the two key formats must stay identical
            // for the cache to be cleared.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:RoomInfo:All");
        }

        #endregion
        #region 公共方法

        /// <summary>
        /// Checks the name against live rooms of the current shop in the cached list, comparing
        /// RoomName exactly and case-sensitively. On an add any match counts. On an edit the room's
        /// own row is excluded, so saving room x under its current name A1 finds no clash, while
        /// renaming it to another room's name does.
        /// </summary>
        private bool IsExistVenueName(RoomInfoInputDto model)
        {
            var allList = GetCacheList().Where(p => p.ShopID == _WorkContext.ShopID && p.IsDelete == 0);
            if (allList != null && allList.Count() > 0)
            {
                //添加保留数量
                if (string.IsNullOrWhiteSpace(model.Id))
                {
                    // A blank model.Id marks an add, the same test SaveRoomInfo uses to choose
                    // AddRoomInfo.
                    var data_num = allList.Where(p => p.RoomName == model.RoomName).Count();
                    if (data_num > 0)
                    {
                        return true;
                    }
                }
                else //修改保留数量
                {
                    var data_num = allList.Where(p => p.RoomName == model.RoomName && p.Id != model.Id).Count();
                    if (data_num > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 按企业查询房台数据
        /// </summary>
        /// <returns></returns>
        private List<RoomInfo> GetList()
        {
            // Loads every room of the company, including soft-deleted rows and rooms of all shops;
            // each caller filters by shop and IsDelete itself.
            return _RoomInfoRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }

        #endregion
        #endregion
    }
}
