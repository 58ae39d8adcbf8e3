/*
 * Applies a money change to one balance of a member account, records before and after amounts in a
 * money log, and, when the company has an active merchant-settlement service, also writes a
 * balance-change record for settlement. A second method adds top-up gift points to the account and
 * writes a matching point log. Both methods change the account object in place and do not write it
 * themselves. Only the log entries and settlement records are created here.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
        /// <summary>
        /// 通过会员充值更新会员余额
        /// </summary>
        /// <param name="payLog">支付记录</param>
        /// <param name="memAccount">账户</param>
        /// <param name="chageType">变动类型</param>
        /// <param name="changeMoney">变动金额</param>
        /// <param name="changeInfo">变动信息</param>
        /// <param name="accountType">账户类型</param>
        public void UpdateMemberMoneyByTopUp(TopUpOrder payLog, MemberAccount memAccount,
            MoneyChangeTypeEnum chageType, decimal changeMoney, string changeInfo, int accountType,List<OrderPaymentDto> list=null)
        {
            // The log takes its bill code, member, shop, company and creation time from the top-up
            // order, so it carries the order's time rather than the current time.
            MoneyLog mLog = new MoneyLog();
            mLog.Id = IdWorker.Current.nextId();
            mLog.BillCode = payLog.BillCode;
            mLog.MemID = payLog.MemID;
            mLog.ShopID = payLog.ShopID;
            mLog.CompID = payLog.CompID;
            mLog.CreateTime = payLog.CreateTime;
            mLog.ChangeType = (byte)chageType;
            mLog.ChangeInfo = changeInfo;
            mLog.ChangeMoney = changeMoney;
            mLog.AccountType = accountType;
            // The accountType values 1, 2, 3 and 4 select PetrolMoney, DieselOilMoney,
            // NaturalGasMoney and GiveMoney. Any other value, including 0, falls through to Money.
            // For example, with PetrolMoney at 100 and changeMoney at 50, StartMoney is 100 and
            // EndMoney is 150. A negative changeMoney lowers the chosen balance, and nothing here
            // stops it going below zero.
            switch (accountType)
            {
                case 1:
                    {
                        mLog.StartMoney = memAccount.PetrolMoney;
                        memAccount.PetrolMoney += changeMoney;
                        mLog.EndMoney = memAccount.PetrolMoney;
                        break;
                    }
                case 2:
                    {
                        mLog.StartMoney = memAccount.DieselOilMoney;
                        memAccount.DieselOilMoney += changeMoney;
                        mLog.EndMoney = memAccount.DieselOilMoney;
                        break;
                    }
                case 3:
                    {
                        mLog.StartMoney = memAccount.NaturalGasMoney;
                        memAccount.NaturalGasMoney += changeMoney;
                        mLog.EndMoney = memAccount.NaturalGasMoney;
                        break;
                    }
                case 4:
                    {
                        mLog.StartMoney = memAccount.GiveMoney;
                        memAccount.GiveMoney += changeMoney;
                        mLog.EndMoney = memAccount.GiveMoney;
                        break;
                    }
                default:
                    {
                        mLog.StartMoney = memAccount.Money;
                        memAccount.Money += changeMoney;
                        mLog.EndMoney = memAccount.Money;
                        break;
                    }
            }
            // Only Topup raises TotalPay, and only Give or OfflineGiveMoney raise TotalGiveMoney.
            // Every other change type moves the balance but neither total.
            if (chageType == MoneyChangeTypeEnum.Topup)
            {
                memAccount.TotalPay += changeMoney;
            }
            if (chageType == MoneyChangeTypeEnum.Give || chageType == MoneyChangeTypeEnum.OfflineGiveMoney)
            {
                memAccount.TotalGiveMoney += changeMoney;
            }

            // The settlement lookup uses the work context's company and agent tag, not the order's
            // CompID.
            var obList = new CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);
            if (obList != null && obList.Any(p => p.ServiceName == "商家结算"))
            {
                //是否为正式版商家结算
                var profitOB = obList.FirstOrDefault(p =>p.ServiceName == "商家结算" &&  (p.ShopID == _WorkContext.ShopID &&( p.IsPermanent == 2 || p.IsPermanent == 3)||(p.IsPermanent==0||p.IsPermanent==1)));

                // The entry taken above is the first settlement entry that either has IsPermanent
                // 0 or 1 for any shop, or has IsPermanent 2 or 3 for the current shop. A record is
                // written only if that entry has IsPermanent 1 or 2, or has a positive PassDate
                // whose ToShortValue is not earlier than today's. An entry with IsPermanent 0 or 3
                // and PassDate 0 therefore produces no record.
                if (profitOB != null && (profitOB.IsPermanent == 1 || profitOB.IsPermanent == 2 || (profitOB.PassDate > 0 && (profitOB.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))))
                {
                    //为正式版、和体验版且未过期
                    var merchantCode = "";
                    // The shop is loaded by the order's ShopID, and its pay fields are read only
                    // in the branch for the listed payment codes.
                    var shopInfo = new ShopInfoService(_WorkContext).GetByID(payLog.ShopID);
                    // Without a payment list, the whole change amount is recorded against the
                    // order's shop.
                    if (list != null)
                    {

                        // If any payment in the list carries one of these codes, the merchant code
                        // is chosen from the shop's pay settings instead of using the order's shop
                        // directly.
                        var invalidPayType = new List<string>
                        {
                            "010",
                            "020",
                            "021",
                            "200",
                            "300",
                        };//无效的支付方式
                        foreach (var i in list)
                        {
                            // This tests the whole list, not the current item, and both branches
                            // break, so at most one settlement record is written per call, using
                            // the listed payments' total or the full change amount.
                            if (list.Any(p => invalidPayType.Contains(p.PaymentCode)))
                            {
                                var data = new ShopMerchantCodeService(_WorkContext).GetShopMerchantList(payLog.ShopID);
                                if (data != null && data.Any())
                                {
                                    merchantCode = payLog.ShopID;
                                }

                                //如果非微信独立子商户有codenew
                                if (!string.IsNullOrEmpty(shopInfo.PaySignKey) && !string.IsNullOrEmpty(shopInfo.PayTerminalID) && !string.IsNullOrEmpty(shopInfo.PayMerchantCode))
                                {
                                    // When the shop has PaySignKey, PayTerminalID and
                                    // PayMerchantCode all set, the record goes to the order's
                                    // shop. Otherwise it goes to the work context's MShopID.
                                    merchantCode = payLog.ShopID;
                                }
                                else
                                {
                                    //商家自己的独立码
                                    merchantCode = _WorkContext.MShopID;
                                }
                                // The total of the payments with a listed code is recorded here.
                                AddMemberBalanceChangesrecord(list.Where(p => invalidPayType.Contains(p.PaymentCode)).Sum(p => p.PayAmount), mLog.MemID, merchantCode, mLog.ChangeType, mLog.AccountType, mLog.BillCode, mLog.CreateTime);
                                break;
                            }
                            else
                            {
                                // When no listed code is present, the full change amount is
                                // recorded against the order's shop.
                                var merchantID = payLog.ShopID;
                                AddMemberBalanceChangesrecord(mLog.ChangeMoney, mLog.MemID, merchantID, mLog.ChangeType, mLog.AccountType, mLog.BillCode, mLog.CreateTime);
                                break;
                            }
                        }
                    }
                    else
                    {
                        AddMemberBalanceChangesrecord(mLog.ChangeMoney, mLog.MemID, payLog.ShopID, mLog.ChangeType, mLog.AccountType, mLog.BillCode, mLog.CreateTime);
                    }
                    
                }
            }

            // The money log is saved last, after any settlement record, once Create has stamped it
            // with the current user.
            mLog.Create(_WorkContext.User);
            _MoneyLogRepository.Create(mLog);
        }

        /// <summary>
        /// 通过会员充值更新会员会员积分
        /// </summary>
        /// <param name="payLog"></param>
        /// <param name="memAccount">账户</param>
        /// <param name="givePoint">变动积分</param>
        /// <param name="pLog"></param>
        /// <returns></returns>
        public void UpdateMemberPointByTopUp(TopUpOrder payLog, MemberAccount memAccount,
           decimal givePoint, ref PointLog pLog)
        {      
            // The caller must pass in a PointLog instance, which this method fills and saves. The
            // log's ShopID comes from the work context, not from the order as in the money log.
            // For example, with Point at 20 and givePoint at 5, StartPoint is 20, EndPoint is 25,
            // and TotalPoint rises by 5.
            pLog.Id = IdWorker.Current.nextId();
            pLog.BillCode = payLog.BillCode;
            pLog.MemID = payLog.MemID;
            pLog.ShopID = _WorkContext.ShopID;
            pLog.PointType = (int)PointChageTypeEnum.TOPUPGift;
            pLog.ChangeInfo = I18n.T("会员充值有礼赠送积分");
            pLog.ChangePoint = givePoint;
            pLog.StartPoint = memAccount.Point;
            memAccount.Point += pLog.ChangePoint; ;
            memAccount.TotalPoint += pLog.ChangePoint;
            pLog.EndPoint = memAccount.Point;
            pLog.Create(_WorkContext.User);
            _PointLogRepository.Create(pLog);
        }

        public void RemoveCacheList()
        {
        }
    }

}
