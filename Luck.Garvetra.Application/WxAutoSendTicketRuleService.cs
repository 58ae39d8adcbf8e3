/*
 * Keeps one company's rules for automatically sending cards or tickets. Saving first checks that
 * each listed member-level id exists. Other operations change a rule's status, read a filtered
 * page with SQL run through a Dapper helper on the read connection, and read one rule from a cache
 * keyed by the lower-cased CompCode. Writes are staged in the repository and committed through
 * _UnitOfWork. The cache entry is removed only after a successful commit, and each write is logged
 * with CreateLog.
 */
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Omu.ValueInjecter;
using System.Text;
using System.Text.RegularExpressions;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using MySql.Data.MySqlClient;

namespace Luck.Garvetra.Application
{
    public class WxAutoSendTicketRuleService : ServiceBase
    {
        #region
        private readonly IWxAutoSendTicketRuleRepository _wx_auto_send_ticket_ruleRepository;
        private readonly IMemberLevelRepository _MemberLevelRepository;
        GarvetraDapperHelper _GarvetraDapperHelper;
        public WxAutoSendTicketRuleService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _wx_auto_send_ticket_ruleRepository = new WxAutoSendTicketRuleRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            // This helper targets MySQL on ReadConnectString and serves only GetCardTicketRules,
            // so paged reads bypass the unit-of-work contexts.
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _MemberLevelRepository = new MemberLevelRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
        }
        #endregion

