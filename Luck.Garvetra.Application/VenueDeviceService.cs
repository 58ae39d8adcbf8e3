using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Venue;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using System.Collections.Generic;
using Luck.Common.Extensions;
using Luck.TuyaIoT;
using Luck.Common.Log4Net;
using Luck.Server.DTO;
using System;
using System.Threading;
using Luck.Common.Utility;
using System.Linq;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Service for the devices attached to venues. Most methods read non-deleted VenueDeviceInfo
    /// rows for the current company, call the device cloud through TuyaIoTApiHelper when live state
    /// or control is needed, stage changes with _VenueDeviceInfoRepository.Update or Create, and
    /// then persist everything with a single _UnitOfWork.Commit. A device's state is kept as two
    /// integers, DeviceOnline and DeviceStatus: 1 means Yes, 0 means No, and SharedNotHaveValue
    /// marks a venue without devices or a failed lookup.
    /// </summary>
    public class VenueDeviceService : ServiceBase
    {
        /// <summary>
        /// Built over both the write and read contexts of the unit of work. Changes staged through
        /// it are saved only when _UnitOfWork.Commit runs.
        /// </summary>
        protected readonly IVenueDeviceInfoRepository _VenueDeviceInfoRepository;
        /// <summary>
        /// Dapper helper for MySql, created against the read connection string of the work context.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// Both helpers are created per service instance from the work context passed in, so all
        /// queries use that context's CompID, ShopID and UID.
        /// </summary>
        public VenueDeviceService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _GarvetraDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
            _VenueDeviceInfoRepository = new VenueDeviceInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }



        /// <summary>
        /// 查询场地设备状态
        /// </summary>
        /// <returns></returns>
        public List<VenueDeviceStateDto> GetVenueDeviceStateList()
        {
            // Regions drive the output. Each region yields exactly one VenueDeviceStateDto, even
            // when it has no venues, and venues are attached to a region by matching RegionID to
            // the region's Id.
            List<VenueRegionDto> venueRegionList = new VenueRegionService(_WorkContext).GetVenueRegionList();
            List<VenueInfo> venueInfoList = new VenueInfoService(_WorkContext).GetVenueListByShopID();
            // With no regions the result is an empty list, even if venues or devices exist.
            if (venueRegionList == null || !venueRegionList.Any())
            {
                return new List<VenueDeviceStateDto>();
            }

            // All devices for the company and shop are loaded in one query and then filtered in
            // memory for each venue, so the loop makes no further database calls.
            List<VenueDeviceInfo> deviceList= _VenueDeviceInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID==_WorkContext.ShopID && p.IsDelete == 0);

            List<VenueDeviceStateDto> resultList = new List<VenueDeviceStateDto>();
            foreach (var item in venueRegionList)
            {
                VenueDeviceStateDto dto = new VenueDeviceStateDto();
                dto.RegionName = item.RegionName;
                dto.VenueList = new List<VenueInfoStateDto>();
                if (venueInfoList != null && venueInfoList.Any())
                {
                    var regionVenueInfoList = venueInfoList.Where(p => p.RegionID == item.Id);
                    if (regionVenueInfoList != null && regionVenueInfoList.Any())
                    {
                        foreach (var itm in regionVenueInfoList)
                        {
                            VenueInfoStateDto vdto = new VenueInfoStateDto();
                            vdto.Id = itm.Id;
                            vdto.VenueName = itm.VenueName;
                            // Three-state rule, also used by FindVenueDeviceState. A venue with no
                            // device gets SharedNotHaveValue. A venue where any one device has
                            // DeviceOnline 1 and DeviceStatus 1 gets Yes. Every other venue gets
                            // No. Example: a venue with one device online and on, and one device
                            // offline, is Yes.
                            if (deviceList == null || !deviceList.Any() || !deviceList.Any(p => p.VenueID == itm.Id))
                            {
                                vdto.VenueDeviceState = SharedNotHaveEnum.SharedNotHaveValue.ToInt();
                            }
                            else if(deviceList.Any(p => p.VenueID == itm.Id && p.DeviceOnline==1 && p.DeviceStatus==1))
                            {
                                vdto.VenueDeviceState = SharedYesOrNoEnum.Yes.ToInt(); ;
                            }
                            else
                            {
                                vdto.VenueDeviceState = SharedYesOrNoEnum.No.ToInt();
                            }
                            dto.VenueList.Add(vdto);
                        }
                    }
                }
                resultList.Add(dto);
            }
            return resultList;
        }

        /// <summary>
        /// 根据场地ID查找设备信息
        /// </summary>
        /// <param name="venueId"></param>
        /// <returns></returns>
        public List<VenueDeviceInfoDto> GetVenueDeviceList(string venueId)
        {
            // The query is restricted only by CompID, the given venue and IsDelete. Unlike
            // GetVenueDeviceStateList, it does not filter on ShopID.
            List<VenueDeviceInfo> venueDeviceInfoList = _VenueDeviceInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.VenueID == venueId && p.IsDelete == 0);

            // An unknown venue, or a venue without devices, yields an empty list rather than null.
            if (venueDeviceInfoList == null || !venueDeviceInfoList.Any())
            {
                return new List<VenueDeviceInfoDto>();
            }
            List<VenueDeviceInfoDto> resultList = new List<VenueDeviceInfoDto>();
            foreach (var item in venueDeviceInfoList)
            {
                VenueDeviceInfoDto vdto = new VenueDeviceInfoDto();
                vdto.Id = item.Id;
                vdto.VenueID = item.VenueID;
                vdto.DeviceID = item.DeviceID;
                vdto.DeviceName = item.DeviceName;
                vdto.DeviceStatus = item.DeviceStatus;
                vdto.DeviceOnline = item.DeviceOnline;
                resultList.Add(vdto);
            }
            return resultList;
        }

        /// <summary>
        /// 刷新场地设备状态
        /// </summary>
        /// <returns></returns>
        public ToResultJson RefreshVenueDeviceState(string deviceIds)
        {
            // deviceIds is a semicolon-separated list, for example "a;b" becomes ["a","b"]. A null
            // argument throws a NullReferenceException here.
            string[] deviceIdArr= deviceIds.Split(';').ToArray();
            // Matches every non-deleted company record whose DeviceID is one of the split values.
            // If none match, the method returns an error without committing.
            List<VenueDeviceInfo> venueDeviceInfoList = _VenueDeviceInfoRepository.Get(p => p.CompID == _WorkContext.CompID && deviceIdArr.Contains(p.DeviceID) && p.IsDelete == 0);

            if (venueDeviceInfoList == null || !venueDeviceInfoList.Any())
            {
                return new ToResultJson(ToResultType.Error, "009901", "设备不存在");
            }
            List<VenueDeviceInfoDto> resultList = new List<VenueDeviceInfoDto>();
            foreach (var item in venueDeviceInfoList)
            {
                // The switch function code depends on the stored ProductID. It is read before the
                // refresh below can replace ProductID.
                string deviceCode= new ToyaIoTFunctionsJson().GetToyaIoTFunctionsCode(item.ProductID, ToyaIoTFunctionsType.Switch.ToString());
                string errmsg = "";
                // FindVenueDeviceInfo returns an empty entity instead of null when it fails, so
                // failure is detected below by a blank DeviceID and errmsg is not read.
                VenueDeviceInfo newDevice =FindVenueDeviceInfo(item.DeviceID,out errmsg);
                if (newDevice != null && !string.IsNullOrWhiteSpace(newDevice.DeviceID))
                {
                    if(item.DeviceOnline == 0 && newDevice.DeviceStatus == 1 && newDevice.DeviceOnline == 1)
                    {
                        List<TuyaDeviceCommand> resultCommand = new List<TuyaDeviceCommand>();
                        resultCommand.Add(new TuyaDeviceCommand
                        {
                            code = deviceCode,
                            value =true
                        });
                        new TuyaIoTApiHelper().PostDeviceCommands(item.DeviceID, resultCommand);
                    }
                    // Copies the cloud values onto the tracked entity, and Update stages them for
                    // the commit below.
                    item.DeviceID= newDevice.DeviceID;
                    item.DeviceName= newDevice.DeviceName;
                    item.ProductID = newDevice.ProductID;
                    item.ProductName = newDevice.ProductName;
                    item.DeviceOnline = newDevice.DeviceOnline;
                    item.DeviceStatus = newDevice.DeviceStatus;
                    _VenueDeviceInfoRepository.Update(item);
                }
                else
                {
                    // When the cloud lookup fails, both fields are set to SharedNotHaveValue
                    // rather than 0, and the row is still saved.
                    item.DeviceOnline = SharedNotHaveEnum.SharedNotHaveValue.ToInt();
                    item.DeviceStatus = SharedNotHaveEnum.SharedNotHaveValue.ToInt();
                    _VenueDeviceInfoRepository.Update(item);
                }

                // The DTO is built after the update, so it shows either the refreshed values or
                // the SharedNotHaveValue markers.
                VenueDeviceInfoDto vdto = new VenueDeviceInfoDto();
                vdto.Id = item.Id;
                vdto.VenueID = item.VenueID;
                vdto.DeviceID = item.DeviceID;
                vdto.DeviceName = item.DeviceName;
                vdto.DeviceStatus = item.DeviceStatus;
                vdto.DeviceOnline = item.DeviceOnline;
                resultList.Add(vdto);
            }

            ToResultJson dtoJson = new ToResultJson();
            dtoJson.status = _UnitOfWork.Commit() ? SharedYesOrNoEnum.Yes.ToInt() : 0;
            if (dtoJson.status != SharedYesOrNoEnum.Yes.ToInt())
            {
                dtoJson.code = "009902";
                dtoJson.msg = "操作失败！";
            }
            else
            {
                dtoJson.code = "000000";
                dtoJson.msg = "操作成功！";
                dtoJson.data = resultList;
            }
            return dtoJson;
        }

        /// <summary>
        /// 添加场地设备
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson AddVenueDeviceInfo(Luck.Garvetra.DTO.AddVenueDeviceDto inputDto)
        {

            // The target venue must be found by VenueInfoService.GetById. A null result or a blank
            // Id ends the call with an error before any cloud call.
            VenueInfoInputDto newDto = new VenueInfoService(_WorkContext).GetById(inputDto.VenueID);
            if (newDto == null || string.IsNullOrWhiteSpace(newDto.Id))
            {
                return new ToResultJson(ToResultType.Error, "009905", "场地信息不存在");
            }

            // Duplicate check across the whole company, not only this venue or shop. Any
            // non-deleted record with the same DeviceID blocks the add.
            VenueDeviceInfo entity = _VenueDeviceInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.DeviceID == inputDto.DeviceID && p.IsDelete == 0);
            if (entity != null && !string.IsNullOrWhiteSpace(entity.Id))
            {
                return new ToResultJson(ToResultType.Error, "009901", "该设备ID已存在系统中");
            }

            string errmsg = "";
            // entity is reused to hold the cloud result. On failure errmsg is non-empty and the
            // empty entity is discarded by the return below.
            entity= FindVenueDeviceInfo(inputDto.DeviceID,out errmsg);
            if (!string.IsNullOrWhiteSpace(errmsg))
            {
                return new ToResultJson(ToResultType.Error, "009905", errmsg);
            }
            // The cloud supplies the device fields. The id, venue, creator, timestamp and company
            // and shop scope are filled here from the work context.
            entity.Id = IdWorker.Current.nextId();
            entity.VenueID = newDto.Id;
            entity.CreateUid = _WorkContext.UID;
            entity.CreateTime = DateTime.Now.ToLongValue();
            entity.ShopID = _WorkContext.ShopID;
            entity.CompID = _WorkContext.CompID;

            // The response DTO is copied before Create and Commit, so it carries the values read
            // from the cloud.
            VenueDeviceInfoDto vdto = new VenueDeviceInfoDto();
            vdto.Id = entity.Id;
            vdto.VenueID = entity.VenueID;
            vdto.DeviceID = entity.DeviceID;
            vdto.DeviceName = entity.DeviceName;
            vdto.DeviceStatus = entity.DeviceStatus;
            vdto.DeviceOnline = entity.DeviceOnline;

            _VenueDeviceInfoRepository.Create(entity);
            ToResultJson rejson = new ToResultJson();
            rejson.status = _UnitOfWork.Commit() ? SharedYesOrNoEnum.Yes.ToInt() : 0;
            if (rejson.status != SharedYesOrNoEnum.Yes.ToInt())
            {
                rejson.code = "009902";
                rejson.msg = "添加失败！";
            }
            else
            {
                rejson.code = "000000";
                rejson.msg = "添加成功！";
                // DeviceState is computed by FindVenueDeviceState for the venue after the commit,
                // using the three-state rule.
                var reObj = new
                {
                    Device = vdto,
                    DeviceState = FindVenueDeviceState(newDto.Id)
                };
                rejson.data = reObj;
            }

            //添加日志
            CreateLog(null, entity, ActionsType.Add, I18n.T("新增场地设备"), rejson.msg, (byte)rejson.status);
            return rejson;
        }


        /// <summary>
        /// Never returns null. On any failure it returns an empty VenueDeviceInfo and sets errmsg,
        /// so callers test either errmsg or a blank DeviceID. On success errmsg stays empty.
        /// </summary>
        public VenueDeviceInfo FindVenueDeviceInfo(string deviceId, out string errmsg)
        {
            errmsg = "";
            TuyaIoTApiHelper tuyaIoTApiHelper = new TuyaIoTApiHelper();
            // One cloud request per call. The response carries a success flag, a message in msg_zh
            // and the device JSON in resultjson.
            var djson = tuyaIoTApiHelper.FindDeviceInfo(deviceId);
            if (!djson.success)
            {
                errmsg = string.Format("获取设备详情失败：{0}", djson.msg_zh);
                return new VenueDeviceInfo();
            }

            // Deserialised with Json.NET. A JSON null gives a null object, which is handled below,
            // while malformed JSON makes DeserializeObject throw.
            TuyaIoTDevicesInfo deviceEntity = JsonConvert.DeserializeObject<TuyaIoTDevicesInfo>(djson.resultjson);
            if (deviceEntity == null)
            {
                errmsg = string.Format("获取设备详情失败");
                return new VenueDeviceInfo();
            }

            VenueDeviceInfo entity = new VenueDeviceInfo();
            entity.DeviceID = deviceEntity.id;
            entity.DeviceName = deviceEntity.name;
            entity.ProductID = deviceEntity.product_id;
            entity.ProductName = deviceEntity.product_name;
            // The cloud's online flag becomes 1 (Yes) or 0.
            entity.DeviceOnline = deviceEntity.online ? SharedYesOrNoEnum.Yes.ToInt() : 0;
            // DeviceStatus is 1 only when the device is online, its product has a switch code, and
            // the status entry with that code has the value "true". Example: online with entry
            // "true" gives 1; online with "false", a missing entry or no switch code gives 0;
            // offline gives 0 whatever the switch reports.
            if (deviceEntity.online)
            {
                var deviceCode = new ToyaIoTFunctionsJson().GetToyaIoTFunctionsCode(deviceEntity.product_id, ToyaIoTFunctionsType.Switch.ToString());
                if (string.IsNullOrWhiteSpace(deviceCode))
                {
                    entity.DeviceStatus = 0;
                }
                else
                {
                    var newDevice = deviceEntity.status.FirstOrDefault(p => p.code == deviceCode);
                    if (newDevice != null)
                    {
                        entity.DeviceStatus = (newDevice.value == "true") ? SharedYesOrNoEnum.Yes.ToInt() : 0;
                    }
                    else
                    {
                        entity.DeviceStatus = 0;
                    }
                }
            }
            else
            {
                entity.DeviceStatus = 0;
            }

            return entity;
        }

        /// <summary>
        /// 操作一个场地设备
        /// </summary>
        /// <returns></returns>
        public ToResultJson GovernVenueDevice(string Id, int type)
        {

            // Looks up the record by its own Id, not by DeviceID, and only among the company's
            // non-deleted rows.
            VenueDeviceInfo newEntity = _VenueDeviceInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id && p.IsDelete == 0);
            if (newEntity == null || string.IsNullOrWhiteSpace(newEntity.Id))
            {
                return new ToResultJson(ToResultType.Error, "009905", "设备信息不存在");
            }

            // Deep copy taken before any change, so the log at the end receives the before and
            // after state.
            VenueDeviceInfo oldEntity = newEntity.DeepCopyByReflect<VenueDeviceInfo>();

            // One switch code, used by the on branch, the off branch and the re-send in the
            // refresh branch.
            string deviceCode = new ToyaIoTFunctionsJson().GetToyaIoTFunctionsCode(newEntity.ProductID, ToyaIoTFunctionsType.Switch.ToString());
            List<TuyaDeviceCommand> resultCommand = new List<TuyaDeviceCommand>();
            string typeStr = "";

            // Switch-on: a successful command records online 1 and status 1. A failed command
            // records both as 0, so a device that rejects the command is stored as offline.
            if (type == LampOperationeTypeEnum.On.ToInt())//打开设备
            {

                typeStr = "打开设备";
                resultCommand = new List<TuyaDeviceCommand>();
                resultCommand.Add(new TuyaDeviceCommand
                {
                    code = deviceCode,
                    value = true
                });
                var json = new TuyaIoTApiHelper().PostDeviceCommands(newEntity.DeviceID, resultCommand);
                if (json.success)
                {
                    newEntity.DeviceOnline = 1;
                    newEntity.DeviceStatus = 1;
                }
                else
                {
                    newEntity.DeviceOnline = 0;
                    newEntity.DeviceStatus = 0;
                }
                _VenueDeviceInfoRepository.Update(newEntity);
            }
            else if (type == LampOperationeTypeEnum.Off.ToInt())//关闭设备
            {

                // Switch-off: success records online 1 and status 0. Failure again records both as
                // 0.
                typeStr = "关闭设备";
                resultCommand = new List<TuyaDeviceCommand>();
                resultCommand.Add(new TuyaDeviceCommand
                {
                    code = deviceCode,
                    value = false
                });
                var json = new TuyaIoTApiHelper().PostDeviceCommands(newEntity.DeviceID, resultCommand);
                if (json.success)
                {
                    newEntity.DeviceOnline = 1;
                    newEntity.DeviceStatus = 0;
                }
                else
                {
                    newEntity.DeviceOnline = 0;
                    newEntity.DeviceStatus = 0;
                }
                _VenueDeviceInfoRepository.Update(newEntity);
            }
            else if (type == 3)//刷新设备
            {
                // Type 3 re-reads the device from the cloud. If that fails, the method returns
                // before any Update or Commit, so nothing is saved and nothing is logged.
                typeStr = "刷新设备";
                string errmsg = "";
                VenueDeviceInfo deviceEntity = FindVenueDeviceInfo(newEntity.DeviceID, out errmsg);
                if (deviceEntity == null || string.IsNullOrWhiteSpace(deviceEntity.DeviceID) || !string.IsNullOrWhiteSpace(errmsg))
                {
                    return new ToResultJson(ToResultType.Error, "009902", "刷新设备失败：" + errmsg);
                }
                if (newEntity.DeviceOnline == 0 && deviceEntity.DeviceStatus == 1 && deviceEntity.DeviceOnline == 1)
                {
                    resultCommand = new List<TuyaDeviceCommand>();
                    resultCommand.Add(new TuyaDeviceCommand
                    {
                        code = deviceCode,
                        value = true
                    });
                    new TuyaIoTApiHelper().PostDeviceCommands(newEntity.DeviceID, resultCommand);
                }

                newEntity.DeviceID = deviceEntity.DeviceID;
                newEntity.DeviceName = deviceEntity.DeviceName;
                newEntity.ProductID = deviceEntity.ProductID;
                newEntity.ProductName = deviceEntity.ProductName;
                newEntity.DeviceOnline = deviceEntity.DeviceOnline;
                newEntity.DeviceStatus = deviceEntity.DeviceStatus;
                _VenueDeviceInfoRepository.Update(newEntity);
            }
            else if (type == 4)//删除设备
            {
                // Type 4 is a soft delete. Because every query in this service filters on IsDelete
                // == 0, the row disappears from all later reads.
                typeStr = "删除设备";
                newEntity.IsDelete = 1;
                newEntity.DeleteUid = _WorkContext.UID;
                newEntity.DeleteTime = DateTime.Now.ToLongValue();
                _VenueDeviceInfoRepository.Update(newEntity);
            }
            else
            {
                // Any other type returns an error with no commit and no log.
                return new ToResultJson(ToResultType.Error, "009901");
            }
            
            // The error values set here are replaced in both branches below once the commit result
            // is known.
            ToResultJson rejson = new ToResultJson(ToResultType.Error, "009901");
            rejson.status = _UnitOfWork.Commit() ? SharedYesOrNoEnum.Yes.ToInt() : 0;
            if (rejson.status != SharedYesOrNoEnum.Yes.ToInt())
            {
                rejson.code = "009902";
                rejson.msg = "操作失败！";
            }
            else
            {
                rejson.code = "000000";
                rejson.msg = "操作成功！";
                // Device is omitted after a delete. DeviceState is recomputed for the venue after
                // the commit, so a deleted device no longer counts.
                var reObj = new
                {
                    VenueId = newEntity.VenueID,
                    Device = type == 4 ? null : newEntity,
                    DeviceState = FindVenueDeviceState(newEntity.VenueID)
                };
                rejson.data = reObj;
            }

            //添加日志
            CreateLog(oldEntity, newEntity, type == 4 ? ActionsType.Edit : ActionsType.Delete, I18n.T("操作场地设备"), rejson.msg + typeStr, (byte)rejson.status);
            return rejson;
        }



        /// <summary>
        /// 操作全部场地设备
        /// </summary>
        /// <returns></returns>
        public ToResultJson GovernAllVenueDevice(string venueId,int type)
        {
            // Every non-deleted device of the venue. An empty result ends the call with an error
            // before any command is sent.
            List<VenueDeviceInfo> entity = _VenueDeviceInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.VenueID == venueId && p.IsDelete == 0);

            if (entity == null || !entity.Any())
            {
                return new ToResultJson(ToResultType.Error, "009905", "该场地暂无设备信息，不可进行此操作");
            }

            var oldEntity = entity.DeepCopyByReflect<List<VenueDeviceInfo>>();

            // Serves only as a guard, requiring at least one device stored as online. The loop
            // below sends commands to every device in entity, including offline ones.
            var newEntity = entity.Where(p => p.DeviceOnline == SharedYesOrNoEnum.Yes.ToInt());

            if (newEntity == null || !newEntity.Any())
            {
                return new ToResultJson(ToResultType.Error, "009905", "该场地设备都为离线状态，不可进行此操作");
            }
            string deviceCode = "";
            List<TuyaDeviceCommand> resultCommand = new List<TuyaDeviceCommand>();
            // One API helper instance serves every device in the loop.
            TuyaIoTApiHelper tuyaIoTApiHelper = new TuyaIoTApiHelper();

            foreach (var item in entity)
            {
                deviceCode = new ToyaIoTFunctionsJson().GetToyaIoTFunctionsCode(item.ProductID, ToyaIoTFunctionsType.Switch.ToString());
                resultCommand = new List<TuyaDeviceCommand>();
                // Per-device results use the same rules as GovernVenueDevice. If type is neither
                // On nor Off, no command is sent and nothing is staged, yet the commit below still
                // runs and the message uses the close text.
                if (type == LampOperationeTypeEnum.On.ToInt())//打开设备
                {
                    resultCommand = new List<TuyaDeviceCommand>();
                    resultCommand.Add(new TuyaDeviceCommand
                    {
                        code = deviceCode,
                        value = true
                    });
                    var json = tuyaIoTApiHelper.PostDeviceCommands(item.DeviceID, resultCommand);
                    if (json.success)
                    {
                        item.DeviceOnline = 1;
                        item.DeviceStatus = 1;
                    }
                    else
                    {
                        item.DeviceOnline = 0;
                        item.DeviceStatus = 0;
                    }
                    _VenueDeviceInfoRepository.Update(item);
                }
                else if (type == LampOperationeTypeEnum.Off.ToInt())
                {
                    resultCommand = new List<TuyaDeviceCommand>();
                    resultCommand.Add(new TuyaDeviceCommand
                    {
                        code = deviceCode,
                        value = false
                    });
                    var json = tuyaIoTApiHelper.PostDeviceCommands(item.DeviceID, resultCommand);

                    if (json.success)
                    {
                        item.DeviceOnline = 1;
                        item.DeviceStatus = 0;
                    }
                    else
                    {
                        item.DeviceOnline = 0;
                        item.DeviceStatus = 0;
                    }
                    _VenueDeviceInfoRepository.Update(item);
                }
            }




            // On success the data holds the whole device list. DeviceState is Yes for On and No
            // otherwise, taken from the requested type rather than from the per-device command
            // results.
            ToResultJson dtoJson = new ToResultJson(ToResultType.Error, "009901");
            dtoJson.status = _UnitOfWork.Commit() ? SharedYesOrNoEnum.Yes.ToInt() : 0;
            if (dtoJson.status != SharedYesOrNoEnum.Yes.ToInt())
            {
                dtoJson.code = "009902";
                dtoJson.msg = type == LampOperationeTypeEnum.On.ToInt() ? "打开操作失败！" : "关闭操作失败！";
            }
            else
            {
                dtoJson.code = "000000";
                dtoJson.msg = type == LampOperationeTypeEnum.On.ToInt() ? "打开操作成功！" : "关闭操作成功！";
                var reObj = new
                {
                    Device = entity,
                    DeviceState = type == LampOperationeTypeEnum.On.ToInt() ? SharedYesOrNoEnum.Yes.ToInt() : SharedYesOrNoEnum.No.ToInt()
                };
                dtoJson.data = reObj;
            }

            //添加日志
            CreateLog(null, null, ActionsType.Delete, I18n.T("操作场地设备"), dtoJson.msg, (byte)dtoJson.status);
            return dtoJson;
        }

        /// <summary>
        /// 刷新所有场地设备状态
        /// </summary>
        /// <returns></returns>
        public ToResultJson RefreshAllVenueDeviceState(string venueId)
        {
            // With no devices, vstate stays SharedNotHaveValue. The commit still runs with nothing
            // staged and success is returned with that state.
            int vstate = SharedNotHaveEnum.SharedNotHaveValue.ToInt();
            List<VenueDeviceInfo> venueDeviceInfoList = _VenueDeviceInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.VenueID == venueId && p.IsDelete == 0);

            if (venueDeviceInfoList == null || !venueDeviceInfoList.Any())
            {
                vstate = SharedNotHaveEnum.SharedNotHaveValue.ToInt();

            }
            else
            {
                // Devices are refreshed in list order, and vstate is reset to No at the start of
                // each pass. The loop stops at the first device whose refreshed status is Yes.
                // Example: with three devices where the second is on, the first two are updated,
                // the third is not refreshed, and the state is Yes.
                foreach (var item in venueDeviceInfoList)
                {
                    vstate = SharedYesOrNoEnum.No.ToInt();
                    string errmsg = "";
                    VenueDeviceInfo newDevice = FindVenueDeviceInfo(item.DeviceID, out errmsg);
                    // Any failed lookup returns an error immediately. Updates staged for earlier
                    // devices are not committed by this call.
                    if (newDevice == null || string.IsNullOrWhiteSpace(newDevice.DeviceID) || !string.IsNullOrWhiteSpace(errmsg))
                    {
                        return new ToResultJson(ToResultType.Error, "009902", "刷新设备失败：" + errmsg);
                    }

                    item.DeviceID = newDevice.DeviceID;
                    item.DeviceName = newDevice.DeviceName;
                    item.ProductID = newDevice.ProductID;
                    item.ProductName = newDevice.ProductName;
                    item.DeviceOnline = newDevice.DeviceOnline;
                    item.DeviceStatus = newDevice.DeviceStatus;
                    _VenueDeviceInfoRepository.Update(item);

                    // Only DeviceStatus is tested. FindVenueDeviceInfo sets status 1 only for
                    // online devices, so status Yes here also means online.
                    if (newDevice.DeviceStatus == SharedYesOrNoEnum.Yes.ToInt())
                    {
                        vstate = SharedYesOrNoEnum.Yes.ToInt();
                        break;
                    }
                }

            }


            ToResultJson rejson = new ToResultJson(ToResultType.Error, "009901");
            rejson.status = _UnitOfWork.Commit() ? SharedYesOrNoEnum.Yes.ToInt() : 0;
            if (rejson.status != SharedYesOrNoEnum.Yes.ToInt())
            {
                rejson.code = "009902";
                rejson.msg = "刷新失败！";
            }
            else
            {
                rejson.code = "000000";
                rejson.msg = "操作成功！";
                var reObj = new
                {
                    DeviceState = vstate
                };
                rejson.data = reObj;
            }
            return rejson;
        }

        /// <summary>
        /// 获取一个场地的设备在线状态
        /// </summary>
        /// <param name="venueId"></param>
        /// <returns></returns>
        public int FindVenueDeviceState(string venueId)
        {
            // Works only from stored records, with no cloud call. It applies the same three-state
            // rule as GetVenueDeviceStateList. Example: devices (online 1, status 0) and (online
            // 0, status 0) give No.
            int vstate = SharedNotHaveEnum.SharedNotHaveValue.ToInt();
            List<VenueDeviceInfo> venueDeviceInfoList = _VenueDeviceInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.VenueID == venueId && p.IsDelete == 0);

            if (venueDeviceInfoList == null || !venueDeviceInfoList.Any())
            {
                vstate = SharedNotHaveEnum.SharedNotHaveValue.ToInt();
            }
            else if (venueDeviceInfoList.Any(p=>p.DeviceOnline==SharedYesOrNoEnum.Yes.ToInt() && p.DeviceStatus == SharedYesOrNoEnum.Yes.ToInt()))
            {
                vstate = SharedYesOrNoEnum.Yes.ToInt();
            }
            else
            {
                vstate = SharedYesOrNoEnum.No.ToInt();
            }
            return vstate;
        }


        /// <summary>
        /// 消费产生场地设备状态
        /// </summary>
        /// <returns></returns>
        public void ConsumeVenueDeviceState(ConsumeVenueDeviceStateDto dto)
        {
            try
            {
                // Reads the company's service logs for the current AgentTag. The work starts only
                // if an entry with that ServiceName exists whose IsPermanent is 0 or 1 for any
                // shop, or 2 or 3 with a ShopID equal to the current shop.
                var compVslogs = new CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);
                if (compVslogs.Any(p => p.ServiceName == "智能灯控" && ((p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3)) || p.IsPermanent == 0 || p.IsPermanent == 1)))
                {
                    // The device work runs on a new thread, so the caller returns without waiting
                    // for cloud calls. Exceptions thrown on that thread are not caught by this
                    // try. The thread uses this instance's work context, repository and unit of
                    // work.
                    Thread thread = new Thread(ConsumeVenueDeviceStateByThread);
                    thread.Start(dto);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }


        }
        private void ConsumeVenueDeviceStateByThread(object argument)
        {
            // Runs on the worker thread, so a null argument throws there and not to the original
            // caller.
            if (argument == null)
            {
                throw new Exception("控制场地设备状态异常:信息为空");
            }
            //开台自动打开灯、关闭灯
            ConsumeVenueDeviceStateDto model = argument as ConsumeVenueDeviceStateDto;
            // The settings supply IsAutoOpen, IsAutoClose and CloseDelayTime for the two branches
            // below.
            VenueSetting setting = new VenueSettingService(_WorkContext).GetOne();
            List<VenueDeviceInfo> venueDeviceInfoList = _VenueDeviceInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.VenueID == model.VenueID && p.IsDelete == 0, null, false);
            if (venueDeviceInfoList != null && venueDeviceInfoList.Any())
            {

                // Open branch: runs when model.Type is Yes and auto-open is enabled. Each device
                // gets switch-on. A failure is logged and skipped, and a success sets only
                // DeviceStatus to 1, leaving DeviceOnline unchanged. One commit follows the loop,
                // and a failed commit is only logged.
                if (model.Type == SharedYesOrNoEnum.Yes.ToInt() && setting.IsAutoOpen == SharedYesOrNoEnum.Yes.ToInt())
                {
                    foreach (var item in venueDeviceInfoList)
                    {
                        string deviceCode = new ToyaIoTFunctionsJson().GetToyaIoTFunctionsCode(item.ProductID, ToyaIoTFunctionsType.Switch.ToString());

                        List<TuyaDeviceCommand> resultCommand = new List<TuyaDeviceCommand>();
                        resultCommand.Add(new TuyaDeviceCommand
                        {
                            code = deviceCode,
                            value = true
                        });
                        var tjson = new TuyaIoTApiHelper().PostDeviceCommands(item.DeviceID, resultCommand);
                        if (!tjson.success)
                        {
                            LoggerHelper.Redis(string.Format("开台自动开灯失败--{0}：{1}", item.DeviceName,tjson.msg_zh));
                            continue;
                        }
                        item.DeviceStatus = 1;
                        _VenueDeviceInfoRepository.Update(item);
                    }
                    if (!_UnitOfWork.Commit())
                    {
                        LoggerHelper.Error(string.Format("开台自动开灯修改设备状态失败"));
                    }
                }
                // Close branch: runs when model.Type is No and auto-close is enabled. Type cannot
                // be both Yes and No, so at most one of the two branches runs per call.
                if (model.Type == SharedYesOrNoEnum.No.ToInt() && setting.IsAutoClose == SharedYesOrNoEnum.Yes.ToInt())
                {
                    foreach (var item in venueDeviceInfoList)
                    {

                        List<TuyaDeviceCommand> resultCommand = new List<TuyaDeviceCommand>();
                        TuyaIoTResponseParam cjson;
                        // With a positive delay, the device is first read from the cloud. Devices
                        // whose lookup fails are logged and skipped, and devices that are offline
                        // or already off are skipped.
                        if (setting.CloseDelayTime > 0)
                        {
                            string errmsg = "";
                            VenueDeviceInfo newEntity = FindVenueDeviceInfo(item.DeviceID, out errmsg);
                            if (newEntity == null || string.IsNullOrWhiteSpace(newEntity.DeviceID) || !string.IsNullOrWhiteSpace(errmsg))
                            {
                                LoggerHelper.Redis(string.Format("清台自动关灯失败--{0}：{1}", item.DeviceName, errmsg));
                                continue;
                            }
                            if (newEntity.DeviceOnline == 0 || newEntity.DeviceStatus == 0)
                            {
                                continue;
                            }
                            // The countdown function is preferred, with CloseDelayTime as its
                            // value. If the product has no countdown code, the fallback is an
                            // immediate switch-off. Example: with CloseDelayTime 300 and a
                            // countdown code, the command is {countdown code, 300}; without one,
                            // it is {switch code, false}.
                            string deviceCode = new ToyaIoTFunctionsJson().GetToyaIoTFunctionsCode(item.ProductID, ToyaIoTFunctionsType.CountdownStart.ToString());
                            if (!string.IsNullOrWhiteSpace(deviceCode))
                            {
                                resultCommand.Add(new TuyaDeviceCommand
                                {
                                    code = deviceCode,
                                    value = setting.CloseDelayTime
                                });
                            }
                            else
                            {
                                string deviceCode2 = new ToyaIoTFunctionsJson().GetToyaIoTFunctionsCode(item.ProductID, ToyaIoTFunctionsType.Switch.ToString());
                                resultCommand.Add(new TuyaDeviceCommand
                                {
                                    code = deviceCode2,
                                    value = false
                                });
                            }
                        }
                        else
                        {
                            // A delay of zero or less sends switch-off straight away, with no
                            // cloud pre-check.
                            string deviceCode = new ToyaIoTFunctionsJson().GetToyaIoTFunctionsCode(item.ProductID, ToyaIoTFunctionsType.Switch.ToString());
                            resultCommand.Add(new TuyaDeviceCommand
                            {
                                code = deviceCode,
                                value = false
                            });
                        }

                        cjson = new TuyaIoTApiHelper().PostDeviceCommands(item.DeviceID, resultCommand);

                        if (!cjson.success)
                        {
                            LoggerHelper.Redis(string.Format("清台自动关灯失败--{0}：{1}", item.DeviceName, cjson.msg_zh));
                            continue;
                        }
                        // The stored status becomes 0 as soon as the command succeeds, in the
                        // countdown case as well. Failed commands are logged and leave the row
                        // untouched.
                        item.DeviceStatus = 0;
                        _VenueDeviceInfoRepository.Update(item);
                    }
                    // One commit for the whole close loop. Failure is only logged, because no
                    // caller is waiting on this thread.
                    if (!_UnitOfWork.Commit())
                    {
                        LoggerHelper.Redis(string.Format("清台自动关灯修改设备状态失败"));
                    }
                }
            }
        }
    }
}
