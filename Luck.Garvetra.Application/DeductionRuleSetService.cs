/*
 * Manages deduction rules for each company: it saves, updates, soft-deletes and pages them, and
 * serves every read from one cached list per company. Save and Update first check the cached list
 * for conflicts within the same shop. They then stage the entity in the repository and persist it
 * through the shared unit of work's Commit. After each successful commit the cached list is
 * dropped, so the next GetAll reloads the current company's non-deleted rows. Each write also
 * records a log entry that carries the commit outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public class DeductionRuleSetService : ServiceBase
    {
        /// <summary>
        /// Changes staged through this repository are persisted only when _UnitOfWork.Commit runs,
        /// and its GetAll query is the source that the cache loads from.
        /// </summary>
        readonly IDeductionRuleSetRepository _DeductionRuleSetRepository;
        GarvetraDapperHelper _GarvetraDapperHelper;

        public DeductionRuleSetService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Built over the unit of work's write and read contexts, so the Create and Update
            // calls staged here are saved by the Commit in the write methods.
            _DeductionRuleSetRepository = new DeductionRuleSetRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        public ToResultJson Save(DeductionRuleSetDto inputDto)
        {
            // Starts as success; the checks below can only switch it to failure, and status 0
            // afterwards stops the save.
            ToResultJson json = new ToResultJson(1, "000000");

            List<DeductionRuleSet> models = GetAll();

            // A Classify 0 rule covers the whole shop, so a second one for the same shop is
            // refused; any other Classify value is checked as a project-list rule.
            if(inputDto.Classify == 0)
            {
                if (models.Any(it => it.Classify == 0 && it.ShopID == inputDto.ShopID))
                {
                    json = new ToResultJson(0, "000001", "每个门店只能设置一个全部规则");
                }
            }
            else
            {
                // ProjectId holds ids separated by semicolons, for example "a;b" gives [a, b]; the
                // goods lookup only supplies a readable name for the conflict message.
                List<string> projectIds = inputDto.ProjectId.SplitRemoveEmpty(";").ToList();
                List<GoodsInfo> goodss = new GoodsInfoService(_WorkContext).GetByIds(projectIds);

                foreach (var it in projectIds)
                {
                    // A conflict is any Classify 1 rule of the same shop whose ProjectId string
                    // contains this id; the loop stops at the first conflict, so only one name is
                    // reported.
                    if (models.Any(p => p.Classify == 1 && p.ProjectId.Contains(it) && p.ShopID == inputDto.ShopID))
                    {
                        // Falls back to an empty name when no goods record has this id.
                        string goodsname = goodss.FirstOrDefault(p => p.Id == it)?.GoodsName ?? "";
                        json = new ToResultJson(0, "000001", $"{goodsname }项目已经设置规则");
                        break;
                    }
                }
            }
          

            if (json.status == 0)
            {
                return json;
            }

            // Id comes from the IdWorker generator, and CreateTime is the current local time
            // stored in its long form.
            DeductionRuleSet model = new DeductionRuleSet()
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                CreateTime = DateTime.Now.ToLongValue(),
                CreateUid = _WorkContext.User.UID,
                DeductionsCount = inputDto.DeductionsCount,
                DeductionsDay = inputDto.DeductionsDay,
                ProjectId = inputDto.ProjectId,
                ShopID = inputDto.ShopID,
                Classify = inputDto.Classify,
            };

            model.Create(_WorkContext.User);
            _DeductionRuleSetRepository.Create(model);

            // Status reflects only the commit, because a failed check has already returned.
            json.status = _UnitOfWork.Commit() ? 1 : 0;

            // Logged whether or not the commit succeeded, with no previous state because this is
            // an insert.
            CreateLog(null, model, ActionsType.Insert, I18n.T("扣次规则"), "", (byte)json.status);

            if (json.status == 1)
            {
                // The cache is dropped only after a successful commit, so the next read includes
                // the new rule.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        public ToResultJson Update(DeductionRuleSetDto inputDto)
        {
            ToResultJson json = new ToResultJson(1, "000000");

            List<DeductionRuleSet> models = GetAll();

            if (inputDto.Classify == 0)
            {
                // Same checks as Save, except that the rule being edited is skipped by Id, so it
                // does not conflict with its own shop or projects.
                if (models.Any(it =>it.Id != inputDto.Id && it.Classify == 0 && it.ShopID == inputDto.ShopID))
                {
                    json = new ToResultJson(0, "000001", "每个门店只能设置一个全部规则");
                }
            }
            else
            {
                List<string> projectIds = inputDto.ProjectId.SplitRemoveEmpty(";").ToList();
                List<GoodsInfo> goodss = new GoodsInfoService(_WorkContext).GetByIds(projectIds);

                foreach (var it in projectIds)
                {
                    if (models.Any(p => p.Id != inputDto.Id && p.Classify == 1 && p.ProjectId.Contains(it) && p.ShopID == inputDto.ShopID))
                    {
                        string goodsname = goodss.FirstOrDefault(p => p.Id == it)?.GoodsName ?? "";
                        json = new ToResultJson(0, "000001", $"{goodsname }项目已经设置规则");
                        break;
                    }
                }
            }


            if (json.status == 0)
            {
                return json;
            }
            // Looked up in the cached list; a rule that is missing or already deleted returns
            // failure.
            DeductionRuleSet model = GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(0, "009902");
            }
            // Snapshot taken before the fields change, so the log can record both the old and the
            // new values.
            DeductionRuleSet old = model.DeepCopyByReflect();

            model.ShopID = inputDto.ShopID;
            model.ProjectId = inputDto.ProjectId;
            model.DeductionsCount = inputDto.DeductionsCount;
            model.DeductionsDay = inputDto.DeductionsDay;
            model.Classify = inputDto.Classify;

            model.Modify(_WorkContext.User);
            _DeductionRuleSetRepository.Update(model);

            json.status = _UnitOfWork.Commit() ? 1 : 0;

            CreateLog(old, model, ActionsType.Update, I18n.T("扣次规则修改"), "", (byte)json.status);

            if (json.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// Soft delete: the row stays with IsDelete set to 1, and the IsDelete filter in GetList
        /// hides it from the reloaded cache.
        /// </summary>
        public ToResultJson Delete(string id)
        {
            ToResultJson json = new ToResultJson();
            var model = GetByID(id);
            if (model == null)
            {
                return new ToResultJson(0, "009902");
            }
            model.IsDelete = 1;
            model.DeleteTime = DateTime.Now.ToLongValue();
            model.DeleteUid = _WorkContext.User.UID;
            _DeductionRuleSetRepository.Update(model);
            json.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Delete, I18n.T("扣次规则删除"), "", (byte)json.status);
            if (json.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// Linear search over the cached list; returns null when no live rule of this company has
        /// the id.
        /// </summary>
        public DeductionRuleSet GetByID(string id)
        {
            return GetAll().FirstOrDefault(p => p.Id == id);
        }
        public List<DeductionRuleSet> GetAll()
        {
            return GetCacheList();
        }
        public void RemoveCacheList()
        {
            // Must match the key built in GetCacheList, including the lowercased company code, or
            // the stale list would survive.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:DeductionRuleSet:All");
        }

        /// <summary>
        /// 扣次规则分页列表
        /// </summary>
        public List<DeductionRuleSetDto> GetByPaged(int page, int rows, string shopId, out int total)
        {
            List<DeductionRuleSet> models = GetAll();
            if (!string.IsNullOrWhiteSpace(shopId))
            {
                models = models.Where(it => it.ShopID == shopId).ToList();
            }

            // Counted after the shop filter but before paging, so total covers every matching
            // rule.
            total = models.Count;
            // Pages are 1-based and newest first: page 2 with rows 10 skips 10 and takes the next
            // 10; a page past the end gives an empty list.
            models = models.OrderByDescending(it => it.CreateTime).Skip((page - 1) * rows).Take(rows).ToList();
            List<DeductionRuleSetDto> rets = new List<DeductionRuleSetDto>();

            if (models != null && models.Any())
            {
                // Shops are loaded once per call and matched by ShopID; an unknown shop gets an
                // empty name.
                List<ShopInfo> shopInfos = new ShopInfoService(_WorkContext).GetAll(false);

                foreach (var item in models)
                {
                    List<BaseKeyVal> items = new List<BaseKeyVal>();
                    // Only Classify 1 rules get Items, with one goods query per rule on the page;
                    // other rules keep an empty list.
                    if (item.Classify == 1)
                    {
                        List<string> projectIds = item.ProjectId.SplitRemoveEmpty(";").ToList();
                        List<GoodsInfo> goodss = new GoodsInfoService(_WorkContext).GetByIds(projectIds);
                        if (goodss!=null && goodss.Any())
                        {
                            items = goodss.Select(it => new BaseKeyVal() { key = it.Id, val = it.GoodsName }).ToList();
                        }
                    }

                    rets.Add(new DeductionRuleSetDto()
                    {
                        Id = item.Id,
                        Classify = item.Classify,
                        ProjectId = item.ProjectId,
                        DeductionsCount = item.DeductionsCount,
                        DeductionsDay = item.DeductionsDay,
                        ShopID = item.ShopID,
                        CreateTime = item.CreateTime,
                        ShopName = shopInfos.FirstOrDefault(it => it.Id == item.ShopID)?.ShopName ?? "",
                        Items= items
                    });
                }
            }

            return rets;
        }

        private List<DeductionRuleSet> GetCacheList()
        {
            string cacheKey = $"{_WorkContext.CompCode.ToLower()}:DeductionRuleSet:All";
            // On a cache miss the query runs and its result is stored, so all reads share one
            // snapshot until RemoveCacheList runs.
            return LuckCache.CacheInstance.Get(cacheKey, () => GetList().ToList());
        }

        private IQueryable<DeductionRuleSet> GetList()
        {
            // Limits the rows to the current company and to non-deleted ones; Delete relies on
            // this filter to hide removed rules.
            return _DeductionRuleSetRepository.GetAll(false).Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);
        }
    }
}
