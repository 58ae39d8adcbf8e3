/*
 * Produces bill numbers for documents such as sales, stock-in and recharge bills. The main entry
 * point, the AutoGenerateBillCode overload that takes a connection string, makes up to three
 * attempts to draw a sequential number from a counter row in the sys_bill_rule table, kept per
 * company and bill type. If every attempt returns empty, it falls back to a prefix plus a
 * timestamp and random digits. All calls in the process share one static lock around the counter's
 * read, increment and write. Other helpers build a code from a prefix and an existing bill ID, or
 * derive a batch number from a stock-in code.
 */
using System;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Application
{
    public class SingleNumGenerator
    {
        /// <summary>
        /// Static, so this single lock object covers the counter update for all callers, companies
        /// and bill types within this process, not one lock per company or type.
        /// </summary>
        private static readonly object Locker = new object();

        /// <summary>
        /// 生成票号
        /// </summary>
        /// <param name="connString">数据库连接串</param>
        /// <param name="CompID">企业ID</param>
        /// <param name="bt">[BillTypeEnum] 单据类型（销售单、进货单）</param>
        /// <returns>[string]</returns>
        public static string AutoGenerateBillCode(string connString, int CompID, BillTypeEnum bt)
        {
            string str = string.Empty;
            // Counts database attempts, and the loop stops at the first non-empty code or after
            // three calls. A failed query and a missing rule row both yield empty, so a company
            // with no rule for this type still makes three calls before the fallback.
            int times = 0;
            do
            {
                // The byte cast widens to int, so this call binds to the counter-based overload
                // rather than the enum-based one.
                str = GetGenerateBillCodeByAuto(connString, CompID, (byte)bt);
                times++;
            } while (string.IsNullOrEmpty(str) && times < 3);

            if (string.IsNullOrEmpty(str))
            {
                // Needs no database: the BillTypeEnum argument selects the timestamp-and-random
                // overload, so the code is neither sequential nor tied to CompID.
                str = GetGenerateBillCodeByAuto(connString, bt);
            }
            return str;
        }

        /// <summary>
        /// 生成票号
        /// </summary>
        /// <param name="billId">对应的单据ID</param>
        /// <param name="bt">单据类型（销售单、进货单）</param>
        /// <returns>[string]</returns>
        public static string AutoGenerateBillCode(string billId, BillTypeEnum bt = BillTypeEnum.SellingCard)
        {
            string str = string.Empty;
            // Puts a fixed prefix for the type in front of billId, which is left unchanged. Types
            // not listed here, including the default SellingCard, get XF, so a call with only
            // billId "1001" returns "XF1001". Display and StockStorageExchange both give the DB
            // prefix.
            switch (bt)
            {
                case BillTypeEnum.Instock://入库单
                    str = string.Format("JH{0}", billId);
                    break;
                case BillTypeEnum.Display:
                    str = string.Format("DB{0}", billId);
                    break;
                case BillTypeEnum.Sales:
                    str = string.Format("BS{0}", billId);
                    break;
                case BillTypeEnum.Outorder:
                    str = string.Format("BY{0}", billId);
                    break;
                case BillTypeEnum.EditCamera:
                    str = string.Format("KCDB{0}", billId);
                    break;
                case BillTypeEnum.Return://退货
                    str = string.Format("TH{0}", billId);
                    break;
                case BillTypeEnum.Recharge://充值
                    str = string.Format("CZ{0}", billId);
                    break;
                case BillTypeEnum.BindingMember://充值开卡
                    str = string.Format("BD{0}", billId);
                    break;
                case BillTypeEnum.CardConsume://卡消费
                    str = string.Format("CC{0}", billId);
                    break;
                case BillTypeEnum.Exchange://兑换赠品
                    str = string.Format("DH{0}", billId);
                    break;
                case BillTypeEnum.InitialSales://期初单
                    str = string.Format("XT{0}", billId);
                    break;
                case BillTypeEnum.IntegralGiveout://积分发放
                    str = string.Format("SC{0}", billId);
                    break;
                case BillTypeEnum.IntegralGift://积分充值
                    str = string.Format("PT{0}", billId);
                    break;
                case BillTypeEnum.CheckGoods://商品盘点
                    str = string.Format("KSMD{0}", billId);
                    break;
                case BillTypeEnum.AllocateGoods://商品调拨
                    str = string.Format("JY{0}", billId);
                    break;
                case BillTypeEnum.CardReChange://会员卡变更
                    str = string.Format("CD{0}", billId);
                    break;
                case BillTypeEnum.AccountInfoSurplus://资金收支(收)
                    str = string.Format("SK{0}", billId);
                    break;
                case BillTypeEnum.AccountInfoCost://资金收支(支)
                    str = string.Format("YQ{0}", billId);
                    break;
                case BillTypeEnum.AccountInfoDebt://欠账还款
                    str = string.Format("WX{0}", billId);
                    break;
                case BillTypeEnum.AllotInventory://门店直通
                    str = string.Format("ZZMD{0}", billId);
                    break;
                case BillTypeEnum.SellChannelExchange://门店销补
                    str = string.Format("SMDC{0}", billId);
                    break;
                case BillTypeEnum.StockStorageExchange://仓库销补
                    str = string.Format("DB{0}", billId);
                    break;
                case BillTypeEnum.Stockout://出库单
                    str = string.Format("CK{0}", billId);
                    break;
                case BillTypeEnum.Waybill://运货单
                    str = string.Format("YH{0}", billId);
                    break;
                case BillTypeEnum.Stockin://入库单
                    str = string.Format("RK{0}", billId);
                    break;
                default:
                    str = string.Format("XF{0}", billId);
                    break;
            }
            return str;
        }

        /// <summary>
        /// 生成票号
        /// </summary>
        /// <param name="connString">数据库连接串</param>
        /// <param name="CompID">企业ID</param>
        /// <param name="bt">单据类型（销售单、进货单）</param>
        /// <returns>[string]</returns>
        public static string GetGenerateBillCodeByAuto(string connString, int CompID, int bt)
        {
            string str = string.Empty;
            try
            {
                // A new helper is built from the given connection string on every call.
                GarvetraDapperHelper dapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, connString);
                // The read, increment and update below must run as one unit, or two threads could
                // read the same BillMax and issue the same number.
                lock (Locker)
                {
                    // The row for this company and bill type holds the prefix (BillStart), the
                    // date of the last issued number (BillDate) and the counter (BillMax). If no
                    // row comes back, the null check or the catch leaves the result empty.
                    var bill = dapperHelper.Instance.Single<SysBillRule>("select * from sys_bill_rule where CompID=@CompID and BillKey=@BillKey",
                        new { CompID = CompID, BillKey = bt });

                    if (bill != null)
                    {
                        // The date comes from the database server's clock, not the application
                        // host, so the daily reset follows the server's day boundary.
                        DateTime now = dapperHelper.Instance.Single<DateTime>("select NOW()", new { });
                        // The counter restarts each day. If BillMax is 41 and BillDate equals
                        // today's value, BillMax becomes 42. On the first call of a new day it is
                        // reset to 1 and BillDate moves to today.
                        if (now.ToShortValue() == bill.BillDate)
                        {
                            bill.BillMax += 1;
                        }
                        else
                        {
                            bill.BillMax = 1;
                            bill.BillDate = now.ToShortValue();
                        }

                        // Only BillDate and BillMax are written back, and the row is matched by
                        // its own CompID and BillKey. If this throws, the catch returns empty even
                        // though the counter was already changed in memory.
                        dapperHelper.Instance.Update<SysBillRule>(bill, "sys_bill_rule", string.Format("CompID={0} AND BillKey='{1}'", bill.CompID, bill.BillKey), "BillDate,BillMax".Split(','));

                        // The code is BillStart, then BillDate, then the counter left-padded with
                        // zeros to six digits, so a counter of 42 gives "000042". Above 999999 no
                        // padding is added and the code grows longer.
                        str = string.Format("{0}{1}{2}", bill.BillStart, bill.BillDate, bill.BillMax.ToString().PadLeft(6, '0'));
                    }
                }
            }
            catch
            {
                // Any exception becomes an empty string, which the connection-string
                // AutoGenerateBillCode treats as the signal to retry.
                str = string.Empty;
            }

            return str;
        }

        /// <summary>
        /// 生成票号
        /// </summary>
        /// <param name="connString">数据库连接串</param>
        /// <param name="bt">单据类型（销售单、进货单）</param>
        /// <returns>[string]</returns>
        public static string GetGenerateBillCodeByAuto(string connString, BillTypeEnum bt)
        {
            string str = string.Empty;
            // Each case joins a prefix, the local time as yyyyMMddHHmmss and a random number from
            // 1000 to 9998, so JH is followed by 18 digits. Unlike the billId overload, this
            // switch has SalesOrder (ZC) and BatchGoodsAppend (PLGJ) cases. The later types are
            // not listed and fall to XF.
            switch (bt)
            {
                case BillTypeEnum.Instock://入库单
                    str = string.Format("JH{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;
                case BillTypeEnum.Display:
                    str = string.Format("DB{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;
                case BillTypeEnum.Sales:
                    str = string.Format("BS{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;
                case BillTypeEnum.SalesOrder:     //零售单
                    str = string.Format("ZC{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;

                case BillTypeEnum.Outorder:
                    str = string.Format("BY{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;
                case BillTypeEnum.EditCamera:
                    str = string.Format("KCDB{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;
                case BillTypeEnum.Return://退货
                    str = string.Format("TH{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;
                case BillTypeEnum.Recharge://充值
                    str = string.Format("CZ{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;
                case BillTypeEnum.BindingMember://充值开卡
                    str = string.Format("BD{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;
                case BillTypeEnum.CardConsume://卡消费
                    str = string.Format("CC{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;
                case BillTypeEnum.Exchange://兑换赠品
                    str = string.Format("DH{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;
                case BillTypeEnum.InitialSales://期初单
                    str = string.Format("XT{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;
                case BillTypeEnum.BatchGoodsAppend:
                    str = string.Format("PLGJ{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;
                default:
                    str = string.Format("XF{0}", (DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString()));
                    break;
            }

            return str;
        }

        public static string AutoBatchNo(string StockIn)
        {
            // Replaces the first two characters of the stock-in code with PC, so "RK000123"
            // becomes "PC000123". StockIn must be non-null and at least two characters long, or
            // Substring throws.
            return string.Format("{0}{1}", "PC",StockIn.Substring(2, StockIn.Length - 2));
        }

        public static string AutoQrCodeNo()
        {
            return "";
        }
    }
}
