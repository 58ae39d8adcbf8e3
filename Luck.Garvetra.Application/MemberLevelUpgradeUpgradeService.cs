/*
 * Stores, per company, the rule that moves a member level up to another level, and reports a
 * member's progress toward that next level. SetUpgradeRules is the entry point for writes. It
 * first rejects any target that would close a loop of level upgrades, then dispatches to Create or
 * Update. Every successful commit clears a per-company cache. All reads (GetAll, GetByID,
 * GetByLevelID, FindMemberLevelUpgradeInfo, GetAllUpgradeIDByLevel) go through that cache, which
 * is refilled from the database on the next read.
 */
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public class MemberLevelUpgradeUpgradeService : ServiceBase
    {
        /// <summary>
        /// Entity-framework repository used for the existence check and for all writes; reads do
        /// not use it.
        /// </summary>
        private readonly IMemberLevelUpgradeRepository _MemberLevelUpgradeRepository;
        /// <summary>
        /// Dapper helper on the read connection string; GetList replaces it with a fresh instance
        /// on every cache refill.
        /// </summary>
        GarvetraDapperHelper _GarvetraDapperHelper;

        public MemberLevelUpgradeUpgradeService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _MemberLevelUpgradeRepository = new MemberLevelUpgradeRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);

            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, this._WorkContext.ReadConnectString);
        }
        #region 基础操作
        public ToResultJson SetUpgradeRules(MemberLevelUpgradeInputDto inputDto)
        {
            // Cycle guard: GetAllUpgradeIDByLevel(LevelID) holds LevelID plus every level whose
            // upgrade chain leads to it. With rules A→B and B→C, setting C→A is refused because A
            // is in {C, B, A}.
            if (!string.IsNullOrEmpty(inputDto.UpLevelID) && GetAllUpgradeIDByLevel(inputDto.LevelID).Contains(inputDto.UpLevelID))
            {
                return new ToResultJson(0, "210105");
            }

            // An empty UpLevelID is accepted and means "remove the rule". Otherwise at least one
            // criterion must be both switched on (flag 1) and given a positive threshold, else
            // 210104 is returned.
            if (string.IsNullOrEmpty(inputDto.UpLevelID) || inputDto.IsPoint == 1 && inputDto.PointValue > 0 || inputDto.IsTotalBuy == 1 && inputDto.TotalBuyValue > 0 || inputDto.IsTotalPay == 1 && inputDto.TotalPayValue > 0 || inputDto.IsTotalPoint == 1 && inputDto.TotalPointValue > 0)
            {
                // The existence check goes to the repository, not the cache, so whether Update or
                // Create is chosen follows the stored rows.
                if (_MemberLevelUpgradeRepository.Contains(p => p.CompID == _WorkContext.CompID && p.LevelID == inputDto.LevelID))
                {
                    return this.Update(inputDto);
                }
                else
                {
                    return this.Create(inputDto);
                }
            }
            else
            {
                return new ToResultJson(0, "210104");
            }
        }

        private ToResultJson Create(MemberLevelUpgradeInputDto inputDto)
        {
            // No stored rule and no target requested leaves nothing to write, so success is
            // returned without touching the database.
            if (string.IsNullOrEmpty(inputDto.UpLevelID))
            {
                return new ToResultJson(1, "000000");
            }
            var enty = new MemberLevelUpgrade();
            enty.InjectFrom(inputDto);
            // The key comes from IdWorker; the mapped DTO does not supply it.
            enty.Id = IdWorker.Current.nextId();
            enty.Create(_WorkContext.User);
            _MemberLevelUpgradeRepository.Create(enty);
            // The log entry is written whether or not the commit succeeded; its outcome byte
            // records 1 or 0.
            var ret = _UnitOfWork.Commit() ? 1 : 0;
            //记录日志
            CreateLog(null, enty, ActionsType.Add, I18n.T("会员等级"), "设置等级升降级规则", (byte)ret);
            if (ret == 1)
            {
                // The cache is cleared only after a successful commit so that the next read
                // reloads the new rule.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009901");
            }
        }

        private ToResultJson Update(MemberLevelUpgradeInputDto inputDto)
        {
            // Looked up through the cached list, which holds only rules whose level is not marked
            // deleted.
            var enty = GetByLevelID(inputDto.LevelID);
            // Snapshot taken before mutation so the log can compare the old and new values.
            var oldenty = enty.DeepCopyByReflect();

            if (string.IsNullOrEmpty(inputDto.UpLevelID))
            {
                // An empty target on an existing rule deletes the row instead of storing a blank
                // upgrade.
                _MemberLevelUpgradeRepository.Delete(enty);//直接删除
            }
            else
            {
                enty.InjectFrom(inputDto);
                enty.Modify(_WorkContext.User);
                _MemberLevelUpgradeRepository.Update(enty);
            }
            var ret = _UnitOfWork.Commit() ? 1 : 0;
            //记录日志
            CreateLog(oldenty, enty, ActionsType.Modify, I18n.T("会员等级"), "设置等级升降级规则", (byte)ret);
            if (ret == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009901");
            }
        }

        public List<MemberLevelUpgradeInputDto> List()
        {
            // Projects the cached entities into input DTOs; the Id is not carried over.
            return this.GetAll().Select(p => new MemberLevelUpgradeInputDto
            {
                LevelID = p.LevelID,
                UpLevelID = p.UpLevelID,
                IsPoint = p.IsPoint,
                IsTotalPay = p.IsTotalPay,
                IsTotalBuy = p.IsTotalBuy,
                IsTotalPoint = p.IsTotalPoint,
                PointValue = p.PointValue,
                TotalPayValue = p.TotalPayValue,
                TotalBuyValue = p.TotalBuyValue,
                TotalPointValue = p.TotalPointValue ,
                IsAutoDown=p.IsAutoDown,
                IsConditionAnd=p.IsConditionAnd,
            }).ToList();
        }

        public WxMemberLevelUpgradeInputDto FindMemberLevelUpgradeInfo(WxWeChatMemCardDto meminfo)
        {
            // Uses the cached rule for the member's current level; with no rule or a blank Id
            // there is no progress to show.
            var enty = GetCacheList().FirstOrDefault(p => p.LevelID == meminfo.LevelID);

            if (enty == null || string.IsNullOrWhiteSpace(enty.Id))
            {

                return null;
            }
            MemberLevelService memberlevelapp = new MemberLevelService(_WorkContext);
            var wardto = new WxMemberLevelUpgradeInputDto();
            try
            {
                wardto.LevelID = enty.LevelID;
                wardto.LevelName = meminfo.LevelName;
                wardto.UpLevelID = enty.UpLevelID;
                wardto.UpLevelName = "";
                // A target level that MemberLevelService cannot find also yields null.
                MemberLevel UpLevel = memberlevelapp.GetLevelByID(enty.UpLevelID);
                if (UpLevel != null)
                {
                    wardto.UpLevelName = UpLevel.LevelName;
                }
                else
                {
                    return null;
                }
                // Exactly one criterion may be enabled. A second enabled flag returns null at its
                // IsSet check, and none enabled returns null after the four blocks.
                bool IsSet = false;//必须有一个相等才会显示

                if (enty.IsPoint == 1)//积分
                {
                    if (IsSet) { return null; }
                    IsSet = true;
                    wardto.Type = 1;
                    // Remaining amount is threshold minus current value. For PointValue 500 and
                    // Point 200 this gives 300, and the else branch computes 200/500*100 = 40.00
                    // percent.
                    wardto.NumericalValue = enty.PointValue - meminfo.Point;
                    if (wardto.NumericalValue < 0)
                    {
                        // An already exceeded threshold is shown as 0.01 still needed and 99.99
                        // percent rather than as a negative amount.
                        wardto.NumericalValue = Convert.ToDecimal(0.01);
                        wardto.Percentage = Convert.ToDecimal(99.99);
                    }
                    else
                    {
                        // The percentage is rounded by formatting it with two decimals and then
                        // converting the text back to decimal.
                        var v = (meminfo.Point / enty.PointValue * 100).ToString("N2");
                        wardto.Percentage = Convert.ToDecimal(v);
                    }
                }
                if (enty.IsTotalPay == 1)//累计支付
                {
                    if (IsSet) { return null; }
                    IsSet = true;
                    wardto.Type = 2;
                    wardto.NumericalValue = enty.TotalPayValue - meminfo.TotalPay;
                    if (wardto.NumericalValue < 0)
                    {
                        wardto.NumericalValue = Convert.ToDecimal(0.01);
                        wardto.Percentage = Convert.ToDecimal(99.99);
                    }
                    else
                    {
                        var v = (meminfo.TotalPay / enty.TotalPayValue * 100).ToString("N2");
                        wardto.Percentage = Convert.ToDecimal(v);
                    }
                }
                if (enty.IsTotalBuy == 1)//累计消费
                {
                    if (IsSet) { return null; }
                    IsSet = true;
                    wardto.Type = 3;
                    wardto.NumericalValue = enty.TotalBuyValue - meminfo.TotalBuy;
                    if (wardto.NumericalValue < 0)
                    {
                        wardto.NumericalValue = Convert.ToDecimal(0.01);
                        wardto.Percentage = Convert.ToDecimal(99.99);
                    }
                    else
                    {
                        var v = (meminfo.TotalBuy / enty.TotalBuyValue * 100).ToString("N2");
                        wardto.Percentage = Convert.ToDecimal(v);
                    }
                }
                if (enty.IsTotalPoint == 1)//累计获取积分
                {
                    if (IsSet) { return null; }
                    IsSet = true;
                    wardto.Type = 4;
                    wardto.NumericalValue = enty.TotalPointValue - meminfo.TotalPoint;
                    if (wardto.NumericalValue < 0)
                    {
                        wardto.NumericalValue = Convert.ToDecimal(0.01);
                        // Unlike the other three criteria, an exceeded cumulative-points threshold
                        // reports a full 100 percent.
                        wardto.Percentage = Convert.ToDecimal(100);
                    }
                    else
                    {
                        var v = (meminfo.TotalPoint / enty.TotalPointValue * 100).ToString("N2");
                        wardto.Percentage = Convert.ToDecimal(v);
                    }
                }
                if (!IsSet) { return null; }
            }
            catch (Exception ex)
            {
                // Errors are logged with the serialized member, and the DTO built so far is
                // returned rather than null.
                Common.Log4Net.LoggerHelper.Error("FindMemberLevelUpgradeInfo\n" + Newtonsoft.Json.JsonConvert.SerializeObject(meminfo) + "\n", ex);
            }

            return wardto;
        }

        public MemberLevelUpgrade GetByID(string id)
        {
            return GetCacheList().FirstOrDefault(p => p.Id == id);
        }

        public MemberLevelUpgrade GetByLevelID(string levelId)
        {
            return GetCacheList().FirstOrDefault(p => p.LevelID == levelId);
        }

        public List<MemberLevelUpgrade> GetAll()
        {
            return GetCacheList();
        }
        public void RemoveCacheList()
        {
            // This key must match the one built in GetCacheList; the company code is lowercased in
            // both.
            string key = string.Format("{0}:MemberLevelUpgrade:All", _WorkContext.CompCode.ToLower());

            LuckCache.CacheInstance.Remove(key);
        }

        //根据等级返回下级所有等级ID包括自己
        public List<string> GetAllUpgradeIDByLevel(string id)
        {
            // ids holds the result; currentIds is the frontier of levels found on the previous
            // pass.
            List<string> ids = new List<string>();
            List<MemberLevelUpgrade> list = GetCacheList();
            List<string> currentIds = new List<string>();
            currentIds.Add(id);
            ids.Add(id);

            // 循环查找下一级候选人，直到找不到为止
            do
            {
                // 查找下一级候选人
                currentIds = list.Where(p => currentIds.Contains(p.UpLevelID)).Select(p => p.LevelID).Where(x => !ids.Contains(x)).ToList();

                foreach (var nextId in currentIds)
                {
                    if (!ids.Contains(nextId))
                        ids.Add(nextId);
                }

            } while (currentIds != null && currentIds.Count > 0 && list.Any(p => currentIds.Contains(p.UpLevelID)) && list.Count + 1 > ids.Count);
            return ids;
        }

        private List<MemberLevelUpgrade> GetCacheList()
        {
            string key = string.Format("{0}:MemberLevelUpgrade:All", _WorkContext.CompCode.ToLower());
            // Loads the list through GetList on a cache miss; RemoveCacheList forces the next call
            // to reload.
            return LuckCache.CacheInstance.Get(key, () =>
            {
                return GetList();
            });
        }
        private List<MemberLevelUpgrade> GetList()
        {
            // The inner join keeps only rules whose level exists for the same company and is not
            // marked deleted.
            var sql = @"select a.* from tbl_member_level_upgrade a inner join tbl_member_level b on a.CompID=b.CompID and a.LevelID=b.Id and b.IsDelete = 0 where a.CompID=@CompID ";
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, this._WorkContext.ReadConnectString);
            return _GarvetraDapperHelper.Instance.Get<MemberLevelUpgrade>(sql, new { CompID = _WorkContext.CompID }).ToList();
        }
        #endregion
    }
}
