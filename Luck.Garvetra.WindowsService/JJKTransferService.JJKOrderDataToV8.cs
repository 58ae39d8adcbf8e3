/*
 * Copies one company's consumption orders from a JJK source database into a V8 database,
 * rebuilding each order as an order row, per-channel payment rows, a delivery row and its order
 * lines. The single public method first checks that both companies, their master shops' admin
 * users and the supplied admin credentials all match, then loads all of the company's source
 * orders, order lines, money logs, point logs and staff into memory. It then walks backward one
 * calendar month at a time, starting from the month of the newest order or from the month stored
 * in the transfer log. Each month is written inside its own transaction on the V8 connection. A
 * failed month stops the walk. The month to resume from is then written to the transfer log
 * through _JJKServerDapperHelper, so a later call continues from there.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.DTO;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Server.Domain.Entities.JJKData;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Luck.Garvetra.WindowsService
{
    /// <summary>
    /// 久久客数据迁移新纳客V8
    /// </summary>
    public partial class JJKTransferService
    {
        /// <summary>
        /// 迁移久久客订单数据到到新纳客V8及功能模块
        /// </summary>
        /// <param name="JJKCompCode">久久客企业编码</param>
        /// <param name="JJKAccount">久久客企业管理员登录账户</param>
        /// <param name="JJKPassword">久久客企业管理员登录密码</param>
        /// <param name="V8CompCode">新纳客V8企业编码</param>
        /// <param name="V8Account">新纳客V8企业管理员登录账户</param>
        /// <param name="V8Password">新纳客V8企业管理员登录密码</param>
        /// <param name="UserName">操作员工姓名</param>
        public ToResultJson JJKOrderDataToV8(string JJKCompCode, string JJKAccount, string JJKPassword,
            string V8CompCode, string V8Account, string V8Password, string UserName)
        {
            // Overall outcome. It is set true after a month succeeds or is empty, and false after
            // a failure. Both the walk-back loop and the final ToResultJson choice read it.
            bool result = false;
            // Stays empty on success. On failure it holds the logged error text, and notes about a
            // failed transfer-log update are appended to it. When it is non-empty it becomes the
            // returned message.
            string strResult = string.Empty;
            // Cutoff in the same numeric date form that ToShortValue produces and that
            // TaskOrderStartTime stores. Month windows whose end is at or before it are not
            // migrated. The stored progress is also compared against it to decide whether the
            // migration has already finished.
            long Todaytime = 20170801;
            try
            {
                // Every precondition failure below returns status 0 with code "009901" and does
                // not touch either database. Only the migration loop itself can produce code
                // "009902".
                JJK_CompInfo jJKCompInfo = GetJJKCompInfo(JJKCompCode);
                if (jJKCompInfo == null || jJKCompInfo.Id <= 0)
                {
                    return new ToResultJson(0, "009901", "久久客企业信息不存在");

                }
                // The transfer log row links this source company to its V8 counterpart and holds
                // the resume point for orders. Without it the company data has not been migrated
                // yet, so orders cannot be attached.
                JJK_TransferLog transferLog = GetTransferLog(jJKCompInfo.Id);
                if (transferLog == null || string.IsNullOrWhiteSpace(transferLog.Id))
                {
                    return new ToResultJson(0, "009901", "未查询到该久久客企业迁移到新纳客V8的记录，请先迁移企业数据");
                }
                // A stored TaskOrderStartTime of 1 is treated as fully migrated.
                if (transferLog.TaskOrderStartTime == 1)
                {
                    return new ToResultJson(0, "009901", "该企业消费订单数据已迁移，不可进行此操作");
                }
                // Any stored value between 0 and Todaytime (both exclusive) also counts as
                // finished. 0 means orders were never started. A value at or above Todaytime is a
                // resume point from an earlier, unfinished run.
                if (transferLog.TaskOrderStartTime < Todaytime && transferLog.TaskOrderStartTime > 0)
                {
                    return new ToResultJson(0, "009901", "该企业消费订单数据已迁移（暂只迁移" + Todaytime.ToString() + "年之后的数据）");

                }
                // Source connection string for the company's own JJK data, looked up by the source
                // company Id.
                string jjkConStr = GetJJKSoftConnString(jJKCompInfo.Id);
                if (string.IsNullOrWhiteSpace(jjkConStr))
                {
                    return new ToResultJson(0, "009901", "久久客企业数据库连接信息不存在");
                }
                // The V8 company is looked up by its code. Its ID becomes the CompID on every
                // inserted row, and its connection details decide the target database.
                CompInfo v8CompInfo = GetV8CompInfo(V8CompCode);
                if (v8CompInfo == null || v8CompInfo.ID <= 0)
                {
                    return new ToResultJson(0, "009901", "新纳客V8企业信息不存在");
                }
                // The target connection string is built from the company's database server id and
                // its decrypted DbInfo. The same string is reused later to open one raw
                // MySqlConnection per month.
                string v8ConStr = DBConnectionStrings.GetConnectionStringByMySQL(v8CompInfo.DBServerID, SecureHelper.DecryptConnectionString(v8CompInfo.DbInfo));
                // These helpers are used only for the reads below. The writes go through a
                // separate MySqlConnection, so they can share one transaction per month.
                GarvetraDapperHelper jjkGarvetraDapperHelper_init = new GarvetraDapperHelper(DatabaseType.MySql, jjkConStr);
                GarvetraDapperHelper v8GarvetraDapperHelper_init = new GarvetraDapperHelper(DatabaseType.MySql, v8ConStr);
                // The source master shop. Orders placed in it are moved to the V8 master shop
                // instead of keeping their own ShopID.
                JJK_ShopInfo jjk_shopinfo = jjkGarvetraDapperHelper_init.Instance.Single<JJK_ShopInfo>(string.Format("select * from tbl_shop where IsMasterShop=1 and CompID={0}", jJKCompInfo.Id));
                // The source admin user. Its Id is swapped for the V8 admin's Id wherever an order
                // or payment was created by it. Its stored password is also checked against the
                // supplied JJK credentials.
                JJK_MasterInfo jjk_adminmaster = jjkGarvetraDapperHelper_init.Instance.Single<JJK_MasterInfo>(string.Format("select * from tbl_master where MasterAccount='admin' and CompID={0}", jJKCompInfo.Id));
                if (jjk_adminmaster == null || string.IsNullOrWhiteSpace(jjk_adminmaster.Id))
                {
                    return new ToResultJson(0, "009901", "该久久客企业管理员信息不存在");
                }
                // The V8 master shop and V8 admin user, queried the same way on the target side,
                // are the replacement values for the source master shop and admin.
                Luck.Garvetra.Domain.Entities.ShopInfo v8shopInfo = v8GarvetraDapperHelper_init.Instance.Single<Luck.Garvetra.Domain.Entities.ShopInfo>(string.Format("select * from tbl_shop where IsMasterShop=1 and CompID={0}", v8CompInfo.ID));
                Luck.Garvetra.Domain.Entities.Master v8_adminmaster = v8GarvetraDapperHelper_init.Instance.Single<Luck.Garvetra.Domain.Entities.Master>(string.Format("select * from tbl_user where UserAccount='admin' and CompID={0}", v8CompInfo.ID));
                if (v8_adminmaster == null || string.IsNullOrWhiteSpace(v8_adminmaster.Id))
                {
                    return new ToResultJson(0, "009901", "该新纳客企业管理员信息不存在");
                }
                // The account must match exactly, since Equals is ordinal and case-sensitive. The
                // password is hashed with JJKMD5 and compared ordinally with the stored hash, so
                // the caller must give the plain password.
                if (jjk_adminmaster.MasterAccount.Equals(JJKAccount) == false || string.CompareOrdinal(SecureHelper.JJKMD5(JJKPassword), jjk_adminmaster.Password) != 0)
                {
                    return new ToResultJson(0, "009901", "该久久客企业管理员账户或者密码不正确");
                }
                // The V8 side uses the MD5 helper instead of JJKMD5, because the two systems store
                // their hashes differently.
                if (v8_adminmaster.UserAccount.Equals(V8Account) == false || string.CompareOrdinal(SecureHelper.MD5(V8Password), v8_adminmaster.Password) != 0)
                {
                    return new ToResultJson(0, "009901", "该新纳客企业管理员账户或者密码不正确");
                }
                // Bounds of the current month window as "yyyy-MM-dd HH:mm:ss" text. The start is
                // inclusive and the end is exclusive. They are reparsed with Convert.ToDateTime
                // wherever a comparison is needed.
                string begintime = "";
                string endtime = "";
                // All source staff, money logs, point logs, orders and order lines for the company
                // are loaded once. Every monthly window and every lookup below filters these
                // in-memory lists and does not query again.
                List<JJK_MasterInfo> jjk_Masterinfos = jjkGarvetraDapperHelper_init.Instance.Get<JJK_MasterInfo>(string.Format("select * from tbl_master where CompID={0}", jJKCompInfo.Id));
                List<JJK_MoneyLogInfo> jjk_MoneyLoginfos = jjkGarvetraDapperHelper_init.Instance.Get<JJK_MoneyLogInfo>(string.Format("select * from tbl_moneylog where CompID={0}", jJKCompInfo.Id));
                List<JJK_PointLogInfo> jjk_PointLoginfos = jjkGarvetraDapperHelper_init.Instance.Get<JJK_PointLogInfo>(string.Format("select * from tbl_pointlog where CompID={0}", jJKCompInfo.Id));
                // Sorted newest first, so FirstOrDefault below yields the most recent order, whose
                // month is where a first run starts.
                List<JJK_OrderLogInfo> jjk_orderLoginfos = jjkGarvetraDapperHelper_init.Instance.Get<JJK_OrderLogInfo>(string.Format("select * from tbl_orderlog where CompID={0} order by CreateTime desc ", jJKCompInfo.Id));
                // Lines are filtered later by their own CreateTime, not by their order's time.
                // They are linked back to an order through OrderCode matching BillCode.
                List<JJK_OrderDetailInfo> jjk_orderdetalinfos = jjkGarvetraDapperHelper_init.Instance.Get<JJK_OrderDetailInfo>(string.Format("select * from tbl_orderdetail where CompID={0}", jJKCompInfo.Id));
                // With no source orders at all, nothing is written and the transfer log is left
                // untouched. The call still reports success with a message saying there is no
                // order data.
                if (jjk_orderLoginfos != null && jjk_orderLoginfos.Any())
                {
                    // 0 means no earlier run, so the starting month comes from the newest order.
                    // Any other value reaching this point is a resume point left by a previous
                    // run.
                    if (transferLog.TaskOrderStartTime == 0)
                    {
                        // The newest order's CreateTime is cut down to the first day of its month
                        // at midnight, and the window end is one month later. An order in the
                        // middle of month M gives the window from the first of M up to the first
                        // of M+1.
                        JJK_OrderLogInfo jjk_orderLoginfo = jjk_orderLoginfos.FirstOrDefault();
                        DateTime CreateTime = Convert.ToDateTime(jjk_orderLoginfo.CreateTime);
                        begintime = CreateTime.ToString("yyy-MM-01 00:00:00");
                        CreateTime = Convert.ToDateTime(begintime);
                        CreateTime = CreateTime.AddMonths(1);
                        endtime = CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        // Six zeros are appended to the stored day number as the time of day, and
                        // NumberToDate turns the result into the window-start text. The window
                        // then covers the one month that begins on that stored day.
                        begintime = StringExtension.NumberToDate(transferLog.TaskOrderStartTime.ToString() + "000000", "yyyy-MM-dd HH:mm:ss");
                        DateTime CreateTime = Convert.ToDateTime(begintime);
                        CreateTime = CreateTime.AddMonths(1);
                        endtime = CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    // Months are processed only while the window's end is above the cutoff. If the
                    // very first window already ends at or before Todaytime, the loop body never
                    // runs, and the stored resume point becomes that window's start.
                    bool istrst = Todaytime < Convert.ToDateTime(endtime).ToShortValue();
                    // Each pass migrates one month. After a success the window steps back one
                    // month. After a failure the loop stops, leaving begintime on the month that
                    // failed.
                    while (istrst)
                    {
                        // Counts the orders visited in this month, including ones skipped for a
                        // blank BillCode. It is used only in the failure message to show how far
                        // the month got.
                        int tranferOrdernum = 0;
                        // A fresh connection and transaction are used for each month. A failure
                        // rolls back only that month, and earlier months already committed stay in
                        // place.
                        using (MySqlConnection mySqlConnection = new MySqlConnection(v8ConStr))
                        {
                            mySqlConnection.Open();
                            IDbTransaction importtDbTransaction_orders = mySqlConnection.BeginTransaction();
                            try
                            {
                                // Both filters use the half-open range from begintime up to
                                // endtime. A record stamped exactly at the first of a month
                                // therefore belongs to that month and not to the previous one.
                                List<JJK_OrderLogInfo> tranferOrderLog = jjk_orderLoginfos.Where(p => Convert.ToDateTime(p.CreateTime) >= Convert.ToDateTime(begintime) && Convert.ToDateTime(p.CreateTime) < Convert.ToDateTime(endtime)).ToList();
                                List<JJK_OrderDetailInfo> tranferOrderDetailLog = jjk_orderdetalinfos.Where(p => Convert.ToDateTime(p.CreateTime) >= Convert.ToDateTime(begintime) && Convert.ToDateTime(p.CreateTime) < Convert.ToDateTime(endtime)).ToList();
                                // An empty month writes nothing. result still becomes true, so the
                                // loop simply moves on to the previous month.
                                if (tranferOrderLog != null && tranferOrderLog.Any())
                                {
                                    List<OrderLog> v8orderLoginfos = new List<OrderLog>();
                                    List<OrderPayment> v8orderPaymentinfos = new List<OrderPayment>();
                                    List<WxMallOrderReceivingWay> v8orderwayinfos = new List<WxMallOrderReceivingWay>();
                                    foreach (JJK_OrderLogInfo item in tranferOrderLog)
                                    {
                                        tranferOrdernum++;
                                        // Orders without a BillCode are skipped entirely. They get
                                        // no order row, no payments and no delivery row, because
                                        // every later lookup keys on BillCode.
                                        if (!string.IsNullOrWhiteSpace(item.BillCode))
                                        {
                                            // TotalNum is the number of line rows for this bill
                                            // across all loaded lines, not the sum of their
                                            // quantities. An order with three line rows of two
                                            // items each gets 3.
                                            int totalnum = jjk_orderdetalinfos.Where(p => p.OrderCode == item.BillCode).Count();

                                            #region 积分及余额变动
                                            // CurrentMoney and CurrentPoint on the new order are
                                            // the member's balances after this order. They stay 0
                                            // when no matching log exists or when the log list is
                                            // null.
                                            decimal memPoint = 0;
                                            decimal memMoney = 0;
                                            if (jjk_PointLoginfos != null)
                                            {
                                                // The first choice is the first point log tied to
                                                // this bill, whose EndPoint is the balance right
                                                // after the order.
                                                JJK_PointLogInfo jJk_PointLoginfo = jjk_PointLoginfos.Find(p => p.BillCode == item.BillCode);
                                                if (jJk_PointLoginfo != null && !string.IsNullOrWhiteSpace(jJk_PointLoginfo.Id))
                                                {
                                                    memPoint = jJk_PointLoginfo.EndPoint;
                                                }
                                                else
                                                {
                                                    // If no log is tied to this bill, the fallback is
                                                    // the member's latest point log at or before the
                                                    // order time. For example, logs at days 3 and 9 and
                                                    // an order on day 7 give day 3's EndPoint.
                                                    if (jjk_PointLoginfos.Any(p => p.MemID == item.MemID && Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)))
                                                    {
                                                        jJk_PointLoginfo = jjk_PointLoginfos.Where(p => p.MemID == item.MemID && Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)).OrderByDescending(p => Convert.ToDateTime(p.CreateTime)).First();
                                                        if (jJk_PointLoginfo != null && !string.IsNullOrWhiteSpace(jJk_PointLoginfo.Id))
                                                        {
                                                            memPoint = jJk_PointLoginfo.EndPoint;
                                                        }
                                                    }
                                                }
                                            }
                                            if (jjk_MoneyLoginfos != null)
                                            {
                                                // The balance is taken the same way as points, using
                                                // money logs and EndMoney: first the log tied to
                                                // this bill, then the member's latest log at or
                                                // before the order.
                                                JJK_MoneyLogInfo jJk_MoneyLoginfo = jjk_MoneyLoginfos.Find(p => p.BillCode == item.BillCode);
                                                if (jJk_MoneyLoginfo != null && !string.IsNullOrWhiteSpace(jJk_MoneyLoginfo.Id))
                                                {
                                                    memMoney = jJk_MoneyLoginfo.EndMoney;
                                                }
                                                else
                                                {
                                                    if (jjk_MoneyLoginfos.Any(p => p.MemID == item.MemID && Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)))
                                                    {
                                                        jJk_MoneyLoginfo = jjk_MoneyLoginfos.Where(p => p.MemID == item.MemID && Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)).OrderByDescending(p => Convert.ToDateTime(p.CreateTime)).First();
                                                        if (jJk_MoneyLoginfo != null && !string.IsNullOrWhiteSpace(jJk_MoneyLoginfo.Id))
                                                        {
                                                            memMoney = jJk_MoneyLoginfo.EndMoney;
                                                        }
                                                    }
                                                }
                                            }

                                            #endregion 积分及余额变动
                                            //订单表
                                            Luck.Garvetra.Domain.Entities.OrderLog v8orderLoginfo = new Luck.Garvetra.Domain.Entities.OrderLog()
                                            {
                                                Id = item.Id,
                                                BillCode = item.BillCode,                                    
                                                IsResting = (int)item.IsResting,
                                                OrderType = (int)item.OrderType,
                                                HandCode = item.HandCode,
                                                MemID = item.MemID,
                                                TotalNum = totalnum,
                                                TotalMoney = item.TotalMoney,
                                                DiscountMoney = item.DiscountMoney,
                                                TotalPoint = item.TotalPoint,
                                                Profit = item.Profit,
                                                Remark = item.Remark,
                                                RevokeState = (int)item.RevokeState,
                                                RevokeUid = item.RevokeMaserID,
                                                RevokeTime = string.IsNullOrWhiteSpace(item.RevokeTime) ? 0 : Convert.ToDateTime(item.RevokeTime).ToLongValue(),
                                                RevokeRemark = item.RevokeRemark,
                                                Source = item.OrderSource,
                                                Status = item.Status,
                                                WriteOffStatus = (int)item.IsVerification,
                                                LogisticsWay = (int)item.Distribution,
                                                Postage = item.Freight,
                                                LastStatus = item.Status,
                                                CreateUid = item.MasterID,
                                                CreateTime = string.IsNullOrWhiteSpace(item.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(item.CreateTime).ToLongValue(),
                                                CurrentMoney = memMoney,
                                                CurrentPoint = memPoint,
                                                CouponAmount = item.VolumeMoney,
                                                ShopID = item.ShopID,
                                                CompID = v8CompInfo.ID
                                            };
                                            // Only the source master shop is remapped. Orders from
                                            // any other shop keep their original ShopID.
                                            if (v8orderLoginfo.ShopID == jjk_shopinfo.Id)
                                            {
                                                v8orderLoginfo.ShopID = v8shopInfo.Id;
                                            }
                                            // Likewise, only orders created by the source admin
                                            // get the V8 admin as CreateUid. Other creators keep
                                            // their source Id.
                                            if (v8orderLoginfo.CreateUid == jjk_adminmaster.Id)
                                            {
                                                v8orderLoginfo.CreateUid = v8_adminmaster.Id;
                                            }
                                            v8orderLoginfos.Add(v8orderLoginfo);

                                            // Payment rows are built only for orders whose
                                            // IsResting is 1. Other orders still get an order row
                                            // and a delivery row below, but no payments.
                                            if (item.IsResting == 1)
                                            {
                                                // Template holding the fields shared by all of this
                                                // order's payment rows. Each channel below copies it
                                                // and fills in Id, OrderStatus, PaymentCode and
                                                // PayAmount, with PayContent added for points and
                                                // other payments. The template itself is never
                                                // inserted.
                                                Luck.Garvetra.Domain.Entities.OrderPayment v8orderPaymentinfo = new OrderPayment()
                                                {
                                                    OrderType = (int)item.OrderType,
                                                    OrderID = item.Id,
                                                    CreateTime = string.IsNullOrWhiteSpace(item.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(item.CreateTime).ToLongValue(),
                                                    ShopID = item.ShopID,
                                                    CompID = v8CompInfo.ID,
                                                    CreateUid = item.MasterID,
                                                    MemID = item.MemID,
                                                };
                                                // The same master-shop and admin remapping as on the
                                                // order row, so payments line up with the order's
                                                // shop and creator.
                                                if (v8orderPaymentinfo.ShopID == jjk_shopinfo.Id)
                                                {
                                                    v8orderPaymentinfo.ShopID = v8shopInfo.Id;
                                                }
                                                if (v8orderPaymentinfo.CreateUid == jjk_adminmaster.Id)
                                                {
                                                    v8orderPaymentinfo.CreateUid = v8_adminmaster.Id;
                                                }
                                                // Every channel with a positive amount follows three
                                                // cases. OrderType 3 gives a single negative row
                                                // with OrderStatus 1. A revoked order gives a
                                                // positive row with status 0 and a matching negative
                                                // row with status 1, so a revoked order paid 50 nets
                                                // to zero. Any other order gives a single positive
                                                // row with status 0.
                                                if (item.PayMoney > 0)
                                                {
                                                    if (item.OrderType == 3)
                                                    {
                                                        OrderPayment paymentother = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        // Every payment row gets a new id from IdWorker,
                                                        // unlike order and line rows, which reuse their
                                                        // source Id.
                                                        paymentother.Id = IdWorker.Current.nextId();
                                                        paymentother.OrderStatus = 1;
                                                        paymentother.PaymentCode = "002";
                                                        paymentother.PayAmount = item.PayMoney * -1;
                                                        v8orderPaymentinfos.Add(paymentother);
                                                    }
                                                    else if (item.RevokeState == 1)
                                                    {
                                                        OrderPayment paymentother = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paymentother.Id = IdWorker.Current.nextId();
                                                        paymentother.OrderStatus = 0;
                                                        paymentother.PaymentCode = "002";
                                                        paymentother.PayAmount = item.PayMoney;
                                                        v8orderPaymentinfos.Add(paymentother);
                                                        OrderPayment paymentotheryt = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paymentotheryt.Id = IdWorker.Current.nextId();
                                                        paymentotheryt.OrderStatus = 1;
                                                        paymentotheryt.PaymentCode = "002";
                                                        paymentotheryt.PayAmount = item.PayMoney * -1;
                                                        v8orderPaymentinfos.Add(paymentotheryt);

                                                    }
                                                    else
                                                    {
                                                        OrderPayment paymentother = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paymentother.Id = IdWorker.Current.nextId();
                                                        paymentother.OrderStatus = 0;
                                                        paymentother.PaymentCode = "002";
                                                        paymentother.PayAmount = item.PayMoney;
                                                        v8orderPaymentinfos.Add(paymentother);
                                                    }
                                                }
                                                // Same three cases for the cash amount, written
                                                // under payment code "001".
                                                if (item.PayCash > 0)
                                                {
                                                    if (item.OrderType == 3)
                                                    {
                                                        OrderPayment paymentcash = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paymentcash.Id = IdWorker.Current.nextId();
                                                        paymentcash.OrderStatus = 1;
                                                        paymentcash.PaymentCode = "001";
                                                        paymentcash.PayAmount = item.PayCash * -1;
                                                        v8orderPaymentinfos.Add(paymentcash);
                                                    }
                                                    else if (item.RevokeState == 1)
                                                    {
                                                        OrderPayment paymentcash = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paymentcash.Id = IdWorker.Current.nextId();
                                                        paymentcash.OrderStatus = 0;
                                                        paymentcash.PaymentCode = "001";
                                                        paymentcash.PayAmount = item.PayCash;
                                                        v8orderPaymentinfos.Add(paymentcash);
                                                        OrderPayment paymentcashyt = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paymentcashyt.Id = IdWorker.Current.nextId();
                                                        paymentcashyt.OrderStatus = 1;
                                                        paymentcashyt.PaymentCode = "001";
                                                        paymentcashyt.PayAmount = item.PayCash * -1;
                                                        v8orderPaymentinfos.Add(paymentcashyt);


                                                    }
                                                    else
                                                    {
                                                        OrderPayment paymentcash = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paymentcash.Id = IdWorker.Current.nextId();
                                                        paymentcash.OrderStatus = 0;
                                                        paymentcash.PaymentCode = "001";
                                                        paymentcash.PayAmount = item.PayCash;
                                                        v8orderPaymentinfos.Add(paymentcash);
                                                    }
                                                }
                                                // Same three cases for the PayUnion amount, written
                                                // under code "004".
                                                if (item.PayUnion > 0)
                                                {
                                                    if (item.OrderType == 3)
                                                    {
                                                        OrderPayment paymentunion = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paymentunion.Id = IdWorker.Current.nextId();
                                                        paymentunion.OrderStatus = 1;
                                                        paymentunion.PaymentCode = "004";
                                                        paymentunion.PayAmount = item.PayUnion * -1;
                                                        v8orderPaymentinfos.Add(paymentunion);
                                                    }
                                                    else if (item.RevokeState == 1)
                                                    {
                                                        OrderPayment paymentunion = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paymentunion.Id = IdWorker.Current.nextId();
                                                        paymentunion.OrderStatus = 0;
                                                        paymentunion.PaymentCode = "004";
                                                        paymentunion.PayAmount = item.PayUnion;
                                                        v8orderPaymentinfos.Add(paymentunion);
                                                        OrderPayment paymentunionyt = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paymentunionyt.Id = IdWorker.Current.nextId();
                                                        paymentunionyt.OrderStatus = 1;
                                                        paymentunionyt.PaymentCode = "004";
                                                        paymentunionyt.PayAmount = item.PayUnion * -1;
                                                        v8orderPaymentinfos.Add(paymentunionyt);

                                                    }
                                                    else
                                                    {
                                                        OrderPayment paymentunion = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paymentunion.Id = IdWorker.Current.nextId();
                                                        paymentunion.OrderStatus = 0;
                                                        paymentunion.PaymentCode = "004";
                                                        paymentunion.PayAmount = item.PayUnion;
                                                        v8orderPaymentinfos.Add(paymentunion);
                                                    }
                                                }
                                                // Same three cases for the point payment, code
                                                // "003". PayAmount is the money value, and
                                                // PayContent keeps the number of points used as
                                                // text.
                                                if (item.PayPoint > 0)
                                                {
                                                    if (item.OrderType == 3)
                                                    {
                                                        OrderPayment paypoint = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paypoint.Id = IdWorker.Current.nextId();
                                                        paypoint.OrderStatus = 1;
                                                        paypoint.PaymentCode = "003";
                                                        paypoint.PayAmount = item.PayPoint * -1;
                                                        paypoint.PayContent = item.PayPointNum.ToString();
                                                        v8orderPaymentinfos.Add(paypoint);
                                                    }
                                                    else if (item.RevokeState == 1)
                                                    {
                                                        OrderPayment paypoint = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paypoint.Id = IdWorker.Current.nextId();
                                                        paypoint.OrderStatus = 0;
                                                        paypoint.PaymentCode = "003";
                                                        paypoint.PayAmount = item.PayPoint;
                                                        paypoint.PayContent = item.PayPointNum.ToString();
                                                        v8orderPaymentinfos.Add(paypoint);
                                                        OrderPayment paypointyt = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paypointyt.Id = IdWorker.Current.nextId();
                                                        paypointyt.OrderStatus = 1;
                                                        paypointyt.PaymentCode = "003";
                                                        paypointyt.PayAmount = item.PayPoint * -1;
                                                        paypointyt.PayContent = item.PayPointNum.ToString();
                                                        v8orderPaymentinfos.Add(paypointyt);
                                                    }
                                                    else
                                                    {
                                                        OrderPayment paypoint = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        paypoint.Id = IdWorker.Current.nextId();
                                                        paypoint.OrderStatus = 0;
                                                        paypoint.PaymentCode = "003";
                                                        paypoint.PayAmount = item.PayPoint;
                                                        paypoint.PayContent = item.PayPointNum.ToString();
                                                        v8orderPaymentinfos.Add(paypoint);
                                                    }
                                                }
                                                // Same three cases for PayOther. The payment code
                                                // depends on PayType: "001" becomes "020", "002"
                                                // becomes "010", and any other PayType leaves the
                                                // code empty. PayContent carries FlowNo.
                                                if (item.PayOther > 0)
                                                {
                                                    if (item.OrderType == 3)
                                                    {
                                                        OrderPayment payother = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        payother.Id = IdWorker.Current.nextId();
                                                        payother.OrderStatus = 1;
                                                        //001微信 002 支付宝
                                                        payother.PaymentCode = item.PayType == "001" ? "020" : (item.PayType == "002" ? "010" : "");
                                                        payother.PayAmount = item.PayOther * -1;
                                                        payother.PayContent = item.FlowNo;
                                                        v8orderPaymentinfos.Add(payother);
                                                    }
                                                    else if (item.RevokeState == 1)
                                                    {
                                                        OrderPayment payother = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        payother.Id = IdWorker.Current.nextId();
                                                        payother.OrderStatus = 0;
                                                        payother.PaymentCode = item.PayType == "001" ? "020" : (item.PayType == "002" ? "010" : "");
                                                        payother.PayAmount = item.PayOther;
                                                        payother.PayContent = item.FlowNo;
                                                        v8orderPaymentinfos.Add(payother);
                                                        OrderPayment payotheryt = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        payotheryt.Id = IdWorker.Current.nextId();
                                                        payotheryt.OrderStatus = 1;
                                                        //001微信 002 支付宝
                                                        payotheryt.PaymentCode = item.PayType == "001" ? "020" : (item.PayType == "002" ? "010" : "");
                                                        payotheryt.PayAmount = item.PayOther * -1;
                                                        payotheryt.PayContent = item.FlowNo;
                                                        v8orderPaymentinfos.Add(payotheryt);
                                                    }
                                                    else
                                                    {
                                                        OrderPayment payother = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<OrderPayment>(v8orderPaymentinfo);
                                                        payother.Id = IdWorker.Current.nextId();
                                                        payother.OrderStatus = 0;
                                                        payother.PaymentCode = item.PayType == "001" ? "020" : (item.PayType == "002" ? "010" : "");
                                                        payother.PayAmount = item.PayOther;
                                                        payother.PayContent = item.FlowNo;
                                                        v8orderPaymentinfos.Add(payother);
                                                    }
                                                }
                                            }
                                            //配送信息
                                            WxMallOrderReceivingWay v8orderway = new WxMallOrderReceivingWay()
                                            {
                                                Id = IdWorker.Current.nextId(),
                                                OrderID = v8orderLoginfo.Id,
                                                BillCode = v8orderLoginfo.BillCode,
                                                ConsigneeID = item.MemAddressID,
                                                ExpressNo = item.ExpressID,
                                                ExpressName = item.ExpressName,
                                                ExpressCode = item.ExpressType,
                                                DeliveryTime = string.IsNullOrWhiteSpace(item.ShipmentsTime) ? 0 : Convert.ToDateTime(item.ShipmentsTime).ToLongValue(),
                                                DeliveryUid = "",
                                                RemindCount = item.RemindNum,
                                                RemindTime = string.IsNullOrWhiteSpace(item.RemindTime) ? 0 : Convert.ToDateTime(item.RemindTime).ToLongValue(),
                                                CompID = v8CompInfo.ID,
                                                DeliveryStatus = 0,
                                            };
                                            // The delivery row starts as undelivered with no
                                            // DeliveryUid. A non-blank ShipmentsTime marks it
                                            // delivered and picks who delivered it.
                                            if (string.IsNullOrWhiteSpace(item.ShipmentsTime) == false)
                                            {
                                                v8orderway.DeliveryStatus = 1;
                                                // This compares the order's ShopID, already
                                                // rewritten by the master-shop remapping, against
                                                // the source master shop's Id. When they match, the
                                                // delivering user is the V8 admin.
                                                if (v8orderLoginfo.ShopID == jjk_shopinfo.Id)
                                                {
                                                    if (v8_adminmaster != null && string.IsNullOrWhiteSpace(v8_adminmaster.Id) == false)
                                                    {
                                                        v8orderway.DeliveryUid = v8_adminmaster.Id;
                                                    }
                                                }
                                                else
                                                {
                                                    // Otherwise the first source staff member whose
                                                    // ShopID equals the order's shop is taken as the
                                                    // deliverer. If the shop has no staff, DeliveryUid
                                                    // stays empty.
                                                    List<JJK_MasterInfo> masterInfos = jjk_Masterinfos.Where(p => p.ShopID == v8orderLoginfo.ShopID).ToList();
                                                    if (masterInfos != null && masterInfos.Any())
                                                    {
                                                        v8orderway.DeliveryUid = masterInfos[0].Id;
                                                    }
                                                }
                                            }
                                            // One delivery row is added for every order with a
                                            // BillCode, whether or not it was shipped or paid.
                                            v8orderwayinfos.Add(v8orderway);
                                        }
                                    }
                                    // Orders are inserted before their payments, delivery rows and
                                    // lines. Every statement runs on the month's transaction, so
                                    // any failure here undoes the whole month.
                                    foreach (string orderloginfo in SqlDbTool.GetInsertSqlArray<Luck.Garvetra.Domain.Entities.OrderLog>(v8orderLoginfos, "tbl_order_log"))
                                    {
                                        mySqlConnection.Execute(orderloginfo, null, importtDbTransaction_orders);
                                    }
                                    foreach (string orderpaymentinfo in SqlDbTool.GetInsertSqlArray<Luck.Garvetra.Domain.Entities.OrderPayment>(v8orderPaymentinfos, "tbl_order_payment"))
                                    {
                                        mySqlConnection.Execute(orderpaymentinfo, null, importtDbTransaction_orders);
                                    }
                                    foreach (string wxmalloorderwayinfo in SqlDbTool.GetInsertSqlArray<Luck.Garvetra.Domain.Entities.WxMallOrderReceivingWay>(v8orderwayinfos, "wx_mall_order_receiving_way"))
                                    {
                                        mySqlConnection.Execute(wxmalloorderwayinfo, null, importtDbTransaction_orders);
                                    }
                                    // Lines are collected after the order inserts and written last
                                    // in the same transaction.
                                    List<OrderDetail> v8orderdetailinfos = new List<OrderDetail>();
                                    foreach (JJK_OrderDetailInfo item in tranferOrderDetailLog)
                                    {
                                        if (!string.IsNullOrWhiteSpace(item.OrderCode))
                                        {
                                            // The owning order is searched in the full order list,
                                            // not only this month's orders. A line stamped in this
                                            // month can therefore attach to an order from another
                                            // month, while its OrderID still points at that
                                            // order's reused source Id.
                                            JJK_OrderLogInfo orderLoginfo = jjk_orderLoginfos.Find(p => p.BillCode == item.OrderCode);
                                            // Lines whose bill has no source order are dropped
                                            // without error.
                                            if (orderLoginfo != null && !string.IsNullOrWhiteSpace(orderLoginfo.Id))
                                            {
                                                // The line keeps its source Id. OverCount starts at
                                                // 0, and WriteOffTime becomes 0 when the source has
                                                // no verification time.
                                                Luck.Garvetra.Domain.Entities.OrderDetail v8orderdetailinfo = new Luck.Garvetra.Domain.Entities.OrderDetail()
                                                {
                                                    Id = item.Id,
                                                    OrderID = orderLoginfo.Id,
                                                    OrderCode = item.OrderCode,
                                                    GoodsType = (int)item.GoodsType,
                                                    BatchCode = item.BatchCode,
                                                    GoodsID = item.GoodsID,
                                                    GoodsCode = item.GoodsCode,
                                                    GoodsName = item.GoodsName,
                                                    PurchasePrice = item.PurchasePrice,
                                                    DiscountPrice = item.DiscountPrice,
                                                    Number = item.Number,
                                                    RefundableQty = item.RefundableQty,
                                                    TotalMoney = item.TotalMoney,
                                                    IsPoint = (int)item.IsPoint,
                                                    PointPercent = item.PointPercent,
                                                    Point = item.Point,
                                                    Profit = item.Profit,
                                                    Staff = item.Staff,
                                                    WriteOffCode = item.VerificationCode,
                                                    IsWriteOff = (int)item.IsVerification,
                                                    WriteOffTime = string.IsNullOrWhiteSpace(item.VerificationTime) ? 0 : Convert.ToDateTime(item.VerificationTime).ToLongValue(),
                                                    OverCount = 0,
                                                    CompID = v8CompInfo.ID
                                                };
                                                v8orderdetailinfos.Add(v8orderdetailinfo);
                                            }
                                        }
                                    }
                                    foreach (string orderdetailinfo in SqlDbTool.GetInsertSqlArray<Luck.Garvetra.Domain.Entities.OrderDetail>(v8orderdetailinfos, "tbl_order_detail"))
                                    {
                                        mySqlConnection.Execute(orderdetailinfo, null, importtDbTransaction_orders);
                                    }
                                    // Commit is reached only when the month had orders. An empty
                                    // month never executes a statement, and its uncommitted
                                    // transaction is released when the connection is disposed.
                                    importtDbTransaction_orders.Commit();
                                }
                                // Also set for an empty month, so the loop keeps stepping back
                                // past months with no orders.
                                result = true;
                            }
                            catch (Exception ex)
                            {
                                // The message records the failing month's start, the error and how
                                // many orders had been visited. It also becomes the text returned
                                // to the caller with code "009902".
                                strResult = string.Format("久久客订单数据迁移新纳客失败：{0}--{1}--{2}", begintime, ex.Message, tranferOrdernum);
                                LoggerHelper.Error(strResult, ex);
                                result = false;
                                // Rolls back every insert of this month only. Earlier months
                                // committed in previous passes remain.
                                importtDbTransaction_orders.Rollback();
                            }
                        }
                        // The window shifts back one month. After the month starting at the first
                        // of M, the new window runs from the first of M-1 up to the first of M,
                        // and the loop continues only if that new end is still above Todaytime.
                        if (result)
                        {
                            endtime = begintime;
                            DateTime CreateTime = Convert.ToDateTime(begintime);
                            CreateTime = CreateTime.AddMonths(-1);
                            begintime = CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
                            istrst = Todaytime < Convert.ToDateTime(endtime).ToShortValue();
                        }
                        else
                        {
                            // After a failure the loop ends and begintime still holds the failed
                            // month, so that month becomes the stored resume point and is retried
                            // on the next call.
                            istrst = false;
                        }
                    }
                    // The resume point is saved even after a failure. Problems saving it are
                    // logged and appended to strResult but do not change result.
                    try
                    {
                        transferLog.Remark = strResult;
                        // When the loop ends by reaching the cutoff, begintime is one month before
                        // the last window processed, which falls below Todaytime, so later calls
                        // are rejected as already migrated. After a failure it is the failed
                        // month.
                        transferLog.TaskOrderStartTime = Convert.ToDateTime(begintime).ToShortValue();
                        transferLog.TaskOrderUserName = UserName;
                        string[] updatefield ={ "Remark","TaskOrderStartTime","TaskOrderUserName", };
                        // Only Remark, TaskOrderStartTime and TaskOrderUserName are written,
                        // matched by the log's Id. Zero affected rows is logged together with the
                        // serialized log so the resume point can be restored by hand.
                        if (_JJKServerDapperHelper.Instance.Update<JJK_TransferLog>(transferLog, "tbl_jjktransferlog", "Id='" + transferLog.Id + "'", updatefield) <= 0)
                        {
                            string jjktransferlog = JsonConvert.SerializeObject(transferLog);
                            LoggerHelper.Error(string.Format("久久客订单数据迁移新纳客：数据迁移成功,修改迁移记录失败：JJK_TransferLog:{0}", jjktransferlog));
                            strResult += "数据迁移成功,修改迁移记录失败";
                        }
                    }
                    catch (Exception ex)
                    {
                        strResult += string.Format("数据迁移成功,修改迁移记录失败:{0}", ex.Message);
                        LoggerHelper.Error(string.Format("久久客订单数据迁移新纳客：数据迁移成功,修改迁移记录失败:{0}", ex.Message));
                    }
                }
                else
                {
                    // With no source orders at all, the call reports success with this message and
                    // the transfer log is not updated.
                    result = true;
                    strResult = "该久久客企业暂无消费订单数据";
                }
                // A non-empty strResult replaces the default success text. That happens when there
                // is no order data or when only the transfer-log save had problems.
                if (result)
                {
                    return new ToResultJson(1, "000000", string.IsNullOrWhiteSpace(strResult) ? "久久客消费订单数据迁移新纳客成功" : strResult);
                }
                // Reached when a month failed. strResult carries the error text, plus any note
                // from saving the resume point.
                return new ToResultJson(0, "009902", strResult);
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-month try, such as database reads, credential
                // checks or unparsable dates while computing the first window. Nothing is written
                // in those cases, and the caller gets only a generic failure message.
                LoggerHelper.Error(string.Format("久久客订单数据迁移新纳客：数据迁移失败:{0}", ex.Message));
                return new ToResultJson(0, "009901", "久久客数据迁移失败");
            }
        }
    }
}
