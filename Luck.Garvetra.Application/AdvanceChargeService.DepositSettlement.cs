/*
 * Settles advance-charge (deposit) records against an order. It picks the eligible records for an
 * order or reservation bill and turns each money-type record into an order payment, replaying any
 * stored-value balance change. It writes count-card change logs for count-type records, marks
 * every processed record as status 3 and commits the unit of work once at the end.
 * HandleDepositSettlement runs RegressionDeposit first and only settles if that succeeds.
 * UpdateMemberMoney mutates the MemberAccount object handed to it, so repeated calls with the same
 * instance see each other's balance changes, and it writes one MoneyLog per non-zero change.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Data.Enums;
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain;

namespace Luck.Garvetra.Application
{
    public partial class AdvanceChargeService : ServiceBase
    {
        /// <summary>
        /// 获取订单结算或预约单结算记录
        /// </summary>
        /// <param name="billCode">订单号或预约单号</param>
        /// <param name="sourceType">0-订单结算，1-预约单结算</param>
        /// <param name="isSettlement">是否只获取结算状态和部分退款状态数据，默认false</param>
        /// <returns></returns>
        public List<AdvanceChargeLog> GetSettlementList(string billCode, int sourceType, bool isSettlement = false)
        {
            List<AdvanceChargeLog> list;
            // Loads this company's records whose status is 0, status 1 with money still
            // unrefunded, or status 3 with a positive settlement amount. For example, a status 1
            // record with payment 100 and refund 100 is dropped, while one with refund 30 is kept.
            // ToList runs before the bill filters, so matching on the bill code happens in memory.
            list = _AdvanceChargeLogRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID && (s.Status == 0 || (s.Status == 1 && s.PaymentAmount - s.RefundAmount > 0) || (s.Status == 3 && s.SettlementAmount > 0))).ToList();
            // Only 0 matches the order bill code; any other sourceType matches on the reservation
            // bill code.
            if (sourceType == 0)
            {
                list = list.Where(s => s.BillCode == billCode).ToList();
            }
            else
            {
                list = list.Where(s => s.ReservationBillCode == billCode).ToList();
            }
            // By default, settled (status 3) rows are removed, leaving only unsettled and partly
            // refunded records.
            if (!isSettlement)
            {
                list = list.Where(s => s.Status == 0 || (s.Status == 1 && s.PaymentAmount - s.RefundAmount > 0)).ToList();
            }
            return list;
        }

        /// <summary>
        /// 处理预付款结算
        /// </summary>
        /// <param name="memberId">会员Id</param>
        /// <param name="billCode">订单号或预约单号</param>
        /// <param name="sourceType">0-订单结算，1-预约单结算</param>
        /// <param name="orderInfo">结算时产生的订单记录</param>
        /// <param name="currentTime">当前服务器时间（毫秒）</param>
        /// <param name="regressionDepositList">退款列表</param>
        /// <returns></returns>
        public ToResultJson HandleDepositSettlement(string memberId, string billCode, int sourceType, OrderLog orderInfo, long currentTime, List<RegressionDepositDto> regressionDepositList)
        {
            ToResultJson toResultJson = new ToResultJson();
            // The refund pass receives orderInfo.MemID rather than the memberId argument. A status
            // of 0 stops the flow before any settlement happens.
            toResultJson = RegressionDeposit(regressionDepositList, sourceType, 1, orderInfo.MemID, true);
            if (toResultJson.status == 0)
            {
                return toResultJson;
            }
            // Passing the refund list non-null makes DepositSettlement load its records through
            // SettlementList instead of GetSettlementList.
            toResultJson = DepositSettlement(memberId, billCode, sourceType, orderInfo, currentTime, regressionDepositList);
            return toResultJson;
        }

        /// <summary>
        /// 预付款结算(创建新订单===正价结算)
        /// </summary>
        /// <param name="memberId">会员ID</param>
        /// <param name="billCode">预约单号或订单号</param>
        /// <param name="sourceType">预约单结算/订单结算，0-订单结算，1-预约单结算</param>
        /// <param name="orderInfo">新生成的订单</param>
        /// <param name="currentTime">当前服务器时间（毫秒）</param>
        /// <param name="regressionDepositList">添加退款处理的字段 若是退款 此参数不为空 再走此方法中</param>
        public ToResultJson DepositSettlement(string memberId, string billCode, int sourceType, OrderLog orderInfo, long currentTime, List<RegressionDepositDto> regressionDepositList = null)
        {
            // Starts as success; the final status is overwritten by the commit result.
            ToResultJson toResultJson = new ToResultJson(1, "000000");
            // Running total of the order payments created in the loop, returned as the result data
            // on success.
            decimal payAmount = 0;

            //当有预付金才进行下面的操作
            if (!string.IsNullOrWhiteSpace(billCode))
            {
                // Ownership is checked only for reservation settlement. A member mismatch is
                // rejected unless CheckIsDeleteMember(billCode) returns true.
                if (memberId != orderInfo.MemID && sourceType == 1 && !CheckIsDeleteMember(billCode))
                {
                    return new ToResultJson(0, "360021");//预约不属于此会员
                }

                List<AdvanceChargeLog> advanceChargeLogs = new List<AdvanceChargeLog>();
                bool isSettlement = false;
                // Only null selects the normal path; an empty but non-null list still takes the
                // refund path with isSettlement set.
                if (regressionDepositList == null) //为空 代表是正常消费结算
                {
                    advanceChargeLogs = GetSettlementList(billCode, sourceType, false);
                }
                else //不为空 代表是退款逻辑
                {
                    isSettlement = true;
                    advanceChargeLogs = SettlementList(billCode, sourceType, regressionDepositList);
                }


                // Stays an empty placeholder when the order has no member. Stored-value payment
                // codes then return 360002 before the placeholder is used.
                MemberAccount memberAccount = new MemberAccount();
                if (!string.IsNullOrWhiteSpace(orderInfo.MemID))
                {
                    MemCard memCard = _MemCardRepository.GetAll().Where(s => s.Id == orderInfo.MemID && s.CompID == _WorkContext.CompID).FirstOrDefault();
                    // A member without an account row aborts with 360004 before any record is
                    // processed.
                    memberAccount = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == orderInfo.MemID);
                    if (memberAccount == null)
                    {
                        return new ToResultJson(0, "360004");
                    }
                }
                foreach (AdvanceChargeLog varModel in advanceChargeLogs)
                {
                    // ChangeType 0 records carry money and ChangeType 1 records carry count-card
                    // deductions. Records of any other type are only relinked and marked settled
                    // below.
                    if (varModel.ChangeType == 0)
                    {
                        //金额类型修改预付金支付数据
                        decimal amount = varModel.PaymentAmount;
                        amount = varModel.PaymentAmount;
                        // In the normal path, a partly refunded record settles only its remainder;
                        // payment 100 with refund 30 gives 70. Status 0 records and every record
                        // in the refund path use the full PaymentAmount.
                        if (!isSettlement && varModel.Status == 1 && regressionDepositList == null)
                        {
                            amount = varModel.PaymentAmount - varModel.RefundAmount;
                        }
                        // A zero or negative amount creates no payment and leaves the record's
                        // settlement fields unset, yet the record is still marked status 3 below.
                        if (amount > 0)
                        {
                            OrderPayment orderPayment = new OrderPayment()
                            {
                                PaymentCode = varModel.PaymentCode,
                                PayAmount = amount,
                                PayContent = varModel.PayContent,
                                CreateTime = varModel.PaymentCreateTime,
                                Id = IdWorker.Current.nextId(),
                                OrderType = (int)OrderErrandTypeEnum.BalanceUse,
                                OrderStatus = 0,
                                OrderID = orderInfo.Id,
                                ShopID = orderInfo.ShopID,
                                MemID = orderInfo.MemID,
                            };
                            orderPayment.Create(_WorkContext.User);
                            // Create(user) runs first, so this reassignment afterwards makes the
                            // payment carry the deposit's original payment time rather than
                            // whatever Create sets.
                            orderPayment.CreateTime = varModel.PaymentCreateTime;//支付记录使用加载结算的创建时间
                            _OrderPaymentRepository.Create(orderPayment);
                            payAmount += orderPayment.PayAmount;

                            // Links the advance-charge record to the new order and payment it was
                            // settled into.
                            varModel.SettlementAmount = amount;
                            varModel.SettlementCode = varModel.PaymentCode;
                            varModel.SettlementCreateTime = DateTime.Now.ToLongValue();
                            varModel.SettlementOrderID = orderInfo.Id;
                            varModel.SettlementOrderPaymentID = orderPayment.Id;
                        }
                        // These are the stored-value payment codes. 002 maps to account type 0
                        // (Money), 006 to 1 (petrol), 007 to 2 (diesel), 008 to 3 (natural gas)
                        // and 011 to 4 (give money). This block runs even when amount is not
                        // positive; UpdateMemberMoney then writes nothing for a zero amount.
                        if (varModel.PaymentCode == "002" || varModel.PaymentCode == "006" || varModel.PaymentCode == "007" || varModel.PaymentCode == "008" || varModel.PaymentCode == "011")
                        {
                            //变更会员金额
                            if (string.IsNullOrWhiteSpace(orderInfo.MemID))
                            {
                                return new ToResultJson(0, "360002");
                            }
                            int accountType = 0;
                            if (varModel.PaymentCode == "006")
                            {
                                accountType = 1;
                            }
                            if (varModel.PaymentCode == "007")
                            {
                                accountType = 2;
                            }
                            if (varModel.PaymentCode == "008")
                            {
                                accountType = 3;
                            }
                            if (varModel.PaymentCode == "011")
                            {
                                accountType = 4;
                            }
                            // The balance is first credited back and then debited again, netting
                            // to zero but leaving two MoneyLogs. For example, Money 500 and amount
                            // 80 gives a first log of 500→580 and a second of 580→500. Both calls
                            // pass isOnline true, so no overdraft check applies, and isSettlement
                            // 1, so the account is not passed to Update there. A failure returns
                            // before the commit is reached.
                            toResultJson = UpdateMemberMoney(IdWorker.Current.nextId(), billCode, orderInfo.MemID, orderInfo.ShopID, memberAccount, MoneyChangeTypeEnum.OrderReturnDeposit, amount, I18n.T("预付款退还余额变动"), 1, true, accountType);
                            if (toResultJson.status == 0)
                            {
                                return toResultJson;
                            }
                            toResultJson = UpdateMemberMoney(IdWorker.Current.nextId(), billCode, orderInfo.MemID, orderInfo.ShopID, memberAccount, MoneyChangeTypeEnum.DepositSettlement, amount, I18n.T("预付款支付余额变动"), 1, true, accountType);
                            if (toResultJson.status == 0)
                            {
                                return toResultJson;
                            }
                        }
                    }
                    if (varModel.ChangeType == 1)
                    {
                        List<SecondaryCardDetailDto> secondaryCardDetails = new List<SecondaryCardDetailDto>();
                        // A blank detail string yields null and the count-card block is skipped.
                        // Otherwise the string is parsed as a JSON array of card deductions.
                        secondaryCardDetails = string.IsNullOrWhiteSpace(varModel.SecondaryCardDetail) ? null : JsonConvert.DeserializeObject<List<Luck.Garvetra.DTO.SecondaryCardDetailDto>>(varModel.SecondaryCardDetail);
                        if (secondaryCardDetails != null && secondaryCardDetails.Count > 0)
                        {
                            foreach (var secondaryCardDetailItem in secondaryCardDetails)
                            {
                                // Only non-deleted cards of this company count. A missing card is
                                // skipped silently and writes no logs.
                                MemberCountCard memberCountCard = _MemberCountCardRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == secondaryCardDetailItem.CountID).FirstOrDefault();
                                if (memberCountCard == null)
                                {
                                    continue;
                                }
                                //计次数量日志
                                MemberCountChangeLog newRecordInfo = new MemberCountChangeLog();
                                newRecordInfo.Id = IdWorker.Current.nextId();
                                newRecordInfo.BillCode = billCode;
                                newRecordInfo.CountID = secondaryCardDetailItem.CountID;
                                newRecordInfo.GoodsID = memberCountCard.GoodsID;
                                newRecordInfo.MemID = orderInfo.MemID;
                                newRecordInfo.ShopID = orderInfo.ShopID;
                                newRecordInfo.ChangeType = (int)MemberCountChangeTypeEnum.ReturnCount;
                                newRecordInfo.StartCount = memberCountCard.Number;
                                newRecordInfo.ChangeCount = secondaryCardDetailItem.CountDeductionNum;
                                newRecordInfo.ChangeInfo = I18n.T("预付款退还计次");
                                // For cards without a limit (IsLimit other than 1), both count
                                // fields are logged as zero.
                                if (memberCountCard.IsLimit == 1)
                                {
                                    newRecordInfo.EndCount = newRecordInfo.StartCount + newRecordInfo.ChangeCount;
                                }
                                else
                                {
                                    newRecordInfo.StartCount = 0;
                                    newRecordInfo.EndCount = 0;
                                }

                                newRecordInfo.Create(_WorkContext.User);
                                _MemberCountChangeLogRepository.Create(newRecordInfo);

                                //计次数量日志
                                MemberCountChangeLog newRecordInfo2 = new MemberCountChangeLog();
                                newRecordInfo2.Id = IdWorker.Current.nextId();
                                newRecordInfo2.BillCode = billCode;
                                newRecordInfo2.CountID = secondaryCardDetailItem.CountID;
                                newRecordInfo2.GoodsID = memberCountCard.GoodsID;
                                newRecordInfo2.MemID = orderInfo.MemID;
                                newRecordInfo2.ShopID = orderInfo.ShopID;
                                newRecordInfo2.ChangeType = (int)MemberCountChangeTypeEnum.ConsumeCount;
                                // The second log records the same count consumed again. Continuing
                                // the example, it logs 7→5, so the pair nets to zero like the
                                // money pair above.
                                newRecordInfo2.StartCount = memberCountCard.Number + secondaryCardDetailItem.CountDeductionNum;
                                newRecordInfo2.ChangeCount = secondaryCardDetailItem.CountDeductionNum;
                                newRecordInfo2.ChangeInfo = I18n.T("预付款退还计次");
                                if (memberCountCard.IsLimit == 1)
                                {
                                    newRecordInfo2.EndCount = memberCountCard.Number;
                                }
                                else
                                {
                                    newRecordInfo2.StartCount = 0;
                                    newRecordInfo2.EndCount = 0;
                                }
                                newRecordInfo2.Create(_WorkContext.User);
                                _MemberCountChangeLogRepository.Create(newRecordInfo2);
                            }
                        }
                    }

                    // For reservation settlement, the record's BillCode is overwritten with the
                    // new order's bill code so that it points at the order.
                    if (sourceType == 1)
                    {
                        varModel.BillCode = orderInfo.BillCode;
                    }


                    // Every loaded record ends as settled, whatever its amount or ChangeType.
                    varModel.Status = 3;
                    _AdvanceChargeLogRepository.Update(varModel);
                }
                // Runs once, after all records are processed and before the commit, with the
                // original bill code and the order's member.
                UpdateDepositList(billCode, orderInfo.MemID, 0);
            }
            // All repository work done above is committed here in a single call.
            toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (toResultJson.status == 1)
            {
                // Runs only after a successful commit.
                new ShopMerchantCodeService(this._WorkContext).LuckPayMentQuickPayEditNew(orderInfo.Id, orderInfo.BillCode, orderInfo.OrderType, orderInfo.Source);

                toResultJson.data = payAmount;
                toResultJson.code = "000000";
                return toResultJson;
            }
            else
            {
                // A failed commit discards the accumulated payAmount and returns error 009902.
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 修改会员金额记录变化
        /// </summary>
        /// <param name="memberAccount">会员账户</param>
        /// <param name="chageType">修改方式</param>
        /// <param name="changeMoney">变化金额</param>
        /// <param name="changeInfo">变化原因</param>
        /// <param name="isSettlement">是否归结算，0-不归结算，1-归结算</param>
        /// <param name="isOnline">账户金额，是否线上预存是为true，否则为false，为了区分加油余额，柴油余额，气体余额数值显示</param>
        protected ToResultJson UpdateMemberMoney(string moneyLogId, string billCode, string memId, string shopId, MemberAccount memberAccount, MoneyChangeTypeEnum chageType, decimal changeMoney, string changeInfo, int isSettlement, bool isOnline = false, int accountType = 0, bool ismoney = false)
        {
            // A zero change writes no log, changes no balance and still returns success.
            if (changeMoney != 0)
            {
                // Callers pass positive amounts. Only the DepositSettlement type is turned into a
                // debit here, while every other change type keeps the sign it was given.
                if (chageType == MoneyChangeTypeEnum.DepositSettlement)
                {
                    changeMoney = changeMoney * -1;
                }
                // A blank bill code also skips both the log and the balance change, and the method
                // still reports success.
                if (!string.IsNullOrWhiteSpace(billCode))
                {
                    MoneyLog moneyLog = new MoneyLog()
                    {
                        Id = moneyLogId,
                        BillCode = billCode,
                        MemID = memId,
                        ShopID = shopId,
                        ChangeInfo = changeInfo,
                        ChangeType = (int)chageType,
                        ChangeMoney = changeMoney,
                        AccountType = accountType,
                    };
                    // accountType selects which balance field moves. 1 is petrol, 2 diesel, 3
                    // natural gas and 4 give money; 0 and any unknown value fall to the main Money
                    // field.
                    switch (accountType)
                    {
                        case 1:
                            moneyLog.StartMoney = memberAccount.PetrolMoney;
                            // The offline path refuses an overdraft; with PetrolMoney 50 and a
                            // change of -80 it returns 360010 and nothing changes. The online path
                            // applies the change without a check, so the balance can go negative.
                            // Both online branches compute the same result.
                            if (!isOnline)
                            {
                                if (changeMoney < 0 && memberAccount.PetrolMoney + changeMoney < 0)
                                {
                                    return new ToResultJson(0, "360010");
                                }
                                memberAccount.PetrolMoney += changeMoney;
                                // StartMoney plus the signed change equals the new balance, so the
                                // log's end value matches the account.
                                moneyLog.EndMoney = moneyLog.StartMoney + moneyLog.ChangeMoney;

                            }
                            else
                            {
                                if (changeMoney > 0)
                                {
                                    memberAccount.PetrolMoney += changeMoney;
                                    moneyLog.EndMoney = memberAccount.PetrolMoney;
                                }
                                else
                                {
                                    memberAccount.PetrolMoney = memberAccount.PetrolMoney + changeMoney;
                                    moneyLog.EndMoney = memberAccount.PetrolMoney;
                                }
                            }
                            break;
                        case 2:
                            moneyLog.StartMoney = memberAccount.DieselOilMoney;
                            if (!isOnline)
                            {
                                // The same overdraft rule as petrol applies, returning 360011 for
                                // diesel.
                                if (changeMoney < 0 && memberAccount.DieselOilMoney + changeMoney < 0)
                                {
                                    return new ToResultJson(0, "360011");
                                }
                                memberAccount.DieselOilMoney += changeMoney;

                                moneyLog.EndMoney = moneyLog.StartMoney + moneyLog.ChangeMoney;
                            }
                            else
                            {

                                if (changeMoney > 0)
                                {
                                    memberAccount.DieselOilMoney += changeMoney;
                                    moneyLog.EndMoney = memberAccount.DieselOilMoney;
                                }
                                else
                                {
                                    memberAccount.DieselOilMoney = memberAccount.DieselOilMoney + changeMoney;
                                    moneyLog.EndMoney = memberAccount.DieselOilMoney;
                                }
                            }
                            break;
                        case 3:
                            moneyLog.StartMoney = memberAccount.NaturalGasMoney;
                            if (!isOnline)
                            {
                                // The same overdraft rule applies, returning 360012 for natural
                                // gas.
                                if (changeMoney < 0 && memberAccount.NaturalGasMoney + changeMoney < 0)
                                {
                                    return new ToResultJson(0, "360012");
                                }
                                memberAccount.NaturalGasMoney += changeMoney;

                                moneyLog.EndMoney = moneyLog.StartMoney + moneyLog.ChangeMoney;
                            }
                            else
                            {
                                if (changeMoney > 0)
                                {
                                    memberAccount.NaturalGasMoney += changeMoney;
                                    moneyLog.EndMoney = memberAccount.NaturalGasMoney;
                                }
                                else
                                {
                                    memberAccount.NaturalGasMoney = memberAccount.NaturalGasMoney + changeMoney;
                                    moneyLog.EndMoney = memberAccount.NaturalGasMoney;
                                }
                            }

                            break;
                        case 4:
                            moneyLog.StartMoney = memberAccount.GiveMoney;
                            if (!isOnline)
                            {
                                // The same overdraft rule applies, returning 360013 for give
                                // money.
                                if (changeMoney < 0 && memberAccount.GiveMoney + changeMoney < 0)
                                {
                                    return new ToResultJson(0, "360013");
                                }
                                memberAccount.GiveMoney += changeMoney;

                                moneyLog.EndMoney = moneyLog.StartMoney + moneyLog.ChangeMoney;
                            }
                            else
                            {
                                if (changeMoney > 0)
                                {
                                    memberAccount.GiveMoney += changeMoney;
                                    moneyLog.EndMoney = memberAccount.GiveMoney;
                                }
                                else
                                {
                                    memberAccount.GiveMoney = memberAccount.GiveMoney + changeMoney;
                                    moneyLog.EndMoney = memberAccount.GiveMoney;
                                }

                            }
                            break;
                        default:
                            // The main balance follows the same pattern; an offline overdraft
                            // returns 360003.
                            moneyLog.StartMoney = memberAccount.Money;
                            if (!isOnline)
                            {
                                if (changeMoney < 0 && memberAccount.Money + changeMoney < 0)
                                {
                                    //会员余额不足
                                    return new ToResultJson(0, "360003");
                                }
                                memberAccount.Money += changeMoney;

                                moneyLog.EndMoney = moneyLog.StartMoney + moneyLog.ChangeMoney;

                            }
                            else
                            {
                                if (changeMoney > 0)
                                {
                                    memberAccount.Money += changeMoney;
                                    moneyLog.EndMoney = memberAccount.Money;

                                }
                                else
                                {
                                    memberAccount.Money = memberAccount.Money + changeMoney;
                                    moneyLog.EndMoney = memberAccount.Money;

                                }
                            }
                            break;
                    }
                    // Create runs before the business-service calls below, which read
                    // moneyLog.CreateTime.
                    moneyLog.Create(_WorkContext.User);
                    List<WelrelixValueServiceLog> serviceLogList = new CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);
                    if (serviceLogList != null)
                    {
                        if (serviceLogList.Any(p => p.ServiceName == "商家结算"))
                        {

                            // Takes the first "商家结算" entry in list order that is either scoped to
                            // the current shop with IsPermanent 2 or 3, or has IsPermanent 0 or 1
                            // for any shop.
                            WelrelixValueServiceLog isPay = serviceLogList.FirstOrDefault(p => p.ServiceName == "商家结算" &&
                          ((p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3)) ||
                          p.IsPermanent == 0 || p.IsPermanent == 1));

                            if (isPay != null)
                            {
                                // IsPermanent 1 or 2 always counts as active. 0 and 3 count only
                                // when PassDate is set and its date, compared as short date
                                // values, is today or later.
                                if (isPay.IsPermanent == 1 || isPay.IsPermanent == 2 || (isPay.PassDate > 0 && isPay.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                                {

                                    BusinessService businessService = new BusinessService(_WorkContext);
                                    // Uses the sign after negation. A credit is recorded as a
                                    // balance change, while a debit is recorded as consumption
                                    // with its absolute amount; for example, -80 becomes a
                                    // consumption of 80.
                                    if (changeMoney > 0)
                                    {
                                        businessService.AddMemberBalanceChangesrecord(moneyLog.ChangeMoney, moneyLog.MemID, moneyLog.ShopID, moneyLog.ChangeType, moneyLog.AccountType, moneyLog.BillCode, moneyLog.CreateTime, ismoney);
                                    }
                                    else
                                    {
                                        businessService.AddConsumptionDetail(Math.Abs(moneyLog.ChangeMoney), moneyLog.MemID, moneyLog.BillCode, moneyLog.CreateTime, moneyLog.AccountType);
                                    }
                                }
                            }
                        }
                    }
                    // With isSettlement 1, as DepositSettlement always passes, the changed account
                    // object is not passed to the repository's Update here. The money log below is
                    // created in both cases.
                    if (isSettlement == 0)
                    {
                        _MemberAccountRepository.Update(memberAccount);
                    }
                    _MoneyLogRepository.Create(moneyLog);
                }
            }
            // Reached on every non-failing path, including the zero-change and blank bill code
            // cases that write nothing.
            return new ToResultJson(1, "000000");
        }
    }
}
