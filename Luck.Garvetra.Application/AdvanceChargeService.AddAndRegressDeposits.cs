/*
 * Records advance payments against an order or a reservation, refunds them, and lists the ones
 * still open for a bill. AddAdvanceChargeLog takes member, bill and payment details from the order
 * DTO (sourceType 0) or the reservation DTO (sourceType 1). It checks the member and password,
 * posts a money change through UpdateMemberMoney for the listed payment codes, and can deduct
 * count-card uses. It then writes an AdvanceChargeLog and commits once through _UnitOfWork.
 * RegressionDeposit reverses logs using the SecondaryCardDetail JSON that the add step stored,
 * adds to RefundAmount and lowers the bill's AdvanceChargeAmount before one commit. Text placed
 * into raw SQL goes through EscapeSqlValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain;
using Luck.Common.Utility;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Common.Extensions;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    public partial class AdvanceChargeService : ServiceBase
    {
        /// <summary>
        /// 根据参数增加预付款记录
        /// </summary>
        /// <param name="orderInputDto"></param>
        /// <param name="sourceType"></param>
        /// <param name="reservationOrderInput"></param>
        /// <returns></returns>
        public ToResultJson AddAdvanceChargeLog(AddAdvanceChargeDto orderInputDto, int sourceType, ReservationOrderAdvanceChargeDto reservationOrderInput, string memberPwd, string goodsId = "", List<AdvanceChargeLog> oldAdvanceChargeLogList = null, OrderLog orderInfo = null)
        {
            // May later be replaced by the result of UpdateMemberMoney; on success its data
            // carries the IDs of the count cards that were deducted.
            ToResultJson toResultJson = new ToResultJson();
            AdvanceChargeLog advanceChargeLog = new AdvanceChargeLog();
            string memberId = string.Empty;
            string billCode = string.Empty;
            string paymentCode = string.Empty;
            decimal paymentAmount = 0;
            string payContent = string.Empty;
            // Only the reservation branch sets this, so order payments always keep ChangeType 0
            // and never reach the count-card deduction below.
            int ChangeType = 0;
            // Each source branch overwrites this; if sourceType is neither 0 nor 1, every value
            // here keeps its default.
            string shopId = _WorkContext.ShopID;
            string orginalMemID = string.Empty;
            // The order branch needs an existing order with an Id; otherwise it returns 360001
            // before anything is staged.
            if (sourceType == 0)
            {
                if (orderInfo == null || string.IsNullOrWhiteSpace(orderInfo.Id))
                {
                    return new ToResultJson(0, "360001");
                }
                billCode = orderInfo.BillCode;
                // The payer comes from the DTO but orginalMemID comes from the order, so the two
                // can differ; the check below relies on that.
                memberId = orderInputDto.MemberID;
                paymentCode = orderInputDto.PaymentCode;
                paymentAmount = orderInputDto.PaymentAmount;
                payContent = orderInputDto.PayContent;
                shopId = orderInputDto.ShopID;
                orginalMemID = orderInfo.MemID;
            }
            // Here memberId and orginalMemID are the same value, so the member-change check below
            // only ever applies to orders.
            if (sourceType == 1)
            {
                paymentCode = reservationOrderInput.PaymentCode;
                paymentAmount = reservationOrderInput.PaymentAmount;
                ChangeType = reservationOrderInput.ChangeType;
                payContent = reservationOrderInput.PayContent;
                shopId = reservationOrderInput.ShopID;
                memberId = reservationOrderInput.MemID;
                billCode = reservationOrderInput.BillCode;
                orginalMemID = reservationOrderInput.MemID;
            }
            // With && binding tighter than ||, this rejects with 360021 when any earlier log used
            // a listed payment code with ChangeType 0, or was a ChangeType 1 deduction.
            if (memberId != orginalMemID && sourceType == 0)
            {
                if (oldAdvanceChargeLogList.Any(s => s.ChangeType == 0 && (s.PaymentCode == "002" || s.PaymentCode == "006" || s.PaymentCode == "007" || s.PaymentCode == "008" || s.PaymentCode == "011") || s.ChangeType == 1))
                {
                    return new ToResultJson(0, "360021");
                }
            }
            MemberAccount memberAccount = new MemberAccount();
            // Member validation runs for the listed payment codes with ChangeType 0, and for every
            // ChangeType 1 deduction whatever its payment code.
            if (((paymentCode == "002" || paymentCode == "006" || paymentCode == "007" || paymentCode == "008" || paymentCode == "011") && ChangeType == 0) || ChangeType == 1)
            {
                if (string.IsNullOrWhiteSpace(memberId))
                {
                    // A missing member returns 360019 for a count deduction and 360002 for a
                    // balance payment.
                    if (ChangeType == 1)
                    {
                        return new ToResultJson(0, "360019");
                    }

                    return new ToResultJson(0, "360002");
                }
                // A card whose CardID is "0000" is rejected with the same code as a missing
                // member.
                var memberCard = _MemCardRepository.GetAll(true).Where(s => s.Id == memberId&& s.CompID == _WorkContext.CompID).FirstOrDefault();
                if (memberCard.CardID == "0000")
                {
                    return new ToResultJson(0, "360002");
                }

                var sysMemberConfig = _SysMemberConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
                // The password is checked only when the company config exists and
                // IsEnableSecurityPwd is 1. The ?. makes a missing config skip the check. The
                // check compares the MD5 of memberPwd with the stored PassWord.
                if(sysMemberConfig?.IsEnableSecurityPwd == 1 && SecureHelper.MD5(memberPwd) != memberCard.PassWord)
                {
                    return new ToResultJson(0, "360020");
                }
                // This account is later reused for the money change and the RemainingCount
                // updates. The empty MemberAccount from above remains only when no member checks
                // ran.
                memberAccount = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == memberId);
                if (memberAccount == null)
                {
                    return new ToResultJson(0, "360004");
                }
            }
            // Maps the listed payment codes to selectAccountType: "002"→0, "006"→1, "007"→2,
            // "008"→3, "011"→4. This runs whatever ChangeType is, so a ChangeType 1 entry with
            // "006" both posts money and deducts counts.
            if (paymentCode == "002" || paymentCode == "006" || paymentCode == "007" || paymentCode == "008" || paymentCode == "011")
            {
                int selectAccountType = 0;
                if (paymentCode == "006")
                {
                    selectAccountType = 1;
                }
                if (paymentCode == "007")
                {
                    selectAccountType = 2;
                }
                if (paymentCode == "008")
                {
                    selectAccountType = 3;
                }
                if (paymentCode == "011")
                {
                    selectAccountType = 4;
                }
                // The ID is generated first so the advance-charge log and the money change share
                // it.
                advanceChargeLog.MemberMoneyID = Core.IdWorker.Current.nextId();
                toResultJson = UpdateMemberMoney(advanceChargeLog.MemberMoneyID, billCode, memberId, shopId, memberAccount, Data.Enums.MoneyChangeTypeEnum.预付款支付余额变动, paymentAmount, Core.I18n.T("预付款支付余额变动"), 0, false, selectAccountType);
                // A failed money change returns before _UnitOfWork.Commit is reached.
                if (toResultJson.status == 0)
                {
                    return toResultJson;
                }
            }

            //扣减计次
            if (ChangeType == 1)
            {
                // The number of uses still to deduct; it counts down as each card is consumed.
                var customerNum = reservationOrderInput.CustomerNum;
                List<DepositMemberCountCardDto> depositMemberList = new List<DepositMemberCountCardDto>();
                // With CustomerNum 0 or less the list stays empty, so no counts are deducted and
                // no SecondaryCardDetail is written.
                if(reservationOrderInput.CustomerNum > 0)
                {
                    // Selects this member's non-deleted cards for goodsId in this shop that still
                    // have uses left. PassType is 0 when PassDate > 0, so cards with a date come
                    // first, earliest PassDate first, and undated cards come last.
                    string sql = string.Format(@"select * from (
                                               select Number,GoodsID,Id,IF(PassDate>0,0,1) as PassType,PassDate,IsLimit  
                                               from tbl_member_count_card where MemID='{0}' and Number>0
                                               and IsDelete=0 and CompID={1} and ShopID='{2}' AND GoodsID='{3}'
                                               ) as tl order by tl.PassType,tl.PassDate", EscapeSqlValue(memberId), _WorkContext.CompID, EscapeSqlValue(shopId), EscapeSqlValue(goodsId));

                    // Runs on the read connection; CompID is inserted as an unquoted number.
                    depositMemberList = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<DepositMemberCountCardDto>(sql);
                }
                if (depositMemberList.Count > 0)
                {
                    List<SecondaryCardDetailDto> secondaryCardDetail = new List<SecondaryCardDetailDto>();
                    foreach (var item in depositMemberList)
                    {
                        // Loads the card entity so its Number can be changed and saved.
                        MemberCountCard memberCountCardInfo = _MemberCountCardRepository.Single(s => s.Id == item.Id, true);
                        if (customerNum <= 0)
                        {
                            break;
                        }
                        MemberCountChangeLog memberCountChangeLogInfo = new MemberCountChangeLog();
                        // A limited card gives up at most its Number. With Number 3 and
                        // customerNum 5, it logs 3, the card drops to 0 and 2 carries to the next
                        // card. With Number 5 and customerNum 2, it logs 2, the card drops to 3
                        // and the loop ends.
                        if (item.IsLimit == 1)
                        {
                            if (item.Number >= customerNum)
                            {
                                memberCountChangeLogInfo.ChangeCount = customerNum;
                                memberAccount.RemainingCount -= customerNum;
                                memberCountCardInfo.Number -= customerNum;
                                customerNum = 0;
                            }
                            else
                            {
                                memberCountChangeLogInfo.ChangeCount = item.Number;
                                memberAccount.RemainingCount -= item.Number;
                                customerNum -= (int)item.Number;
                                memberCountCardInfo.Number = 0;
                            }
                            memberCountChangeLogInfo.EndCount = memberCountCardInfo.Number;
                            _MemberCountCardRepository.Update(memberCountCardInfo);
                        }
                        else
                        {
                            // A card that is not limited absorbs all remaining uses without
                            // changing its Number or the account's RemainingCount.
                            memberCountChangeLogInfo.StartCount = 0;
                            memberCountChangeLogInfo.EndCount = 0;
                            memberCountChangeLogInfo.ChangeCount = customerNum;
                            customerNum = 0;
                        }                        
                        memberCountChangeLogInfo.Id = IdWorker.Current.nextId();
                        memberCountChangeLogInfo.BillCode = billCode;
                        memberCountChangeLogInfo.CountID = item.Id;
                        memberCountChangeLogInfo.GoodsID = item.GoodsID;
                        memberCountChangeLogInfo.MemID = memberId;
                        memberCountChangeLogInfo.ShopID = shopId;
                        memberCountChangeLogInfo.ChangeType = (int)MemberCountChangeTypeEnum.预付款抵扣;
                        memberCountChangeLogInfo.StartCount = item.Number;
                        memberCountChangeLogInfo.ChangeInfo = Core.I18n.T("预付款抵扣计次");
                        memberCountChangeLogInfo.Create(_WorkContext.User);
                        // The account is saved on every pass with its running RemainingCount.
                        _MemberAccountRepository.Update(memberAccount);
                        _MemberCountChangeLogRepository.Create(memberCountChangeLogInfo);
                        // Each entry keeps the change log ID, the card ID and the count, so
                        // RegressionDeposit can give the same number back to the same card.
                        secondaryCardDetail.Add(new SecondaryCardDetailDto()
                        {
                            MemberCountID = memberCountChangeLogInfo.Id,
                            CountID = item.Id,
                            CountDeductionNum = (int)memberCountChangeLogInfo.ChangeCount
                        });
                    }
                    if (secondaryCardDetail.Count > 0)
                    {
                        // The details are stored as JSON on the log, and data returns the card IDs
                        // comma-joined, for example "A,B".
                        advanceChargeLog.SecondaryCardDetail = JsonConvert.SerializeObject(secondaryCardDetail);
                        toResultJson.data = string.Join(",", secondaryCardDetail.Select(s=> s.CountID).ToList());
                    }                   
                }
            }
            advanceChargeLog.Id = Core.IdWorker.Current.nextId();
            // Only an order gets its AdvanceChargeAmount raised by paymentAmount here; a
            // reservation only gets its bill code on the log.
            if (sourceType == 0)
            {
                advanceChargeLog.BillCode = billCode;
                orderInfo.AdvanceChargeAmount += paymentAmount;
                _OrderLogRepository.Update(orderInfo);
            }
            else
            {
                advanceChargeLog.ReservationBillCode = billCode;
            }
            advanceChargeLog.MemID = memberId;
            advanceChargeLog.PaymentAmount = paymentAmount;
            advanceChargeLog.PaymentCode = paymentCode;
            advanceChargeLog.PaymentCreateTime = DateTime.Now.ToLongValue();
            advanceChargeLog.CreateTime = DateTime.Now.ToLongValue();
            advanceChargeLog.ShopID = shopId;
            advanceChargeLog.CompID = _WorkContext.CompID;
            advanceChargeLog.CreateUid = _WorkContext.UID;
            // Status 0 marks a new open log; GetAdvanceChargeLogs lists every Status 0 log.
            advanceChargeLog.Status = 0;
            advanceChargeLog.PayContent = payContent;
            advanceChargeLog.ChangeType = ChangeType;
            _AdvanceChargeLogRepository.Create(advanceChargeLog);
            // One commit saves the repository updates and creates staged above. An early return
            // skips it.
            toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            // The audit entry is written with the commit outcome, whether it succeeded or not.
            CreateLog(null, advanceChargeLog, Core.ActionsType.Create, Core.I18n.T("预付款记录增加"), "", (byte)toResultJson.status);
            if (toResultJson.status == 1)
            {
                // The success code is set on the same object, so data still holds the deducted
                // card IDs.
                toResultJson.code = "000000";
                return toResultJson;
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 退还预付款
        /// </summary>
        /// <param name="inputList"></param>
        /// <param name="sourceType"></param>
        /// <param name="status"></param>
        /// <param name="newMemID"></param>
        /// <param name="IsSettlement"></param>
        /// <returns></returns>
        public ToResultJson RegressionDeposit(List<RegressionDepositDto> inputList, int sourceType, int status, string newMemID = "", bool IsSettlement = false)
        {
            // Returned unchanged only when inputList is empty.
            ToResultJson toResultJson = new ToResultJson(1, "000000");
            List<string> advanceChargeIds = inputList.Select(s => s.Id).ToList();
            if (advanceChargeIds.Count > 0)
            {
                // Loads every requested log in one company-scoped query; each item is then matched
                // in memory by Id.
                var advanceChargeLogList = _AdvanceChargeLogRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && advanceChargeIds.Contains(s.Id)).ToList();
                if (advanceChargeLogList.Count <= 0)
                {
                    return new ToResultJson(0, "360009");
                }
                // This bill code is used on the money change and count change records: BillCode
                // for orders, ReservationBillCode when sourceType is 1.
                string number = string.Empty;
                foreach (var item in inputList)
                {
                    AdvanceChargeLog advanceChargeLogInfo = advanceChargeLogList.Where(s => s.Id == item.Id).FirstOrDefault();
                    number = item.BillCode;
                    if(sourceType == 1)
                    {
                        number = item.ReservationBillCode;
                    }
                    if (advanceChargeLogInfo == null)
                    {
                        return new ToResultJson(0, "360009");
                    }
                    // Logs with Status 3 or 2 are refused with different codes, and the whole call
                    // stops at the first refused item.
                    if (advanceChargeLogInfo.Status == 3)
                    {
                        return new ToResultJson(0, "360008");
                    }
                    if (advanceChargeLogInfo.Status == 2)
                    {
                        return new ToResultJson(0, "360006");
                    }
                    // Only ChangeType 0 items are limited to the amount not yet refunded. For
                    // example, paid 100 and refunded 30 leaves 70, so a request for 80 gets
                    // 360007. ChangeType 1 items skip this limit.
                    if (item.RefundAmount > advanceChargeLogInfo.PaymentAmount - advanceChargeLogInfo.RefundAmount && item.ChangeType == 0)
                    {
                        return new ToResultJson(0, "360007");
                    }
                    MemberAccount memberAccount = new MemberAccount();
                    MemCard espousalMember = new MemCard();
                    // Outside settlement the account lookup uses each item's own member. In
                    // settlement, the caller's newMemID is kept for the lookup, while the money
                    // change below still passes item.MemID.
                    if (!IsSettlement)
                    {
                        newMemID = item.MemID;
                    }
                    // A blank MemID on the input item is overwritten with the Id of the card whose
                    // CardID is "0000", and the caller's DTO keeps that change. If this leads to
                    // the account lookup, that card is then refused with 360002.
                    if (string.IsNullOrWhiteSpace(item.MemID))
                    {
                        espousalMember = _MemCardRepository.GetAll(true).Where(s => s.CardID == "0000" && s.CompID == _WorkContext.CompID).FirstOrDefault();
                        item.MemID = espousalMember.Id;
                        if (string.IsNullOrWhiteSpace(newMemID))
                        {
                            newMemID = espousalMember.Id;
                        }
                    }
                    // Same condition as in AddAdvanceChargeLog: listed refund codes with
                    // ChangeType 0, or any count deduction.
                    if (((item.RefundCode == "002" || item.RefundCode == "006" || item.RefundCode == "007" || item.RefundCode == "008" || item.RefundCode == "011") && item.ChangeType == 0)
                       || item.ChangeType == 1)
                    {
                        if (string.IsNullOrWhiteSpace(newMemID))
                        {
                            return new ToResultJson(0, "360002");
                        }
                        var memberCard = _MemCardRepository.GetAll(true).Where(s => s.Id == newMemID && s.CompID == _WorkContext.CompID).FirstOrDefault();
                        if (memberCard.CardID == "0000")
                        {
                            return new ToResultJson(0, "360002");
                        }
                        memberAccount = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == newMemID);
                        if (memberAccount == null)
                        {
                            return new ToResultJson(0, "360004");
                        }
                    }
                    //退还计次
                    if (item.ChangeType == 1)
                    {
                        List<SecondaryCardDetailDto> secondaryCardDetail = new List<SecondaryCardDetailDto>();
                        // A blank SecondaryCardDetail gives null, so nothing is restored for that
                        // log.
                        secondaryCardDetail = string.IsNullOrWhiteSpace(advanceChargeLogInfo.SecondaryCardDetail) ? null : JsonConvert.DeserializeObject<List<SecondaryCardDetailDto>>(advanceChargeLogInfo.SecondaryCardDetail);
                        if (secondaryCardDetail != null && secondaryCardDetail.Count > 0)
                        {
                            foreach (var secondaryCardDetailItem in secondaryCardDetail)
                            {
                                // Cards that are deleted or not found are skipped without error.
                                MemberCountCard memberCountCardInfo = _MemberCountCardRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == secondaryCardDetailItem.CountID).FirstOrDefault();
                                if (memberCountCardInfo != null)
                                {
                                    MemberCountChangeLog memberCountChangeLogInfo = new MemberCountChangeLog();
                                    memberCountChangeLogInfo.Id = IdWorker.Current.nextId();
                                    memberCountChangeLogInfo.BillCode = number;
                                    memberCountChangeLogInfo.CountID = secondaryCardDetailItem.CountID;
                                    memberCountChangeLogInfo.GoodsID = memberCountCardInfo.GoodsID;
                                    memberCountChangeLogInfo.MemID = item.MemID;
                                    memberCountChangeLogInfo.ShopID = item.ShopID;
                                    memberCountChangeLogInfo.ChangeType = (int)MemberCountChangeTypeEnum.预付款抵扣退还;
                                    memberCountChangeLogInfo.StartCount = memberCountCardInfo.Number;
                                    memberCountChangeLogInfo.ChangeCount = secondaryCardDetailItem.CountDeductionNum;
                                    memberCountChangeLogInfo.ChangeInfo = Core.I18n.T("预付款抵扣退还计次");
                                    // A limited card gets its deducted uses back, and the
                                    // account's RemainingCount rises by the same amount. A card
                                    // that is not limited is only logged, with counts 0.
                                    if (memberCountCardInfo.IsLimit == 1)
                                    {
                                        memberCountCardInfo.Number += secondaryCardDetailItem.CountDeductionNum;
                                        memberCountChangeLogInfo.EndCount = memberCountCardInfo.Number;
                                        _MemberCountCardRepository.Update(memberCountCardInfo);
                                        memberAccount.RemainingCount += secondaryCardDetailItem.CountDeductionNum;
                                    }
                                    else
                                    {
                                        memberCountChangeLogInfo.StartCount = 0;
                                        memberCountChangeLogInfo.EndCount = 0;
                                    }
                                    memberCountChangeLogInfo.Create(_WorkContext.User);
                                    // The account is saved after each restored card.
                                    _MemberAccountRepository.Update(memberAccount);
                                    _MemberCountChangeLogRepository.Create(memberCountChangeLogInfo);
                                }
                            }
                            if (secondaryCardDetail.Count > 0)
                            {
                                advanceChargeLogInfo.SecondaryCardDetail = JsonConvert.SerializeObject(secondaryCardDetail);
                            }                             
                        }
                    }
                    
                    // Same code-to-account-type mapping as in AddAdvanceChargeLog, applied to
                    // RefundCode.
                    if (item.RefundCode == "002" || item.RefundCode == "006" || item.RefundCode == "007" || item.RefundCode == "008" || item.RefundCode == "011")
                    {
                        int selectAccountType = 0;
                        if (item.RefundCode == "006")
                        {
                            selectAccountType = 1;
                        }
                        if (item.RefundCode == "007")
                        {
                            selectAccountType = 2;
                        }
                        if (item.RefundCode == "008")
                        {
                            selectAccountType = 3;
                        }
                        if (item.RefundCode == "011")
                        {
                            selectAccountType = 4;
                        }
                        // A failure returns at once, so changes already staged for earlier items
                        // are never committed by this call.
                        toResultJson = UpdateMemberMoney(Core.IdWorker.Current.nextId(), number, item.MemID, item.ShopID, memberAccount, Data.Enums.MoneyChangeTypeEnum.预付款退还余额变动, item.RefundAmount, Core.I18n.T("预付款退还余额变动"), 0, false, selectAccountType);
                        if (toResultJson.status == 0)
                        {
                            return toResultJson;
                        }
                    }
                    // RefundAmount adds up so partial refunds build up. Every item gets the
                    // caller's status, which feeds the refund limit and the listing filters.
                    advanceChargeLogInfo.RefundAmount = advanceChargeLogInfo.RefundAmount + item.RefundAmount;
                    advanceChargeLogInfo.RefundCode = item.RefundCode;
                    advanceChargeLogInfo.RefundCreateTime = DateTime.Now.ToLongValue();
                    advanceChargeLogInfo.Status = status;
                    _AdvanceChargeLogRepository.Update(advanceChargeLogInfo);
                    // Reverses the amount that AddAdvanceChargeLog added to the order.
                    if (!string.IsNullOrWhiteSpace(advanceChargeLogInfo.BillCode))
                    {
                        var orderLog = _OrderLogRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.BillCode == advanceChargeLogInfo.BillCode).FirstOrDefault();
                        if(orderLog != null)
                        {
                            orderLog.AdvanceChargeAmount -= item.RefundAmount;
                            _OrderLogRepository.Update(orderLog);
                        }
                    }
                    // Lowers the reservation's amount. For count deductions it also clears
                    // CountID.
                    if (!string.IsNullOrWhiteSpace(advanceChargeLogInfo.ReservationBillCode))
                    {
                        var reservationOrder = _ReservationOrderRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.BillCode == advanceChargeLogInfo.ReservationBillCode).FirstOrDefault();
                        if(reservationOrder != null)
                        {
                            reservationOrder.AdvanceChargeAmount -= item.RefundAmount;
                            if (item.ChangeType == 1)
                            {
                                reservationOrder.CountID = "";
                            }
                            _ReservationOrderRepository.Update(reservationOrder);
                        }                        
                    }
                }
                // One commit covers every item in the list.
                toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
                if (toResultJson.status == 1)
                {
                    return new ToResultJson(1, "000000");
                }
                else
                {
                    return new ToResultJson(0, "009902");
                }
            }
            return toResultJson;
        }

        /// <summary>
        /// 获取预付款集合
        /// </summary>
        /// <param name="status"></param>
        /// <param name="billCode"></param>
        /// <param name="IsSettlement"></param>
        /// <param name="sourceType"></param>
        public List<DepositLogListDto> GetAdvanceChargeLogs(int status, string billCode, int IsSettlement = 0, int sourceType = 0)
        {
            // Returns logs with Status 0, or Status 1 with money still unrefunded. For example, a
            // Status 1 log with 100 paid and 40 refunded is listed, while one with 100 refunded is
            // not.
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" select Id, BillCode,ReservationBillCode,MemID,PayContent,PaymentCode,PaymentAmount,PaymentCreateTime,PayContent ");
            strSql.Append(" from tbl_advancechargelog  ");
            strSql.AppendFormat(" where CompID={0} and (Status=0 Or (Status=1 and (PaymentAmount-RefundAmount>0)))", _WorkContext.CompID);
            // Settlement leaves out count-deduction logs and keeps only ChangeType 0.
            if (IsSettlement == 1)
            {
                strSql.AppendFormat(" and ChangeType=0 ");
            }
            // sourceType 0 matches on BillCode; any other value matches on ReservationBillCode.
            if (sourceType == 0)
            {
                strSql.AppendFormat(" and BillCode='{0}' ", EscapeSqlValue(billCode));                               
            }
            else
            {
                strSql.AppendFormat(" and ReservationBillCode='{0}' ", EscapeSqlValue(billCode));
            }
            return new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<DepositLogListDto>(strSql.ToString());
        }

        /// <summary>
        /// Passes null through unchanged; other values go through MySqlHelper.EscapeString before
        /// being placed inside single quotes. A null argument to string.Format formats as empty, so
        /// the SQL then compares with ''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }
    }
}
