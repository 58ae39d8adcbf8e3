/*
 * Manages child cards attached to member cards. It creates, edits and deletes them, adjusts their
 * available quota, pages them, reports and exports their quota change log, and lists shops by
 * distance with optional stock checks. Saves go through the two repositories and commit on the
 * shared unit of work, and CreateLog then records the commit outcome. Quota changes are passed to
 * BusinessService.UpdateMemberDaughterCardQuota before the card's SurplusQuota is overwritten.
 * Read-only listings build MySQL text directly, passing user strings through EscapeSql, and read
 * totals with SQL_CALC_FOUND_ROWS and FOUND_ROWS().
 */
using System;
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Weixin.DTO;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Luck.Garvetra.Domain.Entities;
using System.Text;
using Luck.Common.Extensions;
using Omu.ValueInjecter;
using Luck.Weixin.Application;
using Luck.Garvetra.Data;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 子卡档案服务类
    /// 业务规则：
    ///1、卡号不允许重复，包括子母卡卡号、子卡手机号、车牌号，子卡不允许与主卡卡号、手机号、车牌号重复
    ///2、列表中按创建时间倒序显示
    /// </summary>
    public class MemberDaughterCardService : ServiceBase
    {
        /// <summary>
        /// Main member card repository. Create and Update use it to stop a child card's number,
        /// mobile or plate from matching a live main card, and Create also uses it to look up the
        /// owner of a duplicate child card.
        /// </summary>
        private readonly IMemCardRepository _MemCardRepository;
        /// <summary>
        /// Child card repository; every write in this class goes through it and is committed with
        /// _UnitOfWork.Commit.
        /// </summary>
        private readonly IMemberDaughterCardRepository _MemberDaughterCardRepository;

        /// <summary>
        /// Dapper helper on the read connection string. It serves the report query and the stock,
        /// goods and specs queries of the shop listing.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        public MemberDaughterCardService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Both repositories are built on the unit of work's write context and read context, so
            // their changes are saved by the same Commit call.
            _MemCardRepository = new Domain.Repository.MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberDaughterCardRepository = new Domain.Repository.MemberDaughterCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GarvetraDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, this._WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 转义SQL字符串值
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Null passes through unchanged. Any other value is escaped by the MySQL client
            // helper, because the query builders below place it inside single-quoted literals.
            return value == null ? null : global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        #region 保存数据

        /// <summary>
        /// 新增数据
        /// </summary>
        /// <param name="inputDto">输入参数</param>
        /// <returns>标准输出</returns>
        public ToResultJson Create(MemberDaughterCardInputDto inputDto)
        {
            // Only its status is used, to pick which result is returned after the commit.
            ToResultJson result = new ToResultJson();
            //检查唯一性
            var tableModel = _MemberDaughterCardRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == (int)YesOrNoEnum.N);

            // A clash on child card number is rejected only when the existing child card's owning
            // member card is still live. If that owner is deleted or missing, the number may be
            // reused. Only the first matching child card's owner is checked.
            if (tableModel.Any(m => m.DauCardID == inputDto.DauCardID))
            {
                Domain.Entities.MemberDaughterCard DauCard = tableModel.FirstOrDefault(m => m.DauCardID == inputDto.DauCardID);
                // Only a live main card of the same company counts as an owner here.
                if (_MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == DauCard.MemId && p.IsDelete == (int)YesOrNoEnum.N) != null)
                {
                    return new ToResultJson(0, "009902", "已存在此子卡卡号");
                }
            }
            // A child card number may not equal either the CardID or the OutCardID of any live
            // main card in the company.
            if (_MemCardRepository.Contains(m => m.IsDelete == (int)YesOrNoEnum.N && m.CompID == _WorkContext.CompID && (m.CardID == inputDto.DauCardID || m.OutCardID == inputDto.DauCardID)))
            {
                return new ToResultJson(0, "009902", "主卡中已存在此卡号");
            }
            // Mobile and plate checks run only when a value is given, so any number of child cards
            // may leave these blank.
            if (!string.IsNullOrWhiteSpace(inputDto.DauMobile))
            {
                if (tableModel.Any(m => m.DauMobile == inputDto.DauMobile))
                {
                    return new ToResultJson(0, "009902", "已存在此手机号");
                }
                if (_MemCardRepository.Contains(m => m.IsDelete == (int)YesOrNoEnum.N && m.CompID == _WorkContext.CompID && m.Mobile == inputDto.DauMobile))
                {
                    return new ToResultJson(0, "009902", "主卡中已存在此手机号");
                }

            }
            if (!string.IsNullOrWhiteSpace(inputDto.PlateNumber))
            {
                if (tableModel.Any(m => m.PlateNumber == inputDto.PlateNumber))
                {
                    return new ToResultJson(0, "009902", "已存在此车牌号");
                }
                if (_MemCardRepository.Contains(m => m.IsDelete == (int)YesOrNoEnum.N && m.CompID == _WorkContext.CompID && m.PlateNumber == inputDto.PlateNumber))
                {
                    return new ToResultJson(0, "009902", "主卡中已存在此车牌号");
                }
            }
            // The password is stored as an MD5 hash; an empty or null password is left as it is.
            if (!string.IsNullOrEmpty(inputDto.PassWord))
            {
                inputDto.PassWord = SecureHelper.MD5(inputDto.PassWord);
            }
            Domain.Entities.MemberDaughterCard model = new Domain.Entities.MemberDaughterCard();
            // InjectFrom copies properties with matching names from the DTO. The new Id, the audit
            // fields and the tenant are then set on top of them.
            model.InjectFrom(inputDto);
            model.Id = IdWorker.Current.nextId();
            model.Create(_WorkContext.User);
            model.SetTenantId(_WorkContext.User);
            //初始化子卡
            if (model.SurplusQuota > 0)
            {
                // A positive starting SurplusQuota is passed to BusinessService with code 4 and
                // the full amount before the card is added to the repository. Zero or a negative
                // quota skips this step.
                BusinessService businessService = new BusinessService(_WorkContext);
                businessService.UpdateMemberDaughterCardQuota(null, model, 4, model.SurplusQuota, "新增子卡初始额度");
            }
            _MemberDaughterCardRepository.Create(model);

            // Status is 1 only when the commit succeeds. The log entry below is written in either
            // case and carries that status.
            result.status = _UnitOfWork.Commit() ? 1 : 0;

            //记录日志
            CreateLog(null, model, ActionsType.Add, I18n.T("子母卡"), "", (byte)result.status);

            if (result.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }
        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="inputDto">输入参数</param>
        /// <returns>标准输出</returns>
        public ToResultJson Update(MemberDaughterCardInputDto inputDto)
        {
            // Only its status is used, to choose the returned result.
            ToResultJson result = new ToResultJson();
            //检查唯一性
            var tableModel = _MemberDaughterCardRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == (int)YesOrNoEnum.N);
            // Unlike Create, a duplicate child card number is rejected whatever the state of its
            // owner. The card's own Id is excluded, so saving unchanged values passes.
            if (tableModel.Any(m => m.DauCardID == inputDto.DauCardID && m.Id != inputDto.Id))
            {
                return new ToResultJson(0, "009902", "已存在此子卡卡号");
            }
            // A child card number equal to a live main card's CardID or OutCardID is refused here
            // too.
            if (_MemCardRepository.Contains(m => m.IsDelete == (int)YesOrNoEnum.N && m.CompID == _WorkContext.CompID && (m.CardID == inputDto.DauCardID || m.OutCardID == inputDto.DauCardID)))
            {
                return new ToResultJson(0, "009902", "主卡中已存在此卡号");
            }
            // As in Create, blank mobile and plate values skip their checks, and the edited card
            // itself is excluded from the child-card comparison.
            if (!string.IsNullOrWhiteSpace(inputDto.DauMobile))
            {
                if (tableModel.Any(m => m.DauMobile == inputDto.DauMobile && m.Id != inputDto.Id))
                {
                    return new ToResultJson(0, "009902", "已存在此手机号");
                }
                if (_MemCardRepository.Contains(m => m.IsDelete == (int)YesOrNoEnum.N && m.CompID == _WorkContext.CompID && m.Mobile == inputDto.DauMobile))
                {
                    return new ToResultJson(0, "009902", "主卡中已存在此手机号");
                }
            }
            if (!string.IsNullOrWhiteSpace(inputDto.PlateNumber))
            {
                if (tableModel.Any(m => m.PlateNumber == inputDto.PlateNumber && m.Id != inputDto.Id))
                {
                    return new ToResultJson(0, "009902", "已存在此车牌号");
                }
                if (_MemCardRepository.Contains(m => m.IsDelete == (int)YesOrNoEnum.N && m.CompID == _WorkContext.CompID && m.PlateNumber == inputDto.PlateNumber))
                {
                    return new ToResultJson(0, "009902", "主卡中已存在此车牌号");
                }
            }
            // The card is looked up among live cards of the company only after the uniqueness
            // checks. A missing card therefore yields 250001 only when no clash was found first.
            Domain.Entities.MemberDaughterCard model = tableModel.FirstOrDefault(p => p.Id == inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(0, "250001");
            }
            //记录旧实体
            Domain.Entities.MemberDaughterCard oldModel = model.DeepCopyByReflect();
            // An empty input password keeps the stored hash, because the field assignment below
            // would otherwise blank it. A new password is hashed.
            if (string.IsNullOrEmpty(inputDto.PassWord))
            {
                inputDto.PassWord = model.PassWord;
            }
            else
            {
                inputDto.PassWord = SecureHelper.MD5(inputDto.PassWord);
            }
            // The quota difference is passed to BusinessService while model still holds the stored
            // quota, before the assignments below overwrite it. Example: stored 100 and input 150
            // give an increase of 50 with code 3; input 80 gives a decrease of 20 with code 2.
            // Equal values record nothing.
            if (inputDto.SurplusQuota > model.SurplusQuota)
            {
                decimal quota = inputDto.SurplusQuota - model.SurplusQuota;
                BusinessService businessService = new BusinessService(_WorkContext);
                businessService.UpdateMemberDaughterCardQuota(null, model, 3, quota, "修改子卡信息增加可用额度");
            }
            else if (inputDto.SurplusQuota < model.SurplusQuota)
            {
                decimal quota = model.SurplusQuota - inputDto.SurplusQuota;
                string remark = "修改子卡信息减少可用额度";
                // The remark differs only when IsLimitQuota goes from 1 to 0 in the same edit and
                // the quota also drops.
                if (model.IsLimitQuota == 1 && inputDto.IsLimitQuota == 0)
                {
                    remark= "修改子卡信息减少可用额度(修改为不限额)";
                }
                BusinessService businessService = new BusinessService(_WorkContext);
                businessService.UpdateMemberDaughterCardQuota(null, model, 2, quota, remark);
            }
            // Only these fields are copied from the input. MemId, UseQuota and the other stored
            // fields keep their values.
            model.DauCardID = inputDto.DauCardID;
            model.DauCardName = inputDto.DauCardName;
            model.DauMobile = inputDto.DauMobile;
            model.PlateNumber = inputDto.PlateNumber;
            model.PassWord = inputDto.PassWord;
            model.IsOpenPwd = inputDto.IsOpenPwd;
            model.SingleQuota = inputDto.SingleQuota;
            model.SurplusQuota = inputDto.SurplusQuota;
            model.PassDate = inputDto.PassDate;
            model.Remark = inputDto.Remark;
            model.State = inputDto.State;
            model.IsLimitQuota = inputDto.IsLimitQuota;
            model.Modify(_WorkContext.User);
            _MemberDaughterCardRepository.Update(model);
            result.status = _UnitOfWork.Commit() ? 1 : 0;

            //记录日志
            CreateLog(oldModel, model, ActionsType.Modify, I18n.T("子母卡"), "", (byte)result.status);
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="id">主键</param>
        /// <returns>标准输出</returns>
        public ToResultJson Delete(string id)
        {
            ToResultJson result = new ToResultJson();
            // Only a live card of the current company can be deleted, so a second delete of the
            // same Id returns 250001.
            Domain.Entities.MemberDaughterCard model = _MemberDaughterCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == (int)YesOrNoEnum.N && p.Id == id);
            if (model == null)
            {
                return new ToResultJson(0, "250001");
            }
            // The card is changed by Remove and saved through Update, not removed through the
            // repository.
            model.Remove(_WorkContext.User);
            _MemberDaughterCardRepository.Update(model);
            result.status = _UnitOfWork.Commit() ? 1 : 0;

            //记录日志
            CreateLog(null, model, ActionsType.Delete, I18n.T("子母卡"), "", (byte)result.status);

            if (result.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }
        #endregion

        /// <summary>
        /// 分页获取
        /// </summary>
        /// <returns></returns>
        public List<MemberDaughterCardOutputDto> GetByPaged(int page, int rows, out int total, MemberDaughterCardSearchDto search)
        {
            StringBuilder sb = new StringBuilder();
            // The card columns are combined with the owning member card's CardID and CardName for
            // display.
            sb.Append(" select md.Id,md.MemId,md.DauCardID,md.DauCardName,md.DauMobile,md.PlateNumber,md.SingleQuota,md.SurplusQuota, ");
            sb.Append(" md.UseQuota,md.PassDate,md.Remark,md.State,md.PassWord,md.IsOpenPwd,md.IsLimitQuota, mc.CardID,mc.CardName ");
            sb.Append(" from tbl_member_daughtercard md left join tbl_member_card mc on md.CompID =mc.CompID and md.MemId=mc.Id ");
            // The mc.IsDelete condition sits in the WHERE clause. Child cards without a live
            // member card are therefore left out, even though the join is a left join.
            sb.AppendFormat(" where md.CompID={0} and md.IsDelete=0 and mc.IsDelete=0 ", this._WorkContext.CompID);
            SysArgumentService sysArgumentService = new SysArgumentService(_WorkContext);
            SysArgumentsDto sysArguments = sysArgumentService.GetCacheByCompID();
            // A branch shop, where ShopID differs from MShopID, sees only cards whose member card
            // belongs to the master shop or to itself. This limit is skipped when the company
            // setting MemberIsSharedBetweenShop is Y.
            if (_WorkContext.ShopID != _WorkContext.MShopID && sysArguments.MemberIsSharedBetweenShop != (int)YesOrNoEnum.Y)
            {
                sb.AppendFormat(" and (mc.ShopID= {0} or mc.ShopID = {1})", _WorkContext.MShopID, _WorkContext.ShopID);
            }
            //车卡号
            if (!string.IsNullOrEmpty(search.CardName))
            {
                // One search value matches member CardID exactly or CardName as a substring.
                sb.AppendFormat(" and (mc.CardID='{0}' or mc.CardName like '%{0}%') ", EscapeSql(search.CardName));
            }
            //子卡ID 子卡名
            if (!string.IsNullOrEmpty(search.DauCardName))
            {
                // Child card search works the same way, matching DauCardID exactly or DauCardName
                // as a substring.
                sb.AppendFormat(" and (md.DauCardID='{0}' or md.DauCardName like '%{0}%') ", EscapeSql(search.DauCardName));
            }
            sb.Append(" ORDER BY md.CreateTime desc ");
            // The offset is (page-1)*rows, with page 0 treated like page 1. Example: page 3 and
            // rows 20 give LIMIT 40,20.
            string strLimit = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // SQL_CALC_FOUND_ROWS lets the second statement, FOUND_ROWS(), return the row count
            // before LIMIT, and GetPaged reads that count into total.
            string sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM "
                                     + " (" + sb.ToString() + ") tbl "
                                     + strLimit + " ; SELECT FOUND_ROWS() as total;";
            total = 0;
            MySqlDapperRepository dapperRepository = new MySqlDapperRepository(this._WorkContext.ReadConnectString);
            return dapperRepository.GetPaged<MemberDaughterCardOutputDto>(sql, out total);
        }
        /// <summary>
        /// 根据ID获取子卡信息
        /// </summary>
        /// <returns></returns>
        public Domain.Entities.MemberDaughterCard GetByID(string id)
        {
            // Matches on company and Id only, without an IsDelete filter, so MoneyAdjust can still
            // find a deleted card.
            return this._MemberDaughterCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == id);
        }
        /// <summary>
        /// 子卡充值/扣费
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson MoneyAdjust(MemberDaughterCardAdjustInputDto model)
        {
            ToResultJson resultJson = new ToResultJson(1, "000000");
            string msg = "";
            // A null result ends the adjustment with code 210010 before any quota change.
            var dauCard = GetByID(model.Id);
            if (dauCard == null)
            {
                return new ToResultJson(0, "210010", I18n.T("子卡信息不存在"));
            }
            // Index 0 adds Money to the quota; any other Index deducts it.
            if (model.Index == 0)
            {
                msg = "子卡增加金额";
                BusinessService businessService = new BusinessService(_WorkContext);
                // BusinessService is called before SurplusQuota is changed here, so it sees the
                // quota as it was.
                businessService.UpdateMemberDaughterCardQuota(null, dauCard, 3, model.Money, "子卡增加金额");
                dauCard.SurplusQuota = dauCard.SurplusQuota + model.Money;
            }
            else
            {
                // A deduction larger than the current quota is refused. Deducting exactly the
                // quota leaves zero.
                if (model.Money > dauCard.SurplusQuota)
                {
                    return new ToResultJson(0, "210013", I18n.T("子卡扣减金额不足"));
                }
                msg = "子卡扣减金额";
                BusinessService businessService = new BusinessService(_WorkContext);
                businessService.UpdateMemberDaughterCardQuota(null, dauCard, 2, model.Money, "子卡扣减金额");
                dauCard.SurplusQuota = dauCard.SurplusQuota - model.Money;
            }
            _MemberDaughterCardRepository.Update(dauCard);
            // The result starts at status 1 and code 000000, and the commit outcome replaces
            // status, code and message below.
            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (resultJson.status != 1)
            {
                resultJson.code = "009902";
                resultJson.msg = $"{I18n.T("金额变动")}{msg}{I18n.T("发生错误")}";
            }
            else
            {
                resultJson.code = "000000";
                resultJson.msg = $"{I18n.T("金额变动")}{msg}{I18n.T("成功")}";
            }
            // The log is written with null old and new entities, so the entry carries only the
            // action name, message and status.
            CreateLog(null, null, ActionsType.Modify, I18n.T("金额变动") + msg, resultJson.msg, (byte)resultJson.status);
            return resultJson;
        }
        /// <summary>
        /// 补充餐卡购物卡子卡消费
        /// </summary>
        /// <returns></returns>
        public List<MemberDaughterCardReportDto> GetMemberDaughterReportList(int page, int rows, out int total, MemberDaughterCardSearchReportDto inputDto)
        {
            StringBuilder SqlWhere = new StringBuilder();
            total = 0;
           
            //添加数据查询限制
            if (inputDto.STime > 0)
            {
                // STime and ETime are bounds on the numeric CreateTime of log rows. A value of 0
                // or below leaves that bound open.
                SqlWhere.AppendFormat(" AND d.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                SqlWhere.AppendFormat(" AND d.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.DauCardID))
            {
                // One keyword matches child card number, mobile or plate exactly, or the child
                // name as a substring.
                SqlWhere.AppendFormat(@" AND (d.DauCardID='{0}' OR d.DauMobile='{0}' OR d.DauCardName LIKE '%{0}%' OR d.PlateNumber='{0}')", EscapeSql(inputDto.DauCardID));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                // The member card keyword works the same way on CardID, Mobile, CardName and
                // PlateNumber of the owning card.
                SqlWhere.AppendFormat(@" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.PlateNumber='{0}')", EscapeSql(inputDto.CardId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.Type))
            {
                SqlWhere.AppendFormat(" AND d.ChangeType='{0}' ", EscapeSql(inputDto.Type));
            }
            // An explicit comma-separated shop list takes priority. Each id is escaped and quoted,
            // so a,b becomes in ('a','b').
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))
            {
                string[] arr = inputDto.dataLimitShopIdList.Split(',');
                SqlWhere.AppendFormat(" and d.ShopId in ('{0}') ", string.Join("','", arr.Select(EscapeSql)));
            }
            else
            {
                // Without a list, the master shop may narrow the rows to one ShopId or see all
                // shops, while a branch shop is always limited to its own rows.
                if (_WorkContext.ShopID == _WorkContext.MShopID)
                {
                    if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                    {
                        SqlWhere.AppendFormat(" AND d.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
                    }
                }
                else
                {
                    //门店权限
                    SqlWhere.AppendFormat(" AND d.ShopId='{0}' ", _WorkContext.ShopID);
                }
            }
            
            if (!string.IsNullOrWhiteSpace(inputDto.MasterId))
            {
                // MasterId filters by the user who created the log row.
                SqlWhere.AppendFormat(@" AND d.CreateUid='{0}' ", EscapeSql(inputDto.MasterId));
            }
            
            // The company filter is always added, whatever other filters apply.
            SqlWhere.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);
            // Paging follows GetByPaged: page 0 and page 1 both start at offset 0.
            string strOrderByAndLimit = string.Format(@" ORDER BY d.CreateTime desc  LIMIT {0}, {1}  ",
                        page == 0 ? 0 : (page - 1) * rows, rows);
            // Log rows are joined to child card, member card, user and shop with left joins scoped
            // by company. A log row whose related record is missing still appears, with empty
            // names.
            string strSql = $@"SELECT SQL_CALC_FOUND_ROWS d.DauCardID,d.DauCardName,m.CardID,d.StartQuota,d.ChangeQuota,d.EndQuota,d.ChangeType,u.UserName,s.ShopName,d.CreateTime
 FROM tbl_order_daughtercard_log d
