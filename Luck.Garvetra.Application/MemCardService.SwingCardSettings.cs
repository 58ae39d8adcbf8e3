/*
 * Queries member cards and maintains the company's card-swipe points rules, always scoped to the
 * company in _WorkContext. GetMemberCardCount puts optional search conditions into a WHERE
 * fragment, places it in a SQL template and runs it with Dapper on the read connection. The rule
 * methods list, find, soft-delete, create and update MemberSwingCardSetting rows. Create and
 * update first check that a level belongs to at most one appointed-level rule and that at most one
 * all-levels rule exists. Each write commits through _UnitOfWork, then logs through CreateLog with
 * the commit result before building the reply.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Configuration;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 会员
    /// </summary>
    public partial class MemCardService : ServiceBase
    {
        /// <summary>
        /// 获取会员
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<MemCardBaseDto> GetMemberCardCount(SearchMemCardDto model)
        {
            // The {0} placeholder later receives the built conditions. The inner join with
            // tbl_member_account drops cards that have no account row, and it makes b.Point and
            // b.Money available to the filters below.
            string sql = "select a.Id MemId,a.Mobile,a.CardID,a.CardName from tbl_member_card a " +
                    "join tbl_member_account b on a.Id = b.MemID WHERE a.CardID!='0000' and a.IsDelete = 0 {0};";
            var parameters = new DynamicParameters();
            // The company condition goes in first and is always present; every optional condition
            // is appended after it with a leading AND.
            StringBuilder sb_where = new StringBuilder();
            sb_where.Append(" AND a.CompID = @CompID ");
            parameters.Add("CompID", _WorkContext.CompID);

            // The cached settings are read on every call but only used in the cross-shop branch.
            var set = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // The shop conditions apply only when the current shop differs from MShopID. Both can
            // be added at once; then the shared-shop condition and the current-shop condition
            // together narrow the result to the current shop alone.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                parameters.Add("MShopID", _WorkContext.MShopID);
                parameters.Add("CurShopID", _WorkContext.ShopID);
                if (set.MemberIsSharedBetweenShop != 1)
                {
                    sb_where.Append(" AND (a.ShopID= @MShopID OR a.ShopID = @CurShopID)");
                }
                if (set.CloseBetweenShop == 1)        //关闭门店间通用
                {
                    sb_where.Append(" and a.ShopID = @CurShopID ");
                }
            }

            // Each optional filter is added only when its search field has a value. Text values
            // are bound as Dapper parameters.
            if (!string.IsNullOrWhiteSpace(model.CardID))
            {
                sb_where.Append(" AND a.CardID= @CardID ");
                parameters.Add("CardID", model.CardID);
            }
            if (!string.IsNullOrWhiteSpace(model.CardName))
            {
                // Wrapping the parameter in % on both sides makes a contains-match, so "Li"
                // matches "Lily" and "Eli".
                sb_where.Append(" AND a.CardName like CONCAT('%', @CardName, '%') ");
                parameters.Add("CardName", model.CardName);
            }
            if (model.BirthdayMonth > 0)
            {
                // Numeric fields such as BirthdayMonth, State, Sex, Point and Money are written
                // straight into the SQL text rather than bound as parameters.
                sb_where.AppendFormat(" AND a.BirthdayMonth= {0} ", model.BirthdayMonth);
            }
            if (!string.IsNullOrWhiteSpace(model.ShopID))
            {
                sb_where.Append(" AND a.ShopID= @ShopID ");
                parameters.Add("ShopID", model.ShopID);
            }
            if (!string.IsNullOrWhiteSpace(model.CreateTime_BTime))
            {
                // Convert.ToDateTime throws a FormatException when the text is not a date, so bad
                // input fails the whole query instead of skipping the filter.
                sb_where.AppendFormat(" AND a.CreateTime >= {0}", Convert.ToDateTime(model.CreateTime_BTime).ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(model.CreateTime_ETime))
            {
                // The end date is moved one day forward and compared with <, so the whole end day
                // is included: a card created late on that day is still before the start of the
                // next day.
                sb_where.AppendFormat(" AND a.CreateTime < {0}", Convert.ToDateTime(model.CreateTime_ETime).AddDays(1).ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(model.Level))
            {
                sb_where.Append(" AND a.LevelID= @Level ");
                parameters.Add("Level", model.Level);
            }
            // A State of 99 means no state filter; any other value, including 0, filters on that
            // value.
            if (model.State != 99)
            {
                sb_where.AppendFormat(" AND a.State = {0}", model.State);
            }
            // A negative Sex skips the filter. Zero and above filter.
            if (model.Sex >= 0)
            {
                sb_where.AppendFormat(" and a.Sex = {0}", model.Sex);
            }

            // Point_Opt selects the comparison: 1 is >, 2 is <, 3 is =, 4 is >=, 5 is <=. Any
            // other value adds nothing. For example, Point_Opt 4 with Point 100 appends " and
            // b.Point >= 100".
            switch (model.Point_Opt)
            {
                case 1:
                    sb_where.AppendFormat(" and b.Point > {0}", model.Point);
                    break;
                case 2:
                    sb_where.AppendFormat(" and b.Point < {0}", model.Point);
                    break;
                case 3:
                    sb_where.AppendFormat(" and b.Point = {0}", model.Point);
                    break;
                case 4:
                    sb_where.AppendFormat(" and b.Point >= {0}", model.Point);
                    break;
                case 5:
                    sb_where.AppendFormat(" and b.Point <= {0}", model.Point);
                    break;
                default:
                    break;
            }
            // Money_Opt uses the same operator codes as Point_Opt, applied to b.Money.
            switch (model.Money_Opt)
            {
                case 1:
                    sb_where.AppendFormat(" and b.Money > {0}", model.Money);
                    break;
                case 2:
                    sb_where.AppendFormat(" and b.Money < {0}", model.Money);
                    break;
                case 3:
                    sb_where.AppendFormat(" and b.Money = {0}", model.Money);
                    break;
                case 4:
                    sb_where.AppendFormat(" and b.Money >= {0}", model.Money);
                    break;
                case 5:
                    sb_where.AppendFormat(" and b.Money <= {0}", model.Money);
                    break;
                default:
                    break;
            }

            // MemTag is a comma-separated list of tag ids. Each piece gets its own parameter, so
            // "3,7" becomes IN(@MemTag0,@MemTag1) with the values "3" and "7". A member matches
            // when it has any one of the tags.
            if (!string.IsNullOrWhiteSpace(model.MemTag))
            {
                var strarr = model.MemTag.Split(',');
                string tagStr = string.Empty;
                // String.Split always returns at least one element, so this branch always runs
                // once MemTag is non-blank.
                if (strarr.Length > 0)
                {
                    #region 拼接条件
                    for (int i = 0; i < strarr.Length; i++)
                    {
                        // Only the first name is added without a leading comma, which keeps the IN
                        // list well formed.
                        if (string.IsNullOrWhiteSpace(tagStr))
                        {
                            tagStr = tagStr + "@MemTag" + i;
                        }
                        else
                        {
                            tagStr = tagStr + ",@MemTag" + i;
                        }
                        parameters.Add("MemTag" + i, strarr[i]);
                    }
                    #endregion
                }
                sb_where.AppendFormat(" AND a.Id in(SELECT MemID  FROM tbl_member_memtag WHERE MemTagID IN({0}))", tagStr);
            }

            // The template gets its conditions only here. Building the string earlier would leave
            // the placeholder empty.
            sql = string.Format(sql, sb_where.ToString());
            // The connection is opened on the read connection string and disposed when the using
            // block ends, after ToList has read every row.
            using (var conn = new MySqlConnection(_WorkContext.ReadConnectString))
            {
                return conn.Query<MemCardBaseDto>(sql, parameters).ToList();
            }
        }

        /// <summary>
        /// Returns the most recently created, non-deleted card in the company with this mobile
        /// number, or null when there is none. When several cards share a mobile, only the newest
        /// one is returned.
        /// </summary>
        public MemCard GetByNewTimeMobile(string key)
        {
            return _MemCardRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.Mobile == key && p.IsDelete == 0).OrderByDescending(s => s.CreateTime).FirstOrDefault();
        }
        public object GetTicketMsgByBillCode(string billcode)
        {
            // The order is looked up only within the current company; without one there is no
            // ticket (null). Its MemID then picks the card that the sale receipt is built for.
            var sellingOrder = _SellingCardOrderRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == billcode, false);
            if (sellingOrder == null)
            {
                return null;
            }
            var memcard = GetByID(sellingOrder.MemID);
            return CreateSellingCardTicketMsg(memcard, sellingOrder, false);
        }

        #region 会员刷卡积分规则

        /// <summary>
        /// The total counts every non-deleted rule of the company before paging. Paging is 1-based:
        /// page 2 with 20 rows skips 20 and takes 20. The rules are ordered newest first.
        /// </summary>
        public ToResultJson GetSwingCardSettingList(int page, int rows, out int total)
        {
            List<MemberSwingCardSettingPageDto> dto = new List<MemberSwingCardSettingPageDto>();
            var entities = _MemberSwingCardSettingRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)BoolEnum.FALSE, null, false);
            total = entities.Count();
            var pageList = entities.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).ToList();
            if (pageList != null && pageList.Any())
            {
                // Levels are loaded once per call, and only when the page has rows. They are then
                // matched in memory for each rule.
                var memberLevelList = _MemberLevelRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)BoolEnum.FALSE).ToList();
                foreach (var info in pageList)
                {
                    MemberSwingCardSettingPageDto mdto = new MemberSwingCardSettingPageDto();
                    mdto.InjectFrom(info);
                    // For appointed-level rules, the stored ids are turned into level names joined
                    // by commas. Ids that no longer match a non-deleted level are left out of the
                    // names.
                    if (info.LimitLevelWay == (byte)LevelRangeEnum.AppointLevel)
                    {
                        var levelStr = info.LimitLevel.Split(',');
                        var limitLevelIds = memberLevelList.Where(p => levelStr.Contains(p.Id));
                        mdto.LimitLevelName = limitLevelIds.Select(p => p.LevelName).ToList().Join(",");
                    }
                    dto.Add(mdto);
                }
            }
            // The payload is an anonymous object with the unpaged total and the page's DTOs. The
            // out total carries the same number.
            return new ToResultJson((int)ResultType.Success, "000000", "操作成功", new
            {
                total,
                dto
            });
        }

        /// <summary>
        /// Returns the entity itself as the payload. A deleted rule, or one from another company,
        /// yields the failure result.
        /// </summary>
        public ToResultJson FindSwingCardSettingInfo(string id)
        {
            var model = _MemberSwingCardSettingRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)BoolEnum.FALSE && p.Id == id);
            if (model != null)
            {
                return new ToResultJson((int)ResultType.Success, "000000", "操作成功", model);
            }
            return new ToResultJson((int)ResultType.Failed, "990037", "未查询到记录");
        }
        public ToResultJson DeleteSwingCardSetting(string id)
        {
            ToResultJson r = new ToResultJson();
            // The lookup does not filter on IsDelete, so deleting a rule a second time succeeds
            // again and overwrites the earlier delete user and time.
            var model = _MemberSwingCardSettingRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == id);
            if (model == null)
            {
                return new ToResultJson((int)ResultType.Failed, "140001", "会员刷卡规则不存在");
            }
            model.DeleteUid = _WorkContext.UID;
            model.DeleteTime = DateTime.Now.ToLongValue();
            model.IsDelete = (byte)BoolEnum.TRUE;
            _MemberSwingCardSettingRepository.Update(model);
            // The commit outcome sets the status. The log entry is written for both success and
            // failure before the reply is chosen.
            r.status = _UnitOfWork.Commit() ? (int)ResultType.Success : (int)ResultType.Failed;

            CreateLog(action: ActionsType.DELETE, title: I18n.T("会员刷卡积分规则", "zh_CN"), newmodel: model, msg: "", result: (byte)r.status);
            if (r.status == (int)ResultType.Success)
            {
                return new ToResultJson((int)ResultType.Success, "000000");
            }
            return new ToResultJson((int)ResultType.Failed, "009902");
        }

        public ToResultJson CreateSwingCardSetting(MemberSwingCardSettingInputDto inputDto)
        {
            var r = new ToResultJson();

            MemberSwingCardSetting model = new MemberSwingCardSetting();
            // InjectFrom copies the matching properties from the input. CompID and ShopID are then
            // set from the context, so input values for them do not count.
            model.InjectFrom(inputDto);
            model.CompID = _WorkContext.CompID;
            model.ShopID = _WorkContext.ShopID;
            //指定刷卡等级
            if (model.LimitLevelWay == (byte)LevelRangeEnum.AppointLevel)
            {
                // The submitted ids are filtered to the existing, non-deleted levels, and
                // LimitLevel is rewritten to the survivors. For example, "a,b,x", where x is
                // unknown, becomes "a,b". If none survive, the create fails with 140101.
                var levelStr = model.LimitLevel.Split(',');
                if (_MemberLevelRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)BoolEnum.FALSE && levelStr.Contains(p.Id)))
                {
                    model.LimitLevel = _MemberLevelRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)BoolEnum.FALSE && levelStr.Contains(p.Id)).Select(p => p.Id).ToList().Join(",");
                    //检验指定等级是否已经存在
                    var repeatLevelId = string.Empty;
                    // Each kept id is checked against the other non-deleted appointed-level rules
                    // whose stored LimitLevel text contains it. The clashing ids are gathered with
                    // a trailing comma.
                    foreach (var item in model.LimitLevel.Split(','))
                    {
                        if (_MemberSwingCardSettingRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)BoolEnum.FALSE && p.LimitLevelWay == (byte)LevelRangeEnum.AppointLevel && p.LimitLevel != null && p.LimitLevel.Contains(item)) != null)
                        {
                            repeatLevelId += $"{item},";
                        }
                    }
                    if (repeatLevelId.Length > 0)
                    {
                        // The trailing comma is cut off, and then the clashing ids are turned into
                        // level names for the failure payload.
                        repeatLevelId = repeatLevelId.Substring(0, repeatLevelId.Length - 1);
                        var repeatLevelName = _MemberLevelRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)BoolEnum.FALSE && repeatLevelId.Contains(p.Id)).Select(p => p.LevelName).ToList().Join(",");
                        return new ToResultJson((int)ResultType.Failed, "140103", "指定等级已经存在其他规则中", repeatLevelName);
                    }
                }
                else
                {
                    return new ToResultJson((int)ResultType.Failed, "140101", "指定等级不可空");
                }
            }
            // A company may have only one non-deleted all-levels rule. A second one is refused
            // with the same code as a level clash.
            if (model.LimitLevelWay == (byte)LevelRangeEnum.AllLevel)
            { 
                //验证全部等级是否已经存在
                if (_MemberSwingCardSettingRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)BoolEnum.FALSE && p.LimitLevelWay == (byte)LevelRangeEnum.AllLevel))
                {
                    return new ToResultJson((int)ResultType.Failed, "140103", "全部等级设置已经存在其他规则中");
                }
            }
            // The id comes from IdWorker. CreateUid and CreateTime are stamped before Create, and
            // nothing is saved until Commit.
            model.Id = Garvetra.Core.IdWorker.Current.nextId();
            model.CreateUid = _WorkContext.UID;
            model.CreateTime = DateTime.Now.ToLongValue();
            _MemberSwingCardSettingRepository.Create(model);

            r.status = _UnitOfWork.Commit() ? (int)ResultType.Success : (int)ResultType.Failed;

            CreateLog(action: ActionsType.ADD, title: I18n.T("会员刷卡积分规则", "zh_CN"), newmodel: model, msg: $"新增会员刷卡积分规则【{model.Title}】", result: (byte)r.status);
            if (r.status == (int)ResultType.Success)
            {
                return new ToResultJson((int)ResultType.Success, "000000");
            }

            return new ToResultJson((int)ResultType.Failed, "009902");
        }

        public ToResultJson UpdateSwingCardSetting(MemberSwingCardSettingInputDto inputDto)
        {
            var r = new ToResultJson();
            // Like delete, this lookup ignores IsDelete, so a soft-deleted rule can still be
            // edited.
            var model = _MemberSwingCardSettingRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.Id);
            if (model == null)
            {
                return new ToResultJson((int)ResultType.Failed, "140001");//记录不存在
            }
            // The copy is taken before InjectFrom changes the model in place. Without it, the log
            // would show the new values as both old and new.
            var oldmodel = model.DeepCopyByReflect();
            model.InjectFrom(inputDto);
            //指定刷卡等级
            if (model.LimitLevelWay == (byte)LevelRangeEnum.AppointLevel)
            {
                var levelStr = model.LimitLevel.Split(',');
                if (_MemberLevelRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)BoolEnum.FALSE && levelStr.Contains(p.Id)))
                {
                     model.LimitLevel = _MemberLevelRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)BoolEnum.FALSE && levelStr.Contains(p.Id)).Select(p => p.Id).ToList().Join(",");
                    //检验指定等级是否已经存在
                    var repeatLevelId = string.Empty;
                    foreach (var item in model.LimitLevel.Split(','))
                    {
                        // Same clash check as create, but the rule being edited is excluded (p.Id
                        // != model.Id), so saving it with its own levels unchanged is not reported
                        // as a clash.
                        if (_MemberSwingCardSettingRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)BoolEnum.FALSE && p.LimitLevelWay == (byte)LevelRangeEnum.AppointLevel && p.LimitLevel != null && p.Id != model.Id && p.LimitLevel.Contains(item)) != null)
                        {
                            repeatLevelId += $"{item},";
                        }
                    }
                    if (repeatLevelId.Length > 0)
                    {
                        repeatLevelId = repeatLevelId.Substring(0, repeatLevelId.Length - 1);
                        var repeatLevelName = _MemberLevelRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)BoolEnum.FALSE && repeatLevelId.Contains(p.Id)).Select(p => p.LevelName).ToList().Join(",");
                        return new ToResultJson((int)ResultType.Failed, "140103", "指定等级已经存在其他规则中", repeatLevelName);
                    }
                }
                else
                {
                    return new ToResultJson((int)ResultType.Failed, "140101", "指定等级不可空");
                }
            }
            if (model.LimitLevelWay == (byte)LevelRangeEnum.AllLevel)
            { 
                //检验全部等级是否已经存在
                if (_MemberSwingCardSettingRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)BoolEnum.FALSE && p.LimitLevelWay == (byte)LevelRangeEnum.AllLevel && p.Id != model.Id))
                {
                    return new ToResultJson((int)ResultType.Failed, "140103", "全部等级设置已经存在其他规则中");
                }
            }
            // Only the modify stamps are set here; the create fields keep whatever values the
            // model holds after injection.
            model.ModifyUid = _WorkContext.UID;
            model.ModifyTime = DateTime.Now.ToLongValue();
            _MemberSwingCardSettingRepository.Update(model);

            r.status = _UnitOfWork.Commit() ? (int)ResultType.Success : (int)ResultType.Failed;

            CreateLog(action: ActionsType.EDIT, title: I18n.T("会员刷卡积分规则", "zh_CN"), oldmodel: oldmodel, newmodel: model, msg: $"修改会员刷卡积分规则【{model.Title}】", result: (byte)r.status);
            if (r.status == (int)ResultType.Success)
            {
                return new ToResultJson((int)ResultType.Success, "000000");
            }
            return new ToResultJson((int)ResultType.Failed, "009902");
        }
        #endregion

        /// <summary>
        /// 写入日志: the named form the card-swipe rule actions log with (title is the module,
        /// msg the remark, result the status).
        /// </summary>
        private void CreateLog(ActionsType action, string title, object newmodel = null, string msg = null, byte result = 1, object oldmodel = null)
        {
            // Passes the named arguments to the positional overload, with the old model first.
            // When a caller gives no result, it defaults to 1.
            CreateLog(oldmodel, newmodel, action, title, msg, result);
        }
    }
}
