/*
 * Reports whether a payment list already has a pending order record, checked either through a
 * repository or in a configured database table, and stamps a member's last purchase time. Both
 * checks take the first payment whose code is one of the same five codes. They match its
 * PayContent against a stored OutTradeNo within the current company from _WorkContext. A null
 * list, no qualifying code or no matching row each yield false.
 */
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Garvetra.SMS;
using Luck.Server.Domain;
using Newtonsoft.Json;
using System.Linq;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Common.Core;
using System.Web;
using Luck.Server.Application;
using MySql.Data.MySqlClient;

using System.Collections.Generic;
using System;

namespace Luck.Garvetra.Application {
    public partial class BusinessService : ServiceBase {
        public bool GetHasOrderTemp(List<OrderPaymentDto> Payments) {
            OrderPaymentDto payMentInfo;
            bool hasOrderTemp = false;
            var CompID = _WorkContext.CompID.ToString();
            if (Payments != null) {
                // Any and then Where with FirstOrDefault apply the same filter, and only the first
                // qualifying payment is looked up, so a later qualifying payment is never checked.
                if (Payments.Any(it => it.PaymentCode == "010" || it.PaymentCode == "020" || it.PaymentCode == "021" || it.PaymentCode == "200" || it.PaymentCode == "300")) {
                    payMentInfo = Payments.Where(it => it.PaymentCode == "010" || it.PaymentCode == "020" || it.PaymentCode == "021" || it.PaymentCode == "200" || it.PaymentCode == "300").FirstOrDefault();
                    if (payMentInfo != null) {
                        // Any returned record counts as a match; a null result is treated like an
                        // empty one.
                        var orderTempList = _IOrderTempRepository.Get(it => it.OutTradeNo == payMentInfo.PayContent && it.CompID == CompID);
                        if (orderTempList != null && orderTempList.Any()) {
                            hasOrderTemp = true;
                        }
                    }
                }
            }

            return hasOrderTemp;
        }

        public bool GetHasOrderTodo(List<OrderPaymentDto> Payments) {
            // The table name is read from the OnlinePayTodoOrder app setting, with an empty string
            // as default.
            var tableName = Configs.AppSettingsValue("OnlinePayTodoOrder", "");
            bool hasOrderTemp = false;
            var CompID = _WorkContext.CompID.ToString();
            if (Payments != null) {
                if (Payments.Any(it => it.PaymentCode == "010" || it.PaymentCode == "020" || it.PaymentCode == "021" || it.PaymentCode == "200" || it.PaymentCode == "300")) {
                    var payMentInfo = Payments.Where(it => it.PaymentCode == "010" || it.PaymentCode == "020" || it.PaymentCode == "021" || it.PaymentCode == "200" || it.PaymentCode == "300").FirstOrDefault();
                    if (payMentInfo != null) {
                        // Null values become empty strings before MySqlHelper.EscapeString,
                        // because both are quoted literals in the query below.
                        var outTradeNo = MySqlHelper.EscapeString(payMentInfo.PayContent ?? "");
                        var compId = MySqlHelper.EscapeString(CompID ?? "");
                        var todoOrderList = _ServerReadDapperHelper.Instance.Get<TodoOrder>($"SELECT * FROM {tableName} WHERE OutTradeNo='{outTradeNo}' and CompID='{compId}'");
                        if (todoOrderList != null && todoOrderList.Any()) {
                            hasOrderTemp = true;
                        }
                    }
                }
            }

            return hasOrderTemp;
        }

        public void UpdateLastBuy(string memid) {
            // The lookup goes through a new MemberAccountService sharing the current _WorkContext,
            // while the write uses this class's own _MemberAccountRepository.
            var _MemberAccountService = new MemberAccountService(_WorkContext);
            var memberInfo = _MemberAccountService.GetByMemID(memid);
            if (memberInfo != null) {
                // LastBuy takes the local current time converted by ToLongValue; an unknown memid
                // leaves everything unchanged.
                memberInfo.LastBuy = DateTime.Now.ToLongValue();
                _MemberAccountRepository.Update(memberInfo);
            }
        }
    }
}