        /// <summary>
        /// 保存自动发卡规则
        /// </summary>
        /// <param name="dto">dto</param>
        /// <returns></returns>
        public ToResultJson SaveRules(WxAutoSendTicketRuleDto dto)
        {
            var result = new ToResultJson();

            if (string.IsNullOrEmpty(dto.MemLevelId))
            {
                return new ToResultJson(ResultCodeDefine.Fail, "150201");
            }

            // MemLevelId holds comma-separated ids, and empty pieces are dropped: "a,,b," gives
            // ["a","b"].
            var memLevels = dto.MemLevelId.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
            var memLevelService = new MemberLevelService(_WorkContext);
            // Every id has to resolve to a member level; the first one that does not ends the save
            // before anything is staged.
            foreach (var memLevel in memLevels)
            {
                var info = memLevelService.GetByID(memLevel);
                if (info == null||string.IsNullOrEmpty(info.Id))
                {
                    return new ToResultJson(ResultCodeDefine.Fail, "150202");
                }
            }
            var tmodel = new WxAutoSendTicketRule();
            WxAutoSendTicketRule tolog = null;
            // An empty Id means a new rule; anything else is treated as an edit of an existing
            // rule.
            if (string.IsNullOrEmpty(dto.Id))
            {
                tmodel.InjectFrom(dto);
                tmodel.Id = IdWorker.Current.nextId();
                // CreateTime is stored as a long made from the current local time by ToLongValue.
                tmodel.CreateTime = DateTime.Now.ToLongValue();
                tmodel.CompID = _WorkContext.CompID;
                _wx_auto_send_ticket_ruleRepository.Create(tmodel);
            }
            else
            {
                // The Find is limited to the current company, so an Id from another company counts
                // as not found.
                tmodel = _wx_auto_send_ticket_ruleRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == dto.Id);
                if (tmodel == null)
                {
                    return new ToResultJson(ResultCodeDefine.Fail, "150203");
                }
                // The snapshot is taken before the fields below change, so the log keeps the old
                // values.
                tolog = tmodel.DeepCopyByReflect();
                // Only these eight fields are taken from the DTO; Status, CreateTime and CompID
                // stay as they were.
                tmodel.ActivityType = dto.ActivityType;
                tmodel.ActivityName = dto.ActivityName;
                tmodel.SendTimeType = dto.SendTimeType;
                tmodel.MemLevelId = dto.MemLevelId;
                tmodel.CardVolumeID = dto.CardVolumeID;
                tmodel.Days = dto.Days;
                tmodel.AmountMin = dto.AmountMin;
                tmodel.AmountMax = dto.AmountMax;
                _wx_auto_send_ticket_ruleRepository.Update(tmodel);
            }
            result.status = (byte)(this._UnitOfWork.Commit() ? ResultCodeDefine.Success : ResultCodeDefine.Fail);
            if (result.status == ResultCodeDefine.Success)
            {
                RemoveCacheList();
                result.msg = "保存成功";
            }
            else
            {
                result.code = "009902";
                result.msg = "保存失败";
            }
            // dto.Id is checked again only to choose the log text; a new rule is logged with a
            // null previous value.
            if (string.IsNullOrEmpty(dto.Id))
            {
                CreateLog(null, tmodel, ActionsType.Update, I18n.T("新增卡券活动规则"), result.msg, (byte)result.status);
            }
            else
            {
                CreateLog(tolog, tmodel, ActionsType.Update, I18n.T("修改卡券活动规则"), result.msg, (byte)result.status);
            }
            return result;
        }

        /// <summary>
        /// 更改状态
        /// </summary>
        /// <param name="dto">dto</param>
        /// <returns></returns>
        public ToResultJson UpdateRulesStatus(WxAutoSendTicketRuleUpdateRulesStatusDto dto)
        {
            var result = new ToResultJson();
            if (string.IsNullOrEmpty(dto.Id))
            {
                return new ToResultJson(ResultCodeDefine.Fail, "150204");
            }
            // Only the lower bound is checked here: 0 or a negative status is refused.
            if (dto.Status <1)
            {
                return new ToResultJson(ResultCodeDefine.Fail, "150205");
            }
            WxAutoSendTicketRule tmodel = _wx_auto_send_ticket_ruleRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == dto.Id);
            var tolog = tmodel.DeepCopyByReflect();
            if (tmodel == null || string.IsNullOrEmpty(tmodel.Id))
            {
                return new ToResultJson(ResultCodeDefine.Fail, "150206");
            }
            // Status is the only field that changes; the rule's other values are left as they are.
            tmodel.Status = dto.Status;
            _wx_auto_send_ticket_ruleRepository.Update(tmodel);

            result.status = (byte)(this._UnitOfWork.Commit() ? ResultCodeDefine.Success : ResultCodeDefine.Fail);
            if (result.status == ResultCodeDefine.Success)
            {
                RemoveCacheList();
                result.msg = "设置成功";
            }
            else
            {
                result.code = "009902";
                result.msg = "设置失败";
            }
            CreateLog(tolog, tmodel, ActionsType.Update, I18n.T("设置卡券活动规则状态"), result.msg, (byte)result.status);
            return result;
        }

        /// <summary>
        /// 得到自动发卡规则分页
        /// </summary>
        /// <returns></returns>
        public List<WxAutoSendTicketRulePageDto> GetCardTicketRules(int page, int rows, WxAutoSendTicketRuleFilterDto filterDto, out int total,string sort="CreateTime",bool isAsc=false)
        {
            var sB = new StringBuilder();
            // Rows with Status 3 are always left out, whatever the filter asks for.
            sB.AppendFormat("CompID = {0} and Status != 3",_WorkContext.CompID);
            // When the current shop is not the main shop, the page is also limited to that shop's
            // rules.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                sB.Append(" AND ");
                sB.AppendFormat("ShopID = '{0}'", _WorkContext.ShopID);
            }
            // total has to be assigned because it is an out parameter; GetPaged sets it again
            // below.
            total = 0;
            if (filterDto.ActivityType.HasValue)
            {
                sB.Append(" AND ");
                sB.AppendFormat("ActivityType={0}", filterDto.ActivityType.Value);
            }
            if (filterDto.Status.HasValue)
            {
                sB.Append(" AND ");
                sB.AppendFormat("Status={0}", filterDto.Status.Value);
            }
            if (!string.IsNullOrEmpty(filterDto.ActivityName))
            {
                sB.Append(" AND ");
                // The name is escaped before it is put inside the quoted LIKE pattern; "a'b"
                // becomes '%a''b%'.
                sB.AppendFormat("ActivityName like '%{0}%'", EscapeSqlLiteral(filterDto.ActivityName));
            }

            // Only names made of letters, digits, underscores and dots are used for sorting.
            // "CreateTime" passes, but "CreateTime desc" fails because of the space, and then no
            // ORDER BY is added.
            if (!string.IsNullOrEmpty(sort) && Regex.IsMatch(sort, "^[A-Za-z0-9_.]+$"))
            {
                // ORDER BY is appended to the condition string, so it ends up after the WHERE text
                // that GetPaged receives.
                sB.AppendFormat(" ORDER BY {0} {1}",sort,isAsc?"ASC":"DESC");
            }
            // The derived table "o" adds the user's name as MasterName and the card title as
            // CardVolumeName. The left joins keep rules that have no matching user or card.
            var table = $" (SELECT a.*,b.UserName MasterName,c.title CardVolumeName FROM wx_auto_send_ticket_rule a LEFT JOIN tbl_user b ON a.MasterID = b.Id LEFT JOIN wx_card_ticket c ON a.CardVolumeID = c.Id) o";
            // "*".Split(',') gives the one-element array ["*"], so every column of "o" is
            // selected.
            return _GarvetraDapperHelper.Instance.GetPaged<WxAutoSendTicketRulePageDto>(page, rows, table, sB.ToString(),out total, "*".Split(','));
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Backslashes are doubled and single quotes are doubled, so a\b'c becomes a\\b''c.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 得到自动发卡规则
        /// </summary>
        /// <param name="id">id</param>
        /// <returns></returns>
        public WxAutoSendTicketRuleDto GetGetCardTicketRuleRow(string id)
        {
            WxAutoSendTicketRuleDto dto = null;
            // The lookup goes through the cached company list, so it returns null for an Id that
            // is not in the current company.
            var info = GetCacheList().FirstOrDefault(p => p.Id == id);
            if (info != null)
            {
                dto = new WxAutoSendTicketRuleDto();
                dto.InjectFrom(info);
            }
            return dto;
        }

        /// <summary>
        /// 获取缓存列表
        /// </summary>
        public List<WxAutoSendTicketRule> GetCacheList()
        {
            // With CompCode "ABC" the key is "abc:WxAutoSendTicketRule:All"; the delegate supplies
            // the list through GetList.
            return LuckCache.CacheInstance.Get(string.Format("{0}:WxAutoSendTicketRule:All", _WorkContext.CompCode.ToLower()), () =>
            {
                return GetList();
            });
        }

        /// <summary>
        /// 移除缓存列表
        /// </summary>
        public void RemoveCacheList()
        {
            // The key must match the one built in GetCacheList, or the removal would not affect
            // what is read.
            LuckCache.CacheInstance.Remove(string.Format("{0}:WxAutoSendTicketRule:All", _WorkContext.CompCode.ToLower()));
        }

        private List<WxAutoSendTicketRule> GetList()
        {
            // Loads every rule of the current company, whatever its status; this list fills the
            // cache entry.
            return _wx_auto_send_ticket_ruleRepository.Get(idp => idp.CompID == _WorkContext.CompID, null, false);
        }
    }
   
}
