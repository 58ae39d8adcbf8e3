/*
 * Saves a temporary order inside a database transaction and can validate the payment detail first.
 * Appointment time card orders are validated by the advance charge service, and every other type
 * by CheckOrderTemp. Either check returns the order amount and may return account log entries in
 * its result data. The order is then stamped, inserted together with its logs, and committed
 * through the unit of work before the outer transaction is committed.
 */
using Jiguang.JPush;
using Luck.Common.Couponsync;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Utils.Printer;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Garvetra.SMS;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Omu.ValueInjecter;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {

        /// <param name="source">2020-4-13 添加下单来源参数 20:手机 30:pc</param>
        /// <param name="IsCheckOrderTemp">是否检查下单数据确保正确性</param>
        public ToResultJson SaveOrderTemp(OrderTemp orderTemp, int orderType, string payDetail, int source, bool IsCheckOrderTemp = true, decimal paymoney = 0)
        {
            var result = new ToResultJson(0, "009901");
            // The transaction is opened before validation, so the failed-check exits below roll it
            // back themselves.
            var dbTransaction = _UnitOfWork.Context.Database.BeginTransaction();
            List<OrderTempAccountLog> logList = null;

            // When false, the caller's orderTemp fields are kept as given and logList stays null,
            // so no account logs are written.
            if (IsCheckOrderTemp)
            {
                decimal money; //订单金额
                money = 0M;
                try
                {
                    //检查临时订单数据正确性
                    if (orderType== (int)OrderTempType.AppointmentTimeCardOrder)//预约时如果开启了预交就走预交验证
                    {
                        var service = new AdvanceChargeService(_WorkContext);
                        result = service.CheckAppointmentOrderTemp(orderType, payDetail, "", paymoney, out money);
                    }
                    else
                    {
                        result = CheckOrderTemp(orderType, payDetail, source, out money);
                    }
                    
                    if (result.status == 0)//检查不通过直接退出
                    {
                        dbTransaction.Rollback();
                        return result;
                    }
                    if (result.data != null)//如果是检查储值卡下单才需要操作账户流水日志
                    {
                        // This is read through dynamic. If the data object lacks the property, the
                        // binder throws and the catch below rolls back and returns 009902.
                        logList = ((dynamic)result.data).OrderTempAccountLogList;
                        if (orderType == (int)OrderTempType.TopupOrder)
                        {
                            orderTemp.ShopID = ((dynamic)result.data).topupShopID;
                        }
                    }
                }
                catch
                {
                    dbTransaction.Rollback();
                    return new ToResultJson(0, "009902");
                }
                orderTemp.CompCode = _WorkContext.CompCode;
                orderTemp.CompID = _WorkContext.CompID.ToString();
                orderTemp.OrderInfoJson = payDetail;
                orderTemp.OrderType = orderType;
                orderTemp.Source = source;
                orderTemp.Money = money;
                // The check message is stored on the order even when the check passed.
                orderTemp.ErrorMsg = result.msg;
            }

            var status = 1;
            orderTemp.CreateTime = DateTime.Now.ToLongValue();
            // The id is assigned before the logs are created because each log copies it as
            // OrderTempID.
            orderTemp.Id = IdWorker.Current.nextId();
            orderTemp.State = 1;
            orderTemp.Create(_WorkContext.User);

            _OrderTempRepository.Create(orderTemp);

            if (logList != null && logList.Any())
            {
                foreach (var item in logList)
                {
                    item.OrderTempID = orderTemp.Id;
                    _OrderTempAccountLogRepository.Create(item);
                }
            }

            // The outer transaction is committed only when the unit-of-work commit reports
            // success. If that transaction commit then throws, status falls back to 0.
            status = _UnitOfWork.Commit() ? 1 : 0;
            if (status == 1)
            {
                try
                {
                    dbTransaction.Commit();
                }
                catch
                {
                    status = 0;
                    dbTransaction.Rollback();
                }
            }
            // On success the new order id is returned as result data. On failure a fixed 999999
            // result replaces it.
            result = new ToResultJson(status, "000000", "", orderTemp.Id);
            if (status == 0)
            {
                result = new ToResultJson(status, "999999");
            }
            return result;
        }
    }
}
