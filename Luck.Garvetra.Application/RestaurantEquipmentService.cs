/*
 * Manages a shop's restaurant equipment records: a paged MySQL query lists them, and the add,
 * update and delete methods stage changes through the repository and then commit the unit of work.
 * A cache entry keyed by company code and shop holds each shop's full equipment list, which feeds
 * the selection list. After every commit the write methods log the change with its status. When
 * the commit succeeds they also drop the current shop's cache entry, so the next GetAllList or
 * BindSelEquipmentList call reloads from the repository. Del refuses to remove equipment that
 * restaurant or chowline config still references, while DelEquipmentInfo deletes without that
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Restaurant;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Common.Core;
using Dapper;

namespace Luck.Garvetra.Application
{
    public class RestaurantEquipmentService : ServiceBase
    {
        /// <summary>
        /// These four repositories are built on the unit of work's write and read contexts, so the
        /// write methods only stage changes through them and persist them with _UnitOfWork.Commit.
        /// </summary>
        private readonly IRestaurantEquipmentRepository _IRestaurantEquipmentRepository = null;
        private readonly IRestaurantConfigRepository _IRestaurantConfigRepository = null;
        private readonly IChowlineConfigRepository _IChowlineConfigRepository = null;
        private readonly IRestaurantBackKitchenPrintConfigRepository _RestaurantBackKitchenPrintConfigRepository = null;
        public RestaurantEquipmentService(Luck.Server.Application.ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _IRestaurantEquipmentRepository = new Luck.Garvetra.Domain.Repository.RestaurantEquipmentRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IRestaurantConfigRepository = new Luck.Garvetra.Domain.Repository.RestaurantConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IChowlineConfigRepository = new Luck.Garvetra.Domain.Repository.ChowlineConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RestaurantBackKitchenPrintConfigRepository = new Luck.Garvetra.Domain.Repository.RestaurantBackKitchenPrintConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #region 接口
        /// <summary>
        /// 获取餐饮设置列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="searchKey"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<RestaurantEquipmentDto> GetEquipmentPage(int page, int rows, string searchKey, out int total)
        {
            // The inner query puts CompID into the SQL text directly, while ShopID and SearchKey
            // are bound as Dapper parameters from sqlParams.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(@" select Id,Name,Classify,Number,Brand,VoiceType,TicketSize ");
            sbSql.AppendFormat(" from tbl_restaurant_equipment where CompID={0} and ShopID=@ShopID ", _WorkContext.CompID);
            // The name filter is added only for non-blank input; the SearchKey parameter is always
            // sent wrapped in % wildcards but is referenced only when this clause exists.
            if (!string.IsNullOrWhiteSpace(searchKey))
            {
                sbSql.Append(" and Name like @SearchKey ");
            }
            sbSql.Append(" ORDER BY CreateTime desc  ");
            // Page 0 and page 1 both start at offset 0; for example page 3 with 20 rows gives
            // LIMIT 40, 20.
            string pageSql = string.Format(" LIMIT {0}, {1}  ", (page == 0 ? 0 : ((page - 1) * rows)), rows);
            // The inner query is wrapped so that SQL_CALC_FOUND_ROWS with the trailing SELECT
            // FOUND_ROWS() returns the count of all matches before LIMIT, which supplies total.
            string sql = string.Format(" SELECT SQL_CALC_FOUND_ROWS * FROM  ({0}) tbl {1}; SELECT FOUND_ROWS() as total; ", sbSql.ToString(), pageSql);
            // Listing reads through the read connection string, not the unit of work's contexts.
            var repository = new Luck.Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString);
            var sqlParams = new { ShopID = _WorkContext.ShopID, SearchKey = "%" + searchKey + "%" };
            var lstProduct = repository.GetPaged<RestaurantEquipmentDto>(sql, out total, sqlParams);
            // A null or empty result is turned into an empty list, so callers never receive null.
            if (lstProduct == null || !lstProduct.Any())
            {
                return new List<RestaurantEquipmentDto>();
            }
            return lstProduct;
        }
        /// <summary>
        /// 添加设备设置
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ToResultJson Add(RestaurantEquipmentDto param)
        {
            // The Id comes from the caller when given and otherwise from IdWorker; shop, company
            // and creator are always taken from the work context, never from param.
            Domain.Entities.RestaurantEquipment domain = new Domain.Entities.RestaurantEquipment
            {
                Id = string.IsNullOrWhiteSpace(param.Id) ? IdWorker.Current.nextId() : param.Id,
                Name = param.Name,
                Classify = param.Classify,
                Number = param.Number,
                Brand = param.Brand,
                VoiceType = param.VoiceType,
                ShopId = _WorkContext.ShopID,
                CompID = _WorkContext.CompID,
                TicketSize = param.TicketSize,
                CreateTime = DateTime.Now.ToLongValue(),
                CreateUid = _WorkContext.UID
            };
            _IRestaurantEquipmentRepository.Create(domain);
            var result = new ToResultJson();
            // Status is 1 when the commit succeeds and 0 otherwise; the log entry below records it
            // in both cases.
            result.status = _UnitOfWork.Commit() ? 1 : 0;

            CreateLog(domain, null, ActionsType.Add, I18n.T("餐饮设备设置"), "", (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
            }
            // Success returns code 000000 and a failed commit returns 009902.
            return result.status == 1 ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
        }
        /// <summary>
        /// 修改设备设置
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ToResultJson Update(RestaurantEquipmentDto param)
        {
            // The lookup is limited to the current company by CompID; the shop is not part of the
            // filter.
            var info = _IRestaurantEquipmentRepository.Find(p => p.CompID == this._WorkContext.CompID && p.Id == param.Id);
            if (info == null)
            {
                return new ToResultJson(0, "000001", "设备不存在");
            }
            // A copy is taken before editing so that the log receives both the old and the new
            // values.
            Domain.Entities.RestaurantEquipment oldinfo = info.DeepCopyByReflect();
            // Only these six fields are changed; shop, company and creation fields keep their
            // stored values.
            info.Name = param.Name;
            info.Number = param.Number;
            info.Brand = param.Brand;
            info.Classify = param.Classify;
            info.VoiceType = param.VoiceType;
            info.TicketSize = param.TicketSize;

            _IRestaurantEquipmentRepository.Update(info);
            var result = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");

            CreateLog(oldinfo, info, ActionsType.Update, I18n.T("餐饮设备设置"), I18n.T("修改餐饮设备设置"), (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
            }
            return result;
        }
        /// <summary>
        /// 删除设备设置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Del(string id)
        {
            var info = _IRestaurantEquipmentRepository.Find(p => p.CompID == this._WorkContext.CompID && p.Id == id);
            ToResultJson result = new ToResultJson();
            if (info != null)
            {
                // Usage is detected by substring matching: any restaurant config whose PrintInfo
                // or CallInfo text contains the id blocks the delete.
                var isUseRestaurantConfig = _IRestaurantConfigRepository.Contains(it => it.PrintInfo.Contains(id) || it.CallInfo.Contains(id));
                if (isUseRestaurantConfig)
                {
                    result = new ToResultJson(0, "000001", "设备正被扫码点餐使用，无法删除");
                    return result;
                }
                // The same substring test is then run against chowline config, and a match stops
                // the delete before anything is staged.
                var isUseCholineConfig = _IChowlineConfigRepository.Contains(it=> it.PrintInfo.Contains(id) || it.CallInfo.Contains(id));
                if (isUseCholineConfig)
                {
                    result = new ToResultJson(0, "000001", "设备正被排队叫号使用，无法删除");
                    return result;
                }
                // The delete is staged only after both usage checks find no reference.
                _IRestaurantEquipmentRepository.Delete(info);
                result = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");

                // The removed entity is passed as the new value, with null as the old value.
                CreateLog(null, info, ActionsType.Update, I18n.T("餐饮设备设置"), I18n.T("删除餐饮设备设置"), (byte)result.status);
                if (result.status == 1)
                {
                    RemoveCacheList();
                }
            }
            else
            {
                result = new ToResultJson(0, "000001", "设备不存在");
            }
            return result;
        }
        /// <summary>
        /// 解除绑定设备
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson DelEquipmentInfo(string id)
        {
            // This delete skips the config usage checks that Del performs and removes the record
            // directly.
            var info = _IRestaurantEquipmentRepository.Find(p => p.CompID == this._WorkContext.CompID && p.Id == id);
            ToResultJson result = new ToResultJson();
            if (info == null)
            {
                return new ToResultJson(0, "000001", "设备不存在");
            }
            _IRestaurantEquipmentRepository.Delete(info);
            result = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");

            // Here the removed entity is passed as the old value and null as the new value, the
            // reverse of Del.
            CreateLog(info, null, ActionsType.Update, I18n.T("餐饮设备设置"), I18n.T("删除餐饮设备设置"), (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
            }
            return result;
        }
        /// <summary>
        /// 获取选择列表
        /// </summary>
        /// <param name="classify"></param>
        /// <returns></returns>
        public List<RestaurantEquipmentDto> BindSelEquipmentList(int classify, string shopId)
        {
            // The list comes from the shop's cache entry; a classify of 0 or less keeps every
            // class.
            var lst = GetAllList(shopId);
            if (classify > 0)
            {
                lst = lst.Where(p => p.Classify == classify).ToList();
            }
            // Results are ordered newest first; VoiceType is not copied into the returned DTOs.
            return lst.OrderByDescending(p => p.CreateTime).Select(p => new RestaurantEquipmentDto
            {
                Id = p.Id,
                Name = p.Name,
                Classify = p.Classify,
                Number = p.Number,
                Brand = p.Brand,
                TicketSize = p.TicketSize
            }).ToList();
        }
        #endregion

        #region  私有方法
        #region GetAllList 获取所有数据

        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <returns></returns>
        public List<Domain.Entities.RestaurantEquipment> GetAllList(string shopId = "")
        {
            // An empty shopId means the current work context's shop, resolved in GetCacheList.
            return GetCacheList(shopId);
        }
        /// <summary>
        /// 移除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // Only the entry for the work context's own shop is cleared, using the same key format
            // that GetCacheList reads.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode}:RestaurantEquipment:{_WorkContext.ShopID}");
        }

        /// <summary>
        /// 获取缓存数据
        /// </summary>
        /// <returns></returns>
        private List<Domain.Entities.RestaurantEquipment> GetCacheList(string shopId)
        {
            // A blank shopId falls back to the work context's shop, so company code C and shop S
            // give the key C:RestaurantEquipment:S.
            if (string.IsNullOrWhiteSpace(shopId))
            {
                shopId = _WorkContext.ShopID;
            }
            // The delegate loads the company's equipment for that shop from the repository,
            // ordered by Id, to fill the entry under this key.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode}:RestaurantEquipment:{shopId}", () =>
            {
                return _IRestaurantEquipmentRepository.Get(p => p.CompID == this._WorkContext.CompID
                && p.ShopId == shopId, it => it.OrderBy(p => p.Id));
            });
        }
        #endregion
        #endregion
    }
}
