/*
 * Manages a company's smart-reminder rules (create, edit, delete and a paged listing) and turns
 * reward-type rules into per-member reward log entries. Edits go through repositories built on one
 * shared unit of work, so `Commit` saves whatever any of them has queued. Reads go through a
 * per-company cached list of every rule, including deleted ones, and each successful write clears
 * that cache so the next read reloads it. `SetHandleRuleRemindRewardLog` feeds a batch of members
 * into `HandleRuleRemindRewardLog`, which writes at most one log per member per matching rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public class MarketingRemindService : ServiceBase
    {
        /// <summary>
        /// All four repositories share the base unit of work's write and read contexts, so a single
        /// `_UnitOfWork.Commit()` saves changes queued through any of them.
        /// </summary>
        private readonly IMarketingRemindRepository _MarketingRemindRepository;
        private readonly ICustomFieldsRepository _CustomFieldsRepository;
        private readonly IMemberLevelRepository _MemberLevelRepository;
        private readonly IMarketingRemindRewardLogRepository _MarketingRemindRewardLogRepository;
        public MarketingRemindService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._MarketingRemindRepository = new MarketingRemindRepository<GarvetraDbContext>(base._UnitOfWork.Context, base._UnitOfWork.ReadContext);
            this._CustomFieldsRepository = new CustomFieldsRepository<GarvetraDbContext>(base._UnitOfWork.Context, base._UnitOfWork.ReadContext);
            this._MemberLevelRepository = new MemberLevelRepository<GarvetraDbContext>(base._UnitOfWork.Context, base._UnitOfWork.ReadContext);
            this._MarketingRemindRewardLogRepository = new MarketingRemindRewardLogRepository<GarvetraDbContext>(base._UnitOfWork.Context, base._UnitOfWork.ReadContext);
        }

        /// <summary>
        /// Returns status 1 with "000000" on success, 0 with "140101" when none of the chosen
        /// levels exist, or 0 with "009902" when the commit fails.
        /// </summary>
        public ToResultJson Create(MarketingRemindInputDto inputDto)
        {
            ToResultJson toResultJson = new ToResultJson();

            MarketingRemind remind = new MarketingRemind();
            remind.InjectFrom(inputDto);
            remind.Id = IdWorker.Current.nextId();
            remind.Create(this._WorkContext.User);

            // Way 2 restricts the rule to listed member levels. The comma list is cut down to
            // levels of this company that are not deleted, so "a,b,x" with x deleted is stored as
            // the `Join()` of a and b. If none remain, nothing is saved and no log is written.
            if (remind.LimitLevelWay == 2)
            {
                var levelStr = remind.LimitLevel.Split(',');
                if (this._MemberLevelRepository.Contains(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0 && levelStr.Contains(p.Id)))
                {
                    var levelName = this._MemberLevelRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0 && levelStr.Contains(p.Id)).Select(p => p.Id).ToList();
                    remind.LimitLevel = levelName.Join();
                }
                else
                {
                    return new ToResultJson(0, "140101");
                }
            }

            this._MarketingRemindRepository.Create(remind);
            toResultJson.status = this._UnitOfWork.Commit() ? 1 : 0;
            // The log is written whether or not the commit succeeded, and it carries the outcome
            // as its status byte.
            this.CreateLog(null, remind, ActionsType.Add, I18n.T("智能提醒", "zh_CN"), $"新增智能提醒【{remind.Title}】", (byte)toResultJson.status);

            if (toResultJson.status == 1)
            {
                // The cache is only cleared after a successful commit, so a failed save leaves the
                // cached list untouched.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        public ToResultJson Update(MarketingRemindInputDto inputDto)
        {
            ToResultJson toResultJson = new ToResultJson();

            // The rule comes from the cached list of rules that are not deleted, so a deleted or
            // unknown id gives "140001".
            MarketingRemind remind = this.GetByID(inputDto.Id);
            if (remind == null)
            {
                return new ToResultJson(0, "140001");
            }
            // The snapshot is taken before the input is applied, so the log can record both the
            // old and the new values.
            MarketingRemind oldRemind = remind.DeepCopyByReflect();
            remind.InjectFrom(inputDto);
            remind.Modify(_WorkContext.User);

            // Applies the same level filtering and "140101" rejection as `Create`.
            if (remind.LimitLevelWay == 2)
            {
                var levelStr = remind.LimitLevel.Split(',');
                if (this._MemberLevelRepository.Contains(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0 && levelStr.Contains(p.Id)))
                {
                    var levelName = this._MemberLevelRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0 && levelStr.Contains(p.Id)).Select(p => p.Id).ToList();
                    remind.LimitLevel = levelName.Join();
                }
                else
                {
                    return new ToResultJson(0, "140101");
                }
            }

            this._MarketingRemindRepository.Update(remind);
            toResultJson.status = this._UnitOfWork.Commit() ? 1 : 0;
            this.CreateLog(oldRemind, remind, ActionsType.Edit, I18n.T("智能提醒", "zh_CN"), $"修改智能提醒【{remind.Title}】", (byte)toResultJson.status);

            if (toResultJson.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        public ToResultJson Delete(string id)
        {
            ToResultJson toResultJson = new ToResultJson();

            MarketingRemind remind = this.GetByID(id);
            if (remind == null)
            {
                return new ToResultJson(0, "140001");
            }
            // The entity is saved through `Update` rather than taken out of the repository, so the
            // row stays in the database.
            remind.Remove(_WorkContext.User);
            this._MarketingRemindRepository.Update(remind);

            toResultJson.status = this._UnitOfWork.Commit() ? 1 : 0;
            this.CreateLog(null, remind, ActionsType.Delete, I18n.T("删除智能提醒", "zh_CN"), "", (byte)toResultJson.status);

            if (toResultJson.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// `page` is 1-based. With page 2 and rows 10, the newest-first list skips 10 rules and
        /// takes the next 10. `total` counts every non-deleted rule of this type before paging.
        /// </summary>
        public List<MarketingRemindOutputDto> GetByPaged(int page, int rows, int remindType, out int total)
        {
            // Filtering runs in memory on the cached list, not as a database query.
            IEnumerable<MarketingRemind> reminds = this.GetAll().Where(x => x.RemindType == remindType).AsEnumerable();

            total = reminds.Count();
            reminds = reminds.OrderByDescending(m => m.CreateTime).Skip((page - 1) * rows).Take(rows).ToList();
            List<MarketingRemindOutputDto> dtos = new List<MarketingRemindOutputDto>();
            foreach (var item in reminds)
            {
                MarketingRemindOutputDto dto = new MarketingRemindOutputDto();
                dto.Id = item.Id;
                dto.Title = item.Title;
                dto.RemindDays = item.RemindDays;
                // Type 0 rules are date-based: -1 to -4 are built-in date kinds. Any other id is
                // looked up as a custom field of this company, once per row, with a fixed fallback
                // label when the field no longer exists.
                if (item.RemindType == 0)
                {
                    if (item.CustomFieldsID == "-1")
                    {
                        dto.CustomFieldsTitle = "会员过期时间";
                    }
                    else if (item.CustomFieldsID == "-2")
                    {
                        dto.CustomFieldsTitle = "会员生日";
                    }
                    else if (item.CustomFieldsID == "-3")
                    {
                        dto.CustomFieldsTitle = "优惠券到期";
                    }
                    else if (item.CustomFieldsID == "-4")
                    {
                        dto.CustomFieldsTitle = "计次项目到期";
                    }
                    else
                    {
                        var cf = this._CustomFieldsRepository.Single(x => x.CompID == _WorkContext.CompID && x.Id == item.CustomFieldsID);
                        if (cf != null)
                        {
                            dto.CustomFieldsTitle = cf.FieldName;
                        }
                        else
                        {
                            dto.CustomFieldsTitle = "自定义字段已删除";
                        }
                    }
                }
                else
                {
                    // For other types, the id is a negative code from -100 to -107, and most
                    // labels append the `RemindInfo` threshold. An id matching no case leaves the
                    // title null. A non-numeric id makes `Convert.ToInt32` throw.
                    switch (Convert.ToInt32(item.CustomFieldsID))
                    {
                        case -100:
                            dto.CustomFieldsTitle = "积分达到" + item.RemindInfo;
                            break;
                        case -101:
                            dto.CustomFieldsTitle = "余额达到" + item.RemindInfo;
                            break;
                        case -102:
                            dto.CustomFieldsTitle = "累计消费达到" + item.RemindInfo;
                            break;
                        case -103:
                            dto.CustomFieldsTitle = "累计充值达到" + item.RemindInfo;
                            break;
                        case -104:
                            dto.CustomFieldsTitle = "累计积分达到" + item.RemindInfo;
                            break;
                        case -105:
                            dto.CustomFieldsTitle = "单笔消费达到" + item.RemindInfo;
                            break;
                        case -106:
                            dto.CustomFieldsTitle = "单笔充值达到" + item.RemindInfo;
                            break;
                        case -107:
                            dto.CustomFieldsTitle = "消费指定商品";
                            break;
                    }

                    // Only non-date rules get `JoinTerm`, `Prize` and the reworded `RemindDays`.
                    // Date rules keep the raw `RemindDays` copied above.
                    if (item.LimitLevelWay == 1)
                    {
                        dto.JoinTerm = "全部等级";
                    }
                    else if (!string.IsNullOrEmpty(item.LimitLevel))
                    {
                        var levelStr = item.LimitLevel.Split(',');
                        // Shows level names, not ids, and only for levels that still exist and are
                        // not deleted.
                        dto.JoinTerm = this._MemberLevelRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0 && levelStr.Contains(p.Id)).Select(p => p.LevelName).ToList().Join();
                    }
                    dto.Prize = "无";
                    // Any one of the three give flags being 1 marks the rule as having a prize.
                    if (item.IsGiveConpon == 1 || item.IsGiveMoney == 1 || item.IsGivePoint == 1)
                    {
                        dto.Prize = "有";
                    }
                    // `RemindTime` 0 means an immediate reminder. Otherwise the stored day count
                    // is shown with a day suffix.
                    if (item.RemindTime == 0)
                    {
                        dto.RemindDays = "即时";
                    }
                    else
                    {
                        dto.RemindDays = item.RemindDays + "天";
                    }
                }
                dto.IsMessageRemind = item.IsMessageRemind;
                dto.IsWeChatRemind = item.IsWeChatRemind;
                dtos.Add(dto);
            }
            return dtos;
        }

        /// <summary>
        /// Each member's logs are saved as that member is handled.
        /// </summary>
        public bool SetHandleRuleRemindRewardLog(Dictionary<MemCard, RuleRemindThresholdDto> dic)
        {
            // Each call may commit on its own, so the final commit usually has nothing left to
            // save. Its return value only reports that last commit.
            foreach (var item in dic)
            {
                this.HandleRuleRemindRewardLog(item.Key, item.Value);
            }

            return this._UnitOfWork.Commit();
        }

        /// <summary>
        /// Checks one member's figures in `ruledto` against every type 1 rule of the company that
        /// is not deleted and applies to the member's level. For each rule that is met and has no
        /// log yet for this member, it queues a pending reward log.
        /// </summary>
        public void HandleRuleRemindRewardLog(MemCard memcard, RuleRemindThresholdDto ruledto)
        {
            // The reward logs this queues are saved by the commit at the end.
            List<MarketingRemind> reminds = this._MarketingRemindRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0
            && p.RemindType == 1
            && (p.LimitLevelWay == 1 || (p.LimitLevelWay == 2 && p.LimitLevel.Contains(memcard.LevelID))));

            if (reminds != null && reminds.Any())
            {
                string[] remindIds = reminds.Select(p => p.Id).ToArray();
                // Existing logs for this member and these rules are loaded once, so a rule that
                // already produced a log for the member is skipped. Repeated calls therefore give
                // at most one log per member per rule.
                List<MarketingRemindRewardLog> logs = this._MarketingRemindRewardLogRepository.Get(p => p.CompID == _WorkContext.CompID
                && p.MemID == memcard.Id
                && remindIds.Contains(p.RemindID));
                // One timestamp is shared by every log in this call, so their create and reward
                // times line up.
                var now = DateTime.Now;
                foreach (var item in reminds)
                {
                    if (logs == null || !logs.Any(p => p.RemindID == item.Id))
                    {
                        bool isRemind = false;
                        // A rule with a blank threshold never fires.
                        if (!string.IsNullOrWhiteSpace(item.RemindInfo))
                        {
                            // Each numeric code compares one figure with `RemindInfo` parsed as a
                            // decimal. The figure must be positive and at least the threshold, so
                            // Point 150 against "100" fires, while Point 0 never fires even
                            // against "0". A non-numeric threshold makes `Decimal.Parse` throw.
                            switch (item.CustomFieldsID)
                            {
                                case "-100":
                                    if (ruledto.Point > 0 && ruledto.Point >= Decimal.Parse(item.RemindInfo))
                                    {
                                        isRemind = true;
                                    }
                                    break;
                                case "-101":
                                    if (ruledto.Money > 0 && ruledto.Money >= Decimal.Parse(item.RemindInfo))
                                    {
                                        isRemind = true;
                                    }
                                    break;
                                case "-102":
                                    if (ruledto.TotalBuy > 0 && ruledto.TotalBuy >= Decimal.Parse(item.RemindInfo))
                                    {
                                        isRemind = true;
                                    }
                                    break;
                                case "-103":
                                    if (ruledto.TotalPay > 0 && ruledto.TotalPay >= Decimal.Parse(item.RemindInfo))
                                    {
                                        isRemind = true;
                                    }
                                    break;
                                case "-104":
                                    if (ruledto.TotalPoint > 0 && ruledto.TotalPoint >= Decimal.Parse(item.RemindInfo))
                                    {
                                        isRemind = true;
                                    }
                                    break;
                                case "-105":
                                    if (ruledto.ConsumeMoney > 0 && ruledto.ConsumeMoney >= Decimal.Parse(item.RemindInfo))
                                    {
                                        isRemind = true;
                                    }
                                    break;
                                case "-106":
                                    if (ruledto.RechargeMoney > 0 && ruledto.RechargeMoney >= Decimal.Parse(item.RemindInfo))
                                    {
                                        isRemind = true;
                                    }
                                    break;
                                // Fires when the consumed goods ids and the rule's ids share any
                                // entry, for example "g1,g2" and "g2,g5" share g2. Both lists are
                                // comma-separated and compared as exact strings.
                                case "-107":
                                    if (!string.IsNullOrWhiteSpace(ruledto.ConsumeGoodsID))
                                    {
                                        var cg = ruledto.ConsumeGoodsID.Split(',');
                                        var ri = item.RemindInfo.Split(',');
                                        if (cg.Intersect(ri).Count() > 0)
                                        {
                                            isRemind = true;
                                        }
                                    }
                                    break;

                            }
                        }
                        if (isRemind)
                        {
                            MarketingRemindRewardLog log = new MarketingRemindRewardLog();
                            log.Id = IdWorker.Current.nextId();
                            log.MemID = memcard.Id;
                            log.RemindID = item.Id;
                            log.RemindType = item.RemindType;
                            // Each new log starts with reward state 0 and zero or empty given
                            // amounts.
                            log.RewardState = 0;
                            // With `RemindTime` 0 the reward is due now. Otherwise it is due
                            // `RemindDays` days later, parsed as an integer, so "3" puts it three
                            // days after `now`.
                            if (item.RemindTime == 0)
                            {
                                log.RewardTime = (now).ToShortValue();
                            }
                            else
                            {
                                log.RewardTime = (now.AddDays(Int32.Parse(item.RemindDays))).ToShortValue();
                            }
                            log.SendTime = 0;//已发送时间
                            log.GiveMoney = 0;
                            log.GivePoint = 0;
                            log.GiveConpon = "";
                            log.GiveConponFail = "";
                            // The whole rule is serialized into the log, so later changes to the
                            // rule do not alter what this log recorded.
                            log.RemindRule = JsonConvert.SerializeObject(item);

                            log.ShopID = this._WorkContext.ShopID;
                            log.CompID = _WorkContext.CompID;
                            log.CreateUid = _WorkContext.UID;
                            log.CreateTime = now.ToLongValue();
                            this._MarketingRemindRewardLogRepository.Create(log);
                        }
                    }
                }
                // Only reached when at least one rule applies to the member.
                this._UnitOfWork.Commit();
            }
        }
        /// <summary>
        /// Looks only at non-deleted rules from the cache, and returns null when none matches.
        /// </summary>
        public MarketingRemind GetByID(string id)
        {
            return this.GetAll().FirstOrDefault(p => p.Id == id);
        }
        /// <summary>
        /// Both branches read the same cached list, which holds deleted rules too. The default
        /// filters them out into a new list.
        /// </summary>
        public List<MarketingRemind> GetAll(bool includeDelete = false)
        {
            if (includeDelete)
            {
                return this.GetCacheList();
            }

            return this.GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }

        public void RemoveCacheList()
        {
            // Clears the same company-scoped key that `GetCacheList` fills, so the next read
            // reloads from the repository.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:MarketingRemind:All");
        }
        private List<MarketingRemind> GetCacheList()
        {
            // The key is the company code in lower case, so each company has its own cache entry.
            // On a miss, `GetList` loads it.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:MarketingRemind:All", () =>
            {
                return this.GetList();
            });
        }
        private List<MarketingRemind> GetList()
        {
            // Loads every rule of the company, deleted ones included. Filtering by `IsDelete`
            // happens in `GetAll`.
            return this._MarketingRemindRepository.Get(p => p.CompID == this._WorkContext.CompID, null, false);
        }

    }
}
