/*
 * Reverses the settlement and member-balance effects of a revoked bill, and builds a printable
 * summary of an order's custom payments. The two reversal methods share one gate: they run only
 * when the company's service logs hold an active merchant settlement entry ("商家结算") for the
 * current context, which is read from _WorkContext. DelCWJX writes offsetting settlement rows
 * through the repository and commits them through _UnitOfWork. EditMemberBalanceChangesrecord
 * instead zeroes balance records with one raw UPDATE run by the Dapper write helper, outside that
 * unit of work. GetCustomOrderPaymentList joins order payments to payment types by code and merges
 * them by payment name.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Dapper;
using System.Data;
using Omu.ValueInjecter.Injections;
using Omu.ValueInjecter;
using Luck.Common.Redis;
using Luck.Common.Core;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
        #region 领域仓储

        #endregion

        /// <summary>
        /// 撤销订单时删除储值结算
        /// </summary>
        /// <param name="billcode"></param>
        /// <param name="money"></param>
        /// <param name="code"></param>
        /// <param name="time"></param>
        public void DelCWJX(string billcode,decimal money, int code,long time)
        {
            // Service logs are fetched per company and agent tag; a null result ends the method
            // with nothing written.
            var serviceLogs = new CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);
            if (serviceLogs != null)
            {
                // Only the first log matching the FirstOrDefault below is checked. It must carry
                // the service name and be either a shop-bound log (IsPermanent 2 or 3) for the
                // current shop or a log with IsPermanent 0 or 1 from any shop. Because && binds
                // tighter than ||, the shop check applies only to the 2 and 3 cases.
                if (serviceLogs.Any(p => p.ServiceName == "商家结算"))
                {
                    // 获取商家结算的服务
                    var storeServiceLog = serviceLogs.FirstOrDefault(p => p.ServiceName =="商家结算" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (storeServiceLog != null)
                    {
                        // The service counts as active when IsPermanent is 1 or 2, or when a
                        // nonzero PassDate, compared as a date value, is today or later. A log
                        // with IsPermanent 0 or 3 and a past or zero PassDate stops the method.
                        if (storeServiceLog.IsPermanent == 1 || storeServiceLog.IsPermanent == 2 || (storeServiceLog.PassDate > 0L && storeServiceLog.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                        {
                            HeadquartersFinancialSettlement HFSModel = null;//结算表
                            // Rows are matched on bill code, account type code and company ID; the
                            // entity stores CompID as a string, hence ToString.
                            var listhfs = _HeadquartersFinancialSettlementRepository.Get(c => c.BillCode == billcode && c.AccountType == code && c.CompID == _WorkContext.CompID.ToString());//结算集合
                            if (listhfs.Count>0 && listhfs!=null)
                            {
                                // Only rows not yet revoked (IsRevoke 0) are offset. The reversal
                                // rows written below carry IsRevoke 1, so they never join these
                                // two sets on a later call, and zero-amount rows fall in neither
                                // set.
                                var DiscountMoneyJZ = listhfs.Where(p=>p.DiscountMoney>0 && p.IsRevoke==0 ).ToList(); //结算集合为正值
                                var DiscountMoneyFZ = listhfs.Where(p => p.DiscountMoney<0 && p.IsRevoke == 0).ToList();//结算集合为负值
                                // Positive rows are consumed in list order until money is used up.
                                // For money 100 and rows 30 then 90: 30 is below 100, so -30 is
                                // written and 70 remains; 90 is not below 70, so -70 is written
                                // and the loop stops. If the rows run out first, the rest of money
                                // is not offset.
                                decimal valuejz = money; //储值单
                                foreach (var m1 in DiscountMoneyJZ)
                                {
                                    decimal DiscountMoney = m1.DiscountMoney;//细项DiscountMoney
                                    // A row equal to the remainder goes to the else branch, so the
                                    // loop ends there with an exact offset.
                                    if (DiscountMoney - valuejz < 0)//还要递减
                                    {
                                        valuejz -= DiscountMoney;
                                        HFSModel = new HeadquartersFinancialSettlement
                                        {
                                            Id= IdWorker.Current.nextId(),
                                            Yid = m1.Yid,
                                            AccountType = code,
                                            DiscountMoney = 0 - DiscountMoney,
                                            ConsumeShopId = m1.ConsumeShopId,
                                            CreateTime = System.DateTime.Now.ToLongValue(),                                     
                                            BillCode = billcode,
                                            IsRevoke = 1, //设置为冲销类型
                                            CompID = _WorkContext.CompID.ToString()
                                        };
                                        // Each reversal row copies Yid and ConsumeShopId from the
                                        // row it offsets and gets a fresh Id from IdWorker.
                                        this._HeadquartersFinancialSettlementRepository.Create(HFSModel);
                                    }
                                    else
                                    {
                                        HFSModel = new HeadquartersFinancialSettlement
                                        {
                                            Id = IdWorker.Current.nextId(),
                                            Yid = m1.Yid,
                                            AccountType = code,
                                            DiscountMoney = (0 - valuejz),
                                            ConsumeShopId = m1.ConsumeShopId,
                                            CreateTime = System.DateTime.Now.ToLongValue(),
                                            BillCode = billcode,
                                            IsRevoke=1,//设置为冲销类型
                                            CompID = _WorkContext.CompID.ToString()
                                        };
                                        this._HeadquartersFinancialSettlementRepository.Create(HFSModel);
                                        break;
                                    }
                                }
                                // The negative pass starts again from the full money, independent
                                // of what the positive pass used.
                                decimal valuefz = money; //储值单
                                foreach (var m2 in DiscountMoneyFZ)
                                {
                                    decimal DiscountMoney = m2.DiscountMoney;//细项DiscountMoney
                                    // For money 50, a row of -80 falls to the else branch, writes
                                    // +50 and stops. A row of -30 writes +30, and valuefz becomes
                                    // 50 - 30 = 20.
                                    if (DiscountMoney + valuefz > 0)//还要递减
                                    {
                                        // Here the row's absolute size is below valuefz, so the
                                        // whole row is offset with the opposite sign and the
                                        // remainder shrinks by that size.
                                        valuefz -= Math.Abs(DiscountMoney);
                                        HFSModel = new HeadquartersFinancialSettlement
                                        {
                                            Id = IdWorker.Current.nextId(),
                                            Yid = m2.Yid,
                                            AccountType = code,
                                            DiscountMoney = Math.Abs(DiscountMoney),
                                            ConsumeShopId = m2.ConsumeShopId,
                                            CreateTime = System.DateTime.Now.ToLongValue(),
                                            BillCode = billcode,
                                            IsRevoke = 1,//设置为冲销类型
                                            CompID = _WorkContext.CompID.ToString()
                                        };
                                        this._HeadquartersFinancialSettlementRepository.Create(HFSModel);
                                    }
                                    else
                                    {
                                        // When a row is equal to or larger than what is left, only
                                        // valuefz is written, as a positive amount, and the loop
                                        // ends.
                                        HFSModel = new HeadquartersFinancialSettlement
                                        {
                                            Id = IdWorker.Current.nextId(),
                                            Yid = m2.Yid,
                                            AccountType = code,
                                            DiscountMoney = Math.Abs(valuefz),
                                            ConsumeShopId = m2.ConsumeShopId,
                                            CreateTime = System.DateTime.Now.ToLongValue(),
                                            BillCode = billcode,
                                            IsRevoke = 1,//设置为冲销类型
                                            CompID = _WorkContext.CompID.ToString()
                                        };
                                        this._HeadquartersFinancialSettlementRepository.Create(HFSModel);
                                        break;
                                    }
                                }
                                // One commit covers the rows of both passes; it is reached only
                                // when matching settlement rows exist.
                                _UnitOfWork.Commit();
                            }
                        }
                   
                    }
                }
            }
        }
        /// <summary>
        /// 会员余额记录冲销
        /// </summary>
        /// <param name="billcode"></param>
        public void EditMemberBalanceChangesrecord(string billcode)
        {
            // Uses the same service log gate as DelCWJX, in the same steps.
            var serviceLogs = new CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);
            if (serviceLogs != null)
            {
                if (serviceLogs.Any(p => p.ServiceName == "商家结算"))
                {
                    // 获取商家结算的服务
                    var storeServiceLog = serviceLogs.FirstOrDefault(p => p.ServiceName == "商家结算" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (storeServiceLog != null)
                    {
                        if (storeServiceLog.IsPermanent == 1 || storeServiceLog.IsPermanent == 2 || (storeServiceLog.PassDate > 0L && storeServiceLog.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                        {
                            // CompID is compared here without ToString, unlike the settlement
                            // query.
                            var MemberBalanceModel = _MemberBalanceChangesrecordRepository.Get(c => c.BillCode == billcode && c.CompID == _WorkContext.CompID);
                            if (MemberBalanceModel.Count>0)
                            {
                                // The Ids are built into a quoted SQL list. Single quotes inside
                                // each Id are doubled, a null Id becomes an empty string, and each
                                // Id is followed by a comma. For Ids a and b, Idstr is "a,b,", the
                                // trailing comma is cut to give "a,b", and the replace gives
                                // "a','b", which the format turns into IN('a','b').
                                var Idstr = "";
                                foreach (var item in MemberBalanceModel)
                                {
                                    Idstr +=(item.Id ?? "").Replace("'", "''")+",";
                                }

                                string strIds= Idstr.Substring(0, Idstr.LastIndexOf(",")).Replace(",", "','");


                                var Istr = string.Format(" UPDATE tbl_member_balance_changesrecord SET Money=0 WHERE Id IN('{0}') ", strIds);
                                List<string> sqlArry = new List<string>();
                                sqlArry.Add(Istr);
                                // The statement runs at once through the Dapper write helper
                                // rather than _UnitOfWork, so no Commit follows. The records stay
                                // in the table with Money set to 0 instead of being deleted.
                                _GarvetraDapperWriteHelper.Instance.Execute(sqlArry);
                            }




                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据订单ID获取支付信息（自定义支付方式）
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public List<OrderPaymentPrintOutputDto> GetCustomOrderPaymentList(string orderID)
        {
            // All custom payment types are loaded once and matched in memory by PaymentCode.
            var payments = new CustomPaymentTypeService(_WorkContext).AllPaymentList();
            var paymentlist = new List<OrderPaymentPrintOutputDto>();
            // Only payments above zero for this company and order are read; a payment whose code
            // has no matching type is skipped.
            foreach (var item in _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderID && p.PayAmount > 0))
            {
                var payment = payments.FirstOrDefault(p => p.PaymentCode == item.PaymentCode);
                if (payment != null)
                {
                    paymentlist.Add(new OrderPaymentPrintOutputDto()
                    {
                        PaymentName = payment.PaymentName,
                        PayAmount = item.PayAmount.RemoveZeroNum(),
                        PayContent = item.PayContent
                    });
                }
            }
           // 重新汇总
              var result = new List<OrderPaymentPrintOutputDto>();

              // With no matched payments, the empty result list is returned, never null.
              if (paymentlist != null && paymentlist.Any())
              {
                  // Cash PayContent values are totalled before grouping, because the grouped rows
                  // keep only the name and the summed amount. Convert.ToDecimal throws a
                  // FormatException on a PayContent that is not a number.
                  decimal cashprice = 0;
                  foreach (var item in paymentlist)
                  {
                      if(item.PaymentName=="现金" && !string.IsNullOrEmpty(item.PayContent))
                      {
                          cashprice = cashprice + Convert.ToDecimal(item.PayContent);
                      }
                  }

                  // Rows with the same PaymentName merge into one with PayAmount summed;
                  // PayContent is not set here and stays null.
                  result = paymentlist.GroupBy(it => new { it.PaymentName }).Select(g => new OrderPaymentPrintOutputDto
                  {
                      PaymentName = g.Key.PaymentName,
                      PayAmount = g.Sum(it => it.PayAmount),
                  }).ToList();

                  // For cash payments of 50 and 30 with PayContent "60" and "40", cashprice is
                  // 100. The single cash row then gets PayAmount 80 and a PayContent built from
                  // 100.
                  if (cashprice > 0)
	              {
		               foreach (var item in result)
                       {
                           if (item.PaymentName == "现金")
                           {
                               item.PayContent = cashprice.RemoveZero();
                           }
                       }
	              }


              }
           // 返回结果
            return result;
        }

      
    }
}
