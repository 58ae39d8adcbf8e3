/*
 * Checks per-member periodic deduction limits before project counts are redeemed, looks up an
 * online payment by consumption code and maps a paid one to a local order id, and builds the short
 * texts used in WeChat template messages for consumption and count-card top-up orders. Every query
 * is scoped by the company (and, for rule sets, the shop) held in _WorkContext. The methods share
 * no state beyond the injected repositories and that context. GetRechangeCount and
 * GetTopUpRechangeCount return either a remaining count or an expiry text depending on isCount, so
 * a caller that needs both calls them twice.
 */
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.LogStrategy.MySql;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Configuration;
using System.Text;
using System.Security.Cryptography;
using Luck.Common.Redis;
using Luck.Common.Extensions;
using StackExchange.Redis;
using Luck.Utils.Printer;
using Luck.Common.Utility;
using Luck.Common.Couponsync;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 基本业务执行
    /// </summary>
    public partial class BusinessService : ServiceBase
    {
        /// <summary>
        /// 核销项目次数时检查扣次规则，返回是否通过以及不能核销时的消息
        /// </summary>
        /// <param name="goodInfos"></param>
        /// <param name="memId"></param>
        /// <returns></returns>
        public string CkDeductionsRule(List<CountInfoModelDto> goodInfos, string memId)
        {
            // An empty message means every project passes; it is also the result when the list is
            // null or empty or memId is blank, so those inputs are never blocked.
            string msg = "";
            if (goodInfos != null && goodInfos.Any() && !string.IsNullOrWhiteSpace(memId))
            {


                //项目核销合并
                goodInfos = goodInfos.GroupBy(it => new { it.id, it.name }).Select(it => new CountInfoModelDto
                {
                    id = it.Key.id,
                    name = it.Key.name,
                    count = it.Sum(a => a.count)
                }).ToList();

                // After the merge above, rows with the same id and name are summed: two rows of
                // one project with counts 1 and 2 become one row with count 3, which is the figure
                // checked against the limit.
                List<string> projectIds = goodInfos.Select(it => it.id).ToList();
                //查询周期扣次规则
                var dRuleSetService = new DeductionRuleSetService(_WorkContext);
                var deductionRuleSets = dRuleSetService.GetAll();
                // All rule sets are loaded and then narrowed in memory to the current shop, so
                // rules of other shops never apply.
                deductionRuleSets = deductionRuleSets.Where(p => p.ShopID == _WorkContext.ShopID).ToList();
                if ((deductionRuleSets != null && deductionRuleSets.Any()))
                {
                    foreach (var item in projectIds)
                    {
                        int deductionsDay = 0;//限制天数
                        int deductionsCount = 0;//限制次数
                        // A project-specific rule (Classify 1) whose ProjectId contains the
                        // current project id takes precedence over the global rule.
                        var deductionRuleSet = deductionRuleSets.FirstOrDefault(it => it.Classify == 1 && it.ProjectId.Contains(item));
                        if (deductionRuleSet != null)
                        {
                            deductionsDay = deductionRuleSet.DeductionsDay;
                            deductionsCount = deductionRuleSet.DeductionsCount;
                        }
                        // Falls back to the global rule (Classify 0) when no project rule exists
                        // or the project rule sets both values to zero.
                        if (deductionsDay == 0 && deductionsCount == 0)
                        {
                            deductionRuleSet = deductionRuleSets.FirstOrDefault(it => it.Classify == 0);//查询全局规则
                            if (deductionRuleSet != null)
                            {
                                deductionsDay = deductionRuleSet.DeductionsDay;
                                deductionsCount = deductionRuleSet.DeductionsCount;
                            }
                        }
                        // The limit is enforced only when both the day window and the count are
                        // positive; a rule with either value at zero leaves the project
                        // unrestricted.
                        if (deductionsDay > 0 && deductionsCount > 0)
                        {
                            DateTime dNow = DateTime.Now.Date;
                            // The window covers today plus the previous days: with deductionsDay 7
                            // it starts six days before today's date, and only logs with
                            // CreateTime after that value are counted.
                            long start = dNow.AddDays(-(deductionsDay - 1)).ToLongValue();
                            //已扣次数
                            var deductionLog = _MemberCountChangeLogRepository.Get(it => it.CompID == _WorkContext.CompID && it.ChangeType == 3 && it.CreateTime > start && it.MemID == memId && it.GoodsID.Contains(item)).Sum(it => it.ChangeCount);
                            // Remaining allowance is the limit minus what change type 3 logs
                            // already deducted in the window, clamped at zero: limit 3, used 2
                            // gives 1; used 5 gives -2, which becomes 0.
                            var deductionCount = deductionsCount - deductionLog;
                            deductionCount = deductionCount < 0 ? 0 : deductionCount;
                            var countInfo = goodInfos.FirstOrDefault(it => it.id == item);
                            // Fails when the requested count exceeds what remains; with 1 left and
                            // 2 requested, the message says the project can still be deducted 1
                            // time within the window.
                            if (deductionCount < countInfo.count)
                            {
                                msg = countInfo.name + "项目" + deductionsDay + "天内还可扣" + deductionCount.ToString("f0") + "次";
                            }
                        }
                        // Stops at the first failing project, so the message names only that one
                        // even if others would also fail.
                        if (!string.IsNullOrWhiteSpace(msg))
                        {
                            break;
                        }
                    }
                }
            }

            return msg;
        }



        /// <summary>
        /// 查询消费码返回订单Id
        /// </summary>
        /// <param name="outTradeMo">消费码</param>
        /// <returns></returns>
        public ToResultJson QueryAliPayResult(string outTradeMo)
        {
            // The name of the pending-order table comes from app settings and is placed directly
            // into the SQL text below.
            var todoOrderTable = Configs.AppSettingsValue("OnlinePayTodoOrder", "");
            ToResultJson result = new ToResultJson(0, "");
            // Pending online-pay orders live in a separate database reached through its own
            // connection string, not through _GarvetraDapperHelper.
            var todoOrderDapper = new Luck.Server.Domain.ServerDapperHelper(DatabaseType.MySql, System.Configuration.ConfigurationManager.ConnectionStrings["TodoOrderWriteConnStr"].ConnectionString);

            LuckOrderQuery query = new LuckOrderQuery();
            //查找待处理消费码表
            var todoOrder = todoOrderDapper.Instance.Single<TodoOrder>(string.Format("SELECT * FROM {1} WHERE  OutTradeNo='{0}'", MySql.Data.MySqlClient.MySqlHelper.EscapeString(outTradeMo ?? ""), todoOrderTable));//查询待处理订单

            // With no pending row the method returns status 0 and code 000001 telling the caller
            // to retry later, without asking the payment gateway.
            if (todoOrder != null)
            {
                //开始查询
                query = new LuckOrderQuery
                {
                    pay_type = todoOrder.PayType,
                    channel_type = todoOrder.ChannelType,
                    merchant_no = todoOrder.MerchantNo,
                    terminal_id = todoOrder.TerminalId,
                    terminal_trace = Guid.NewGuid().ToString("N"),
                    terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                    key = todoOrder.SignKey,
                    out_trade_no = todoOrder.OutTradeNo
                };

                // The organisation number stays empty unless the context has an agent account and
                // a matching agent record with a non-blank OrgNo is found for the channel type.
                query.orgNo = string.Empty;
                if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
                {
                    //获取代理商商户编号
                    var agentOrgNoInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, query.channel_type);
                    if (agentOrgNoInfo != null && !string.IsNullOrWhiteSpace(agentOrgNoInfo.OrgNo))
                    {
                        query.orgNo = agentOrgNoInfo.OrgNo;
                    }
                }

                //获取对账的结果
                var queryResult = LuckPayUtility.Query(query);
                // A null gateway reply, or a result code other than 01, 02 or 03, leaves the
                // result exactly as it was built at the start of the method.
                if (queryResult != null)
                {
                    // Result code 01 means paid: status 1 and code 000000, then the bill code is
                    // looked up in both the order log and the top-up log, so either kind of order
                    // yields its id.
                    if (queryResult.result_code == "01")
                    {
                        //已经支付
                        result.status = 1;
                        result.code = "000000";
                        //预定订单
                        string sql = string.Format(@"(select Id as OrderID from tbl_order_log where BillCode ='{0}' and CompID={1} )
                                                      union all
                                                      (
                                                      select Id as OrderID from tbl_topup_log  where BillCode ='{0}'   and CompID={1}
                                                      )", MySql.Data.MySqlClient.MySqlHelper.EscapeString(todoOrder.BillCode ?? ""), _WorkContext.CompID);

                        var resultDto = _GarvetraDapperHelper.Instance.Single<QueryAliPayResultDto>(sql);
                        // The payment succeeded but no local order carries the bill code yet, so
                        // status 3 with code 000001 asks the caller to wait.
                        if (resultDto == null)
                        {
                            return new ToResultJson(3, "000001", "正在处理订单，请稍后！");
                        }
                        result.data = new { id = resultDto.OrderID };
                    }
                    // Result code 02 means unpaid: the status stays 0 and the gateway's message is
                    // passed through.
                    if (queryResult.result_code == "02")
                    {
                        //未支付
                        result.code = "000002";
                        result.msg = queryResult.return_msg;
                    }
                    // Result code 03 is treated as refunded, reported with status 3 and code
                    // 990114.
                    if (queryResult.result_code == "03")
                    {
                        //退款
                        result.status = 3;
                        result.code = "990114";
                        result.msg = queryResult.return_msg;
                    }
                }
            }
            else
            {
                //订单不存在
                return new ToResultJson(0, "000001", "正在处理订单，请稍后！");
            }
            return result;
        }

        /// <summary>
        /// 用于微信模板消息处理商品详情 
        /// </summary>
        /// <param name="model"></param>
        /// <param name="isCount"></param>
        /// <returns></returns>
        public string GetWxTemplateGoodsConsumeDetail(OrderLog model, bool isCount = false, bool isRechangeCount = false)
        {
            StringBuilder details = new StringBuilder();
            var comArguments = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            //获取订单详单
            var records = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id).ToList();
            // Count-card detail rows (GoodsType 4) go only into the recharge-count text; every
            // other call excludes them.
            if (isRechangeCount)
            {
                records = records.Where(it => it.GoodsType == 4).ToList();
            }
            else
            {
                records = records.Where(it => it.GoodsType != 4).ToList();
            }
            // The counter s puts "、" before each record after the first, and it keeps counting
            // into the time-project loop so both lists share one separator sequence.
            int s = 0;
            foreach (var item in records)
            {
                if (s != 0)
                {
                    details.Append("、");
                }
                // In name mode only products, projects, count cards, selected count-card projects
                // and timed projects print their goods name.
                if (!isCount)
                {
                    switch (item.GoodsType)
                    {
                        case (int)GoodTypeEnum.产品:
                        case (int)GoodTypeEnum.项目:
                        case (int)GoodTypeEnum.次卡:
                        case (int)GoodTypeEnum.次卡选择项目:
                        case (int)GoodTypeEnum.时间项目:
                            details.AppendFormat("{0}", item.GoodsName);
                            break;
                    }
                }
                else
                {
                    // In count mode the unit is the goods' MeasureUnit, or 次 when the goods record
                    // is missing.
                    var goods = _GoodsInfoRepository.Find(p => p.Id == item.GoodsID);
                    string unit = "次";
                    if (goods != null)
                    {
                        unit = goods.MeasureUnit;
                    }
                    switch (item.GoodsType)
                    {
                        case (int)GoodTypeEnum.次卡选择项目:

                            break;
                        case (int)GoodTypeEnum.次卡:
                            // Only count cards print a quantity, e.g. a card named A with Number
                            // 2.50 and unit 次 gives "A×2.5次", because "0.##" drops trailing zeros.
                            details.AppendFormat("{0}×{1}{2}", item.GoodsName, item.Number.ToString("0.##"), unit);
                            break;
                        default:
                            break;
                    }
                }
                s++;

            }


            // Time-project rows of the same order are appended by name after the ordinary detail
            // rows, whatever isCount is.
            var timeorderItems = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id).ToList();
            foreach (var item in timeorderItems)
            {
                if (s != 0)
                {
                    details.Append("、");
                }
                details.AppendFormat("{0}", item.GoodsName);
                s++;
            }

            return details.ToString();
        }
        /// <summary>
        /// 获取充次详情
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string GetRechangeCount(OrderLog model, bool isCount = true)
        {
            var sysArguments = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // Only count-card detail rows (GoodsType 4) of this order are read.
            var records = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.GoodsType == 4).ToList();
            // With more than one count-card row both modes return an empty string, so the loop
            // below runs at most once.
            if (records.Any() && records.Count > 1)
            {
                //超过一次次卡核销不展示次数
                return "";
            }
            string number = "";
            string passDate = "";
            foreach (var item in records)
            {
                if (item.GoodsType == 4)  //目前仅次卡
                {
                    //判定顾客该次卡数量以及有效期
                    var countCard = _MemberCountCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.MemID == model.MemID && p.Id == item.BatchCode
                    && p.IsDelete == (int)YesOrNoEnum.N).FirstOrDefault();
                    // The card is first matched by its Id equal to the detail's BatchCode, limited
                    // to this member and to cards that are not deleted.
                    if (countCard != null)
                    {
                        decimal realHaveCount = countCard.Number;
                        // With merged counting the balance becomes the sum over all of the
                        // member's limited, undeleted cards for the same goods that are unexpired;
                        // a PassDate of 0 counts as never expiring.
                        if (sysArguments.IsSMSMemCountMerge == (int)YesOrNoEnum.Y)
                        {
                            //合并计次
                            var dateTimeNow = DateTime.Now.ToShortValue();
                            var haveCountCards = _MemberCountCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsID == item.GoodsID && p.MemID == model.MemID
                           && (p.PassDate == 0 || p.PassDate >= dateTimeNow) && p.IsDelete == (int)YesOrNoEnum.N && p.IsLimit == (int)YesOrNoEnum.Y).ToList();
                            realHaveCount = haveCountCards.Sum(p => p.Number);
                        }
                        if (sysArguments.IsSMSMemCountMerge == (int)YesOrNoEnum.N)
                        {
                            //不限次返回   
                            if ((countCard.IsLimit == (int)YesOrNoEnum.N && realHaveCount > 0) || countCard.IsLimit == (int)YesOrNoEnum.Y)
                            {
                                // The shown count is the balance minus this detail's Number:
                                // balance 10 and Number 2 give "8"; an unlimited card with a zero
                                // balance shows 不限次 instead.
                                number = (realHaveCount - item.Number).ToString("0.##");
                            }
                            else
                            {
                                number = "不限次";
                            }
                        }
                        else
                        {
                            if ((countCard.IsLimit == (int)YesOrNoEnum.N && realHaveCount > 0) || countCard.IsLimit == (int)YesOrNoEnum.Y)
                            {
                                number = (realHaveCount - item.Number).ToString("0.##");
                            }
                            else
                            {
                                number = "不限次";
                            }
                        }

                        // PassDate 0 means the card never expires; any other value is converted
                        // from its numeric date form to a short date text.
                        if (countCard.PassDate == 0)
                        {
                            passDate = "永久有效";
                        }
                        else
                        {
                            passDate = countCard.PassDate.ToString().NumberToShortDate();
                        }
                    }
                    else
                    {
                        // When no card matches by Id, cards of this goods whose BillCode equals
                        // the detail's BatchCode are used, and their Numbers are summed.
                        var countCards = _MemberCountCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsID == item.GoodsID && p.BillCode == item.BatchCode
                        && p.MemID == model.MemID && p.IsDelete == (int)YesOrNoEnum.N).ToList();
                        if (countCards != null && countCards.Count > 0)
                        {
                            // The group counts as limited (1) unless any of its cards is unlimited
                            // (0); in that case a zero balance shows 不限次.
                            int isLimit = 1;
                            if (countCards.Any(p => p.IsLimit == 0))
                            {
                                isLimit = 0;
                            }
                            decimal haveCount = countCards.Sum(p => p.Number);
                            if (sysArguments.IsSMSMemCountMerge == (int)YesOrNoEnum.Y)
                            {
                                //合并计次
                                var dateTimeNow = DateTime.Now.ToShortValue();
                                countCards = _MemberCountCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsID == item.GoodsID && p.MemID == model.MemID
                               && (p.PassDate == 0 || p.PassDate >= dateTimeNow) && p.IsDelete == (int)YesOrNoEnum.N && p.IsLimit == (int)YesOrNoEnum.Y).ToList();
                                haveCount = countCards.Sum(p => p.Number);
                            }
                            //不限次返回   
                            if ((isLimit == (int)YesOrNoEnum.N && haveCount > 0) || isLimit == (int)YesOrNoEnum.Y)
                            {
                                number = (haveCount - item.Number).ToString("0.##");
                            }
                            else
                            {
                                number = "不限次";
                            }
                        }
                        else
                        {
                            // With no card found by either lookup the count is empty, and passDate
                            // also stays empty on this path.
                            number = "";
                        }
                    }
                }
                else
                {
                    number = "";
                }
            }
            // isCount picks the remaining-count text; otherwise the expiry text is returned, and
            // both default to an empty string when no row exists.
            if (isCount == true)
            {
                return number;
            }
            else
            {
                return passDate;
            }
        }
        /// <summary>
        /// 用于微信模板消息处理商品详情 
        /// </summary>
        /// <param name="model"></param>
        /// <param name="isCount"></param>
        /// <returns></returns>
        public string GetWxTemplateRechangeCountDetail(RechargeCountOrder model, bool isCount = false)
        {
            StringBuilder details = new StringBuilder();
            var comArguments = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            //获取订单详单
            var records = _RechargeCountDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id).ToList();
            // As in the consumption text, s adds the separator "、" before each detail after the
            // first.
            int s = 0;
            foreach (var item in records)
            {
                if (s != 0)
                {
                    details.Append("、");
                }
                if (!isCount)
                {
                    details.AppendFormat("{0}", item.GoodsName);
                }
                else
                {
                    // An IsLimit value of 0 marks an unlimited top-up, shown as "name×不限次" with no
                    // quantity or unit.
                    if (item.IsLimit == 0)
                    {
                        details.AppendFormat("{0}×不限次", item.GoodsName);
                    }
                    else
                    {
                        var unit = "次";
                        var goods = _GoodsInfoRepository.Find(p => p.Id == item.GoodsID);
                        if (goods != null)
                        {
                            unit = goods.MeasureUnit;
                        }
                        // A limited top-up shows name, quantity with trailing zeros removed, and
                        // the goods' measure unit, falling back to 次 when the goods record is
                        // missing.
                        details.AppendFormat("{0}×{1}{2}", item.GoodsName, item.Number.ToString("0.##"), unit);
                    }
                }
                s++;
            }
            // Texts longer than 20 characters are cut to 17 and followed by "...", so a
            // 25-character text becomes exactly 20 characters.
            if (details.ToString().Length > 20)
            {
                return details.ToString().Substring(0, 17) + "...";
            }
            else
            {
                return details.ToString();
            }
        }

        /// <summary>
        /// 获取充次详情
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string GetTopUpRechangeCount(RechargeCountOrder model, bool isCount = true)
        {
            StringBuilder details = new StringBuilder();
            var comArguments = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // All detail rows of the top-up order are read, with no goods-type filter here.
            var records = _RechargeCountDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id).ToList();
            // More than one detail row returns "1" in either mode, unlike GetRechangeCount, which
            // returns an empty string in that case.
            if (records.Any() && records.Count > 1)
            {
                //超过一次
                return "1";
            }
            string number = "";
            string passDate = "";
            foreach (var item in records)
            {
                //不限次返回   
                if (item.IsLimit == (int)YesOrNoEnum.N)
                {
                    number = "不限次";
                }
                else
                {
                    number = item.Number.ToString("0.##");
                }
                // A PassDate of 0 is shown as 永久有效; any other value is formatted as a short date.
                if (item.PassDate == 0)
                {
                    passDate = "永久有效";
                }
                else
                {
                    passDate = item.PassDate.ToString().NumberToShortDate();
                }

            }
            // An order with no detail rows returns an empty string in both modes.
            if (isCount == true)
            {
                return number;
            }
            else
            {
                return passDate;
            }
        }


    }
}
