/*
 * Serves shift-handover (turnover) statistics records in three ways: a paged list, an export
 * request and a reprint view of one record. The list and export build the same kind of SQL filter
 * text. That filter covers the current company, TurnOverStatus 1, a shop restriction when the
 * logged-in shop differs from MShopID, an optional account or name match, and an inclusive
 * TurnOverTime range. The list runs its query at once through the Dapper helper with paging. The
 * export stores the query text in a DoTaskLog entry marked as an executing export task instead of
 * running it. The reprint loads one record by repository and turns its JSON detail columns back
 * into typed objects.
 */
using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Luck.Common.Utility;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Each instance builds its own repository and Dapper helper from the work context given to it,
    /// and every query reads the company and shop from that context.
    /// </summary>
    public class UserShiftTurnoverStatisticsService : ServiceBase
    {
        /// <summary>
        /// Bound to both the write and the read context of the unit of work; in this class it
        /// serves only the reprint lookup.
        /// </summary>
        private readonly IUserShiftTurnoverStatisticsRepository _UserShiftTurnoverStatisticsRepository;
        /// <summary>
        /// Runs raw SQL on the context's ReadConnectString, so the list query goes to that
        /// connection.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;

        public UserShiftTurnoverStatisticsService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _UserShiftTurnoverStatisticsRepository = new UserShiftTurnoverStatisticsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.Mysql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 获取交班统计列表
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="rows">每页条数</param>        
        public List<UserShiftTurnoverStatisticsOutDto> GetUserShiftTurnoverStatisticsList(int page, int rows, UserShiftFilterDto filterDto, out int total)
        {
            // The out parameter must be assigned before being handed on; GetPaged then fills it.
            total = 0;

            StringBuilder sbWhere = new StringBuilder();
            sbWhere.AppendFormat(@"s.CompID = {0} AND s.TurnOverStatus = 1", _WorkContext.CompID);

            // A user logged into a shop other than MShopID is limited to that shop and
            // filterDto.ShopID is ignored; only from MShopID can the caller pick one shop or leave
            // the filter off to see all shops.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat(@"s.ShopID = '{0}'", _WorkContext.ShopID);
            }
            else
            {
                if (!string.IsNullOrEmpty(filterDto.ShopID))
                {
                    sbWhere.Append(" AND ");
                    sbWhere.AppendFormat(@"s.ShopID = '{0}'", MySqlHelper.EscapeString(filterDto.ShopID));
                }
            }

            if (!string.IsNullOrEmpty(filterDto.AccountName))
            {
                sbWhere.Append(" AND ");
                // The same escaped text is matched exactly against the account or as a substring
                // of the user name, e.g. "li" finds account "li" and any name containing "li".
                sbWhere.AppendFormat(@"(u.UserAccount = '{0}' OR u.UserName like '%{0}%')", MySqlHelper.EscapeString(filterDto.AccountName));
            }

            sbWhere.Append(" AND ");
            // StartTime and EndTime are both inclusive and always written into the SQL, so the
            // caller has to supply both.
            sbWhere.AppendFormat(@"s.TurnOverTime >= {0}", filterDto.StartTime);

            sbWhere.Append(" AND ");
            sbWhere.AppendFormat(@"s.TurnOverTime <= {0}", filterDto.EndTime);

            //可将条件的筛选直接写入SQL语句
            sbWhere.AppendFormat(@" ORDER BY s.TurnOverTime DESC");
            // The SELECT is wrapped in parentheses with alias t and handed to GetPaged as a
            // derived table with its ORDER BY inside; the LEFT JOINs keep a record even without a
            // matching user or shop row, leaving UserName or ShopName null.
            var query = string.Format(@"(SELECT  s.Id, s.StatisticalTime,s.OpenCardNum,s.SaleCardAmount,s.ConsumeTotalAmount,s.ConsumeDetail,s.PreferentialDetail,s.RedeemTotalPoint,s.TopUpTotalAmount,s.TopUpDetail,s.RechargeCountTotalAmount,
s.RechargeCountDetail,s.WithdrawalCashTotalAmount,s.ReturnGoodsTotalAmount,s.ReturnGoodsDetail,s.TotalInCome,s.TotalInComeDetail,s.TopUpGiveAmount,s.RechargeCountPreferentialDetail,s.TurnOverTime,s.Remark,s.MemberDelayTotalCash,s.MemberDelayTotalMoney,u.UserName,sp.ShopName,s.SaleCardDetail,s.MemberDelayTotalAmount,s.MemberDelayDetail from user_shift_turnover_statistics s LEFT JOIN tbl_user u ON s.OperatorUid=u.Id AND s.CompID=u.CompID LEFT JOIN tbl_shop sp ON s.ShopID=sp.Id AND s.CompID=sp.CompID where {0})t", sbWhere.ToString());
            // The names split from this string are the columns of t passed to GetPaged, so a field
            // added to the SELECT above also needs adding here.
            return _GarvetraDapperHelper.Instance.GetPaged<UserShiftTurnoverStatisticsOutDto>(page, rows, query, "", out total, "Id,StatisticalTime,OpenCardNum,SaleCardAmount,ConsumeTotalAmount,ConsumeDetail,PreferentialDetail,RedeemTotalPoint,TopUpTotalAmount,TopUpDetail,RechargeCountTotalAmount,RechargeCountDetail,WithdrawalCashTotalAmount,ReturnGoodsTotalAmount,ReturnGoodsDetail,TotalInCome,TotalInComeDetail,TopUpGiveAmount,RechargeCountPreferentialDetail,UserName,ShopName,TurnOverTime,Remark,MemberDelayTotalCash,MemberDelayTotalMoney,SaleCardDetail,MemberDelayTotalAmount,MemberDelayDetail".Split(','));
        }

        /// <summary>
        /// Builds the same kind of filter as the list but does not run it: the finished SELECT is
        /// saved in a DoTaskLog as MainCloumns with date as ChildCloumns, and the result of adding
        /// that log is returned.
        /// </summary>
        public ToResultJson GetUserShiftTurnoverStatisticsByExport_Plan(UserShiftFilterDto filterDto, string date)
        {
            StringBuilder sbWhere = new StringBuilder();
            sbWhere.AppendFormat(@"s.CompID = {0} AND s.TurnOverStatus = 1", _WorkContext.CompID);

            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat(@"s.ShopID = '{0}'", _WorkContext.ShopID);
            }

            // Unlike the list, filterDto.ShopID is appended even after the context shop
            // restriction, so for a non-master shop both shop conditions are ANDed together.
            if (!string.IsNullOrEmpty(filterDto.ShopID))
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat(@"s.ShopID = '{0}'", MySqlHelper.EscapeString(filterDto.ShopID));
            }

            if (!string.IsNullOrEmpty(filterDto.AccountName))
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat(@"(u.UserAccount = '{0}' OR u.UserName like '%{0}%')", MySqlHelper.EscapeString(filterDto.AccountName));
            }

            sbWhere.Append(" AND ");
            sbWhere.AppendFormat(@"s.TurnOverTime >= {0}", filterDto.StartTime);

            sbWhere.Append(" AND ");
            sbWhere.AppendFormat(@"s.TurnOverTime <= {0}", filterDto.EndTime);

            //可将条件的筛选直接写入SQL语句
            sbWhere.AppendFormat(@" ORDER BY s.TurnOverTime DESC");
            // This SELECT is not wrapped as a derived table, and its columns leave out
            // SaleCardDetail and MemberDelayDetail, which the list query includes.
            string query = string.Format(@"SELECT  s.Id, s.StatisticalTime,s.OpenCardNum,s.SaleCardAmount,s.ConsumeTotalAmount,s.ConsumeDetail,s.PreferentialDetail,s.RedeemTotalPoint,s.TopUpTotalAmount,s.TopUpDetail,s.RechargeCountTotalAmount,
s.RechargeCountDetail,s.WithdrawalCashTotalAmount,s.ReturnGoodsTotalAmount,s.ReturnGoodsDetail,s.TotalInCome,s.TotalInComeDetail,s.TopUpGiveAmount,s.RechargeCountPreferentialDetail,s.TurnOverTime,s.Remark,s.MemberDelayTotalCash,s.MemberDelayTotalMoney,u.UserName,sp.ShopName,s.MemberDelayTotalAmount from user_shift_turnover_statistics s LEFT JOIN tbl_user u ON s.OperatorUid=u.Id AND s.CompID=u.CompID LEFT JOIN tbl_shop sp ON s.ShopID=sp.Id AND s.CompID=sp.CompID where {0}", sbWhere.ToString());
            var doTaskLogService = new DoTaskLogService(_WorkContext);
            // The task is saved as an Export of report type UserShiftTurnover in the Executing
            // state, named by that report type's description plus the 导出 suffix.
            var entity = new Luck.Garvetra.Domain.Entities.DoTaskLog()
            {
                MainCloumns = query,
                ChildCloumns = date,
                TaskType = (int)TaskTypeEnum.Export,
                TaskState = (int)TaskStateEnum.Executing,
                TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.UserShiftTurnover) + "导出",
                ReportType = (int)TaskReportTypeEnum.UserShiftTurnover
            };
            return doTaskLogService.Add(entity);
        }

        /// <summary>
        /// 交班记录重新打印
        /// </summary>
        /// <returns></returns>
        public ToResultJson UserShiftRePrint(string Id)
        {
            // An empty Id and an unknown record return the same error code, 300901, so callers
            // cannot tell the two apart.
            if (string.IsNullOrEmpty(Id))
            {
                return new ToResultJson((int)ToResultType.Error, "300901");
            }
            // The lookup also matches the current company, so an Id belonging to another company
            // also ends in 300901.
            var res = _UserShiftTurnoverStatisticsRepository.Single(p => p.Id == Id && p.CompID == _WorkContext.CompID, true);

            if (res == null)
            {
                return new ToResultJson((int)ToResultType.Error, "300901");
            }
            var dto = new UserShiftTurnoverStatisticsDto();

            var masterService = new MasterService(_WorkContext);
            var shopService = new ShopInfoService(_WorkContext);

            // Operator and shop names are not on the record and are fetched from their services by
            // the stored OperatorUid and ShopID.
            dto.MasterName = masterService.GetByID(res.OperatorUid).UserName;
            dto.ShopName = shopService.GetByID(res.ShopID).ShopName;
            dto.Remark = res.Remark;
            dto.StatisticalTime = res.StatisticalTime;
            dto.TurnOverTime = res.TurnOverTime;
            //交班统计结果(按交班数据统计)
            dto.MemberTopUpCount = res.MemberTopUpCount;
            dto.MemberRechargeCount = res.MemberRechargeCount;
            dto.ConsumeCount = res.ConsumeCount;
            dto.MemberConsumeNum = res.MemberConsumeNum;
            dto.SankeConsumeNum = res.SankeConsumeNum;
            //营业统计
            dto.OpenCardNum = res.OpenCardNum;
            dto.SaleCardAmount = res.SaleCardAmount;
            // Each JSON detail column is parsed only when non-empty; otherwise the DTO field keeps
            // its default.
            if (!string.IsNullOrEmpty(res.OpenCardDetail))
                dto.OpenCardDetail = JsonConvert.DeserializeObject<List<OpenCardDetail>>(res.OpenCardDetail);
            dto.MemberDelayTotalCash = res.MemberDelayTotalCash;
            dto.MemberDelayTotalMoney = res.MemberDelayTotalMoney;
            if (!string.IsNullOrEmpty(res.SaleCardDetail))
                dto.SaleCardDetail = JsonConvert.DeserializeObject<List<ConsumeDetail>>(res.SaleCardDetail);
            dto.MemberDelayTotalAmount = res.MemberDelayTotalAmount;
            if (!string.IsNullOrEmpty(res.MemberDelayDetail))
                dto.MemberDelayDetail = JsonConvert.DeserializeObject<List<ConsumeDetail>>(res.MemberDelayDetail);
            dto.ConsumeTotalAmount = res.ConsumeTotalAmount;
            if (!string.IsNullOrEmpty(res.ConsumeDetail))
                dto.ConsumeDetail = JsonConvert.DeserializeObject<List<ConsumeDetail>>(res.ConsumeDetail);
            // PreferentialDetail, like RechargeCountPreferentialDetail, parses into one
            // PreferentialData object, while the other details parse into lists of entries.
            if (!string.IsNullOrEmpty(res.PreferentialDetail))
                dto.PreferentialDetail = JsonConvert.DeserializeObject<PreferentialData>(res.PreferentialDetail);
            dto.PostageTotalAmount = res.PostageTotalAmount;

            dto.TopUpTotalAmount = res.TopUpTotalAmount;
            dto.TopUpGiveAmount = res.TopUpGiveAmount;
            if (!string.IsNullOrEmpty(res.TopUpDetail))
                dto.TopUpDetail = JsonConvert.DeserializeObject<List<ConsumeDetail>>(res.TopUpDetail);

            dto.WithdrawalCashTotalAmount = res.WithdrawalCashTotalAmount;
            dto.RechargeCountTotalAmount = res.RechargeCountTotalAmount;
            if (!string.IsNullOrEmpty(res.RechargeCountPreferentialDetail))
                dto.RechargeCountPreferentialDetail = JsonConvert.DeserializeObject<PreferentialData>(res.RechargeCountPreferentialDetail);
            if (!string.IsNullOrEmpty(res.RechargeCountDetail))
                dto.RechargeCountDetail = JsonConvert.DeserializeObject<List<ConsumeDetail>>(res.RechargeCountDetail);
            dto.ReturnGoodsTotalAmount = res.ReturnGoodsTotalAmount;
            if (!string.IsNullOrEmpty(res.ReturnGoodsDetail))
                dto.ReturnGoodsDetail = JsonConvert.DeserializeObject<List<ConsumeDetail>>(res.ReturnGoodsDetail);
            dto.RedeemTotalPoint = res.RedeemTotalPoint;

            dto.TotalInCome = res.TotalInCome;
            if (!string.IsNullOrEmpty(res.TotalInComeDetail))
                dto.TotalInComeDetail = JsonConvert.DeserializeObject<List<ConsumeDetail>>(res.TotalInComeDetail);
            // Success carries code000000 with the filled DTO as data.
            return new ToResultJson((int)ToResultType.Success, ErrorCode.code000000) { data = dto };
        }

    }
}
