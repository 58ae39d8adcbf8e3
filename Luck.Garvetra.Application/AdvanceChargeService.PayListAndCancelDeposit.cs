/*
 * Builds the payment-method lists that the reservation deposit screens offer, and reverses a
 * reservation's pending deposit payments when it is cancelled. GetPayList reads the company's
 * payment types, folds several online codes into one scan entry and drops codes not offered here.
 * GetDepositPaySetting turns a shop's reservation settings and a member's card, count-card and
 * balance data into an ordered list of deposit options. CancelDeposit walks each pending
 * advance-charge log of a bill, refunding online payments, returning balance amounts through
 * UpdateMemberMoney and restoring deducted counts, then marks each log cancelled and commits all
 * repository changes in one unit of work.
 */
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 预约预收款
    /// </summary>
    public partial class AdvanceChargeService : ServiceBase
    {
        /// <summary>
        /// Returns the company's payment types for deposit payment. Each
        /// Remove(FirstOrDefault(...)) below drops only the first entry with that code, and when no
        /// entry matches it passes null, which List.Remove simply returns false for.
        /// </summary>
        public ToResultJson GetPayList()
        {
            CustomPaymentTypeService customPaymentTypeService = new CustomPaymentTypeService(_WorkContext);
            List<PaymentTypeDto> paymentTypeList = new List<PaymentTypeDto>();
            paymentTypeList = customPaymentTypeService.AllPaymentList(false);
            // An empty list is returned as a success straight away, with an empty message rather
            // than the one used at the end.
            if (paymentTypeList.Count <= 0)
            {
                return new ToResultJson(1, "000000", "", new { list = paymentTypeList });
            }
            paymentTypeList.Remove(paymentTypeList.FirstOrDefault(p => p.PaymentCode == "011"));

            foreach (PaymentTypeDto p in paymentTypeList)
            {
                // Each online code here is rewritten in place into the same scan entry, so the
                // caller sees one scan option instead of one per channel.
                if (p.PaymentCode == "010" || p.PaymentCode == "020" || p.PaymentCode == "200" || p.PaymentCode == "300")
                {
                    p.Id = "005";
                    p.PaymentCode = "005";
                    p.PaymentName = "扫码";
                    p.Icon = "saoma.png";
                    p.IsSys = 1;
                }
            }
            //过滤掉重复的扫码
            int count = paymentTypeList.Where(s => s.PaymentCode == "005").ToList().Count();
            // count includes any entry that already had code 005, and removing count-1 first
            // matches leaves exactly one. Example: 010, 020 and 300 all present gives count 3, two
            // removals and one scan entry left.
            if (count > 1)
            {
                for (int i = 1; i < count; i++)
                {
                    paymentTypeList.Remove(paymentTypeList.FirstOrDefault(p => p.PaymentCode == "005"));
                }
            }
            // These codes are not offered for deposits, and each line drops at most one entry.
            paymentTypeList.Remove(paymentTypeList.FirstOrDefault(p => p.PaymentCode == "003"));
            paymentTypeList.Remove(paymentTypeList.FirstOrDefault(p => p.PaymentCode == "006"));
            paymentTypeList.Remove(paymentTypeList.FirstOrDefault(p => p.PaymentCode == "007"));
            paymentTypeList.Remove(paymentTypeList.FirstOrDefault(p => p.PaymentCode == "008"));
            CompService compService = new CompService();
            CompPaymentDto compPaymentDto = compService.GetCompPaymentInfo(_WorkContext.CompCode);
            // The 021 entry stays only when the company's payment info has IsEnablePayFenQi equal
            // to 1.
            if (compPaymentDto.IsEnablePayFenQi != 1)
            {
                paymentTypeList.Remove(paymentTypeList.FirstOrDefault(p => p.PaymentCode == "021"));
            }
            PaymentTypeListData paymentTypeListData = new PaymentTypeListData()
            {
                list = paymentTypeList
            };
            return new ToResultJson(1, "000000", "操作成功", paymentTypeListData);
        }

        /// <summary>
        /// 获得预约订金支付设置
        /// </summary>
        /// <returns></returns>
        public List<DepositPaySettingDto> GetDepositPaySetting(string shopId, string memberId, string goodsId = "")
        {
            // Options are appended in the order PayCode 0, 1, 2, 3, each only when its setting
            // allows it. With no reservation settings for the shop, the list comes back empty.
            List<DepositPaySettingDto> depositPaySettingList = new List<DepositPaySettingDto>();
            //预约设置
            ReservationSettingsService reservationSettingsService = new ReservationSettingsService(_WorkContext);
            ReservationSettings reservationSettings = reservationSettingsService.FindInfoByShopID(shopId);
            if (reservationSettings != null)
            {
                //计次账户
                if (string.IsNullOrWhiteSpace(memberId) == false)
                {
                    // The member-dependent options (count account and balance) are added only when
                    // a member id is given and the card's CardID is not 0000.
                    MemCard memCard = _MemCardRepository.GetAll(true).Where(s => s.Id == memberId && s.CompID == _WorkContext.CompID).FirstOrDefault();
                    if (memCard.CardID != "0000")
                    {
                        // The count-account option needs IsSecondaryCard set and neither
                        // room-open-order module in the work context's SoftModuleJson.
                        if ((_WorkContext.SoftModuleJson.Contains("h5.cashier.roomopenorder") == false && _WorkContext.SoftModuleJson.Contains("app.cashier.roomopenorder") == false) && reservationSettings.IsSecondaryCard == 1)//健身不扣减
                        {
                            int cardCount = 0;
                            List<MemberCountCard> memberCountCardlist = _MemberCountCardRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.IsDelete == 0 && s.MemID == memberId).ToList();
                            if (memberCountCardlist != null && memberCountCardlist.Count > 0)
                            {
                                if (string.IsNullOrWhiteSpace(goodsId) == false)
                                {
                                    // With a goodsId, only that goods' count cards are summed.
                                    // Example: cards with 3 and 5 uses, the 5 belonging to
                                    // goodsId, give CardCount 5; without goodsId the sum is 8.
                                    memberCountCardlist = memberCountCardlist.Where(s => s.GoodsID == goodsId).ToList();
                                }
                                cardCount = (int)memberCountCardlist.Sum(s => s.Number);
                            }
                            depositPaySettingList.Add(new DepositPaySettingDto()
                            {
                                PayCode = 0,
                                PayName = "计次账户",
                                CardCount = cardCount
                            });
                        }

                        //会员余额
                        if (reservationSettings.IsPayMoney == 1)
                        {
                            // A member with no account row still gets the balance option, shown
                            // with Money 0.
                            var memberAccount = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == memberId);
                            decimal money = 0;
                            if (memberAccount != null)
                            {
                                money = memberAccount.Money;
                            }
                            depositPaySettingList.Add(new DepositPaySettingDto()
                            {
                                PayCode = 1,
                                PayName = "账户余额",
                                Money = money
                            });
                        }
                    }
                }

                //在线支付
                if (reservationSettings.IsPayOther == 1)
                {
                    depositPaySettingList.Add(new DepositPaySettingDto()
                    {
                        PayCode = 2,
                        PayName = "微信支付",
                    });
                }

                // Pay-at-store is offered when IsArrivalStopPay is 0, the reverse sense of the
                // other flags.
                if (reservationSettings.IsArrivalStopPay == 0)
                {
                    //到店支付
                    depositPaySettingList.Add(new DepositPaySettingDto()
                    {
                        PayCode = 3,
                        PayName = "到店支付",
                    });
                }
            }

            return depositPaySettingList;
        }

        /// <summary>
        /// 取消预约订金
        /// </summary>
        /// <param name="billCode"></param>
        /// <returns></returns>
        public ToResultJson CancelDeposit(string billCode)
        {
            ToResultJson toResultJson = new ToResultJson();

            // The order is looked up to confirm the bill exists in this company and to get its
            // member id.
            var reservationOrder = _ReservationOrderRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.BillCode == billCode).FirstOrDefault();
            if (reservationOrder == null)
            {
                return new ToResultJson(0, "360015");//预约信息不心存在
            }
            // Only logs with Status 0 are reversed. Each one processed is set to Cancel at the end
            // of the loop, so a repeated call finds no pending logs and just commits.
            List<AdvanceChargeLog> advanceChargeLogList = _AdvanceChargeLogRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.ReservationBillCode == billCode && s.Status == 0).ToList();
            CompPaymentDto compPayment = null;
            // These defaults stand when the order has no member, so the 0000 card checks below
            // compare against an empty MemCard.
            MemberAccount memberAccount = new MemberAccount();
            MemCard memCard = new MemCard();
            if (string.IsNullOrWhiteSpace(reservationOrder.MemID) == false)
            {
                memCard = _MemCardRepository.GetAll(true).Where(s => s.Id == reservationOrder.MemID && s.CompID == _WorkContext.CompID).FirstOrDefault();
                memberAccount = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == reservationOrder.MemID);
                // A member order without an account row stops the whole cancellation with 360004
                // before any refund is attempted.
                if (memberAccount == null)
                {
                    return new ToResultJson(0, "360004");
                }
            }
            foreach (AdvanceChargeLog advanceChargeLogItem in advanceChargeLogList)
            {
                // ChangeType 0 logs carry money. A ChangeType 0 log whose code is in neither list
                // below is only marked cancelled, with nothing returned to the member.
                if (advanceChargeLogItem.ChangeType == 0)
                {
                    //检验是否有完成的预付款支付记录
                    if (advanceChargeLogItem.PaymentCode == "005" || advanceChargeLogItem.PaymentCode == "010" || advanceChargeLogItem.PaymentCode == "020" || advanceChargeLogItem.PaymentCode == "200" || advanceChargeLogItem.PaymentCode == "300")
                    {
                        #region 在线支付
                        ShopMerchantCodeService shopMerchantCodeService = new ShopMerchantCodeService(_WorkContext);
                        // The merchant used for the refund is resolved from the log's PayContent,
                        // and the same PayContent is passed to Refund as the payment reference.
                        compPayment = shopMerchantCodeService.GetRefundMerchatInfo(advanceChargeLogItem.PayContent);
                        if (compPayment.IsEnableQuickPayment == 1)
                        {
                            #region 支付逻辑
                            // The refund is sent in cents as a whole-number string of the absolute
                            // amount. Example: PaymentAmount -12.34 gives amount 12.34 and "1234".
                            decimal amount = advanceChargeLogItem.PaymentAmount;
                            if (advanceChargeLogItem.PaymentAmount < 0)
                            {
                                amount = Math.Abs(advanceChargeLogItem.PaymentAmount);
                            }
                            BusinessService businessService = new BusinessService(_WorkContext);
                            ToResultJson toResultJsonTemp = businessService.Refund(compPayment, advanceChargeLogItem.PayContent, Convert.ToInt32(amount * 100).ToString(), advanceChargeLogItem.PaymentCode, advanceChargeLogItem.PaymentCreateTime);
                            // The refund attempt is written to the operation log whether it
                            // succeeded or not, with the result status as its status byte.
                            CreateLog(null, new { advanceChargeLogItem, memCard, memberAccount }, ActionsType.Add, I18n.T("取消预约预在线支付退款"), string.Format(toResultJsonTemp.status == 1 ? "订单在线支付退款成功,{0}" : "订单在线支付退款失败,{0}", toResultJsonTemp.msg), (byte)toResultJsonTemp.status);
                            if (toResultJsonTemp.status != 1)
                            {
                                // Returning here skips the commit at the end, so none of this
                                // call's repository updates are saved.
                                return new ToResultJson(0, "300907", string.Format("订单在线支付退款失败,{0}", toResultJsonTemp.msg));
                            }
                            #endregion
                        }
                        else
                        {
                            return new ToResultJson(0, "300907", I18n.T("订单在线支付退款失败,企业已关闭在线支付"));
                        }
                        #endregion
                    }
                    //账户余额 优免，减免， 抹零
                    if (advanceChargeLogItem.PaymentCode == "002" || advanceChargeLogItem.PaymentCode == "006" || advanceChargeLogItem.PaymentCode == "007" || advanceChargeLogItem.PaymentCode == "008" || advanceChargeLogItem.PaymentCode == "011")
                    {
                        // Balance-type reversals require a member card whose CardID is not 0000;
                        // otherwise the call stops with 360002.
                        if (memCard.CardID == "0000")
                        {
                            return new ToResultJson(0, "360002");
                        }
                        // moneyChangeType records which kind of amount is returned: 0 for 002, and
                        // 1 to 4 for 006, 007, 008 and 011.
                        int moneyChangeType = 0;
                        if (advanceChargeLogItem.PaymentCode == "006")//优免
                        {
                            moneyChangeType = 1;
                        }
                        if (advanceChargeLogItem.PaymentCode == "007")//减免
                        {
                            moneyChangeType = 2;
                        }
                        if (advanceChargeLogItem.PaymentCode == "008")//抹零
                        {
                            moneyChangeType = 3;
                        }
                        if (advanceChargeLogItem.PaymentCode == "011")//退还其他帐户
                        {
                            moneyChangeType = 4;
                        }
                        // The same memberAccount instance is passed for every log of the bill, so
                        // several balance reversals build on one object. The signed PaymentAmount
                        // is passed unchanged, and a status of 0 ends the call without committing.
                        toResultJson = UpdateMemberMoney(IdWorker.Current.nextId(), billCode, advanceChargeLogItem.MemID, advanceChargeLogItem.ShopID, memberAccount, MoneyChangeTypeEnum.ReactiveDeposit, advanceChargeLogItem.PaymentAmount, I18n.T("预约取消预付款退还余额变动"), 0, false, moneyChangeType);
                        if (toResultJson.status == 0)
                        {
                            return toResultJson;
                        }
                    }
                }
                else
                {
                    if (memCard.CardID == "0000")
                    {
                        return new ToResultJson(0, "360002");
                    }
                    // Only ChangeType 1 logs restore counts, and their SecondaryCardDetail JSON
                    // lists which count cards were deducted and by how much. Other non-zero change
                    // types are only marked cancelled.
                    if (advanceChargeLogItem.ChangeType == 1)
                    {
                        List<SecondaryCardDetailDto> secondaryCardDetailList = new List<SecondaryCardDetailDto>();
                        secondaryCardDetailList = string.IsNullOrWhiteSpace(advanceChargeLogItem.SecondaryCardDetail) ? null : JsonConvert.DeserializeObject<List<SecondaryCardDetailDto>>(advanceChargeLogItem.SecondaryCardDetail);
                        if (secondaryCardDetailList != null && secondaryCardDetailList.Count > 0)
                        {
                            foreach (var secondaryCardDetailItem in secondaryCardDetailList)
                            {
                                // A count card that is missing or deleted is skipped without
                                // error, and its deduction is not restored.
                                MemberCountCard memberCountCard = _MemberCountCardRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == secondaryCardDetailItem.CountID).FirstOrDefault();
                                if (memberCountCard != null)
                                {
                                    MemberCountChangeLog memberCountChangeLog = new MemberCountChangeLog
                                    {
                                        Id = IdWorker.Current.nextId(),
                                        BillCode = billCode,
                                        CountID = secondaryCardDetailItem.CountID,
                                        GoodsID = memberCountCard.GoodsID,
                                        MemID = advanceChargeLogItem.MemID,
                                        ShopID = advanceChargeLogItem.ShopID,
                                        ChangeType = 5,
                                        StartCount = memberCountCard.Number,
                                        ChangeCount = secondaryCardDetailItem.CountDeductionNum,
                                        ChangeInfo = I18n.T("预付款抵扣退还计次")
                                    };
                                    // Only limited cards (IsLimit 1) hold a number to restore.
                                    // Example: Number 3 and CountDeductionNum 2 give EndCount 5
                                    // and add 2 to the account's RemainingCount. Unlimited cards
                                    // log 0 for both start and end.
                                    if (memberCountCard.IsLimit == 1)
                                    {
                                        memberCountCard.Number += secondaryCardDetailItem.CountDeductionNum;
                                        memberCountChangeLog.EndCount = memberCountCard.Number;
                                        _MemberCountCardRepository.Update(memberCountCard);
                                        memberAccount.RemainingCount += secondaryCardDetailItem.CountDeductionNum;
                                    }
                                    else
                                    {
                                        memberCountChangeLog.StartCount = 0;
                                        memberCountChangeLog.EndCount = 0;
                                    }
                                    memberCountChangeLog.Create(_WorkContext.User);
                                    // The account and the change log are saved for each found
                                    // card, including unlimited cards where the account is
                                    // unchanged.
                                    _MemberAccountRepository.Update(memberAccount);
                                    _MemberCountChangeLogRepository.Create(memberCountChangeLog);
                                }
                            }
                        }
                    }
                }
                // Every log that reaches this point is marked cancelled, and CancelPaymentCode
                // keeps the code it was paid with.
                advanceChargeLogItem.Status = (int)AdvanceChargeStatusEnum.Cancel;
                advanceChargeLogItem.CancelPaymentCode = advanceChargeLogItem.PaymentCode;
                _AdvanceChargeLogRepository.Update(advanceChargeLogItem);
            }
            // This single commit saves all changes made in the loop, and a failed commit returns
            // 009902. With no pending logs, the commit still runs and success is returned.
            toResultJson.status = (this._UnitOfWork.Commit() ? 1 : 0);
            if (toResultJson.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
    }
}