LEFT JOIN tbl_member_daughtercard dc ON dc.Id=d.DauID and dc.CompId=d.CompId 
LEFT JOIN tbl_member_card m ON m.Id=dc.MemId and m.CompId=dc.CompId 
LEFT JOIN tbl_user u ON u.Id=d.CreateUid and u.CompId=d.CompId
LEFT JOIN tbl_shop s ON s.Id=d.ShopID and s.CompId=d.CompId WHERE 1=1 {SqlWhere.ToString()} {strOrderByAndLimit};";
            strSql += " SELECT FOUND_ROWS() as total;";
            // total receives the FOUND_ROWS value from the second statement.
            var list = _GarvetraDapperHelper.Instance.GetPaged<MemberDaughterCardReportDto>(strSql, out total);
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    // Amounts are returned as strings with two decimals: 5 becomes 5.00 and 0.5
                    // becomes 0.50.
                    item.StartQuota = Convert.ToDecimal(item.StartQuota).ToString("#0.00");
                    item.ChangeQuota = Convert.ToDecimal(item.ChangeQuota).ToString("#0.00");
                    item.EndQuota = Convert.ToDecimal(item.EndQuota).ToString("#0.00");
                    if (!string.IsNullOrWhiteSpace(item.CreateTime))
                    {
                        // CreateTime is split by inserting separators at positions 4, 7, 10, 13
                        // and 16, each counted after the earlier inserts. Example: 12345678901234
                        // becomes 1234-56-78 90:12:34. A value shorter than 12 characters makes an
                        // Insert throw.
                        item.CreateTime = item.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 产生定时器生成导出计划任务
        /// </summary>
        /// <returns></returns>
        public ToResultJson ExportMemberDaughterCardReportList_Plan(MemberDaughterCardSearchReportDto inputDto, string date)
        {
            // This WHERE clause repeats GetMemberDaughterReportList filter by filter. The two must
            // change together so an export matches the on-screen report.
            StringBuilder SqlWhere = new StringBuilder();
            //添加数据查询限制
            if (inputDto.STime > 0)
            {
                SqlWhere.AppendFormat(" AND d.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                SqlWhere.AppendFormat(" AND d.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.DauCardID))
            {
                SqlWhere.AppendFormat(@" AND (d.DauCardID='{0}' OR d.DauMobile='{0}' OR d.DauCardName LIKE '%{0}%' OR d.PlateNumber='{0}')", EscapeSql(inputDto.DauCardID));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                SqlWhere.AppendFormat(@" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.PlateNumber='{0}')", EscapeSql(inputDto.CardId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.Type))
            {
                SqlWhere.AppendFormat(" AND d.ChangeType='{0}' ", EscapeSql(inputDto.Type));
            }
            // The shop scoping rules are the same as in the report: an explicit list first, then
            // master-shop choice or forced branch shop.
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))
            {
                string[] arr = inputDto.dataLimitShopIdList.Split(',');
                SqlWhere.AppendFormat(" AND d.ShopId in ('{0}') ", string.Join("','", arr.Select(EscapeSql)));
            }
            else
            {
                if (_WorkContext.ShopID == _WorkContext.MShopID)
                {
                    if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                    {
                        SqlWhere.AppendFormat(" AND d.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
                    }
                }
                else
                {
                    //门店
                    SqlWhere.AppendFormat(" AND d.ShopId='{0}' ", _WorkContext.ShopID);
                }
            }
            
            if (!string.IsNullOrWhiteSpace(inputDto.MasterId))
            {
                SqlWhere.AppendFormat(@" AND d.CreateUid='{0}' ", EscapeSql(inputDto.MasterId));
            }
            SqlWhere.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);
            // There is no LIMIT and no FOUND_ROWS, so the stored statement covers every matching
            // row.
            string orderStr = string.Format(@" ORDER BY d.CreateTime desc ");
            string strSql = $@" SELECT d.DauCardID,d.DauCardName,m.CardID,d.StartQuota,d.ChangeQuota,d.EndQuota,d.ChangeType,u.UserName,s.ShopName,d.CreateTime
FROM tbl_order_daughtercard_log d
LEFT JOIN tbl_member_daughtercard dc ON dc.Id=d.DauID and dc.CompId=d.CompId
LEFT JOIN tbl_member_card m ON m.Id=dc.MemId and m.CompId=dc.CompId 
LEFT JOIN tbl_user u ON u.Id=d.CreateUid and u.CompId=d.CompId
LEFT JOIN tbl_shop s ON s.Id=d.ShopID and s.CompId=d.CompId  WHERE 1=1 {SqlWhere.ToString()} {orderStr}; ";
            // The full SQL goes into MainCloumns and the date argument into ChildCloumns. The task
            // is created in Wait state with the report export type.
            DoTaskLog taskModel = new DoTaskLog
            {
                MainCloumns = strSql,
                ChildCloumns = date,
                TaskType = (int)AsyncTaskType.ReportExport,
                TaskState = (int)TaskStateEnum.Wait,
                TaskName = LuckEnumUtil.ConvertToDesc((TaskReportTypeEnum)(int)TaskReportTypeEnum.补充餐卡购物卡子卡消费) + "导出",
                ReportType = (int)TaskReportTypeEnum.补充餐卡购物卡子卡消费
            };
            // The service's Add result is returned unchanged as this method's result.
            return new DoTaskLogService(_WorkContext).Add(taskModel);
        }

        /// <summary>
        /// 根据门店商品信息获取门店信息
        /// </summary>
        /// <returns></returns>
        public List<WxShopDistanceDto> GetShopDistanceAddressPage(int page, int rows, decimal longitude, decimal latitude, List<MpOrderPayGoodsDto> goodsDtos, string shopName, int isInventory, out int total)
        {
            total = 0;
            var sqlWhere = new StringBuilder();
            // idx is the getDistance result from the given coordinates for shops with an address,
            // and 99999 for a null or empty address, so those sort after any shop whose distance
            // is smaller. Ties put the master shop first, then order by id. A shop with
            // ExpirationTime 0 never expires; otherwise its ExpirationTime must be at or after the
            // current time from ToLongValue.
            sqlWhere.AppendFormat(@"SELECT
	                        s.Id,
	                        s.ShopName,
	                        s.ShopProvince,
	                        s.ShopCity,
	                        s.ShopArea,
	                        s.Address,
	                        s.Lng,
	                        s.Lat,
	                        s.LinkMan,
	                        s.LinkMobile,
	                        s.DoorPhoto,
	                        s.IsMasterShop,
	                        (
	                        CASE
			
			                        WHEN s.Address = '' THEN
			                        99999 
			                        WHEN s.Address IS NULL THEN
			                        99999 ELSE getDistance ({0},{1}, s.Lng, s.Lat ) 
		                        END 
		                        ) AS idx 
	                        FROM
		                        tbl_shop s 
	                        WHERE
		                        s.IsDelete = 0 
		                        AND s.CompID = {2} 
		                        AND (
			                        s.ExpirationTime = 0 
		                        OR ( s.ExpirationTime > 0 AND s.ExpirationTime >= {3} )) 
	                        ORDER BY
	                        idx,
	                        s.IsMasterShop DESC,id ", longitude, latitude, _WorkContext.CompID, DateTime.Now.ToLongValue());
            // The shop list is read on the main connection string, not the read one used elsewhere
            // in this class.
            var shopList = new MySqlDapperRepository(_WorkContext.ConnectString).Get<WxShopDistanceDto>(sqlWhere.ToString());
            if (shopList.Count == 0)
                return new List<WxShopDistanceDto>();
            // With no goods, every shop is flagged isInventory 0, optionally filtered by name, and
            // paged. Here total counts the shops left after the name filter.
            if (!goodsDtos.Any())
            {
                shopList.ForEach(x => { x.isInventory = 0; });
                if (!string.IsNullOrWhiteSpace(shopName))
                    shopList = shopList.Where(s => s.ShopName.Contains(shopName)).ToList();
                total = shopList.Count;
                // Skip with a negative count skips nothing, so page 0 returns the same rows as
                // page 1.
                return shopList.Skip((page - 1) * rows).Take(rows).ToList();
            }
            // Non-ASP companies check stock by goods code across all shops. ASP companies also
            // compare specs per shop and always keep the master shop.
            if (_WorkContext.CompSysType != (int)CompSysTypeEnum.ASP)
            {
                // Goods with a SpecsID are left out of the code list and go into the spec id list.
                var goodsCodeList = goodsDtos.Where(p => !string.IsNullOrEmpty(p.GoodsCode) && string.IsNullOrEmpty(p.SpecsID)).Select(p => p.GoodsCode).ToList();
                var specsIds = goodsDtos.Where(p => !string.IsNullOrEmpty(p.SpecsID)).Select(p => p.SpecsID).ToList();
                var goodsMstrSql = $@" SELECT ShopID, GoodsCode, StockNum FROM tbl_goods_stock
                WHERE  CompID={_WorkContext.CompID}  AND StockNum > 0  ";
                var stockConds = new List<string>();
                if (goodsCodeList.Any())
                    stockConds.Add($@"GoodsCode IN ('{string.Join("','", goodsCodeList.Select(EscapeSql))}')");
                if (specsIds.Any())
                    stockConds.Add($@"SpecsId IN ('{string.Join("','", specsIds.Select(EscapeSql))}')");
                // When both lists are empty, the query returns every positive stock row of the
                // company.
                if (stockConds.Any())
                    goodsMstrSql += "AND (" + string.Join(" OR ", stockConds) + ")";
                var stockLis = _GarvetraDapperHelper.Instance.Get<GoodsStock>(goodsMstrSql);
                var resultList = new List<WxShopDistanceDto>();
                // A shop qualifies only when every requested goods has a stock row at that shop
                // with StockNum at least the requested Number. The lookup is by GoodsCode even for
                // goods given with a SpecsID.
                foreach (var shopDto in shopList)
                {
                    var isInventoryShow = true;
                    foreach (var goodsDto in goodsDtos)
                    {
                        var stock = stockLis.FirstOrDefault(p => p.ShopID == shopDto.Id && p.GoodsCode == goodsDto.GoodsCode);
                        if (stock == null || (stock.StockNum < goodsDto.Number))
                        {
                            isInventoryShow = false;
                            break;
                        }
                    }

                    if (isInventoryShow)
                    {
                        //门店商品分配了库存
                        shopDto.isInventory = 0;
                        resultList.Add(shopDto);
                        shopList.Find(p => p.Id == shopDto.Id).isInventory = 0;
                    }
                }

                // isInventory 1 returns all shops, with qualifying ones flagged 0. Any other value
                // returns only the qualifying shops. In both cases total is counted before the
                // name filter.
                if (isInventory == 1)
                {
                    //库存不足也展示的门店
                    var result = string.IsNullOrWhiteSpace(shopName) ? shopList : shopList.Where(s => s.ShopName.Contains(shopName)).ToList();
                    total = shopList.Count;
                    return result.Skip((page - 1) * rows).Take(rows).ToList();
                }
                else
                {
                    //根据商品分配库存
                    var result = string.IsNullOrWhiteSpace(shopName) ? resultList : resultList.Where(s => s.ShopName.Contains(shopName)).ToList();
                    total = resultList.Count;
                    return result.Skip((page - 1) * rows).Take(rows).ToList();
                }
            }
            else
            {
                // In this branch all goods codes are used, including those of goods that also
                // carry a SpecsID.
                var goodsCodeList = goodsDtos.Where(p => !string.IsNullOrEmpty(p.GoodsCode)).Select(p => p.GoodsCode).ToList();
                var specsIds = goodsDtos.Where(p => !string.IsNullOrEmpty(p.SpecsID)).Select(p => p.SpecsID).ToList();
                //库存
                var goodsMstrSql = $@" SELECT * FROM tbl_goods_stock
                WHERE  CompID={_WorkContext.CompID}  AND StockNum > 0  ";
                if (goodsCodeList.Any())
                    goodsMstrSql += $@"AND GoodsCode IN ('{string.Join("','", goodsCodeList.Select(EscapeSql))}')";
                // Only stock rows with StockNum above zero are loaded, so a shop with zero stock
                // has no row and fails the check below.
                var stockLis = _GarvetraDapperHelper.Instance.Get<GoodsStock>(goodsMstrSql);

                var resultList = new List<WxShopDistanceDto>();
                goodsMstrSql = $@"select *from tbl_goods where CompID={_WorkContext.CompID} and IsDelete=0 ";
                if (goodsCodeList.Any())
                    goodsMstrSql += $@"AND GoodsCode IN ('{string.Join("','", goodsCodeList.Select(EscapeSql))}')";
                // Goods rows are loaded for every shop, so each shop's own goods Id can be found
                // by code below.
                var goodsList = _GarvetraDapperHelper.Instance.Get<GoodsInfo>(goodsMstrSql);
                List<GoodsSpecs> specsList = new List<GoodsSpecs>();
                if (specsIds.Any())
                {
                    // Requested specs are read from the current shop, _WorkContext.ShopID, and
                    // serve as the reference set compared with each other shop's specs.
                    goodsMstrSql = $@"select *from tbl_goods_specs where CompID={_WorkContext.CompID} and ShopID='{_WorkContext.ShopID}' and IsDelete=0 and id in  ('{string.Join("','", specsIds.Select(EscapeSql))}')";
                    specsList = _GarvetraDapperHelper.Instance.Get<GoodsSpecs>(goodsMstrSql);
                }

                foreach (var shopDto in shopList)
                {
                    var isInventoryShow = true;
                    // The master shop is always kept and flagged 0, without a stock check.
                    if (shopDto.Id == _WorkContext.MShopID)
                    {
                        //总部商品分配了库存
                        shopDto.isInventory = 0;
                        resultList.Add(shopDto);
                        shopList.Find(p => p.Id == shopDto.Id).isInventory = 0;
                    }
                    else
                    {
                        foreach (var goodsDto in goodsDtos)
                        {
                            // The goods row must belong to this shop, since spec rows are linked
                            // through that shop's goods Id.
                            var goods = goodsList.FirstOrDefault(p => p.GoodsCode == goodsDto.GoodsCode && p.ShopID == shopDto.Id);
                            GoodsStock stock = null;
                            // When the shop has this goods and specs were requested, the shop's
                            // specs for that goods are queried once per shop and goods and matched
                            // by their detail JSON. Otherwise stock is looked up by goods code.
                            if (goods != null && specsList.Any())
                            {
                                goodsMstrSql = $@"select *from tbl_goods_specs where CompID={_WorkContext.CompID} and ShopID='{shopDto.Id}' and IsDelete=0 and GoodsID='{goods.Id}' ";
                                var goodSpecsList = _GarvetraDapperHelper.Instance.Get<GoodsSpecs>(goodsMstrSql);
                                if (goodSpecsList.Any())
                                {
                                    //本店和总部规格比较

                                    foreach (var item in specsList)
                                    {
                                        foreach (var jtem in goodSpecsList)
                                        {
                                            var specsDetailDtos1 = JsonConvert.DeserializeObject<List<GoodsSpecsDetailDto>>(item.SpecsDetail);
                                            var specsDetailDtos2 = JsonConvert.DeserializeObject<List<GoodsSpecsDetailDto>>(jtem.SpecsDetail);
                                            // A pair matches when both detail lists are non-empty
                                            // and every key and value name of the requested spec
                                            // appears in the shop spec. Stock is then taken by the
                                            // first detail entry's GoodsSpecsID. The break leaves
                                            // only the inner loop, so a later requested spec that
                                            // also matches replaces stock.
                                            if (specsDetailDtos1.Any() && specsDetailDtos2.Any() &&
                                                specsDetailDtos1.Where(a => specsDetailDtos2.Any(b => b.SpecsKeyName == a.SpecsKeyName && b.SpecsValueName == a.SpecsValueName)).Count() == specsDetailDtos1.Count)
                                            {
                                                stock = stockLis.FirstOrDefault(p => p.ShopID == shopDto.Id && p.SpecsId == specsDetailDtos2[0].GoodsSpecsID);
                                                break;
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                stock = stockLis.FirstOrDefault(p => p.ShopID == shopDto.Id && p.GoodsCode == goodsDto.GoodsCode);
                            }
                            // A missing stock row, including when the shop has no specs for the
                            // goods, or too little stock excludes the shop at the first failing
                            // goods.
                            if (stock == null || (stock != null && stock.StockNum < goodsDto.Number))
                            {
                                isInventoryShow = false;
                                break;
                            }
                        }
                        if (isInventoryShow)
                        {
                            //门店商品分配了库存
                            shopDto.isInventory = 0;
                            resultList.Add(shopDto);
                            shopList.Find(p => p.Id == shopDto.Id).isInventory = 0;
                        }
                    }
                }

                // As in the other branch, 1 keeps every shop, and total is counted before the name
                // filter.
                if (isInventory == 1)
                {
                    //库存不足也展示的门店
                    var result = string.IsNullOrWhiteSpace(shopName) ? shopList : shopList.Where(s => s.ShopName.Contains(shopName)).ToList();
                    total = shopList.Count;
                    return result.Skip((page - 1) * rows).Take(rows).ToList();
                }
                else
                {
                    //根据商品分配库存
                    var result = string.IsNullOrWhiteSpace(shopName) ? resultList : resultList.Where(s => s.ShopName.Contains(shopName)).ToList();
                    total = resultList.Count;
                    return result.Skip((page - 1) * rows).Take(rows).ToList();
                }
            }
        }
    }
}
