/*
 * Revokes one advance-charge record of the current company: it rejects records whose status is
 * already 1, 2 or 3, checks the member behind the record, gives back what the prepayment used,
 * marks the record revoked and lowers the advance-charge total on the linked order and
 * reservation. For ChangeType 1 the deducted counts go back to each member count card with a
 * change log, while for the listed payment codes the net amount is refunded to the member's
 * balance through UpdateMemberMoney. All repository changes wait for the single
 * _UnitOfWork.Commit, after which the remaining total is read back and returned.
 */
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Utility;
using Newtonsoft.Json.Linq;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Redis;
using Luck.Weixin.DTO;

namespace Luck.Garvetra.Application
{
    public partial class AdvanceChargeService : ServiceBase
    {
        #region 预付款相关
        /// <summary>
        /// 撤销预付款
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson RevokeAdvanceCharge(string Id)
        {
            ToResultJson result = new ToResultJson();
            // The lookup is scoped to _WorkContext.CompID, so an Id from another company is
            // treated the same as an unknown Id.
            AdvanceChargeLog advanceChargeLogInfo = _AdvanceChargeLogRepository.Single(s => s.CompID == _WorkContext.CompID && s.Id == Id, true);
            if (advanceChargeLogInfo == null)
            {
                return new ToResultJson(0, "360009"); 
            }
            else if (advanceChargeLogInfo.Status == 3)
            {
                return new ToResultJson(0, "360008");
            }
            else if (advanceChargeLogInfo.Status == 2)
            {
                return new ToResultJson(0, "360006");
            }
            else if (advanceChargeLogInfo.Status == 1)
            {
                return new ToResultJson(0, "360007");
            }
            // Placeholder so later code always has an instance; it is replaced by the stored
            // account only when the member checks below run.
            MemberAccount memberAccountModel = new MemberAccount();
            // Because && binds tighter than ||, this reads as (listed payment code and ChangeType
            // 0) or ChangeType 1, so ChangeType 1 is checked whatever its payment code.
            if ((advanceChargeLogInfo.PaymentCode == "002" || advanceChargeLogInfo.PaymentCode == "006" || advanceChargeLogInfo.PaymentCode == "007" || advanceChargeLogInfo.PaymentCode == "008" || advanceChargeLogInfo.PaymentCode == "011") && advanceChargeLogInfo.ChangeType == 0 || advanceChargeLogInfo.ChangeType == 1)
            {
                if (string.IsNullOrWhiteSpace(advanceChargeLogInfo.MemID))
                {
                    return new ToResultJson(0, "360002");
                }
                // A member whose card has CardID "0000" is refused with the same code as a record
                // with no MemID.
                if (_MemCardRepository.GetAll(true).Where(s => s.Id == advanceChargeLogInfo.MemID && s.CompID == _WorkContext.CompID).FirstOrDefault().CardID == "0000")
                {
                    return new ToResultJson(0, "360002");
                }
                memberAccountModel = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID
                                        && p.MemID == advanceChargeLogInfo.MemID);
                if (memberAccountModel == null)
                {
                    return new ToResultJson(0, "360004");
                }
            }
            // Net amount that is subtracted from the order and reservation totals; e.g.
            // PaymentAmount 100 with RefundAmount 30 gives 70.
            decimal advanceChargeAmount = 0;
            // billCodeGd holds the record's BillCode and billCodeYy its ReservationBillCode;
            // either or both may be blank.
            string billCodeGd = advanceChargeLogInfo.BillCode;
            string billCodeYy = advanceChargeLogInfo.ReservationBillCode;
            if (advanceChargeLogInfo.ChangeType == 1)
            {
                List<SecondaryCardDetailDto> secondaryCardDetail = new List<SecondaryCardDetailDto>();
                // A blank SecondaryCardDetail yields null, so nothing is returned to any card.
                secondaryCardDetail = string.IsNullOrWhiteSpace(advanceChargeLogInfo.SecondaryCardDetail) ? null : JsonConvert.DeserializeObject<List<SecondaryCardDetailDto>>(advanceChargeLogInfo.SecondaryCardDetail);
                if (secondaryCardDetail != null && secondaryCardDetail.Count > 0)
                {
                    foreach (var secondaryCardDetailItem in secondaryCardDetail)
                    {
                        // Cards that are missing or deleted are skipped without error and get no
                        // change log.
                        MemberCountCard memberCountCardModel = _MemberCountCardRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == (int)IsDelete.NoDelete && p.Id == secondaryCardDetailItem.CountID).FirstOrDefault();
                        if (memberCountCardModel != null)
                        {
                            // The log's BillCode uses IsNullOrEmpty to fall back to
                            // ReservationBillCode, unlike the IsNullOrWhiteSpace checks used
                            // elsewhere.
                            MemberCountChangeLog memberCountChangeLog = new MemberCountChangeLog
                            {
                                Id = IdWorker.Current.nextId(),
                                BillCode = string.IsNullOrEmpty(advanceChargeLogInfo.BillCode) ? advanceChargeLogInfo.ReservationBillCode : advanceChargeLogInfo.BillCode,
                                CountID = secondaryCardDetailItem.CountID,
                                GoodsID = memberCountCardModel.GoodsID,
                                MemID = advanceChargeLogInfo.MemID,
                                ShopID = advanceChargeLogInfo.ShopID,
                                ChangeType = (int)CountCardChangeLogType.PrepayCountRefundCard,
                                StartCount = memberCountCardModel.Number,
                                ChangeCount = secondaryCardDetailItem.CountDeductionNum,
                                ChangeInfo = I18n.T("预付款抵扣退还计次", "zh_CN")
                            };
                            // Only limited cards get counts back: e.g. Number 5 with
                            // CountDeductionNum 2 becomes 7, logged as StartCount 5 and EndCount
                            // 7, and the account's RemainingCount also rises by 2.
                            if (memberCountCardModel.IsLimit == (int)YesOrNoEnum.Yes)
                            {
                                memberCountCardModel.Number += secondaryCardDetailItem.CountDeductionNum;
                                memberCountChangeLog.EndCount = memberCountCardModel.Number;
                                _MemberCountCardRepository.Update(memberCountCardModel);
                                memberAccountModel.RemainingCount += secondaryCardDetailItem.CountDeductionNum;
                            }
                            else
                            {
                                // Unlimited cards keep their Number; the log still records
                                // ChangeCount but with start and end set to zero.
                                memberCountChangeLog.StartCount = decimal.Zero;
                                memberCountChangeLog.EndCount = decimal.Zero;
                            }
                            memberCountChangeLog.Create(_WorkContext.User);
                            // The account is updated once per card found, so RemainingCount
                            // changes from every card are saved together at commit.
                            _MemberAccountRepository.Update(memberAccountModel);
                            _MemberCountChangeLogRepository.Create(memberCountChangeLog);
                        }
                    }
                    if (secondaryCardDetail.Count > 0)
                    {
                        // Writes the deserialized list back to the record as JSON.
                        advanceChargeLogInfo.SecondaryCardDetail = JsonConvert.SerializeObject(secondaryCardDetail);

                    }
                }
            }
            else if (advanceChargeLogInfo.PaymentCode == "002" || advanceChargeLogInfo.PaymentCode == "006" || advanceChargeLogInfo.PaymentCode == "007" || advanceChargeLogInfo.PaymentCode == "008" || advanceChargeLogInfo.PaymentCode == "011")
            {
                //退款 解冻
                int unfreeze = 0;
                // Maps the payment code to the MemberPayType passed as the unfreeze argument; code
                // "002" leaves it at 0.
                if (advanceChargeLogInfo.PaymentCode == "006")
                {
                    unfreeze = (int)MemberPayType.ALiPayInDaily;
                }
                if (advanceChargeLogInfo.PaymentCode == "007")
                {
                    unfreeze = (int)MemberPayType.WeChatPayInDaily;
                }
                if (advanceChargeLogInfo.PaymentCode == "008")
                {
                    unfreeze = (int)MemberPayType.UnionPayInDaily;
                }
                if (advanceChargeLogInfo.PaymentCode == "011")
                {
                    unfreeze = (int)MemberPayType.HuiYuanBao;
                }
                string billCode = string.Empty;
                // The refund is booked against BillCode when present, otherwise
                // ReservationBillCode, otherwise an empty string.
                if (!string.IsNullOrWhiteSpace(billCodeGd))
                {
                    billCode = billCodeGd;
                }
                else if (!string.IsNullOrWhiteSpace(billCodeYy))
                {
                    billCode = billCodeYy;
                }
                // Refunds the net amount PaymentAmount minus RefundAmount as a PrepaymentRefund,
                // under a fresh id from IdWorker.
                result = UpdateMemberMoney(IdWorker.Current.nextId(), billCode, advanceChargeLogInfo.MemID, advanceChargeLogInfo.ShopID, memberAccountModel, MoneyChangeTypeEnum.PrepaymentRefund, advanceChargeLogInfo.PaymentAmount- advanceChargeLogInfo.RefundAmount, I18n.T("预付款退还余额变动", "zh_CN"), 0, false, unfreeze);
                // On failure the method returns before the status change and before Commit, so the
                // pending changes are never committed.
                if (result.status == 0)
                {
                    return result;
                }
            }
            // The revoke status and every update above take effect only when Commit succeeds.
            advanceChargeLogInfo.Status = (int)AdvanceChargeStatus.Revoke;
            _AdvanceChargeLogRepository.Update(advanceChargeLogInfo);
            advanceChargeAmount += advanceChargeLogInfo.PaymentAmount - advanceChargeLogInfo.RefundAmount;
            // When both bill codes are set, both the order and the reservation are reduced by the
            // same net amount.
            if (!string.IsNullOrWhiteSpace(billCodeGd))
            {
                OrderLog orderLogInfo = _OrderLogRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.BillCode == billCodeGd).FirstOrDefault();
                if (orderLogInfo != null)
                {
                    orderLogInfo.AdvanceChargeAmount -= advanceChargeAmount;
                    _OrderLogRepository.Update(orderLogInfo);
                }
            }
            if (!string.IsNullOrWhiteSpace(billCodeYy))
            {
                ReservationOrder reservationOrderInfo = _ReservationOrderRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.BillCode == billCodeYy).FirstOrDefault();
                if (reservationOrderInfo != null)
                {
                    reservationOrderInfo.AdvanceChargeAmount -= advanceChargeAmount;
                    _ReservationOrderRepository.Update(reservationOrderInfo);

                }
            }
            // result may still hold the object returned by UpdateMemberMoney; only its status is
            // reused here.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            // Both documents are queried again after the commit to report the total that now
            // remains.
            OrderLog orderLogDm = _OrderLogRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.BillCode == billCodeGd).FirstOrDefault();
            ReservationOrder reservationOrderYy = _ReservationOrderRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.BillCode == billCodeYy).FirstOrDefault();
            decimal totalAdvanceChargeAmount = 0;
            // The order's total takes precedence; the reservation's is used only when no order
            // matches, and 0 when neither does.
            if (orderLogDm != null)
            {
                totalAdvanceChargeAmount = orderLogDm.AdvanceChargeAmount;
            }
            else if (reservationOrderYy != null)
            {
                totalAdvanceChargeAmount = reservationOrderYy.AdvanceChargeAmount;
            }
            if (result.status == 1)
            {
                // On success the remaining total is returned inside the data object as
                // totalAdvanceChargeAmount.
                return new ToResultJson(1, "000000", "操作成功", new { totalAdvanceChargeAmount });
            }
            else
            {
                // A failed commit reports 009902 and no total.
                return new ToResultJson(0, "009902");
            }
        }
        #endregion
    }
}
