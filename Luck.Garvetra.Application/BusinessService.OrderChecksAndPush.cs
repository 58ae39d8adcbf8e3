/*
 * Supplies order-time helpers for the BusinessService partial class. They validate which
 * activities an order may combine and when, apply a signed change to one balance of an in-memory
 * member account, reject reused online payment references, build summary text for payments and
 * discounts, and send a collection notice through each configured push channel. The checks return
 * a ToResultJson whose first value is 1 with "000000" on success, or 0 with the code of the first
 * rule that fails. The balance update changes the account passed by ref and returns its log entry
 * without saving either. The push routine loads its own channel settings, stores its log rows in
 * one batch, and logs exceptions instead of throwing them.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Luck.Garvetra.NPOI;
using Newtonsoft.Json;
using System.Globalization;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
        /// <summary>
        /// 检查活动有效期和生日活动只能参与一个规则
        /// </summary>
        public ToResultJson CheckActivityEffectiveTime(List<Activity> actlist, MemCard member, long dt)
        {
            // The converted DateTime is used only for the birthday month/day comparison. The
            // validity window check further down compares the raw long value dt directly.
            DateTime nowDateTime = dt.ToDateTimeByLong();

            // Any BirthdayActivityRule other than 3 allows one activity per order, and rule 3
            // allows two. For example, rule 1 with 2 activities returns 300044, while rule 3
            // passes with 2 and fails with 3.
            if (SysArguments.BirthdayActivityRule != 3 && actlist.Count >= 2)
            {
                return new ToResultJson(0, "300044");
            }

            if (SysArguments.BirthdayActivityRule == 3 && actlist.Count > 2)
            {
                return new ToResultJson(0, "300044");
            }


            // A ValidType 4 activity needs a real member, and a card ID of "0000" is treated the
            // same as having no member.
            if (actlist.Any(p => p.ValidType == 4))
            {

                if (member == null || member.CardID == "0000")
                {
                    return new ToResultJson(0, "300040");
                }

                // At most one ValidType 4 activity may be applied. Together with the count limits
                // above, this leaves room for one type 4 activity plus one other only under rule
                // 3.
                if (actlist.Where(p => p.ValidType == 4).Count() > 1)
                {
                    return new ToResultJson(0, "300029");
                }

                // If any of the three stored birthday parts is zero, the date comparison is
                // skipped and the activity is accepted.
                if (member.BirthdayYear > 0 && member.BirthdayMonth > 0 && member.BirthdayDay > 0)
                {
                    int birthMonth = member.BirthdayMonth;
                    int birthDay = member.BirthdayDay;
                    int nowMonth = nowDateTime.Month;
                    int nowDay = nowDateTime.Day;

                    if (member.BirthdayType == 0)
                    {
                        // DateTime.Parse throws if the stored parts do not form a real date, such
                        // as day 31 of a 30-day month. ChineseLunisolarCalendar also throws for
                        // dates outside its supported range.
                        DateTime birthday = DateTime.Parse($"{member.BirthdayYear}-{member.BirthdayMonth}-{member.BirthdayDay}");
                        //ChineseLunisolarCalendar日历
                        ChineseLunisolarCalendar calendar = new ChineseLunisolarCalendar();
                        //把公历生日转化为农历生日
                        birthDay = calendar.GetDayOfMonth(birthday);   //天
                        // The birthday is converted within its birth year and the order date
                        // within the current year. ChineseLunisolarCalendar.GetMonth numbers a
                        // leap month in sequence, so months after it are one higher in that year.
                        birthMonth = calendar.GetMonth(birthday);         //月
                        nowDay = calendar.GetDayOfMonth(nowDateTime);
                        nowMonth = calendar.GetMonth(nowDateTime);
                    }

                    // For a lunar birthday (type 0), the stored Gregorian date was converted to
                    // lunar month and day above, and the order time is converted to lunar month
                    // and day as well. Any other birthday type compares the stored month and day
                    // directly.
                    if (birthMonth != nowMonth || birthDay != nowDay)
                    {
                        return new ToResultJson(0, "300025");
                    }
                }
            }

            // ValidType 1 and 5 share a single slot, so more than one of them fails with 300044.
            // Only type 1 has its window enforced.
            if (actlist.Any(p => p.ValidType == 1 || p.ValidType == 5))
            {
                if (actlist.Where(p => p.ValidType == 1 || p.ValidType == 5).Count() > 1)
                {
                    return new ToResultJson(0, "300044");
                }

                var tempact = actlist.Where(p => p.ValidType == 1 || p.ValidType == 5).FirstOrDefault();

                if (tempact.ValidType == 1)
                {
                    // The window is inclusive: a dt equal to ValidStartTime or ValidEndTime
                    // passes.
                    if (tempact.ValidStartTime > dt || tempact.ValidEndTime < dt)
                    {
                        // The third argument adds the activity's name to the returned message.
                        return new ToResultJson(0, "300038", $"优惠活动[{tempact.ActName}]不在有效期内;");
                    }
                }

                //不做校验了，供应商系统下发的活动时间不一定在
            }
            return new ToResultJson(1, "000000");
        }






        /// <summary>
        /// Returns null when changeMoney is zero, so callers must handle a null log. chageType 1 is
        /// treated as a deduction and flips the sign; any other type adds the amount as given.
        /// Example: Money 100, changeMoney 30, chageType 1 gives ChangeMoney -30, StartMoney 100,
        /// EndMoney 70, and account.Money becomes 70.
        /// </summary>
        public OrderTempAccountLog UpdateOrderTempMemberAccount(string dataStr, int accountType, decimal changeMoney, int chageType, ref MemberAccount account)
        {
            if (changeMoney == 0)
            {
                return null;
            }

            if (chageType == 1)
            {
                changeMoney *= -1;
            }

            // Shop, company and creating user come from the current _WorkContext. ChangeInfo
            // starts empty.
            OrderTempAccountLog model = new OrderTempAccountLog()
            {
                Id = IdWorker.Current.nextId(),
                MemID = account.MemID,
                ShopID = _WorkContext.ShopID,
                ChangeInfo = "",
                ChangeType = chageType,
                ChangeMoney = changeMoney,
                AccountType = accountType,
                CompID = _WorkContext.CompID,
                CreateTime = DateTime.Now.ToLongValue(),
                CreateUid = _WorkContext.UID,

            };

            // Each case reads the start value before adding, so EndMoney always equals the new
            // balance. Any unlisted accountType falls through to the plain Money balance, the same
            // as case 0.
            switch (accountType)
            {
                case 1:   //油账户
                    model.StartMoney = account.PetrolMoney;
                    account.PetrolMoney += model.ChangeMoney;
                    model.EndMoney = model.StartMoney + model.ChangeMoney;
                    break;
                case 2:   //柴油账户
                    model.StartMoney = account.DieselOilMoney;
                    account.DieselOilMoney += model.ChangeMoney;
                    model.EndMoney = model.StartMoney + model.ChangeMoney;
                    break;
                case 3:     //天然气账户
                    model.StartMoney = account.NaturalGasMoney;
                    account.NaturalGasMoney += model.ChangeMoney;
                    model.EndMoney = model.StartMoney + model.ChangeMoney;
                    break;
                case 4: //赠送余额账户
                    model.StartMoney = account.GiveMoney;
                    account.GiveMoney += model.ChangeMoney;
                    model.EndMoney = model.StartMoney + model.ChangeMoney;
                    break;
                case 5:   //积分账户
                    model.StartMoney = account.Point;
                    account.Point += model.ChangeMoney;
                    model.EndMoney = model.StartMoney + model.ChangeMoney;
                    break;
                case 0: //余额账户
                default:
                    model.StartMoney = account.Money;
                    account.Money += model.ChangeMoney;
                    model.EndMoney = model.StartMoney + model.ChangeMoney;
                    break;
            }
            return model;
        }

        /// <summary>
        /// Sends "收款{money}元" to the device alias built from compId and userId, once per push
        /// setting row. Each row gets one log entry.
        /// </summary>
        public void OrderExecutePush(int compId, string userId, object printContent, decimal money, string orderId = "")
        {

            try
            {
                //获取加油推送设置
                var _luckServerReadHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.LuckServerReadConnStr);

                // Only the shared, non-customized settings (CompID 0) are read, whatever compId
                // the order belongs to.
                var sql = "SELECT * FROM tbl_push_setting WHERE CompID=0 AND IsCustomized=0";

                var list = _luckServerReadHelper.Instance.Get<Luck.Server.Domain.Entities.PushDataSetting>(sql);

                bool result = false;
                string msg = string.Empty;
                List<string> player = new List<string>();
                // Example alias: compId 12 and userId "u3" give "12_u3". The same alias is used as
                // the receiver for both push types.
                player.Add(compId.ToString() + "_" + userId);
                //向设备发送广播消息
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("printcontent", printContent);
                string respJson = "";
                //拼接用于记录日志的sql语句
                List<string> sqls = new List<string>();
                foreach (var item in list)
                {
                    LoggerHelper.Info("第三方推送开始：\n" + JsonConvert.SerializeObject(new { CompId = compId, UserId = userId, PrintContent = printContent, Money = money, Oilpush = new { item.PushType, item.Name, item.AppKey, item.PackageName } }));

                    if (item.PushType == 0)
                    {
                        // A new JPush client is built per row because each setting carries its own
                        // AppKey and MasterSecret. The payload is an Android-only custom message
                        // with the print content in its extras.
                        var client = new Jiguang.JPush.JPushClient(item.AppKey, item.MasterSecret);
                        var push = new Jiguang.JPush.Model.PushPayload
                        {
                            Platform = new List<string> { "android" },
                            Audience = new Jiguang.JPush.Model.Audience
                            {
                                Alias = player
                            },
                            Message = new Jiguang.JPush.Model.Message
                            {
                                Content = "收款" + money.ToString() + "元",
                                Extras = data,
                                ContentType = "json"
                            }
                        };

                        //设置推送地址
                        client.SetBaseURL("https://bjapi.push.jiguang.cn/v3/push");

                        respJson = client.SendPush(push).Content;

                        if (!string.IsNullOrEmpty(respJson))
                        {
                            var r = JsonConvert.DeserializeObject<Jiguang.JPush.Model.OilJPushResult>(respJson);
                            // Success needs a parsed result with no error and sendno "0".
                            if (r != null && r.error == null && r.sendno == "0")
                            {
                                result = true;
                                msg = "";
                            }
                            else
                            {
                                result = false;
                                msg = r.error.message;
                            }
                        }
                    }
                    else if (item.PushType == 1)
                    {
                        var receiver = compId.ToString() + "_" + userId;
                        var content = "收款" + money.ToString() + "元";
                        // The cloud push service returns the message text and reports success
                        // through the out parameter result.
                        msg = new AlibabaCloudPushService().ExecutePush(item.AppKey, item.Name, item.PackageName, receiver, "MESSAGE", content, printContent, compId.ToString(), userId, out result);
                    }
                    //拼接用于记录日志的sql语句

                    var model = new OilsOrderPushLog
                    {
                        Id = IdWorker.Current.nextId(),
                        PushUID = userId,
                        PushContent = "收款" + money.ToString() + "元",
                        PushData = JsonConvert.SerializeObject(printContent),
                        CreateTime = DateTime.Now.ToLongValue(),
                        CompID = compId,
                        State = result == true ? 1 : 0,
                        ErrMsg = msg,
                        PushType = item.PushType,
                        AppKey = item.AppKey,
                        PackageName = item.PackageName,
                    };

                    // Insert statements are only collected here and run together after the loop.
                    // An exception anywhere before that point means no push log rows are written
                    // at all.
                    var pushLogSql = SqlDbTool.GetInsertSql(model, "tbl_oils_order_push_log", "", true);

                    sqls.Add(pushLogSql);

                    LoggerHelper.Info("第三方推送结束：\n" + JsonConvert.SerializeObject(new { CompId = compId, UserId = userId, PrintContent = printContent, Money = money, Oilpush = new { item.PushType, item.Name, item.AppKey, item.PackageName }, Sqls = sqls }));

                }
                if (sqls.Any())
                {
                    // All collected log inserts go to the write database in one Execute call.
                    _GarvetraDapperWriteHelper.Instance.Execute(sqls);
                }
            }
            catch (Exception ex)
            {
                // Every exception is logged and swallowed, so a failed push or log write never
                // reaches the caller.
                LoggerHelper.Error($"消费推送错误：{ex.Message}", ex);
            }
        }




        /// <summary>
        /// Codes 010, 020, 021, 200 and 300 must carry a PayContent reference, otherwise the result
        /// is 300058. Code 004 counts as online but may have an empty reference.
        /// </summary>
        public ToResultJson CheckOrderByFlowNo(List<OrderPaymentDto> Payments)
        {
            if (Payments.Any(p => p.PaymentCode == "010" || p.PaymentCode == "020" || p.PaymentCode == "021" || p.PaymentCode == "200" || p.PaymentCode == "300"))
            {
                if (Payments.Any(p => (p.PaymentCode == "010" || p.PaymentCode == "020" || p.PaymentCode == "021" || p.PaymentCode == "200" || p.PaymentCode == "300") && string.IsNullOrEmpty(p.PayContent)))
                {
                    return new ToResultJson(0, "300058");
                }
            }
            List<string> onlineCodes = new List<string> { "004", "010", "020", "021", "200", "300" };
            // If every payment is outside the online code list and has no reference, the duplicate
            // check is skipped entirely. Order status 0 is taken as the state to match.
            if (Payments.All(p => string.IsNullOrWhiteSpace(p.PayContent) && !onlineCodes.Contains(p.PaymentCode)))
            {
                return new ToResultJson(1, "000000");
            }
            else
            {

                // Only the first payment that is both online and referenced is checked. For
                // example, with ["001" + "X", "020" + "T1"], only "T1" is looked up, and "001"
                // with a reference is never checked because it is not in the list.
                var payInfo = Payments.FirstOrDefault(p => !string.IsNullOrWhiteSpace(p.PayContent) && onlineCodes.Contains(p.PaymentCode));
                if (payInfo != null)
                {
                    // A stored payment in the same company with the same reference and order
                    // status 0 marks the reference as already used and returns 990113.
                    var payRecord = _OrderPaymentRepository.Single(p => p.CompID == _WorkContext.CompID && p.PayContent == payInfo.PayContent && p.OrderStatus == 0, false);
                    if (payRecord != null)
                    {
                        return new ToResultJson(0, "990113");
                    }
                }
            }
            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// Builds comma-joined "name:amount" pairs from the order's consume payments. For example,
        /// two payments might yield "A:50,B:20".
        /// </summary>
        public string GetPayInfo(OrderLog model)
        {
            var payments = new OrderLogService(_WorkContext).GetConsumeOrderPayments(model.Id);

            var list = new List<string>();
            if (payments != null && payments.Count > 0)
            {
                foreach (var pay in payments)
                {
                    list.Add($"{pay.PaymentName}:{pay.PayAmount.RemoveZero().GetSubDecmail()}");
                }
            }

            return list.Join(",");
        }

        /// <summary>
        /// Builds a comma-joined summary of the bill. It lists the total discount with its
        /// breakdown, then gifted balance, then gifted points, then coupons issued by the bill's
        /// activities.
        /// </summary>
        public string GetActMsg(OrderLog order)
        {
            var list = new List<string>();


            // Parts that are zero or negative are left out of the breakdown but still count in the
            // total. Example: ActivityAmount 5 and CouponAmount 3 give "优惠￥8(活动优惠￥5 电子券优惠￥3 )",
            // with a trailing space before ")".
            var actAmount = order.CouponAmount + order.ZeroAmount + order.SingleAmount + order.ActivityAmount;

            if (actAmount > 0)
            {
                string d = $"优惠￥{actAmount.RemoveZero()}(";
                if (order.ActivityAmount > 0)
                {
                    d += $"活动优惠￥{order.ActivityAmount.RemoveZero()} ";
                }
                if (order.CouponAmount > 0)
                {
                    d += $"电子券优惠￥{order.CouponAmount.RemoveZero()} ";
                }
                if (order.ZeroAmount > 0)
                {
                    d += $"抹零优惠￥{order.ZeroAmount.RemoveZero()} ";
                }
                if (order.SingleAmount > 0)
                {
                    d += $"整单优惠￥{order.SingleAmount.RemoveZero()} ";
                }

                d += $")";

                list.Add(d);
            }

            // Money log ChangeType 6 marks gifted balance for this bill. The existence check runs
            // first so the sum line is added only when such logs exist.
            var bill_money_logs = _MoneyLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.BillCode == order.BillCode && p.ChangeType == 6);

            if (bill_money_logs)
            {
                list.Add($"赠送余额{_MoneyLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == order.BillCode && p.ChangeType == 6).Sum(p => p.ChangeMoney).RemoveZeroNum()}元");
            }


            // Point log PointType 8 marks gifted points for this bill, summed in the same way as
            // the gifted balance.
            var bill_point_logs = _PointLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.BillCode == order.BillCode && p.PointType == 8);
            if (bill_point_logs)
            {
                list.Add($"赠送积分{_PointLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == order.BillCode && p.PointType == 8).Sum(p => p.ChangePoint).RemoveZeroNum()}分");
            }
            var actlogs = _ActivityLogRepository.Get(p => p.BillCode == order.BillCode && p.CompID == _WorkContext.CompID);
            if (actlogs.Any())
            {
                foreach (var actlog in actlogs)
                {
                    // The activity is looked up for each log, and only activities with
                    // IsGiveConpon 1 add coupon text.
                    var actInfo = _ActivityRepository.Single(p => p.Id == actlog.ActId && p.CompID == _WorkContext.CompID, true);
                    if (actInfo != null && actInfo.IsGiveConpon == 1)
                    {

                        // Send logs are tied to the activity log through ActivityUseId, and ones
                        // with IsTransferred set are excluded. Grouping by coupon lists each
                        // coupon once with its count, so two logs for coupon X give "X2张". Coupons
                        // whose details are not found are left out.
                        var logs = _ConponSendLogRepository.Get(p => p.CompID == actInfo.CompID && p.ActivityUseId == actlog.Id && p.IsTransferred == 0).GroupBy(g => g.ConponID);

                        foreach (var g in logs)
                        {
                            var conponinfo = new ConponService(_WorkContext).GetByID(g.Key);
                            if (conponinfo != null)
                            {
                                list.Add($"{conponinfo.Title}{g.Count()}张");
                            }
                        }
                    }
                }
            }
            return list.Join(",");
        }
    }
}
