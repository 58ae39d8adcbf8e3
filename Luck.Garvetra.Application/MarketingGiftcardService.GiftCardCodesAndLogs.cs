/*
 * Reads and updates gift card redemption-log rows for the company held in _WorkContext, alongside
 * other members of the partial MarketingGiftcardService. Two code-list methods turn a card's log
 * rows into display DTOs, each with a WeChat entry URL and a readable state label. Two select-list
 * methods project cards to id and name only. The log query methods build one shared MySQL filter,
 * which is either run as a paged query on the read connection or stored as text in an export task
 * through DoTaskLogService. The update methods stage state changes through the repository, and the
 * result of _UnitOfWork.Commit decides the status each one returns.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 礼品卡 service
    /// </summary>
    public partial class MarketingGiftcardService : ServiceBase
    {
        /// <summary>
        /// 获取卡券码列表
        /// </summary>
        public List<MarketingGiftCardCodeDto> GetMarketingGiftCardCodeList(string Id)
        {
            //按卡项ID显示其卡券码
            var codeLogs = _MarketingGiftcardLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GiftCardID == Id);

            // A null or empty lookup returns a fresh empty list, so callers never receive null.
            if (codeLogs == null || !codeLogs.Any())
            {
                return new List<MarketingGiftCardCodeDto>();
            }

            List<MarketingGiftCardCodeDto> list = new List<MarketingGiftCardCodeDto>();

            // Newest codes come first here, while the newer list method orders by GiftNoNew
            // instead.
            codeLogs = codeLogs.OrderByDescending(p => p.CreateTime).ToList();

            foreach (var Model in codeLogs)
            {
                MarketingGiftCardCodeDto dto = new MarketingGiftCardCodeDto();

                var giftCardUrl = "";

                // ServiceType "0" selects the SubscriptionNumberAuthorize route and any other
                // value selects the Authorize route. Both prefix the WeChatDomain setting, and an
                // empty fallback for that setting would leave only a relative path.
                if (_WorkContext.ServiceType == "0")
                {
                    giftCardUrl = Configs.AppSettingsValue("WeChatDomain", "") + $"/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatCompID={_WorkContext.CompID}&type=MemCard&action=GiftCardIndex&GiftCardCode={Model.GiftCardCode}";
                }
                else
                {
                    giftCardUrl = Configs.AppSettingsValue("WeChatDomain", "") + $"/ThirdOAuth2/Authorize?WeChatCompID={_WorkContext.CompID}&type=MemCard&action=GiftCardIndex&GiftCardCode={Model.GiftCardCode}";
                }
                
                dto.GiftCardCodeUrl = giftCardUrl;
                // This older list shows the numeric GiftNo as text, while the newer list uses
                // GiftNoNew.
                dto.GiftNo = Model.GiftNo.ToString();
                dto.GiftCardCode = Model.GiftCardCode;
                // Only states 0 to 3 get a label here: not redeemed, redeemed, awaiting shipment
                // and voided. Any other value leaves GiftCardState at the DTO's default.
                if (Model.GiftCardState == 0)
                {
                    dto.GiftCardState = "未核销";
                }
                else if (Model.GiftCardState == 1)
                {
                    dto.GiftCardState = "已核销";
                }
                else if (Model.GiftCardState == 2)
                {
                    dto.GiftCardState = "待发货";
                }
                else if (Model.GiftCardState == 3)
                {
                    dto.GiftCardState = "已作废";
                }
                list.Add(dto);
            }

            return list;
        }

        /// <summary>
        /// 获取卡券码列表
        /// </summary>
        public List<MarketingGiftCardCodeDto> GetMarketingGiftCardCodeListNew(string Id)
        {
            //按卡项ID显示其卡券码
            var codeLogs = _MarketingGiftcardLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GiftCardID == Id);

            if (codeLogs == null || !codeLogs.Any())
            {
                return new List<MarketingGiftCardCodeDto>();
            }

            List<MarketingGiftCardCodeDto> list = new List<MarketingGiftCardCodeDto>();

            // GiftNoNew is assigned straight to the string GiftNo, so it sorts as text; for
            // example, "10" sorts before "9".
            codeLogs = codeLogs.OrderBy(p => p.GiftNoNew).ToList();

            foreach (var Model in codeLogs)
            {
                MarketingGiftCardCodeDto dto = new MarketingGiftCardCodeDto();

                var giftCardUrl = "";
                if (_WorkContext.ServiceType == "0")
                {
                    // This link carries both GiftNoNew and the code, and it targets the
                    // GiftCard/GcIndex action instead of the MemCard/GiftCardIndex action used by
                    // the older list.
                    giftCardUrl = Configs.AppSettingsValue("WeChatDomain", "") + $"/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatCompID={_WorkContext.CompID}&type=GiftCard&action=GcIndex&GiftNo={Model.GiftNoNew}&GiftCardCode={Model.GiftCardCode}";
                }
                else
                {
                    giftCardUrl = Configs.AppSettingsValue("WeChatDomain", "") + $"/ThirdOAuth2/Authorize?WeChatCompID={_WorkContext.CompID}&type=GiftCard&action=GcIndex&GiftNo={Model.GiftNoNew}&GiftCardCode={Model.GiftCardCode}";
                }
                dto.GiftCardCodeUrl = giftCardUrl;
                dto.GiftNo = Model.GiftNoNew;
                dto.GiftCardCode = Model.GiftCardCode;
                // Extends the older mapping with states 4 to 7: generating, not enabled, awaiting
                // pickup and redeeming. Values outside 0 to 7 stay unlabelled.
                if (Model.GiftCardState == 0)
                {
                    dto.GiftCardState = "未核销";
                }
                else if (Model.GiftCardState == 1)
                {
                    dto.GiftCardState = "已核销";
                }
                else if (Model.GiftCardState == 2)
                {
                    dto.GiftCardState = "待发货";
                }
                else if (Model.GiftCardState == 3)
                {
                    dto.GiftCardState = "已作废";
                }else if (Model.GiftCardState == 4)
                {
                    dto.GiftCardState = "生成中";
                }else if (Model.GiftCardState == 5)
                {
                    dto.GiftCardState = "未启用";
                }else if (Model.GiftCardState == 6)
                {
                    dto.GiftCardState = "待提货";
                }
                else if (Model.GiftCardState == 7)
                {
                    dto.GiftCardState = "核销中";
                }
                list.Add(dto);
            }

            return list;
        }

        /// <summary>
        /// 查询礼品卡列表
        /// </summary>
        /// <returns></returns>
        public List<MarketingGiftCardSelDto> GetSelGiftCardList()
        {
            // Every card that GetAll(false) returns is kept, whatever its state, and only its id
            // and name are copied.
            return this.GetAll(false).Select(p => new MarketingGiftCardSelDto { Id = p.Id, GiftCardName = p.GiftCardName }).ToList();
        }
        
        /// <summary>
        /// 查询可导入的礼品卡列表
        /// </summary>
        /// <returns></returns>
        public List<MarketingGiftCardSelDto> GetSelGiftCardListByImport()
        {
            //已启用 未删除
            return this.GetAll(false).Where(p => p.GiftCardState == 1 && p.IsDelete==0).OrderByDescending(p => p.CreateTime).Select(p => new MarketingGiftCardSelDto { Id = p.Id, GiftCardName = p.GiftCardName }).ToList();
        }

        /// <summary>
        /// 获取礼品卡核销记录分页
        /// </summary>
        /// <param name="page">第几页</param>
        /// <param name="rows">没页显示记录数</param>
        /// <param name="filterDto">筛选条件</param>
        /// <param name="total">总记录数</param>
        /// <returns></returns>
        public List<MarketingGiftCardLogDto> GetGiftCardLogPage(int page, int rows, MarketingGiftCardLogFilterDto filterDto, out int total)
        {
            // Builds one row per log entry, with card and section data coming from LEFT JOINs. The
            // gc.IsDelete=0 condition also drops logs whose card row is missing, because IsDelete
            // would then be NULL.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" select gcl.Id,gcl.GiftCardCode,gc.GiftCardName,gc.GiftCardType,IFNULL(gc.GiftCardAmount,0) GiftCardAmount,gc.GiftCardState,gs.Channel,gc.ExtractType,gc.CreateTime, ");
            sbSql.Append(" gcl.GiftCardState GiftCardLogState,gcl.Remark,gcl.GiftNo,gcl.GiftNoNew,gc.GetQuanity,gc.Id GiftCardId ");
            sbSql.Append(" from tbl_marketing_giftcard_log gcl LEFT JOIN tbl_marketing_giftcard gc ON gcl.GiftCardID=gc.Id and gcl.CompID=gc.CompID ");
            // The section join picks the range whose StartNum to EndNum contains the log's GiftNo;
            // for example, GiftNo 150 takes the Channel of a 101 to 200 section. A log outside
            // every range gets a NULL Channel and is excluded by any Channel filter.
            sbSql.Append(" left join tbl_marketing_giftcard_section gs on gcl.CompID=gs.CompID and gcl.GiftCardID=gs.GiftCardID and gcl.GiftNo BETWEEN gs.StartNum and gs.EndNum ");
            sbSql.AppendFormat(" where gcl.CompID={0} and gc.IsDelete=0 ", _WorkContext.CompID);

            if (!string.IsNullOrWhiteSpace(filterDto.GiftCardCode))
            {
                // One search value matches either the code or GiftNoNew exactly. The value is
                // passed through MySqlHelper.EscapeString before it is placed inside quotes.
                sbSql.AppendFormat(" and (gcl.GiftCardCode='{0}' or gcl.GiftNoNew='{0}') ", MySqlHelper.EscapeString(filterDto.GiftCardCode));
            }

            if (!string.IsNullOrWhiteSpace(filterDto.Channel))
            {
                sbSql.AppendFormat(" and gs.Channel like '%{0}%' ", MySqlHelper.EscapeString(filterDto.Channel));
            }

            if (!string.IsNullOrWhiteSpace(filterDto.GiftCardID))
            {
                sbSql.AppendFormat(" and gc.Id='{0}' ", MySqlHelper.EscapeString(filterDto.GiftCardID));
            }

            // The value 99 means no state filter; any other value, including 0, restricts results
            // to that exact log state.
            if (filterDto.GiftCardState != 99)
            {
                sbSql.AppendFormat(" and gcl.GiftCardState={0} ", filterDto.GiftCardState);
            }

            // Higher log ids come first, and GiftNo only orders rows that share an id.
            sbSql.Append(" ORDER BY gcl.Id DESC,gcl.GiftNo ");
            // Page 0 and page 1 both start at offset 0, and page 3 with 20 rows gives LIMIT 40,20.
            string limitStr = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // The filter is wrapped as a subquery so that SQL_CALC_FOUND_ROWS counts every
            // matching row before LIMIT applies. FOUND_ROWS() in the second statement returns that
            // count, which GetPaged hands back through total.
            var sqlPageStr = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sbSql.ToString() + ") tbl " + limitStr + " ; SELECT FOUND_ROWS() as total;";
            total = 0;
            // The query runs on the read connection string, outside the unit of work used by the
            // update methods.
            var dbRepostory = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            var reList = dbRepostory.GetPaged<MarketingGiftCardLogDto>(sqlPageStr, out total, null);

            // A null or empty page becomes an empty list, while total keeps whatever GetPaged
            // reported.
            if (reList == null || !reList.Any())
            {
                return new List<MarketingGiftCardLogDto>();
            }

            return reList;
        }

        /// <summary>
        /// 获取礼品卡核销记录(导出的方式)
        /// </summary>
        /// <param name="filterDto">筛选条件</param>
        /// <returns></returns>
        public ToResultJson GetGiftCardLogList_Plan(MarketingGiftCardLogFilterDto filterDto)
        {
            // Uses the same joins, filters and ordering as GetGiftCardLogPage, but with fewer
            // columns and no LIMIT, so the whole matching set is captured.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" select gcl.Id,gcl.GiftCardCode,gc.GiftCardName,gc.GiftCardType,gcl.GiftCardState,gs.Channel ");
            sbSql.Append(" from tbl_marketing_giftcard_log gcl LEFT JOIN tbl_marketing_giftcard gc ON gcl.GiftCardID=gc.Id and gcl.CompID=gc.CompID ");
            sbSql.Append(" left join tbl_marketing_giftcard_section gs on gcl.CompID=gs.CompID and gcl.GiftCardID=gs.GiftCardID and gcl.GiftNo BETWEEN gs.StartNum and gs.EndNum ");
            sbSql.AppendFormat(" where gcl.CompID={0} and gc.IsDelete=0 ", _WorkContext.CompID);

            if (!string.IsNullOrWhiteSpace(filterDto.GiftCardCode))
            {
                sbSql.AppendFormat(" and (gcl.GiftCardCode='{0}' or gcl.GiftNoNew='{0}') ", MySqlHelper.EscapeString(filterDto.GiftCardCode));
            }

            if (!string.IsNullOrWhiteSpace(filterDto.Channel))
            {
                sbSql.AppendFormat(" and gs.Channel like '%{0}%' ", MySqlHelper.EscapeString(filterDto.Channel));
            }

            if (!string.IsNullOrWhiteSpace(filterDto.GiftCardID))
            {
                sbSql.AppendFormat(" and gc.Id='{0}' ", MySqlHelper.EscapeString(filterDto.GiftCardID));
            }

            if (filterDto.GiftCardState != 99)
            {
                sbSql.AppendFormat(" and gcl.GiftCardState={0} ", filterDto.GiftCardState);
            }

            sbSql.Append(" ORDER BY gcl.Id DESC,gcl.GiftNo ");
            // The query is not run here: its SQL text is stored in MainCloumns of a new DoTaskLog
            // tagged with the gift card redemption report type. The caller receives whatever
            // DoTaskLogService.Add returns.
            var dataService = new DoTaskLogService(_WorkContext);
            return dataService.Add(new DoTaskLog { MainCloumns = sbSql.ToString(), TaskType = (byte)1, TaskState = (byte)1, TaskName = $"{TaskReportTypeEnum.礼品卡核销记录报表.ConvertToDesc()}导出", ReportType = (byte)TaskReportTypeEnum.礼品卡核销记录报表 });
        }

        /// <summary>
        /// 设置礼品卡核销记录状态(仅限礼品卡实物核销)
        /// </summary>
        /// <param name="dto">礼品卡核销记录状态dto</param>
        /// <returns></returns>
        public ToResultJson UpdateGiftCardState(MarketingGiftCardLogStateDto dto)
        {
            // The result starts as a failure, and its status and code change only after a
            // successful commit.
            var toResult = new ToResultJson(0, "009902");
            //获取礼品卡核销数据
            var logData = _MarketingGiftcardLogRepository.Single(p => p.Id == dto.Id && p.CompID == _WorkContext.CompID);

            // The lookup also matches CompID, so an id that belongs to another company is treated
            // as not found.
            if (logData is null)
            {
                return new ToResultJson(0, "009902", "礼品卡记录信息不存在");
            }

            //目前仅限于发出
            if (dto.GiftCardState == 3)
            {
                // Voiding, state 3, is allowed only from state 0 or 7; for example, a log in state
                // 1 is refused.
                if (logData.GiftCardState != 0 && logData.GiftCardState != 7)
                {
                    return new ToResultJson(0, "009902", "礼品卡已核销");
                }
            }

            // Moving to state 0 is allowed only from state 5, the not-enabled state, so this is
            // the enable step.
            if (dto.GiftCardState == 0 && logData.GiftCardState != 5)
            {
                return new ToResultJson(0, "009902", "礼品卡已启用");
            }

            // Moving to state 5 is allowed only from state 0. Any target other than 3, 0 or 5
            // passes every check and is written as given.
            if (dto.GiftCardState == 5)
            {
                if (logData.GiftCardState != 0)
                {
                    return new ToResultJson(0, "009902", "礼品卡已核销");
                }
            }

            logData.GiftCardState = dto.GiftCardState;
            logData.ModifyTime = DateTime.Now.ToLongValue();
            logData.ModifyUid = _WorkContext.UID;
            // This call only stages the change, and nothing is saved until the Commit below.
            _MarketingGiftcardLogRepository.Update(logData);

            toResult.status = _UnitOfWork.Commit() ? 1 : 0;
            if (toResult.status == 1) toResult.code = "000000";
            return toResult;
        }

        /// <summary>
        /// 批量作废礼品卡核销码
        /// </summary>
        /// <param name="logIds">核销ID字符串，id1,id2,id3</param>
        /// <returns></returns>
        public ToResultJson BatchAbandonedGiftCardCode(string logIds)
        {
            // The input is split on commas without trimming, so "a, b" looks up "a" and " b".
            var arrIds = logIds.Split(',').ToArray();
            var dataList = _MarketingGiftcardLogRepository.Get(p => p.CompID == _WorkContext.CompID && arrIds.Contains(p.Id));

            // A single selected log in state 1, 2 or 6 rejects the whole batch before anything
            // changes. Ids with no matching row in this company are skipped without being
            // reported.
            if (dataList.Any(p=>p.GiftCardState==1 || p.GiftCardState==2 || p.GiftCardState==6))
            {
                return new ToResultJson(0, "140420", "选中的数据中存在已核销完成的核销码");
            }

            // One timestamp is taken before the loop, so every row in the batch gets the same
            // ModifyTime.
            var nowTime = DateTime.Now.ToLongValue();

            // Each remaining log is set to voided, whether it was in state 0, 3, 4, 5 or 7.
            foreach (var item in dataList)
            {
                item.GiftCardState = 3;//已作废
                item.ModifyTime = nowTime;
                item.ModifyUid = _WorkContext.UID;
                _MarketingGiftcardLogRepository.Update(item);
            }

            var toResult = new ToResultJson();
            toResult.status = _UnitOfWork.Commit() ? 1 : 0;

            if (toResult.status == 1)
            {
                toResult.code = "000000";
                toResult.msg = "操作成功";
            }
            else
            {
                toResult.code = "009902";
                toResult.msg = "操作失败";
            }

            // The raw id string and the outcome message are logged whether the commit succeeded or
            // failed.
            CreateLog(null, logIds, ActionsType.Update, I18n.T("批量作废礼品卡核销码"), toResult.msg, (byte)toResult.status);

            return toResult;
        }
    }
}
