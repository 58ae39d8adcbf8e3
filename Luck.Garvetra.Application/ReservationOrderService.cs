/*
 * Lists, validates and pays for reservation orders. GetCashierPageList builds a SQL filter and
 * reads one page plus a total row count. GetOrderPageList filters orders by OpenID and status and
 * adds project and shop details to each row. UpdatePay checks a pending order and then acts on
 * PaymentType: 1 starts an online payment and leaves the order status unchanged, 2 deducts the
 * member balance and commits at once, and 3 confirms without payment. PayEnd moves a status-0
 * order to status 4 once an amount check passes. Writes go through the repositories and take
 * effect on _UnitOfWork.Commit, after which RemoveCacheList runs.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace Luck.Garvetra.Application
{
    public partial class ReservationOrderService : BusinessService
    {
        private GarvetraDapperHelper _GarvetraWirteDapperHelper;
        /// <summary>
        /// Builds a MySQL-typed GarvetraDapperHelper from the work context's connection string,
        /// once per service instance.
        /// </summary>
        public ReservationOrderService(Luck.Server.Application.ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GarvetraWirteDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ConnectString);
        }

        /// <summary>
        /// 获取收银台预约单列表
        /// </summary>
        public List<ReservationOrderPageDto> GetCashierPageList(int page, int rows, out int total, string Mobile, string Status, string ShopId, string STime, string ETime)
        {
            // Collects extra WHERE clauses. Each clause starts with " AND ", so it can follow the
            // fixed "Where 1=1" in the query.
            System.Text.StringBuilder filter = new System.Text.StringBuilder();

            // An explicit ShopId is bound as @ShopId. Without one, the list is limited to the
            // context shop only when that shop differs from MShopID. When the two match, every
            // shop of the company is listed.
            if (!string.IsNullOrWhiteSpace(ShopId))
            {
                filter.Append(" AND o.ShopID=@ShopId");
            }
            else
            {
                if (_WorkContext.MShopID != _WorkContext.ShopID)
                {
                    filter.AppendFormat(" AND o.ShopID='{0}'", _WorkContext.ShopID);
                }
            }
            if (!string.IsNullOrWhiteSpace(Mobile))
            {
                filter.Append(" AND (o.Mobile LIKE CONCAT('%', @Mobile, '%') or ResCode LIKE CONCAT('%', @Mobile, '%'))");
            }
            // An explicit status selects exactly that status, and without one status-0 rows are
            // hidden. Status 6 is always excluded by the clause added further down, so Status="6"
            // returns no rows.
            if (!string.IsNullOrWhiteSpace(Status))
            {
                filter.Append(" AND o.`Status`=@Status ");
            }
            else
            {
                filter.Append(" AND o.`Status`<> 0");
            }
            // Both bounds give an inclusive BETWEEN, one bound gives an open range, and neither
            // restricts the list to ResDate equal to today.
            if (!string.IsNullOrWhiteSpace(STime) && !string.IsNullOrWhiteSpace(ETime))
            {
                filter.AppendFormat(" AND ResDate BETWEEN '{0}' AND '{1}' ", Convert.ToDateTime(STime).ToShortValue(), Convert.ToDateTime(ETime).ToShortValue());
            }
            else if (!string.IsNullOrWhiteSpace(STime)) { filter.AppendFormat(" AND ResDate >= '{0}' ", Convert.ToDateTime(STime).ToShortValue()); }
            else if (!string.IsNullOrWhiteSpace(ETime)) { filter.AppendFormat(" AND ResDate <= '{0}' ", Convert.ToDateTime(ETime).ToShortValue()); }
            else
            {
                filter.AppendFormat(" AND ResDate = '{0}' ", DateTime.Now.ToShortValue());
            }
            // The company filter is always applied, so a given ShopId cannot reach another
            // company's orders.
            filter.AppendFormat(" AND o.CompID='{0}' AND o.Status!=6 ", _WorkContext.CompID);
            // SQL_CALC_FOUND_ROWS makes the following FOUND_ROWS() return the count without LIMIT.
            // {0} takes the filter and {1} takes the ordering and limit.
            string sql = @"SELECT SQL_CALC_FOUND_ROWS o.Id,o.BillCode,o.MemID,m.CardID,o.Mobile,o.PaymentType,o.CustomerName,o.GoodsName,o.`Status`,o.ResCode,o.ResDate,o.CreateTime,o.TimeSlot,o.ShopID,o.RevokeState,t.NickName,i.ServiceMode,s.ShopName 
FROM tbl_reservation_order o
LEFT JOIN tbl_reservation_technician t on o.TecID=t.Id
LEFT JOIN tbl_reservation_item i ON i.Id=o.ProjectID
LEFT JOIN tbl_member_card m ON m.Id=o.MemID
LEFT JOIN tbl_shop s ON o.ShopID=s.Id Where 1=1 {0} {1}; SELECT FOUND_ROWS() as total; ";

            // Offset is (page-1)*rows, and page 0 is treated as the first page. For example, page
            // 3 with 20 rows gives "LIMIT 40, 20".
            string page_sql = string.Format(" ORDER BY o.ResDate desc,o.CreateTime desc  LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            string T_Sql = string.Format(sql, filter.ToString(), page_sql);
            // The anonymous object supplies @ShopId, @Mobile and @Status. Members the filter does
            // not reference are passed along but unused, and GetPaged fills total through its out
            // parameter.
            return _GarvetraDapperHelper.Instance.GetPaged<ReservationOrderPageDto>(T_Sql, out total, new { ShopId, Mobile, Status });
        }
        /// <summary>
        /// 小程序获取预约单列表
        /// </summary>
        /// <param name="Status">1:未使用  2:已使用   3:已撤销  4:支付中   5:支付失败  6:已取消</param>
        public List<ReservationOrderListDto> GetOrderPageList(int page, int rows, out int total, int? Status, string OpenId)
        {
            // Each branch below adds the OpenID condition, so a caller only sees the orders of
            // that OpenID.
            var qry = GetAll(false);


            if (Status.HasValue)
            {
                // Status 4 also returns status-1 orders, so an order that moves from 4 to 1 stays
                // in the same list.
                if (Status == 4)
                {
                    qry = qry.Where(p => (p.Status == 1 || p.Status == 4) && p.OpenID == OpenId).OrderBy(m => m.ResDate);
                }
                else
                {
                    qry = qry.Where(p => p.Status == Status && p.OpenID == OpenId).OrderBy(m => m.ResDate);
                }
            }
            else
            {
                // With no status filter the query has no explicit ordering.
                qry = qry.Where(p => p.OpenID == OpenId);
            }
            // The total counts every matching order before paging.
            total = qry.Count();
            ReservationItemService prjService = new ReservationItemService(_WorkContext);
            ShopInfoService shopInfoService = new ShopInfoService(_WorkContext);
            // Page is 1-based here: page 2 with 10 rows skips 10. ToList runs the query before
            // Select, so each row then makes its own project lookup and shop lookup in memory.
            return qry.Skip((page - 1) * rows).Take(rows).ToList().Select(m => new ReservationOrderListDto()
            {
                Id = m.Id,
                BillCode = m.BillCode,
                MemID = m.MemID,
                ProjectID = m.ProjectID,
                Status = m.Status,
                ShopID = m.ShopID,
                TimeSlot = m.TimeSlot,
                ResDate = m.ResDate,
                OpenID = m.OpenID,
                Project = prjService.GetListDtoByID(m.ProjectID),
                ShopInfo = shopInfoService.GetShortByID(m.ShopID)
            }).ToList();
        }

        /// <summary>
        ///付款完成
        /// </summary>
        public ToResultJson PayEnd(OrderPayment order)
        {
            BusinessService servcie = new BusinessService(_WorkContext);
            ToResultJson toResult = new ToResultJson();
            // Looks up the order named by the payment's OrderID.
            var info = GetByID(order.OrderID);
            // Only a status-0 order is processed. A repeated call for an order already moved on
            // returns "250005" and writes nothing.
            if (info.Status == 0)
            {
                info.Status = 4;
                // The redemption code is assigned at the same moment the status becomes 4, so
                // every status-4 order reached through this path has a ResCode.
                info.ResCode = servcie.GetVolumeCode();
                // The payment receives a new Id, order type 14 and order status 0 here, so the
                // caller does not need to set them.
                order.Id = IdWorker.Current.nextId(false);
                order.OrderType = 14;
                order.OrderStatus = 0;
                order.Create(_WorkContext.User);
                order.SetTenantId(_WorkContext.User);
                Luck.Server.Domain.Entities.QuickPayLog entity;
                // Reads the quick-pay log from the separate payment database, matching FlowNo
                // against the PayContent that UpdatePay fills with out_trade_no.
                using (var paymentConnection = new MySql.Data.MySqlClient.MySqlConnection(DBConnectionStrings.LuckPaymentDbContextStr))
                {
                    entity = Dapper.SqlMapper.Query<Luck.Server.Domain.Entities.QuickPayLog>(paymentConnection, "select * from tbl_quickpaylog where FlowNo=@FlowNo", new { FlowNo = order.PayContent }).FirstOrDefault();
                }
                // Ammount is stored in cents as text and is divided by 100 before the comparison.
                // For example, "1250" must equal a PayAmount of 12.50. When no log row is found,
                // the check is skipped.
                if (entity != null && decimal.Parse(entity.Ammount) / 100 != order.PayAmount)
                {
                    // This returns before any repository call, so a mismatch leaves the order at
                    // status 0.
                    return new ToResultJson(0, "300916");
                }
                // The payment insert and the order update are staged together and take effect only
                // on the Commit below.
                _OrderPaymentRepository.Create(order);
                _ReservationOrderRepository.Update(info);

                toResult.status = _UnitOfWork.Commit() == true ? 1 : 0;
                // The cache is cleared whether or not the commit succeeded, and the log entry
                // records the resulting status byte.
                RemoveCacheList();
                CreateLog(null, info, ActionsType.Inserted, I18n.T("支付回调"), "", (byte)toResult.status);
                if (toResult.status == 1)
                {
                    ReservationTechnicianService technicianService = new ReservationTechnicianService(_WorkContext);
                    ReservationTechnician technician = technicianService.GetByID(info.TecID);
                    // The message and the quick-pay update run only after a successful commit. The
                    // quick-pay update uses the order's own Source.
                    SendMsg(info, technician.NickName);
                    //快捷支付新接口支付完成
                    new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(info.Id, info.BillCode, 14, info.Source);
                    return new ToResultJson(1, "000000", I18n.T("支付成功"));
                }
                else
                {
                    return new ToResultJson(0, "009902", I18n.T("支付失败"));
                }
            }
            else
            {
                return new ToResultJson(0, "250005", I18n.T("已支付成功"));
            }
        }


        /// <summary>
        /// 修改支付方式并扣款
        /// </summary>
        public ToResultJson UpdatePay(ReservationOrder inputDto)
        {
            // The status starts at 0, so any path that returns toResult without setting it reports
            // failure.
            ToResultJson toResult = new ToResultJson()
            {
                status = 0
            };
            #region 检查余额是否足够和每日限额是否超额

            ReservationItemService itemService = new ReservationItemService(_WorkContext);
            // A second instance of this service is used only for its GetAll queries in the
            // capacity and per-day checks.
            ReservationOrderService orderService = new ReservationOrderService(_WorkContext);
            ReservationSettingsService settingsService = new ReservationSettingsService(_WorkContext);
            WxMemberService wxMemberService = new WxMemberService(_WorkContext);
            GoodsInfoService goodsInfoService = new GoodsInfoService(_WorkContext);
            BusinessService businessService = new BusinessService(_WorkContext);
            SysArgumentService sysService = new SysArgumentService(_WorkContext);

            // The project is loaded first because every check below reads its flags, goods id and
            // AvailableTimes.
            ReservationItem model = itemService.GetByID(inputDto.ProjectID);
            //先看项目是否删除
            if (model.IsDelete == 1)
            {
                return new ToResultJson(0, "250204", I18n.T("服务项目已删除"));
            }
            // The member is found by OpenID and may be null. Balance payment requires a member,
            // while the other payment types continue without one.
            var memModel = wxMemberService.GetWxRecMember(inputDto.OpenID);
            //先检查余额
            if (inputDto.PaymentType == 2)
            {
                if (memModel != null && !string.IsNullOrWhiteSpace(memModel.Id))
                {
                    // Example: TotalMoney 80 against Money 50 marks the order status 5 (payment
                    // failed) and commits that change. The result is "250006" whatever the commit
                    // returns.
                    if (inputDto.TotalMoney > memModel.Money)
                    {
                        inputDto.Status = 5;
                        inputDto.Modify(_WorkContext.User);
                        _ReservationOrderRepository.Update(inputDto);

                        toResult.status = _UnitOfWork.Commit() == true ? 1 : 0;
                        return new ToResultJson(0, "250006", I18n.T("账户余额不足"));
                    }
                    // A DailyMoneyUseLimit of 0 or less turns the daily check off.
                    var sysArgsModel = sysService.GetCacheByCompID();
                    //每日限额为0不限制
                    if (sysArgsModel.DailyMoneyUseLimit > 0)
                    {
                        // The window runs from local midnight to the next midnight, in the same
                        // long form as CreateTime.
                        long startTime = DateTime.Now.Date.ToLongValue();
                        long endTime = DateTime.Now.Date.AddDays(1).ToLongValue();
                        decimal ToDayMoney = 0;
                        // Sums today's code-"002" payments with OrderStatus 0 for this member in
                        // this company. These are the same records the balance branch below
                        // creates.
                        var orderPaymentList = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderStatus == 0 && p.PaymentCode == "002" && p.MemID == memModel.Id && p.CreateTime >= startTime && p.CreateTime < endTime);

                        if (orderPaymentList.Any())
                        {
                            ToDayMoney = orderPaymentList.Sum(p => p.PayAmount);
                        }

                        // Example: a limit of 200, 150 already paid today and an order of 60 gives
                        // 210 > 200, so the order is rejected. Unlike the other failures above,
                        // this rejection leaves the order status unchanged.
                        if (ToDayMoney + inputDto.TotalMoney > sysArgsModel.DailyMoneyUseLimit)
                        {
                            return new ToResultJson(0, "250006", I18n.T("超出单人单日余额支付上限"));
                        }
                    }
                }
                else
                {
                    return new ToResultJson(0, "250008", I18n.T("未查到会员信息"));
                }
            }

            //2.2.3  增加会员价格审核逻辑
            if (memModel != null && !string.IsNullOrEmpty(memModel.Id))
            {
                inputDto.MemID = memModel.Id;
                List<ClassDiscountRulesModel> classList = new List<ClassDiscountRulesModel>();
                Luck.Garvetra.DTO.WeChatMemCardLevelDto wxMemLevelModel = wxMemberService.GetWxMemberLevel(inputDto.OpenID);
                if (wxMemLevelModel != null)
                {
                    // ClassDiscountRules is JSON text. An empty value or the literal "null" leaves
                    // the rule list empty.
                    if (!string.IsNullOrWhiteSpace(wxMemLevelModel.ClassDiscountRules) && wxMemLevelModel.ClassDiscountRules != "null")
                    {
                        classList = wxMemLevelModel.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
                    }
                }
                var model2 = goodsInfoService.GetByID(model.GoodsID, false);


                // Recomputes the member price from the goods class, price, discount flag, specials
                // and minimum discount.
                var oldmoney = wxMemberService.GetMemDiscountPrice(classList, wxMemLevelModel, model2.GoodsClass, model2.Price, model2.IsDiscount, model2.Specials, model2.MinDiscount);


                // The price must match exactly. For example, a recomputed price of 90 against an
                // order total of 100 marks the order status 5, commits, and asks the user to order
                // again.
                if (Convert.ToDecimal(inputDto.TotalMoney) != oldmoney)
                {
                    inputDto.Status = 5;
                    inputDto.Modify(_WorkContext.User);
                    _ReservationOrderRepository.Update(inputDto);

                    toResult.status = _UnitOfWork.Commit() == true ? 1 : 0;
                    return new ToResultJson(0, "250009", I18n.T("价格有变动，请重新下单"));
                }
            }

            //6. 并发验证 根据预约项目的可用次数验证
            if (model.AvailableTimes >= 0)
            {
                //验证当前时段预约次数是否大于可预约数
                var resOrder = orderService.GetAll(false).Where(m => m.Id != inputDto.Id && m.ProjectID == inputDto.ProjectID && m.TecID == inputDto.TecID && m.ResDate == inputDto.ResDate && (m.Status == 0 || m.Status == 1 || m.Status == 2 || m.Status == 4)).ToList();
                if (resOrder != null && resOrder.Count > 0)
                {
                    //得到当前时段已预约的次数
                    int times = 0;
                    bool flag = false;
                    foreach (var item in resOrder)
                    {
                        if (item.TimeSlot.Equals(inputDto.TimeSlot))
                        {
                            times++;
                            if (times >= model.AvailableTimes)
                            {
                                flag = true;
                                break;
                            }
                        }
                    }
                    if (flag)
                    {
                        return new ToResultJson(0, "250010", I18n.T("当前时段没有可预约次数"));
                    }
                }
            }


            //7.检查预约设置的每人当日最大预约次数
            // 获取预约设置
            var settings = settingsService.Get();
            // WithMostTimes caps the number of orders one OpenID may hold on a date, counting
            // other orders of any status. Example: with a cap of 3 and 3 existing orders, 3+1 > 3
            // and the order is refused.
            if (settings != null && settings.WithMostTimes > 0 && inputDto.OpenID != null)
            {
                //验证当日
                var orders = orderService.GetAll(false).Where(m => m.Id != inputDto.Id && m.ResDate == inputDto.ResDate && m.OpenID == inputDto.OpenID).ToList();
                if (orders != null && (orders.Count + 1) > settings.WithMostTimes)
                {
                    return new ToResultJson(0, "250011", I18n.T("您当天的预约次数已达到最大值"));
                }
            }
            #endregion

            // Online payment. Nothing here changes the order status or commits the unit of work;
            // the records made here wait for a later payment confirmation.
            if (inputDto.PaymentType == 1)
            {
                #region 9. 调用支付接口 支付
                // This 32-character GUID is used as attach, as terminal_trace, in the notify URL
                // and as the pre-payment BillCode, which ties all four together.
                string billcode = Guid.NewGuid().ToString("N");

                //取到当前商户支付相关的key和操作员ID | 终端id | 支付方式
                var compPaymentModel = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);
                string Key = string.Empty, Terminalid = string.Empty, PayChannelType = string.Empty, MerchantNo = string.Empty, ShopMerchantCodeID = string.Empty;

                //获取配置的支付账号
                ShopMerchantCodeService ShopMerchantCodeService = new ShopMerchantCodeService(_WorkContext);
                // Reads the shop's merchant account for order type 14. A non-1 status returns its
                // message before any record is written.
                var PrePaymentC = ShopMerchantCodeService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, 14, false);
                if (PrePaymentC.status != 1)
                {
                    return new ToResultJson(0, "009901", PrePaymentC.msg);
                }
                Key = PrePaymentC.PaySignKey;
                Terminalid = PrePaymentC.PayTerminalID;
                MerchantNo = PrePaymentC.PayMerchantCode;
                PayChannelType = PrePaymentC.PayChannelType;
                ShopMerchantCodeID = PrePaymentC.ShopMerchantCodeID;


                LuckJsPay luckJsPay = new LuckJsPay();
                luckJsPay.app_id = _WorkContext.AuthorizerAppID;
                luckJsPay.open_id = inputDto.OpenID;
                // Converts yuan to whole cents. For example, 12.5 becomes "1250"; F0 rounds any
                // fraction of a cent before long.Parse.
                luckJsPay.total_fee = long.Parse((inputDto.TotalMoney * 100).ToString("F0")).ToString();
                luckJsPay.order_body = "微预约订单号：" + inputDto.BillCode;
                luckJsPay.attach = billcode;
                luckJsPay.pay_type = "010";
                luckJsPay.channel_type = PayChannelType;
                luckJsPay.merchant_no = MerchantNo;
                luckJsPay.terminal_id = Terminalid;
                luckJsPay.terminal_trace = billcode;
                luckJsPay.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
                luckJsPay.key = Key;
                luckJsPay.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + billcode;  //回调地址
                luckJsPay.ShopID = _WorkContext.ShopID;
                luckJsPay.ShopName = _WorkContext.ShopName;
                luckJsPay.CompID = _WorkContext.CompID;
                luckJsPay.CompCode = _WorkContext.CompCode;
                luckJsPay.orgNo = string.Empty;
                //是否业务伙伴，以及获取对应机构编号
                if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
                {
                    var AgentOrgNoInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, luckJsPay.channel_type);
                    if (AgentOrgNoInfo != null && !string.IsNullOrWhiteSpace(AgentOrgNoInfo.OrgNo))
                    {
                        //机构编号
                        luckJsPay.orgNo = AgentOrgNoInfo.OrgNo;
                    }
                }



                bool PushRoundRobin = true;
                LuckJsPayResult result = LuckPayUtility.JsPay(luckJsPay);
                // A return_code of "01" means the pay request was accepted. The tuple returned to
                // the caller carries the pay result and the order Id.
                if (result.return_code == "01")
                {
                    PushRoundRobin = true;
                    toResult.status = 1;
                    toResult.data = new Tuple<LuckJsPayResult, string>(result, inputDto.Id);
                    //先生成支付记录（业务记录在支付成功时完成）
                    Luck.Server.Domain.Entities.PrePaymentLog prePaymentLog = new Server.Domain.Entities.PrePaymentLog();
                    prePaymentLog.CompID = _WorkContext.CompID;
                    prePaymentLog.OutTradeNo = result.out_trade_no;
                    prePaymentLog.BillCode = billcode;
                    if (memModel != null && !string.IsNullOrWhiteSpace(memModel.Id))
                    {
                        prePaymentLog.MemID = memModel.Id;
                    }
                    // The pre-payment log stores the member, OpenID, amount and the serialized
                    // payment as its Detail.
                    prePaymentLog.BillType = 3;
                    prePaymentLog.OpenID = inputDto.OpenID;
                    prePaymentLog.PayMoney = inputDto.TotalMoney.ToString();

                    //支付表
                    var orderPayment = new OrderPayment();
                    orderPayment.OrderID = inputDto.Id;
                    orderPayment.PaymentCode = "010";
                    orderPayment.PayAmount = inputDto.TotalMoney; //真正支付金额为最终的
                    orderPayment.PayContent = result.out_trade_no;
                    orderPayment.ShopID = _WorkContext.ShopID;
                    prePaymentLog.Detail = orderPayment.ToJson();
                    new CompService().SetPrePaymentLog(prePaymentLog);
                    //保存订单支付中间表
                    var orderTemp = new OrderTemp()
                    {
                        CompCode = _WorkContext.CompCode,
                        CompID = _WorkContext.CompID.ToString(),
                        OrderInfoJson = orderPayment.ToJson(),//支付信息的json
                        OrderType = 14,
                        Source = 2,
                        Key = luckJsPay.key,
                        Terminalid = luckJsPay.terminal_id,
                        MerchantNo = luckJsPay.merchant_no,
                        ChannelType = luckJsPay.channel_type,
                        TerminalTrace = luckJsPay.terminal_trace,
                        PayType = luckJsPay.pay_type,
                        OutTradeNo = result.out_trade_no,
                        ShopID = _WorkContext.MShopID,
                        MasterID = _WorkContext.UID,
                        ShopMerchantCodeID = ShopMerchantCodeID
                    };
                    var res = SaveOrderTemp(orderTemp, 14, orderTemp.OrderInfoJson, 2, false);
                    // When saving the temp record fails, its result is returned directly, and the
                    // round-robin record and cache clear below do not run.
                    if (res.status != 1)
                    {
                        return res;
                    }
                }
                else
                {
                    PushRoundRobin = false;
                    toResult.status = 0;
                    toResult.msg = result.return_msg;
                }
                //快捷支付新接口记录订单账户流水
                new Luck.Garvetra.Application.ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(PrePaymentC, 14, PushRoundRobin);
                #endregion
                RemoveCacheList();
                return toResult;
            }
            else if (inputDto.PaymentType == 2)
            {
                //余额扣减
                var memberAccountService = new MemberAccountService(_WorkContext);
                // memModel is non-null here because balance payment without a member already
                // returned "250008".
                var memacc = memberAccountService.GetByMemID(memModel.Id);
                //保存余额流水
                MoneyLog moneyLog = new MoneyLog();
                moneyLog.Id = IdWorker.Current.nextId(false);
                moneyLog.BillCode = inputDto.BillCode;
                moneyLog.MemID = memModel.Id;
                // Example: Money 300 and TotalMoney 80 give StartMoney 300, ChangeMoney -80 and
                // EndMoney 220, with change type 12.
                moneyLog.StartMoney = memacc.Money;
                moneyLog.ChangeMoney = -inputDto.TotalMoney;
                moneyLog.EndMoney = memacc.Money - inputDto.TotalMoney;
                moneyLog.ChangeType = 12;
                moneyLog.ChangeInfo = "预约" + inputDto.ResDate + " " + inputDto.TimeSlot + "，" + model.GoodsName;
                moneyLog.ShopID = _WorkContext.ShopID;
                moneyLog.Create(_WorkContext.User);
                moneyLog.SetTenantId(_WorkContext.User);
                _MoneyLogRepository.Create(moneyLog);


                //change the pay status
                inputDto.Status = 4;
                inputDto.ResCode = businessService.GetVolumeCode();
                inputDto.Modify(_WorkContext.User);
                _ReservationOrderRepository.Update(inputDto);
                // The account deduction is staged in the same unit as the money log, the order
                // update and the payment, so one Commit applies all four together.
                memacc.Money = memacc.Money - inputDto.TotalMoney;
                _MemberAccountRepository.Update(memacc);

                //支付记录
                OrderPayment orderPayment = new OrderPayment();
                orderPayment.Id = IdWorker.Current.nextId(false);
                orderPayment.OrderID = inputDto.Id;
                // Code "002" with OrderStatus 0 is what the daily-limit query sums, so this
                // payment counts toward the member's limit for the rest of the day.
                orderPayment.PaymentCode = "002";
                orderPayment.PayAmount = inputDto.TotalMoney;
                orderPayment.PayContent = "";
                orderPayment.OrderType = 14;
                orderPayment.OrderStatus = 0;
                orderPayment.ShopID = _WorkContext.ShopID;
                orderPayment.MemID = memModel.Id;
                orderPayment.Create(_WorkContext.User);
                orderPayment.SetTenantId(_WorkContext.User);
                _OrderPaymentRepository.Create(orderPayment);

                //支付
                toResult.status = _UnitOfWork.Commit() == true ? 1 : 0;
                if (toResult.status == 1)
                {
                    RemoveCacheList();

                    ReservationTechnicianService technicianService = new ReservationTechnicianService(_WorkContext);
                    ReservationTechnician technician = technicianService.GetByID(inputDto.TecID);
                    SendMsg(inputDto, technician.NickName, memModel);
                    // The quick-pay update is called with source 2, after the commit has
                    // succeeded.
                    new Luck.Garvetra.Application.ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(inputDto.Id, inputDto.BillCode, 14, 2);
                    return new ToResultJson(1, "000000", I18n.T("预约成功"), inputDto.Id);
                }
                else
                {
                    return new ToResultJson(0, "009902", I18n.T("余额支付失败"));
                }
            }
            else if (inputDto.PaymentType == 3)
            {
                //change the pay status
                inputDto.Status = 1;
                inputDto.ResCode = businessService.GetVolumeCode();
                inputDto.Modify(_WorkContext.User);
                _ReservationOrderRepository.Update(inputDto);

                toResult.status = _UnitOfWork.Commit() == true ? 1 : 0;
                if (toResult.status == 1)
                {
                    RemoveCacheList();

                    //发送模板消息
                    ReservationTechnicianService technicianService = new ReservationTechnicianService(_WorkContext);
                    ReservationTechnician technician = technicianService.GetByID(inputDto.TecID);
                    SendMsg(inputDto, technician.NickName, memModel);
                    return new ToResultJson(1, "000000", I18n.T("预约成功"), inputDto.Id);
                }
                else
                {
                    return new ToResultJson(0, "009902", I18n.T("预约到店支付下单失败"));
                }
            }
            else
            {
                // Any other PaymentType is refused and no order change is committed.
                return new ToResultJson(0, "250012", I18n.T("未知支付方式"), inputDto.Id);
            }
        }
    }
}
