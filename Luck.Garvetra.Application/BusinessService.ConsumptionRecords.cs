/*
 * Draws a member's payment from their stored balance records and can later give it back.
 * AddConsumptionDetail takes the records of one account type, oldest first, and spends each one
 * until the amount is covered. For every record it uses, it writes a ConsumerDetail and lowers
 * that record's Money. When the paying shop is not the shop that owns the record, it also adds
 * settlement rows, depending on whether either shop is MShopID. AddMemberBalanceChangesrecord
 * always calls DelCWJX first, then acts on mtype: 5 restores all details of a bill, 4 restores up
 * to a given amount, and any other value creates a new balance record. Each of its branches
 * commits, while AddConsumptionDetail calls no commit of its own.
 */
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
        //增加会员消费明细
        public void AddConsumptionDetail(decimal money, string memid, string BillCode, long Time, int code)
        {
            var Shop = new ShopInfoService(_WorkContext).GetByID(_WorkContext.ShopID);
            // Every step below reads mem, so the method depends on this lookup finding an
            // undeleted member of the current company.
            var mem = _MemCardRepository.Single(p => p.Id == memid && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);

            // These two variables are reused by each loop pass and each settlement branch, so a
            // value always refers to the row most recently built.
            ConsumerDetail consumerDetail = null;
            HeadquartersFinancialSettlement settlement = null;

            // Only records of the given account type that still hold money are fetched, ordered by
            // CreateTime, so the oldest money is spent first. If the list is empty, nothing is
            // written.
            var MemberBalanceChangesrecordlist = _MemberBalanceChangesrecordRepository.Get(p => p.MemId == mem.Id && p.CompID == mem.CompID && p.AccountType == code && p.Money != 0, o => o.OrderBy(oo => oo.CreateTime), false);
            foreach (var item in MemberBalanceChangesrecordlist)
            {
                var balance = item.Money;
                var Shopitem = new ShopInfoService(_WorkContext).GetByID(item.VestInShop);

                // A record smaller than the remaining amount is spent completely and the loop
                // moves to the next record. A record equal to or larger than the remaining amount
                // falls to the else branch and ends the loop. For example, money 150 with records
                // of 100 and 80 gives a detail of 100 and leaves money at 50. It then gives a
                // detail of 50, which leaves the second record at 30.
                if (balance - money < 0)
                {
                    #region 结算表
                    consumerDetail = new ConsumerDetail();
                    consumerDetail.Id = IdWorker.Current.nextId();
                    consumerDetail.MemID = mem.Id;
                    consumerDetail.AccountType = code;
                    consumerDetail.YId = item.Id;
                    consumerDetail.ConsumeShopId = _WorkContext.ShopID;
                    consumerDetail.CompID = _WorkContext.CompID;
                    consumerDetail.BillCode = BillCode;
                    consumerDetail.CreateTime = Time;
                    // The detail records the whole balance before money is reduced, because this
                    // record is used up.
                    consumerDetail.DiscountMoney = balance;
                    money -= balance;
                    _ConsumerDetailRepository.Create(consumerDetail);

                    //修改字表余额
                    var curbalance = _MemberBalanceChangesrecordRepository.Find(p => p.Id == item.Id);
                    // The record is loaded again by Id and set to zero, which matches the amount
                    // just written to the detail.
                    curbalance.Money = 0;
                    _MemberBalanceChangesrecordRepository.Update(curbalance);

                    // Settlement rows are written only when the money is spent at a shop other
                    // than its owning shop. Spending at the owning shop writes just the detail.
                    if (consumerDetail.ConsumeShopId != item.VestInShop)
                    {
                        // When neither shop is MShopID, two rows with opposite signs are written
                        // for the same amount. Spending 100 gives -100 against the paying shop and
                        // +100 against the owning shop, so the pair nets to zero.
                        if (consumerDetail.ConsumeShopId != _WorkContext.MShopID && item.VestInShop != _WorkContext.MShopID)
                        {
                            settlement = new HeadquartersFinancialSettlement();
                            settlement.Id = IdWorker.Current.nextId();
                            settlement.Yid = item.Id;
                            settlement.AccountType = code;
                            // The paying shop's row is negative and uses ShopID, which is equal to
                            // consumerDetail.ConsumeShopId here.
                            settlement.DiscountMoney = (0 - consumerDetail.DiscountMoney);
                            settlement.ConsumeShopId = _WorkContext.ShopID;
                            settlement.CreateTime = Time;
                            settlement.BillCode = BillCode;
                            settlement.IsRevoke = 0;
                            settlement.CompID = _WorkContext.CompID.ToString();
                            _HeadquartersFinancialSettlementRepository.Create(settlement);


                            settlement = new HeadquartersFinancialSettlement();
                            settlement.Id = IdWorker.Current.nextId();
                            settlement.Yid = item.Id;
                            settlement.AccountType = code;
                            settlement.DiscountMoney = consumerDetail.DiscountMoney;
                            settlement.ConsumeShopId = item.VestInShop;
                            settlement.CreateTime = Time;
                            settlement.BillCode = BillCode;
                            settlement.IsRevoke = 0;
                            settlement.CompID = _WorkContext.CompID.ToString();
                            _HeadquartersFinancialSettlementRepository.Create(settlement);
                        }
                        else
                        {
                            // When the money is spent at MShopID but owned by another shop, only
                            // the owning shop's positive row is written.
                            if (consumerDetail.ConsumeShopId == _WorkContext.MShopID && item.VestInShop != _WorkContext.MShopID)
                            {
                                settlement = new HeadquartersFinancialSettlement();
                                settlement.Id = IdWorker.Current.nextId();
                                settlement.Yid = item.Id;
                                settlement.AccountType = code;
                                settlement.DiscountMoney = consumerDetail.DiscountMoney;
                                settlement.ConsumeShopId = item.VestInShop;
                                settlement.CreateTime = Time;
                                settlement.BillCode = BillCode;
                                settlement.IsRevoke = 0;
                                settlement.CompID = _WorkContext.CompID.ToString();
                                _HeadquartersFinancialSettlementRepository.Create(settlement);
                            }
                            // When the money is owned by MShopID but spent at another shop, only
                            // the paying shop's negative row is written.
                            if (consumerDetail.ConsumeShopId != _WorkContext.MShopID && item.VestInShop == _WorkContext.MShopID)
                            {
                                settlement = new HeadquartersFinancialSettlement();
                                settlement.Id = IdWorker.Current.nextId();
                                settlement.Yid = item.Id;
                                settlement.AccountType = code;
                                settlement.DiscountMoney = (0 - consumerDetail.DiscountMoney);
                                settlement.ConsumeShopId = _WorkContext.ShopID;
                                settlement.CreateTime = Time;
                                settlement.BillCode = BillCode;
                                settlement.IsRevoke = 0;
                                settlement.CompID = _WorkContext.CompID.ToString();
                                _HeadquartersFinancialSettlementRepository.Create(settlement);
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    #region 结算表
                    // This record can cover everything that is left, so the detail takes the
                    // remaining money rather than the record's balance.
                    consumerDetail = new ConsumerDetail();
                    consumerDetail.Id = IdWorker.Current.nextId();
                    consumerDetail.MemID = mem.Id;
                    consumerDetail.AccountType = code;
                    consumerDetail.YId = item.Id;
                    consumerDetail.ConsumeShopId = _WorkContext.ShopID;
                    consumerDetail.CompID = _WorkContext.CompID;
                    consumerDetail.BillCode = BillCode;
                    consumerDetail.CreateTime = Time;
                    // money is not reduced here, because the break at the end of this branch stops
                    // the loop.
                    consumerDetail.DiscountMoney = money;
                    _ConsumerDetailRepository.Create(consumerDetail);

                    //修改字表余额
                    var curbalance = _MemberBalanceChangesrecordRepository.Find(p => p.Id == item.Id);
                    // The record keeps its leftover amount. With money 50 and a balance of 80, it
                    // is left at 30, and a later call can draw on it again.
                    curbalance.Money = balance - money ;
                    _MemberBalanceChangesrecordRepository.Update(curbalance);

                    // The settlement cases here use the same shop rules as the branch above, with
                    // the partial amount as DiscountMoney.
                    if (consumerDetail.ConsumeShopId != item.VestInShop)
                    {
                        if (consumerDetail.ConsumeShopId != _WorkContext.MShopID && item.VestInShop != _WorkContext.MShopID)
                        {
                            settlement = new HeadquartersFinancialSettlement();
                            settlement.Id = IdWorker.Current.nextId();
                            settlement.Yid = item.Id;
                            settlement.AccountType = code;
                            settlement.DiscountMoney = (0 - consumerDetail.DiscountMoney);
                            settlement.ConsumeShopId = _WorkContext.ShopID;
                            settlement.CreateTime = Time;
                            settlement.BillCode = BillCode;
                            settlement.IsRevoke = 0;
                            settlement.CompID = _WorkContext.CompID.ToString();
                            _HeadquartersFinancialSettlementRepository.Create(settlement);


                            settlement = new HeadquartersFinancialSettlement();
                            settlement.Id = IdWorker.Current.nextId();
                            settlement.Yid = item.Id;
                            settlement.AccountType = code;
                            settlement.DiscountMoney = consumerDetail.DiscountMoney;
                            settlement.ConsumeShopId = item.VestInShop;
                            settlement.CreateTime = Time;
                            settlement.BillCode = BillCode;
                            settlement.IsRevoke = 0;
                            settlement.CompID = _WorkContext.CompID.ToString();
                            _HeadquartersFinancialSettlementRepository.Create(settlement);
                            // Returning here ends the method just as the break below would,
                            // because no code follows the loop.
                            return;
                        }

                        // This and the next condition cannot both hold, and neither can hold
                        // together with the case above, so at most one settlement case applies per
                        // record.
                        if (consumerDetail.ConsumeShopId == _WorkContext.MShopID && item.VestInShop != _WorkContext.MShopID)
                        {
                            settlement = new HeadquartersFinancialSettlement();
                            settlement.Id = IdWorker.Current.nextId();
                            settlement.Yid = item.Id;
                            settlement.AccountType = code;
                            settlement.DiscountMoney = consumerDetail.DiscountMoney;
                            settlement.ConsumeShopId = item.VestInShop;
                            settlement.CreateTime = Time;
                            settlement.BillCode = BillCode;
                            settlement.IsRevoke = 0;
                            settlement.CompID = _WorkContext.CompID.ToString();
                            _HeadquartersFinancialSettlementRepository.Create(settlement);
                        }
                        if (consumerDetail.ConsumeShopId != _WorkContext.MShopID && item.VestInShop == _WorkContext.MShopID)
                        {
                            settlement = new HeadquartersFinancialSettlement();
                            settlement.Id = IdWorker.Current.nextId();
                            settlement.Yid = item.Id;
                            settlement.AccountType = code;
                            settlement.DiscountMoney = (0 - consumerDetail.DiscountMoney);
                            settlement.ConsumeShopId = _WorkContext.ShopID;
                            settlement.CreateTime = Time;
                            settlement.BillCode = BillCode;
                            settlement.IsRevoke = 0;
                            settlement.CompID = _WorkContext.CompID.ToString();
                            _HeadquartersFinancialSettlementRepository.Create(settlement);
                        }

                    }
                    #endregion
                    // The amount is fully covered, so older records left in the list are not
                    // touched. If all the records together hold less than money, the loop simply
                    // runs out while money is still positive, and no further row is written.
                    break;
                }
            }

        }


        //增加会员余额明细
        public void AddMemberBalanceChangesrecord(decimal money, string memid, string shopid, int mtype, int type, string billcode, long time,bool ims=false)
        {
            // DelCWJX runs before the mtype check, so it receives billcode, money, type and time
            // for every kind of change, including the new-record branch.
            DelCWJX(billcode, money,type,time);
            // For mtype 5, money is not read. Every detail of this bill and account type is
            // returned in full to the record named by its YId, and then the detail is deleted.
            if (mtype == 5)
            {
                var consumerDetaillist = _ConsumerDetailRepository.Get(p => p.BillCode == billcode && p.AccountType == type, null, true);
                // An empty list skips the loop but still reaches the commit, so DelCWJX's work is
                // committed in either case.
                if (consumerDetaillist.Count > 0)
                {
                    foreach (var item in consumerDetaillist)
                    {
                        var meb = _MemberBalanceChangesrecordRepository.Find(p => p.Id == item.YId);
                        // The record gets back exactly what this detail took from it. Details
                        // written by AddConsumptionDetail for one record therefore undo that
                        // record's draw.
                        meb.Money = meb.Money + item.DiscountMoney;
                        _MemberBalanceChangesrecordRepository.Update(meb);
                        _ConsumerDetailRepository.Delete(item.Id);
                    }
                }
                _UnitOfWork.Commit();
                return;
            }

            else if (mtype == 4)
            {
                // No ordering is passed here, so details are restored in whatever order the
                // repository returns them, until money runs out.
                var consumerDetaillist = _ConsumerDetailRepository.Get(p => p.BillCode == billcode && p.AccountType == type, null, true);
                if (consumerDetaillist.Count > 0)
                {
                    foreach (var item in consumerDetaillist)
                    {
                        // A starting money of zero or less restores nothing, and the list is left
                        // as it is.
                        if (money <= 0)
                            break;
                        // A detail whose amount is within the remaining money is fully reversed and deleted.
                        if (money - item.DiscountMoney >= 0)
                        {
                            var meb = _MemberBalanceChangesrecordRepository.Find(p => p.Id == item.YId);
                            meb.Money = meb.Money + item.DiscountMoney;
                            _MemberBalanceChangesrecordRepository.Update(meb);
                            // money goes down by each detail that is fully restored, so the next
                            // detail can only take what is left.
                            money -= item.DiscountMoney;
                            _ConsumerDetailRepository.Delete(item.Id);
                        }
                        else
                        {
                            // Otherwise the source record gets back the remaining money, and the
                            // detail is cut by that amount. For example, a detail of 80 with money
                            // 30 returns 30 to the record and leaves the detail at 50.
                            var meb = _MemberBalanceChangesrecordRepository.Find(p => p.Id == item.YId);
                            meb.Money = meb.Money + money;
                            _MemberBalanceChangesrecordRepository.Update(meb);
                            item.DiscountMoney = item.DiscountMoney - money;
                            _ConsumerDetailRepository.Update(item);
                            // Setting money to zero makes the next pass stop at the check at the
                            // top of the loop.
                            money = 0;
                        }
                    }
                }
                // Both restoring branches commit and return, so the new-record code below runs
                // only when mtype is neither 4 nor 5.
                _UnitOfWork.Commit();
                return;
            }
            else
            {
                // The new record starts with the whole money. PayShop is the current shop and
                // VestInShop is the given shopid. AddConsumptionDetail later draws on it when its
                // AccountType matches, and it compares VestInShop with the paying shop to decide
                // on settlement rows.
                var membalance = new MemberBalanceChangesRecord
                {
                    Id = IdWorker.Current.nextId(),
                    MemId = memid,
                    PayShop = _WorkContext.ShopID,//交易的门店
                    VestInShop = shopid,//归属门店
                    Money = money,
                    MoneyInType = mtype,//交易类型  1现金充值 2商城 3次卡 4消费 5退款
                    AccountType = type,//账户类型
                    CreateTime = time,
                    BillCode = billcode,
                    CompID = _WorkContext.CompID,
                };
                // The record is committed here in the same call, unlike the rows written by
                // AddConsumptionDetail.
                _MemberBalanceChangesrecordRepository.Create(membalance);
                _UnitOfWork.Commit();
                return;
            }

        }
    }
}
