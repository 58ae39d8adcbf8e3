/*
 * Lists payment types and advance-charge (prepayment) log rows for the current company, and
 * reverses prepayments made from the PC client. GetPayListForExport reshapes the company's payment
 * types: it merges the scan-type codes into one "005" entry and drops several codes.
 * GetAdvanceChargeLogsLists reads refundable log rows with raw SQL, then fills in display names
 * for payment and refund codes from GetPayList, with a fixed fallback table.
 * RegressionDepositForPC checks each input against its stored log and gives back count-card
 * deductions or account money. It then sets the log status and saves the whole batch with one
 * unit-of-work commit at the end, so any early return leaves nothing saved.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.LogStrategy;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using all = Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 预付款
    /// </summary>
    public partial class AdvanceChargeService : ServiceBase
    {
        /// <summary>
        /// 获取付款方式
        /// </summary>
        /// <returns></returns>
        public List<PaymentTypeDto> GetPayListForExport()
        {
            //获取公司支付方式
            var service = new CustomPaymentTypeService(_WorkContext);
            List<PaymentTypeDto> list = new List<PaymentTypeDto>();
            // The entries returned here are edited in place below, so the caller gets changed
            // objects and not copies.
            list = service.AllPaymentList(false);
            if (list.Count > 0)
            {
                // Removing the result of FirstOrDefault takes out only the first match; when no
                // entry has the code, Remove gets null, finds nothing and leaves the list as it
                // was.
                list.Remove(list.Where(p => p.PaymentCode == "011").FirstOrDefault());
                //扫码类支付合并为一个扫码
                foreach (var o in list)
                {
                    // Every entry with one of these four codes is rewritten to the same "005" scan
                    // entry, so one "005" entry appears per matching code.
                    if (o.PaymentCode == "010" || o.PaymentCode == "020" || o.PaymentCode == "200" || o.PaymentCode == "300")
                    {
                        o.Id = "005";
                        o.PaymentCode = "005";
                        o.PaymentName = "扫码";
                        o.Icon = "saoma.png";
                        o.IsSys = 1;
                    }
                }

                // Two or more merged "005" entries are reduced to a single one.
                var saomaCount = list.Where(s => s.PaymentCode == "005").ToList().Count;
                // Example: a list holding "010" and "020" gives two "005" entries, so saomaCount
                // is 2 and the loop below runs once, leaving one entry.
                if (saomaCount > 1)
                {
                    // The loop runs saomaCount - 1 times and removes the first remaining "005"
                    // entry each time, so exactly one is left.
                    for (int i = 1; i < saomaCount; i++)
                        list.Remove(list.Where(p => p.PaymentCode == "005").FirstOrDefault());
                }

                #region 支付老方式
                //去掉农行银行
                list.Remove(list.Where(p => p.PaymentCode == "003").FirstOrDefault());
                //去掉余额支付
                list.Remove(list.Where(p => p.PaymentCode == "006").FirstOrDefault());
                // Like the removals above, each of these takes out at most one entry with that
                // code.
                list.Remove(list.Where(p => p.PaymentCode == "007").FirstOrDefault());
                list.Remove(list.Where(p => p.PaymentCode == "008").FirstOrDefault());
                //获取企业支付配置信息 
                var compPaymentConfig = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);
                //判断是否开启花呗分期功能
                if (compPaymentConfig.IsEnablePayFenQi != 1)
                {
                    // This code stays in the list only when the company's payment config has
                    // IsEnablePayFenQi set to exactly 1.
                    list.Remove(list.Where(p => p.PaymentCode == "021").FirstOrDefault());
                }
                #endregion
            }
            // An empty list from the service comes back unchanged, and the company payment config
            // is not read.
            return list;
        }
        #region 根据会员更改列表
        /// <summary>
        /// 根据会员更改列表
        /// </summary>
        /// <param name="billcode">单据编号</param>
        /// <returns></returns>
        public List<AdvanceChargeLogListDto> GetAdvanceChargeLogsLists(string billcode)
        {
            string where = string.Empty;

            // With no bill code the extra filter stays empty, and all qualifying rows of the
            // company are returned.
            if (!string.IsNullOrEmpty(billcode))
            {
                // The code is escaped before it goes inside quotes in the SQL, and it is matched
                // against both BillCode and ReservationBillCode.
                string safeBillCode = global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(billcode);
                where += $" and (g.BillCode= '{safeBillCode}' or g.ReservationBillCode='{safeBillCode}')";
            }
            StringBuilder sql = new StringBuilder();
            sql.Append(" select g.*");
            sql.Append(" from tbl_advancechargelog g ");
            // A row is kept when its status is 0, when its status is 1 and some paid amount is
            // still unrefunded, or when its status is 3 and its settlement amount is positive.
            sql.AppendFormat(" where g.CompID={0} and (g.Status=0 or (g.Status=1 and (g.PaymentAmount-g.RefundAmount>0)) OR (g.`Status`=3	and g.SettlementAmount>0)){1} ", _WorkContext.CompID, where);

            // The query uses the read connection string, not the main one.
            var datalist = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<AdvanceChargeLogListDto>(sql.ToString());


            // A null or empty result is returned as is, and the payment list is not loaded.
            if (datalist != null && datalist.Any())
            {

                var paylist = new List<PaymentTypeDto>();
                // The payment list is reached through the dynamic data.list of GetPayList's
                // result. Its members are bound at run time, so a change in that shape throws only
                // when this line runs.
                paylist = ((dynamic)GetPayList().data).list;

                foreach (var item in datalist)
                {
                    if (item.Status == 1)
                    {
                        // Status 1 rows show what is still refundable. Example: paid 100 and
                        // refunded 30 gives 70.
                        item.PaymentAmount = item.PaymentAmount - item.RefundAmount;
                    }
                    if (item.Status == 3)//选择的核销
                    {
                        // Status 3 rows show the settlement amount in place of the paid amount.
                        item.PaymentAmount = item.SettlementAmount;
                    }

                    // Count-account rows get fixed names, and their payment and refund codes are
                    // not looked up.
                    if (item.ChangeType == 1)
                    {//计次账户
                        item.PaymentCodeName = "计次账户";
                        item.RefundCodeName = "计次账户";

                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(item.PaymentCode))
                        {
                            // SingleOrDefault needs each code to appear at most once in the
                            // payment list; a duplicate code throws here.
                            var pModel = paylist.SingleOrDefault(p => p.PaymentCode == item.PaymentCode);
                            if (pModel != null)
                            {
                                item.PaymentCodeName = pModel.PaymentName;
                            }
                            else
                            {
                                // The fixed table is used only for codes missing from the payment
                                // list; a code not in the table leaves the name unset.
                                switch (item.PaymentCode)
                                {
                                    case "001":
                                        item.PaymentCodeName = "现金";
                                        break;
                                    case "002":
                                        item.PaymentCodeName = "余额";
                                        break;
                                    case "003":
                                        item.PaymentCodeName = "积分";
                                        break;
                                    case "004":
                                        item.PaymentCodeName = "银行卡";
                                        break;
                                    case "006":
                                        item.PaymentCodeName = "汽油账户";
                                        break;
                                    case "007":
                                        item.PaymentCodeName = "柴油账户";
                                        break;
                                    case "008":
                                        item.PaymentCodeName = "天然气账户";
                                        break;
                                    case "021":
                                        item.PaymentCodeName = "花呗分期";
                                        break;
                                    case "010":
                                        item.PaymentCodeName = "微信";
                                        break;
                                    case "011":
                                        item.PaymentCodeName = "赠送账户";
                                        break;
                                    case "020":
                                        item.PaymentCodeName = "支付宝";
                                        break;
                                    case "200":
                                        item.PaymentCodeName = "数字人民币";
                                        break;
                                }
                            }

                        }
                        if (!string.IsNullOrEmpty(item.RefundCode))
                        {
                            // The refund code is resolved the same way as the payment code,
                            // against the same payment list first.
                            var pModel = paylist.SingleOrDefault(p => p.PaymentCode == item.RefundCode);
                            if (pModel != null)
                            {
                                item.RefundCodeName = pModel.PaymentName;
                            }
                            else
                            {
                                switch (item.RefundCode)
                                {
                                    case "001":
                                        item.RefundCodeName = "现金";
                                        break;
                                    case "002":
                                        item.RefundCodeName = "余额";
                                        break;
                                    case "003":
                                        item.RefundCodeName = "积分";
                                        break;
                                    case "004":
                                        item.RefundCodeName = "银行卡";
                                        break;
                                    case "006":
                                        item.RefundCodeName = "汽油账户";
                                        break;
                                    case "007":
                                        item.RefundCodeName = "柴油账户";
                                        break;
                                    case "008":
                                        item.RefundCodeName = "天然气账户";
                                        break;
                                    case "021":
                                        item.RefundCodeName = "花呗分期";
                                        break;
                                    case "010":
                                        item.RefundCodeName = "微信";
                                        break;
                                    case "011":
                                        item.RefundCodeName = "赠送账户";
                                        break;
                                    case "020":
                                        item.RefundCodeName = "支付宝";
                                        break;
                                    case "200":
                                        item.RefundCodeName = "数字人民币";
                                        break;
                                }
                            }
                        }

                    }


                }
            }

            return datalist;
        }
        #endregion
        #region 客户端预付款回冲
        /// <summary>
        /// 客户端预付款回冲
        /// </summary>
        /// <param name="inputList">回冲信息</param>
        /// <param name="sourceType">来源类型：0=销售单付款，1=预约单</param>
        /// <param name="status">退款状态</param>
        /// <returns></returns>
        public ToResultJson RegressionDepositForPC(List<RegressionDepositDto> inputList, int sourceType, int status)
        {
            // The default success result; it is returned unchanged when inputList is empty.
            ToResultJson result = new ToResultJson(1, "000000");

            List<string> advanceChargeIds = inputList.Select(s => s.Id).ToList();
            if (advanceChargeIds.Count > 0)
            {
                // All referenced logs of the company are loaded in one query, and each input is
                // then matched against this in-memory list.
                List<AdvanceChargeLog> advanceChargeLogList = _AdvanceChargeLogRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && advanceChargeIds.Contains(s.Id)).ToList();
                if (advanceChargeLogList.Count <= 0)
                {
                    return new ToResultJson(0, "360009");
                }
                // billCode is overwritten for each item, so each item's records carry its own bill
                // or reservation code.
                string billCode = string.Empty;
                foreach (RegressionDepositDto item in inputList)
                {
                    AdvanceChargeLog advanceCharge = advanceChargeLogList.Where(s => s.Id == item.Id).FirstOrDefault();
                    if (advanceCharge == null)
                    {
                        return new ToResultJson(0, "360009");
                    }
                    billCode = item.BillCode;
                    // The refund code is always stored as DeletePaymentCode. For reservation
                    // sources it is also stored as CancelPaymentCode, and the reservation bill
                    // code is used.
                    advanceCharge.DeletePaymentCode = item.RefundCode;
                    if (sourceType == 1)
                    {
                        billCode = item.ReservationBillCode;
                        advanceCharge.CancelPaymentCode = item.RefundCode;
                    }
                    // These status checks come after the codes are assigned, but returning here
                    // skips the commit, so nothing is saved.
                    if (advanceCharge.Status == 3)
                    {
                        return new ToResultJson(0, "360008");
                    }
                    if (advanceCharge.Status == 2)
                    {
                        return new ToResultJson(0, "360006");
                    }
                    MemCard memCard = new MemCard();

                    if (string.IsNullOrWhiteSpace(item.MemID) == true)
                    {
                        // A blank member id is replaced by the company's card whose CardID is
                        // "0000", the walk-in card tested below.
                        memCard = _MemCardRepository.GetAll(true).Where(s => s.CardID == "0000" && s.CompID == _WorkContext.CompID).FirstOrDefault();
                        item.MemID = memCard.Id;
                    }
                    // Only ChangeType 0 is checked against the unrefunded amount. Example: paid
                    // 100, refunded 30, request 80 gives 80 > 70, which is rejected.
                    if (item.RefundAmount > advanceCharge.PaymentAmount - advanceCharge.RefundAmount && item.ChangeType == 0)
                    {
                        return new ToResultJson(0, "360007");
                    }
                    MemberAccount account = new MemberAccount();
                    //余额支付，汽油账户支付，柴油账户支付，天然气账户支付，赠送账户支付
                    if (((item.RefundCode == "002" || item.RefundCode == "006" || item.RefundCode == "007" || item.RefundCode == "008" || item.RefundCode == "011") && item.ChangeType == 0) || item.ChangeType == 1)
                    {
                        if (string.IsNullOrWhiteSpace(item.MemID) == true)
                        {
                            return new ToResultJson(0, "360002");
                        }
                        memCard = _MemCardRepository.GetAll(true).Where(s => s.Id == item.MemID && s.CompID == _WorkContext.CompID).FirstOrDefault();
                        // A blank member id was already replaced with the "0000" card, so walk-in
                        // refunds that need an account are rejected here.
                        if (memCard.CardID == "0000") //如果是散客
                        {
                            return new ToResultJson(0, "360002");
                        }
                        // The account found here is changed below, either in RemainingCount or in
                        // the money update.
                        account = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == item.MemID);
                        if (account == null)
                        {
                            return new ToResultJson(0, "360004");
                        }
                    }
                    //赠送计次
                    if (item.ChangeType == 1)
                    {
                        List<SecondaryCardDetailDto> changeDetaisLists = new List<SecondaryCardDetailDto>();
                        // Blank SecondaryCardDetail gives null, and no counts are given back for
                        // this item.
                        changeDetaisLists = string.IsNullOrWhiteSpace(advanceCharge.SecondaryCardDetail) ? null : JsonConvert.DeserializeObject<List<SecondaryCardDetailDto>>(advanceCharge.SecondaryCardDetail);
                        if (changeDetaisLists != null && changeDetaisLists.Count > 0)
                        {
                            //转换json
                            foreach (var secondaryCardDetailItem in changeDetaisLists)
                            {
                                // Each detail must point to a count card of this company that is
                                // not deleted. A missing card is skipped without a change log.
                                var countCard = _MemberCountCardRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0)
                                     .Where(p => p.Id == secondaryCardDetailItem.CountID).FirstOrDefault();
                                //如果会员计次卡不存在了，就不用添加会员计次明细表了
                                if (countCard != null)
                                {
                                    //会员计次变更日志表
                                    MemberCountChangeLog memberCountChangeLog = new MemberCountChangeLog()
                                    {
                                        Id = Luck.Garvetra.Core.IdWorker.Current.nextId(),
                                        BillCode = billCode,
                                        CountID = secondaryCardDetailItem.CountID,
                                        GoodsID = countCard.GoodsID,
                                        MemID = item.MemID,
                                        ShopID = item.ShopID,
                                        ChangeType = (int)MemberCountChangeTypeEnum.Cancel,
                                        StartCount = countCard.Number,
                                        ChangeCount = secondaryCardDetailItem.CountDeductionNum,
                                        ChangeInfo = "预付款抵扣退还计次".T("zh_CN")
                                    };
                                    // Only cards with IsLimit 1 get their count back. Example:
                                    // Number 3 and a deduction of 2 log StartCount 3, EndCount 5,
                                    // and the account's RemainingCount rises by 2.
                                    if (countCard.IsLimit == 1)
                                    {
                                        countCard.Number += secondaryCardDetailItem.CountDeductionNum;
                                        memberCountChangeLog.EndCount = countCard.Number;
                                        _MemberCountCardRepository.Update(countCard);
                                        account.RemainingCount += secondaryCardDetailItem.CountDeductionNum;
                                    }
                                    else
                                    {
                                        // For other cards the log records zero start and end
                                        // counts, and the card is not updated.
                                        memberCountChangeLog.StartCount = 0;
                                        memberCountChangeLog.EndCount = 0;
                                    }

                                    // The log is stamped with the current user. The account update
                                    // and the log create are queued in the unit of work and saved
                                    // only by the final commit.
                                    memberCountChangeLog.Create(_WorkContext.User);
                                    _MemberAccountRepository.Update(account);
                                    _MemberCountChangeLogRepository.Create(memberCountChangeLog);
                                }
                            }
                            // The details are written back as JSON; the loop does not change the
                            // list, so the stored content stays the same.
                            if (changeDetaisLists.Count > 0)
                            {
                                advanceCharge.SecondaryCardDetail = JsonConvert.SerializeObject(changeDetaisLists);
                            }
                        }
                    }
                    //余额支付
                    else if (item.RefundCode == "002" || item.RefundCode == "006" || item.RefundCode == "007" || item.RefundCode == "008" || item.RefundCode == "011")
                    {
                        // Code "002" keeps moneyType 0, and each other code maps to its own
                        // account type.
                        int moneyType = 0;
                        //汽油账户支付
                        if (item.RefundCode == "006")
                        {
                            moneyType = (int)AccountTypeEnums.GasAccount;
                        }
                        //柴油账户支付
                        if (item.RefundCode == "007")
                        {
                            moneyType = (int)AccountTypeEnums.DieselAccount;
                        }
                        //天然气账户支付
                        if (item.RefundCode == "008")
                        {
                            moneyType = (int)AccountTypeEnums.NaturalGasAccount;
                        }
                        //赠送账户支付
                        if (item.RefundCode == "011")
                        {
                            moneyType = (int)AccountTypeEnums.GivenAccount;
                        }
                        // A failure returns straight
                        // away without a commit, so changes made to earlier items in the batch are
                        // not saved.
                        result = UpdateMemberMoney(IdWorker.Current.nextId(), billCode, item.MemID, item.ShopID, account, Luck.Garvetra.Data.Enums.MoneyChangeTypeEnum.ReturnAdvanceCharge, item.RefundAmount, "预付款退还余额变动".T("zh_CN"), 0, false, moneyType, false);
                        // UpdateMemberMoney credits the refund amount to the account under
                        // ReturnAdvanceCharge, and its result replaces the running result.
                        if (result.status == 0)
                        {
                            return result;
                        }
                    }
                    // Every item that passes gets the caller's status. Refund codes outside the
                    // account list only have their codes and status recorded, with no account
                    // movement.
                    advanceCharge.Status = status;
                    _AdvanceChargeLogRepository.Update(advanceCharge);
                }
                // One commit saves every queued change for the whole batch; a failed commit
                // returns the error result.
                result.status = _UnitOfWork.Commit() == true ? 1 : 0;
                if (result.status == 1)
                    return new ToResultJson(1, "000000");
                else
                    return new ToResultJson(0, "009902");
            }
            // Reached only when inputList holds no items.
            return result;
        }
        #endregion
    }
}
