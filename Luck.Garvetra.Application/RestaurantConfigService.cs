/*
 * Keeps one restaurant rule configuration per company and checkout pattern, and serves it from a
 * per-company cache. Add works as an upsert: it looks up the company's row for the dto's Pattern,
 * updates it or creates a new one, commits, logs, and on success drops the cache.
 * FindRestaurantConfigInfo reads through GetAllList, so a change shows up there only after
 * RemoveCacheList has cleared the key built from CompCode.
 */
using Luck.Common.Redis;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Restaurant;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
namespace Luck.Garvetra.Application
{
    public class RestaurantConfigService : ServiceBase
    {
        private readonly IRestaurantConfigRepository _IRestaurantConfigRepository;

        public RestaurantConfigService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _IRestaurantConfigRepository = new Domain.Repository.RestaurantConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        public ToResultJson Add(RestaurantConfigDto param)
        {
            // The existing row is found by company and Pattern, so through this method each
            // pattern has at most one row per company.
            var entity = _IRestaurantConfigRepository.Find(p => p.CompID == _WorkContext.CompID && p.Pattern == param.Pattern);
            RestaurantConfig entityNew = new RestaurantConfig();
            if (entity != null)
            {
                entity.AutoReceive = param.AutoReceive;
                // On the update path, pattern 1 always gets AutoReceivePrint 1 whatever the dto
                // sends, while other patterns take the dto value.
                if (param.Pattern == 1)
                {
                    entity.AutoReceivePrint = 1;
                }
                else
                {
                    entity.AutoReceivePrint = param.AutoReceivePrint;
                }
                entity.CallNo = param.CallNo;
                entity.DiningMode = param.DiningMode;
                entity.Pattern = param.Pattern;
                // The call and print lists are stored as JSON text, and a null or empty list is
                // stored as "".
                entity.CallInfo = (param.CallInfoObj != null && param.CallInfoObj.Any()) ? param.CallInfoObj.ToJson() : "";
                entity.PrintInfo = (param.PrintInfoObj != null && param.PrintInfoObj.Any()) ? param.PrintInfoObj.ToJson() : "";
                entity.RulesOrderNo = param.RulesOrderNo;
                entity.RulesOrderNoStart = param.RulesOrderNoStart;
                entity.EatForPay = param.EatForPay;
                _IRestaurantConfigRepository.Update(entity);
            }
            else
            {
                // A new row gets its Id from IdWorker and its company, shop and creator from the
                // work context.
                entityNew = new RestaurantConfig
                {
                    Id = IdWorker.Current.nextId(false),
                    AutoReceive = param.AutoReceive,
                    AutoReceivePrint = param.AutoReceivePrint,
                    CallNo = param.CallNo,
                    CompID = _WorkContext.CompID,
                    CreateTime = System.DateTime.Now.ToLongValue(),
                    CreateUid = _WorkContext.UID,
                    DiningMode = param.DiningMode,
                    Pattern = param.Pattern,
                    PrintInfo = (param.PrintInfoObj != null && param.PrintInfoObj.Any()) ? param.PrintInfoObj.ToJson() : "",
                    CallInfo = (param.CallInfoObj != null && param.CallInfoObj.Any()) ? param.CallInfoObj.ToJson() : "",
                    RulesOrderNo = param.RulesOrderNo,
                    RulesOrderNoStart = param.RulesOrderNoStart,
                    EatForPay = param.EatForPay,
                    ShopId = _WorkContext.ShopID,
                };
                _IRestaurantConfigRepository.Create(entityNew);
            }

            var result = new ToResultJson();
            result.status = _UnitOfWork.Commit() ? Status.Success : Status.Failure;
            // The update path logs as Edit with the found row, and the create path logs as Add;
            // both carry the commit status.
            if (entity != null)
            {
                CreateLog(entity, entityNew, ActionsType.Edit, I18n.T("餐饮规则设置"), "", (byte)result.status);
            }
            else
            {
                CreateLog(entity, null, ActionsType.Add, I18n.T("餐饮规则设置"), "", (byte)result.status);

            }

            if (result.status == Status.Success)
            {
                this.RemoveCacheList();
                return new ToResultJson { status = Status.Success, errcode = "000000" };
            }
            else
            {
                return new ToResultJson { status = Status.Failure, errcode = "009902" };
            }
        }
        /// <summary>
        /// 查询结账类型配置表
        /// </summary>
        /// <param name="pattern">结账类型 1手机端 2收银点单 3收银口机机</param>
        /// <returns></returns>
        public RestaurantConfig FindRestaurantConfigInfo(int pattern)
        {
            // Returns null when the cached list is empty, has no row for the pattern, or the
            // matching row has a blank Id. For example, asking for pattern 2 when only a pattern 1
            // row exists gives null.
            var list = GetAllList();
            if (list == null || !list.Any())
            {
                return null;
            }
            var model = list.Find(p => p.Pattern == pattern);
            if (model == null || string.IsNullOrWhiteSpace(model.Id))
            {
                return null;
            }
            return model;
        }
        /// <summary>
        /// includeDelete is not read; the result is the cached list for the company.
        /// </summary>
        public List<RestaurantConfig> GetAllList(bool includeDelete = false)
        {
            return this.GetCacheList();
        }
        public void RemoveCacheList()
        {
            // Keyed by CompCode, the same key GetCacheList uses, so Add's success path makes the
            // next read reload from the repository.
            LuckCache.CacheInstance.Remove($@"{_WorkContext.CompCode}:RestaurantConfig:All");
        }
        private List<RestaurantConfig> GetCacheList()
        {
            return LuckCache.CacheInstance.Get<List<RestaurantConfig>>($@"{_WorkContext.CompCode}:RestaurantConfig:All", () =>
            {
                // The loader filters by CompID only, so rows for every shop of the company share
                // one cached list.
                return _IRestaurantConfigRepository.Get(p => p.CompID == _WorkContext.CompID);
            });
        }
    }
}
