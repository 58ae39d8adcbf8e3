/*
 * Stores and reads one cloud-print setting per merchant (the CompID from the work context) and
 * registers printer device/model pairs in a shared device table. SaveMpPrint updates or inserts
 * the merchant's row through the repository, commits the unit of work, and on success clears the
 * merchant's cache entry so that the next GetModel reloads it. GetModel reads through a cache
 * keyed by the lower-cased CompCode and falls back to a repository query by CompID. SaveCode looks
 * up the shared device table by device code and model name and inserts a row only when no match is
 * found.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;

namespace Luck.Garvetra.Application
{
    public class MpPrintSettingService : ServiceBase
    {
        readonly IMpPrintSettingRepository _IMpPrintSettingRepository;
        private GarvetraDapperHelper _GarvetraDapperHelper;
        private Luck.Server.Domain.ServerDapperHelper _ServerDapperHelper;
        private Luck.Server.Domain.ServerDapperHelper _ServerWriteDapperHelper;
        public MpPrintSettingService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Built over the unit of work's write and read contexts, so Update and Create are
            // persisted only when _UnitOfWork.Commit runs.
            _IMpPrintSettingRepository = new MpPrintSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _ServerDapperHelper = new Luck.Server.Domain.ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
            _ServerWriteDapperHelper = new Luck.Server.Domain.ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);
        }

        /// <summary>
        /// 添加云打印
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson SaveMpPrint(MpPrintSetting inputDto)
        {
            ToResultJson result = new ToResultJson();
            // CompID is overwritten from the work context, so any CompID the caller sent is
            // ignored and the save always targets the current merchant.
            inputDto.CompID = _WorkContext.CompID;
            // An existing row for this merchant is updated in place rather than replaced.
            var model = _IMpPrintSettingRepository.Find(x => x.CompID == inputDto.CompID);
            if (model != null)
            {

                // The Id set on inputDto here is not copied onto model, so the stored row keeps
                // its own Id and CompID.
                if (string.IsNullOrWhiteSpace(inputDto.Id))
                {
                    inputDto.Id = IdWorker.Current.nextId();
                }
                // Only these eight fields are copied to the stored row; any other property of
                // inputDto is not saved on update.
                model.DeviceCode = inputDto.DeviceCode;
                model.IsCutKnife = inputDto.IsCutKnife;
                model.IsOpenPrint = inputDto.IsOpenPrint;
                model.PrintName = inputDto.PrintName;
                model.PrintNum = inputDto.PrintNum;
                model.PrintPassSec = inputDto.PrintPassSec;
                model.RowNum = inputDto.RowNum;
                model.ShopID = inputDto.ShopID;
                _IMpPrintSettingRepository.Update(model);
            }
            else
            {
                if (string.IsNullOrWhiteSpace(inputDto.Id))
                {
                    inputDto.Id = IdWorker.Current.nextId();
                    _IMpPrintSettingRepository.Create(inputDto);
                }
                else
                {
                    // A caller-supplied Id with no stored row for this merchant is replaced by a
                    // new Id and inserted as this merchant's row.
                    inputDto.Id = IdWorker.Current.nextId();
                    _IMpPrintSettingRepository.Create(inputDto);
                }
            }
            // Status is 1 only when Commit returns true, and 0 otherwise.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                // The cache is cleared only after a successful commit, so a failed save leaves the
                // cached setting as it was.
                this.RemoveCacheList();
                result.code = "000000";
                result.msg = I18n.T("添加成功");
            }
            else
            {
                result.code = "009902";
                result.msg = I18n.T("添加失败");
            }
            // The log is written whatever the commit result, with the status byte recorded, and
            // uses ActionsType.EDIT for inserts as well.
            CreateLog(null, new { inputDto = inputDto }, ActionsType.EDIT, I18n.T("云打印"), "", (byte)result.status);
            return result;
        }

        /// <summary>
        /// 添加覆盖打印机型号
        /// </summary>
        /// <param name="inputDto"></param>
        public void SaveCode(MpPrintSetting inputDto)
        {
            // Null values become empty strings for the lookup only; the insert below uses the raw
            // inputDto values.
            var deviceCode = inputDto.DeviceCode ?? "";
            var brandModel = inputDto.PrintName ?? "";
            Luck.Server.DTO.PrintDevice model;
            using (var conn = new SqlConnection(DBConnectionStrings.WelrelixManageCenterReadConnStr))
            {
                // FirstOrDefault yields null when no row has both the same DeviceCode and
                // BrandModel.
                model = conn.Query<Luck.Server.DTO.PrintDevice>(
                    "SELECT * FROM sys_cloud_print_device WHERE DeviceCode=@DeviceCode AND BrandModel=@BrandModel",
                    new { DeviceCode = deviceCode, BrandModel = brandModel }).FirstOrDefault();
            }
            // An existing device/model pair is left unchanged, so repeated calls with the same
            // pair add no further rows.
            if (model ==  null)
            {
                var inputPar = new Luck.Server.DTO.PrintDevice();
                inputPar.ID = IdWorker.Current.nextId();
                inputPar.DeviceCode=inputDto.DeviceCode;
                inputPar.BrandModel=inputDto.PrintName ;
                // The insert goes through the write connection helper, while the lookup above uses
                // the read connection string.
                _ServerWriteDapperHelper.Instance.Add(inputPar,"sys_cloud_print_device","");
            }
        }

        /// <summary>
        ///  获取云打印
        /// </summary>
        /// <returns></returns>
        public MpPrintSetting GetModel()
        {
            return GetCacheList();
        }

        /*公共部分-Begin*/

        /// <summary>
        /// 删除指定缓存数据
        /// </summary>
        public void RemoveCacheList()
        {
            // The key must match the format in GetCacheList; for CompCode "ABC" both use
            // "abc:MpPrintSetting:All".
            LuckCache.CacheInstance.Remove(string.Format("{0}:MpPrintSetting:All", _WorkContext.CompCode.ToLower()));
        }

        /// <summary>
        /// 获取缓存数据
        /// </summary>
        /// <returns></returns>
        private MpPrintSetting GetCacheList()
        {
            // On a cache miss the factory GetList runs and its result is returned for this key.
            return LuckCache.CacheInstance.Get<MpPrintSetting>(string.Format("{0}:MpPrintSetting:All", _WorkContext.CompCode.ToLower()), () => GetList());
        }
        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        private MpPrintSetting GetList()
        {
            // Filters by the current merchant's CompID, the same key SaveMpPrint uses to find the
            // row it updates.
            return _IMpPrintSettingRepository.Single(p => p.CompID == _WorkContext.CompID, true);
        }
        /*公共部分-End*/
    }
}
