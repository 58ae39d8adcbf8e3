/*
 * Keeps one queue configuration row per shop and serves it through a cache entry shared by the
 * whole company. The row holds ticket text, start and end times, an auto-code flag, and call and
 * print settings encoded as JSON. Add works as an upsert: it updates the shop's existing row or
 * creates a new one, commits, logs either an edit or an add, and on success clears the cache.
 * FindChowlineConfigInfo reads the cached company list and picks the current shop's row, returning
 * null when there is none.
 */
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 
    /// 就餐排队设置
    /// </summary>
    public class ChowlineConfigService : ServiceBase
    {
        /// <summary>
        /// 
        /// 就餐排队设置仓储
        /// </summary>
        private readonly IChowlineConfigRepository _IChowlineConfigRepository;
        /// <param name="_WorkContext">工作服务</param>
        public ChowlineConfigService(ChainWorkContext _WorkContext) :
            base(_WorkContext)
        {

            // Writes made through this repository are persisted only when _UnitOfWork.Commit runs.
            _IChowlineConfigRepository = new ChowlineConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

        }

        /// <summary>
        /// 
        /// 新增/修改就餐排队设置
        /// </summary>
        public ToResultJson Add(ChowlineConfigDto param)
        {
            // Find matches on both company and shop, and whether it returns a row decides between
            // the update and create branches.
            var entity = _IChowlineConfigRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopId == _WorkContext.ShopID);
            var entity2 = new ChowlineConfig();

            if (entity != null)
            {
                entity.IsAutoSeeCode = param.IsAutoSeeCode;
                entity.TicketContent = param.TicketContent;
                entity.StartTime = param.StartTime;
                entity.EndTime = param.EndTime;
                // A null or empty list is stored as an empty string rather than as a JSON empty
                // array; PrintInfo below follows the same rule.
                entity.CallInfo = param.CallInfoObj != null && param.CallInfoObj.Any() ? param.CallInfoObj.ToJson() : "";
                entity.PrintInfo = param.PrintInfoObj != null && param.PrintInfoObj.Any() ? param.PrintInfoObj.ToJson() : "";
                _IChowlineConfigRepository.Update(entity);
            }
            else
            {
                // Uses the same field mapping as the update branch, plus a new Id and the company
                // and shop keys.
                entity2 = new ChowlineConfig
                {
                    Id = IdWorker.Current.nextId(),
                    IsAutoSeeCode = param.IsAutoSeeCode,
                    TicketContent = param.TicketContent,
                    EndTime = param.EndTime,
                    StartTime = param.StartTime,
                    CompID  = _WorkContext.CompID,
                    PrintInfo = param.PrintInfoObj != null && param.PrintInfoObj.Any() ? param.PrintInfoObj.ToJson() : "",
                    CallInfo = param.CallInfoObj != null && param.CallInfoObj.Any() ? param.CallInfoObj.ToJson() : "",
                    ShopId = _WorkContext.ShopID,
                };
                _IChowlineConfigRepository.Create(entity2);
            }
            var resultJson = new ToResultJson
            {
                status = _UnitOfWork.Commit() ? 1 : 0,
            };

            // entity was fetched before the commit, so a non-null value here still means the
            // request changed an existing row.
            if (entity != null)
            {
                CreateLog(entity, entity2, ActionsType.Edit, I18n.T("排队规则设置"), "", (Byte)resultJson.status);
            }
            else
            {
                CreateLog(entity2, null, ActionsType.Add, I18n.T("排队规则设置"), "", (Byte)resultJson.status);
            }
            if (resultJson.status == 1)
            {
                // The cache entry covers the whole company, so one shop's change invalidates the
                // cached list for every shop of that company.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 
        /// 取出所有就餐排队设置
        /// </summary>
        public ChowlineConfig FindChowlineConfigInfo()
        {
            // The cached list holds the configuration of every shop in the company, not only the
            // current one.
            var result = GetAllList();
            if (result == null || !result.Any())
            {
                return null;
            }
            var config = result.Find(p => p.ShopId == _WorkContext.ShopID);

            // A row whose Id is blank is treated the same as having no configuration.
            if(config == null || string.IsNullOrWhiteSpace(config.Id))
            {
                return null;
            }
            else
            {
                return config;
            }
            
        }

        /// <summary>
        /// 
        /// 取出所有就餐排队设置
        /// </summary>
        public List<ChowlineConfig> GetAllList(bool includeDelete = false)
        {
            return GetCacheList();
        }
        /// <summary>
        /// 删除存放在缓存当中得列表 
        /// </summary>
        public void RemoveCacheList()
        {
            // The key is built from CompCode, not ShopID, matching GetCacheList, so a single entry
            // covers all of the company's shops.
            LuckCache.CacheInstance.Remove(string.Format("{0}:ChowlineConfig:All", _WorkContext.CompCode));
        }

        /// <summary>
        /// 获得缓存列表
        /// </summary>
        private List<ChowlineConfig> GetCacheList()
        {
            // The lambda supplies the list when the cache has none, loading every configuration
            // for the company regardless of shop.
            return LuckCache.CacheInstance.Get<List<ChowlineConfig>>(
            string.Format("{0}:ChowlineConfig:All", _WorkContext.CompCode), () =>
            _IChowlineConfigRepository.Get(p => p.CompID == _WorkContext.CompID));
        }

    }


}
