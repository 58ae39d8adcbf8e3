/*
 * Writes pending online-pay orders to a MySQL table through a Dapper helper, can validate them,
 * and records the outcome on the same row. CreateTodoOrder inserts the row first. When asked, it
 * then calls CheckTodoOrder, which dispatches on order type and, on success, stages temp-account
 * logs and a freeze record and commits them through the unit of work. Check data returned to
 * CreateTodoOrder may replace the stored OrderInfoJson, and UpdateOrderCheckResult then writes
 * State, CheckTime and ErrorMsg. The other update methods set the prepay trade number or the
 * payment result on the row, and each logs its SQL when no row changes.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Luck.Server.Domain;
using System.Configuration;

namespace Luck.Garvetra.Application
{
    public partial class OrderBusinessService : BusinessService
    {
        #region 属性
        private ServerDapperHelper _TodoOrderDapperWriteHelper = new ServerDapperHelper(DatabaseType.MySql, ConfigurationManager.ConnectionStrings["TodoOrderWriteConnStr"].ConnectionString);
        protected readonly IOrderFreezeLogRepository _OrderFreezeLogRepository;
        #endregion
        #region 构造函数
        public OrderBusinessService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Built over the unit of work's write and read contexts, the same unit of work that
            // CheckTodoOrder commits after creating a freeze log.
            _OrderFreezeLogRepository = new OrderFreezeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        #endregion
        #region Mysql创建待处理订单带 需要验证
        /// <summary>
        /// 订单接单不使用事务，可选择同时验证订单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson CreateTodoOrder(TodoOrder model, bool IsCheckOrder = false)
        {
            // Inserts the order into the OnlinePayTodoOrder table; a row count of zero or less
            // skips validation and returns code 000001 below.
            var rows = _TodoOrderDapperWriteHelper.Instance.Add(model, OnlinePayTodoOrder, "*");
            if (rows > 0)
            {
                // Without checking, the caller gets status 1 and the inserted order's Id; with
                // checking, the caller gets the check result itself.
                if (IsCheckOrder)
                {
                    // Validation runs on a new OrderBusinessService built from the same work
                    // context, so the commit inside CheckTodoOrder acts on that instance's
                    // _UnitOfWork field.
                    var result = new OrderBusinessService(_WorkContext).CheckTodoOrder(model);
                    // Status 0 marks the order CheckFailure with the check message; any other
                    // status counts as passed, and State keeps the value it was inserted with.
                    if (result.status == 0)
                    {
                        model.State = TodoOrderStatus.CheckFailure.ObjToInt();
                        model.ErrorMsg = result.msg;
                    }
                    else
                    {
                        // For AppBeauty orders the stored JSON holds Details, Payments and Conpons
                        // as nested JSON strings; they are parsed into typed lists and copied,
                        // with the scalar fields, into MallPayMessageNewDto, which becomes the
                        // data written back.
                        if (model.OrderType == VipOrderTypes.AppBeauty.ObjToInt())
                        {
                            //转换专业优惠，兼容旧的
                            var messageDto = JsonConvert.DeserializeObject<MallPayMessageDto>(model.OrderInfoJson);
                            // Each nested string is parsed separately; malformed JSON throws out
                            // of CreateTodoOrder after the row has already been inserted.
                            var details = JsonConvert.DeserializeObject<List<ConsumeOrderDetailInputDto>>(messageDto.Details);
                            var payments = JsonConvert.DeserializeObject<List<OrderPaymentDto>>(messageDto.Payments);
                            var conpons = JsonConvert.DeserializeObject<List<OrderUseConponDto>>(messageDto.Conpons);

                            var messageNewDto = new MallPayMessageNewDto();
                            messageNewDto.MemID = messageDto.MemID;
                            messageNewDto.TotalMoney = messageDto.TotalMoney;
                            messageNewDto.DiscountMoney = messageDto.DiscountMoney;
                            messageNewDto.Status = messageDto.Status;
                            messageNewDto.BillCode = messageDto.BillCode;
                            messageNewDto.CouponAmount = messageDto.CouponAmount;
                            messageNewDto.ConsigneeID = messageDto.ConsigneeID;
                            messageNewDto.Postage = messageDto.Postage;
                            messageNewDto.LogisticsWay = messageDto.LogisticsWay;
                            messageNewDto.ActivityAmount = messageDto.ActivityAmount;
                            messageNewDto.ZeroAmount = messageDto.ZeroAmount;
                            messageNewDto.SingleAmount = messageDto.SingleAmount;
                            messageNewDto.Source = messageDto.Source;
                            messageNewDto.OrderType = messageDto.OrderType;
                            messageNewDto.MemberPwd = messageDto.MemberPwd;
                            messageNewDto.Remark = messageDto.Remark;
                            messageNewDto.Details = details;
                            messageNewDto.Payments = payments;
                            messageNewDto.Conpons = conpons;
                            result.data = messageNewDto;
                        }

                        // A successful CheckTodoOrder returns a fresh three-argument result, so
                        // data set during checking is not passed back; here data mainly comes from
                        // the AppBeauty branch. A failed update is only logged and does not change
                        // the returned result.
                        if (result.data != null && result.data != default)
                        {
                            string tempSql = string.Format(@"update {0} set OrderInfoJson=@OrderInfoJson where Id=@Id", OnlinePayTodoOrder);
                            string jsonConvertString = JsonConvert.SerializeObject(result.data);
                            // Extra logging of the serialized JSON for one specific company ID
                            // only.
                            if (model.CompID == 184891847)
                            {
                                LoggerHelper.Info(string.Format("OrderInfoJson：{0}", jsonConvertString));
                            }
                            if ((_TodoOrderDapperWriteHelper.Instance.Update(tempSql, new { OrderInfoJson = jsonConvertString, Id = model.Id }) <= 0))
                            {
                                LoggerHelper.Info(string.Format("UpdateOrderCheckResult：{0}", tempSql));
                            }
                        }
                    }
                    // Runs for both outcomes, so the row always records State, ErrorMsg and a
                    // CheckTime from DateTime.Now.ToLongValue().
                    UpdateOrderCheckResult(model);
                    return result;
                }
                else
                {
                    return new ToResultJson(1, "000000", "", model.Id);
                }
            }
            return new ToResultJson(0, "000001");
        }

        /// <summary>
        /// Returns true when at least one row with the order's Id was updated; on false, only the
        /// SQL text is logged, not the parameter values.
        /// </summary>
        public bool UpdateOrderCheckResult(TodoOrder order)
        {
            var sql = string.Format(@"update {0} set State=@State,CheckTime=@CheckTime,ErrorMsg=@ErrorMsg where Id=@Id", OnlinePayTodoOrder);
            var rows = _TodoOrderDapperWriteHelper.Instance.Update(sql, new { Id = order.Id, State = order.State, CheckTime = DateTime.Now.ToLongValue(), ErrorMsg = order.ErrorMsg }) > 0;
            if (!rows)
            {
                LoggerHelper.Info(string.Format("UpdateOrderCheckResult：{0}", sql));
            }
            return rows;
        }

        /// <summary>
        /// Stores the prepay trade number and overwrites ErrorMsg with a fixed success text; State
        /// is left unchanged.
        /// </summary>
        public bool UpdateOrderOutTradeNo(TodoOrder order)
        {
            var sql = string.Format(@"update {0} set OutTradeNo=@OutTradeNo,ErrorMsg=@ErrorMsg where Id=@Id", OnlinePayTodoOrder);
            var rows = _TodoOrderDapperWriteHelper.Instance.Update(sql, new { Id = order.Id, OutTradeNo = order.OutTradeNo, ErrorMsg = "预支付成功" }) > 0;
            if (!rows)
            {
                LoggerHelper.Info(string.Format("UpdateOrderRefundResult语句执行失败：{0}", sql));
            }
            return rows;
        }

        /// <summary>
        /// Records the payment outcome: State, PayTime and OutTradeNo come from the order, while
        /// QueryTime is stamped with the current time.
        /// </summary>
        public bool UpdateOrderPayResult(TodoOrder order)
        {
            var sql = string.Format(@"update {0} set State=@State,PayTime=@PayTime,QueryTime=@QueryTime,OutTradeNo=@OutTradeNo where Id=@Id", OnlinePayTodoOrder);
            var rows = _TodoOrderDapperWriteHelper.Instance.Update(sql, new { Id = order.Id, State = order.State, PayTime = order.PayTime, QueryTime = DateTime.Now.ToLongValue(), OutTradeNo = order.OutTradeNo }) > 0;
            if (!rows)
            {
                LoggerHelper.Info(string.Format("UpdateOrderPayResult语句执行失败：{0}", sql));
            }
            return rows;
        }

        /// <summary>
        /// 根据不同类型的订单 调用不同订单服务类 完成下单时的各种验证
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public ToResultJson CheckTodoOrder(TodoOrder order)
        {
            // Defaults to success, so a branch that only looks data up, such as
            // AppointmentConsume, falls through to the freeze-log step when nothing fails.
            ToResultJson result = new ToResultJson(1, "000000");

            //预约单
            bool IsAppointmentOrder = false;
            if (order.OrderType == VipOrderTypes.Reservation.ObjToInt())
            {
                decimal money = 0.00M;
                // Sources 4 and 5 wrap the reservation in a DepositMPIndependentPayPublicOrderDto,
                // so only its Data part is re-serialized and its OpenID is passed; other sources
                // pass the raw OrderInfoJson with an empty OpenID.
                if (order.Source == 4 || order.Source == 5)
                {
                    IsAppointmentOrder = true;

                    DepositMPIndependentPayPublicOrderDto para = new DepositMPIndependentPayPublicOrderDto();
                    para = JsonConvert.DeserializeObject<DepositMPIndependentPayPublicOrderDto>(order.OrderInfoJson);
                    AdvanceChargeService advanceChargeService = new AdvanceChargeService(_WorkContext);
                    result = advanceChargeService.CheckAppointmentOrderTemp(order.OrderType, JsonConvert.SerializeObject(para.Data), para.OpenID, order.Amount, out money, IsAppointmentOrder);
                }
                else
                {
                    IsAppointmentOrder = false;
                    AdvanceChargeService advanceChargeService = new AdvanceChargeService(_WorkContext);
                    result = advanceChargeService.CheckAppointmentOrderTemp(order.OrderType, order.OrderInfoJson, "", order.Amount, out money, IsAppointmentOrder);
                }

            }
            else if (order.OrderType == VipOrderTypes.AppointmentConsume.ObjToInt())
            {
                DepositMPIndependentPayPublicOrderDto para = new DepositMPIndependentPayPublicOrderDto();
                para = JsonConvert.DeserializeObject<DepositMPIndependentPayPublicOrderDto>(order.OrderInfoJson);
                var dto = para.Data;
                // Only checks that a reservation order with the wrapped order Id exists for the
                // current company; a miss returns code 360015 before any freeze log is written.
                var model = _ReservationOrderRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.Id == dto.Order.Id).FirstOrDefault();
                if (model == null)
                {
                    return new ToResultJson(0, "360015");
                }
            }
            else
            {
                List<string> memberIds = new List<string>();
                // Other order types go through VerifyTodoOrder, which also fills memberIds; each
                // listed member's MemberCountCardID cache key under the company code is deleted
                // whether or not verification passed.
                result = VerifyTodoOrder(order, ref memberIds);

                #region 验证订单成功后清除会员储值账号余额缓存
                if (memberIds.Any())
                {
                    foreach (var memberId in memberIds)
                    {
                        LuckCache.CacheInstance.StringDeleteNE($"MemberCountCardID:{_WorkContext.CompCode}:{memberId}");
                    }
                }
                #endregion
            }
            // Only a status of 1 reaches persistence: temp-account logs and a freeze log are
            // staged, then committed together, and the result is then replaced, dropping any data
            // the checks returned.
            if (result.status == 1)
            {
                //记录平台扣除的临时账户
                if (result.data != null)
                {
                    // result.data is read dynamically, so it must expose OrderTempAccountLogList
                    // or the runtime binding throws; each log is linked to the pending order
                    // through OrderTempID.
                    List<OrderTempAccountLog> accountLogList = ((dynamic)result.data).OrderTempAccountLogList;
                    if (accountLogList != null && accountLogList.Any())
                    {
                        foreach (OrderTempAccountLog entity in accountLogList)
                        {
                            entity.OrderTempID = order.Id;
                            _OrderTempAccountLogRepository.Create(entity);
                        }
                    }
                }
                #region 订单验证通过后增加待处理订单冻结表信息
                OrderFreezeLog orderFreezeLogEntity = new OrderFreezeLog
                {
                    TodoId = order.Id,
                    CompID = order.CompID,
                    CreateTime = DateTime.Now.ToLongValue()
                };
                // A new freeze record starts unrevoked, with RevokeState and RevokeTime both zero.
                orderFreezeLogEntity.RevokeState = 0;
                orderFreezeLogEntity.RevokeTime = 0;
                _OrderFreezeLogRepository.Create(orderFreezeLogEntity);
                #endregion
                // A failed commit turns the result into code 009902, and a successful one into a
                // plain success with no data.
                result.status = (_UnitOfWork.Commit() == true) ? 1 : 0;
                if (result.status == 0)
                {
                    result = new ToResultJson(0, "009902", "验证订单信息时添加临时单据冻结信息报错");
                }
                else
                {
                    result = new ToResultJson(1, "000000", "操作成功");
                }
            }
            return result;
        }

        #endregion
    }
}
