/*
 * Serves SMS history queries and self-service SMS recharges. The paged list methods build filter
 * text or derived-table SQL and hand it to the CP_Page2 or QueryDataByPaging stored procedures
 * through the SMS Dapper helper, which also returns the total row count through an output
 * parameter. OptionSmsOnlinePayLog records an online payment once per product and trade number,
 * finds or creates the company's SMS account and raises its balance. It then writes payment and
 * order rows in a chain where each write runs only after the previous one reports success.
 * QueryPayStatus and QueryPayInfo find that payment log again by matching the trade number inside
 * its Remark.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.SMS;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Luck.Server.Application
{
    public class SmsService : ServiceBase
    {
        public List<SmsTimed> GetSendingPageList(int pageIndex, int pageSize, out int doCount, string strWhere)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@tblName", "SmsTimed");
            parameters.Add("@strGetFields", "Id,Mobile,Content,State,SendTime,CreateTime,uShopID,uCompID");
            parameters.Add("@OrderfldName", "CreateTime");
            parameters.Add("@PageIndex", pageIndex);
            parameters.Add("@PageSize", pageSize);
            // @doCount is declared as an Int32 output so GetPagedByProc can read the total count
            // back after the call; the 1 is only the value sent in.
            parameters.Add("@doCount", 1, dbType: DbType.Int32, direction: ParameterDirection.Output);
            parameters.Add("@OrderType", 1);
            parameters.Add("@strWhere", strWhere);
            return _SmsDapperHelper.Instance.GetPagedByProc<SmsTimed>("CP_Page2", parameters, "@doCount", out doCount);
        }
        /// <summary>
        /// Makes the same paging call as GetSendingPageList, but against SmsHis and with its own
        /// column list.
        /// </summary>
        public List<SmsHis> GetSendPageList(int pageIndex, int pageSize, out int doCount, string strWhere)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@tblName", "SmsHis");
            parameters.Add("@strGetFields", "Id,MobileCount,SmsCount,Content,State,CreateTime,uShopID,uCompID");
            parameters.Add("@OrderfldName", "CreateTime");
            parameters.Add("@PageIndex", pageIndex);
            parameters.Add("@PageSize", pageSize);
            parameters.Add("@doCount", 1, dbType: DbType.Int32, direction: ParameterDirection.Output);
            parameters.Add("@OrderType", 1);
            parameters.Add("@strWhere", strWhere);
            return _SmsDapperHelper.Instance.GetPagedByProc<SmsHis>("CP_Page2", parameters, "@doCount", out doCount);
        }
        public List<SmsInfoLogOutputDto> GetSummaryPageList(int pageIndex, int pageSize, out int doCount, string Btime, string Etime, int CompID, string ShopID, string NoMShop)
        {
            StringBuilder stb_where = new StringBuilder();
            stb_where.AppendFormat("1=1");
            // Btime is an exclusive lower bound and Etime an inclusive upper bound, both converted
            // with ToLongValue because CreateTime is compared as a number; a blank bound adds no
            // filter, and an unparsable date makes Convert.ToDateTime throw FormatException.
            if (!string.IsNullOrWhiteSpace(Btime))
            {
                stb_where.Append(" AND ");
                stb_where.AppendFormat("CreateTime>{0}", Convert.ToDateTime(Btime).ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(Etime))
            {
                stb_where.Append(" AND ");
                stb_where.AppendFormat("CreateTime<={0}", Convert.ToDateTime(Etime).ToLongValue());
            }

            // ShopID wins over NoMShop, which is used only when ShopID is null or empty; ShopID is
            // checked with IsNullOrEmpty, so a whitespace-only ShopID still becomes a filter.
            if (!string.IsNullOrEmpty(ShopID))
            {
                stb_where.Append(" AND ");
                // EscapeSql doubles quotes and backslashes so the shop id stays inside its quoted
                // literal.
                stb_where.AppendFormat("uShopID = '{0}'", EscapeSql(ShopID));
            }
            else if (!string.IsNullOrWhiteSpace(NoMShop))
            {
                stb_where.Append(" AND ");
                stb_where.AppendFormat("uShopID = '{0}'", EscapeSql(NoMShop));
            }

            // The inner select limits rows to the company before the outer WHERE and GROUP BY run;
            // ShopName comes back as an empty string for the caller to fill.
            string sql_dxml = "  (select uShopID,SUM(smscount)as totalnum,''as ShopName from (select * from SmsHis  where uCompID='" + CompID + "')o  where " + stb_where.ToString() + " group by uShopID) as dxjl ";
            var parameters = new DynamicParameters();
            parameters.Add("@Table", sql_dxml);
            parameters.Add("@Fields", "uShopID,totalnum,ShopName");
            parameters.Add("@SortField", "uShopID");
            parameters.Add("@PageIndex", pageIndex);
            parameters.Add("@PageSize", pageSize);
            parameters.Add("@doCount", 1, dbType: DbType.Int32, direction: ParameterDirection.Output);
            parameters.Add("@OrderType", 1);
            parameters.Add("@WhereString", "");
            return _SmsDapperHelper.Instance.GetPagedByProc<SmsInfoLogOutputDto>("QueryDataByPaging", parameters, "@doCount", out doCount);
        }
        /// <summary>
        /// Lists individual SmsHis rows for one company, using the same time and shop filters as
        /// GetSummaryPageList, sorted on CreateTime.
        /// </summary>
        public List<SmsHisLogChildDto> GetChildPageList(int pageIndex, int pageSize, out int doCount, string Btime, string Etime, int CompID, string ShopID, string NoMShop)
        {
            StringBuilder stb_where = new StringBuilder();
            stb_where.AppendFormat("1=1");
            if (!string.IsNullOrWhiteSpace(Btime))
            {
                stb_where.Append(" AND ");
                stb_where.AppendFormat("CreateTime>{0}", Convert.ToDateTime(Btime).ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(Etime))
            {
                stb_where.Append(" AND ");
                stb_where.AppendFormat("CreateTime<={0}", Convert.ToDateTime(Etime).ToLongValue());
            }

            if (!string.IsNullOrEmpty(ShopID))
            {
                stb_where.Append(" AND ");
                stb_where.AppendFormat("uShopID = '{0}'", EscapeSql(ShopID));
            }
            else if (!string.IsNullOrWhiteSpace(NoMShop))
            {
                stb_where.Append(" AND ");
                stb_where.AppendFormat("uShopID = '{0}'", EscapeSql(NoMShop));
            }
            // Unlike the summary query, the company filter is appended to the same WHERE text
            // instead of going into an inner select.
            stb_where.Append(" AND ");
            stb_where.AppendFormat("uCompID = '{0}'", CompID);
            //MySql
            string sql_journal = "(select * from SmsHis where " + stb_where.ToString() + ") as smsmx";
            var parameters = new DynamicParameters();
            parameters.Add("@Table", sql_journal);
            parameters.Add("@Fields", "ID,SmsNumber,SmsCount,Mobile,Content,CreateTime");
            parameters.Add("@SortField", "CreateTime");
            parameters.Add("@PageIndex", pageIndex);
            parameters.Add("@PageSize", pageSize);
            parameters.Add("@doCount", 1, dbType: DbType.Int32, direction: ParameterDirection.Output);
            parameters.Add("@OrderType", 1);
            parameters.Add("@WhereString", "");

            return _SmsDapperHelper.Instance.GetPagedByProc<SmsHisLogChildDto>("QueryDataByPaging", parameters, "@doCount", out doCount);
        }

        /// <summary>
        /// Returns the per-shop sum query as text without running it, for a caller to execute or
        /// wrap; here the time bounds are written inside quotes.
        /// </summary>
        public string GetSmsExportList_Plan(string Btime, string Etime, int CompID, string ShopID, string NoMShop)
        {
            StringBuilder stb_where = new StringBuilder();
            stb_where.AppendFormat("1=1");
            if (!string.IsNullOrWhiteSpace(Btime))
            {
                stb_where.Append(" AND ");
                stb_where.AppendFormat("CreateTime>'{0}'", Convert.ToDateTime(Btime).ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(Etime))
            {
                stb_where.Append(" AND ");
                stb_where.AppendFormat("CreateTime<='{0}'", Convert.ToDateTime(Etime).ToLongValue());
            }

            if (!string.IsNullOrEmpty(ShopID))
            {
                stb_where.Append(" AND ");
                stb_where.AppendFormat("uShopID = '{0}'", EscapeSql(ShopID));
            }
            else if (!string.IsNullOrWhiteSpace(NoMShop))
            {
                stb_where.Append(" AND ");
                stb_where.AppendFormat("uShopID = '{0}'", EscapeSql(NoMShop));
            }
            // Column order differs from GetSummaryPageList: ShopName, totalnum, then uShopID.
            return "  (select ''as ShopName,SUM(smscount)as totalnum,uShopID  from (select * from SmsHis  where uCompID='" + CompID + "')o  where " + stb_where.ToString() + " group by uShopID)";

        }

        /// <summary>
        /// 总发送量
        /// </summary>
        /// <param name="btime"></param>
        /// <param name="etime"></param>
        /// <param name="compId"></param>
        /// <param name="shopId"></param>
        /// <returns></returns>
        public int GetSendSmsCount(long btime, long etime, int compId, string shopId)
        {
            // Totals SmsCount for a company in the range (btime, etime], optionally for one shop;
            // COALESCE turns an empty match into 0 instead of NULL, so the single result row holds
            // a number.
            StringBuilder stb_where = new StringBuilder();
            stb_where.AppendFormat("1=1");
            stb_where.Append(" AND ");
            stb_where.AppendFormat("CreateTime>'{0}'", btime);
            stb_where.Append(" AND ");
            stb_where.AppendFormat("CreateTime<='{0}'", etime);
            stb_where.Append(" AND ");
            stb_where.AppendFormat("uCompID = '{0}'", compId);
            if (!string.IsNullOrEmpty(shopId))
            {
                stb_where.Append(" AND ");
                stb_where.AppendFormat("uShopID = '{0}'", EscapeSql(shopId));
            }
            string sql = "SELECT COALESCE(SUM(SmsCount),0) FROM SmsHis WHERE " + stb_where.ToString();

            return _SmsDapperHelper.Instance.Get<int>(sql)[0];
        }
        public ToResultJson OptionSmsOnlinePayLog(SelfRechargePayInfo info, string billCode, string outTradeNo)
        {
            // Default result is status 0 with the success text; it is replaced by status 1 only if
            // every write below succeeds.
            ToResultJson toResultJson = new ToResultJson(0, "000000", "操作成功");
            // Remark holds "productId/outTradeNo", for example "P100/T1", so repeating the same
            // payment returns 990127 without writing anything.
            var payLog = _SmsDapperHelper.Instance.Single<SmsOnlinePayLog>(string.Format("select * from SmsOnlinePayLog where Remark='{0}'", EscapeSql(info.SmssProductId + "/" + outTradeNo)));
            if (payLog != null)
            {
                toResultJson = new ToResultJson(0, "990127", "数据已存在");
                return toResultJson;  //数据已存在
            }

            CompService compService = new CompService();
            CompInfo ComInfo = compService.GetCompInfoByCode(info.CompCode);

            // Account lookup order is SmsEvent if set, else a new account when SmsAd is blank,
            // else SmsAd; both fields hold "number|password", and a value without '|' makes the
            // index-1 read throw IndexOutOfRangeException.
            string SmsNumber = string.Empty, SmsPassword = string.Empty; int KefuID = 0; string KefuName = "自助";
            if (!string.IsNullOrEmpty(ComInfo.SmsEvent))
            {
                string[] SmsArray = ComInfo.SmsEvent.Split('|');
                SmsNumber = SmsArray[0];
                SmsPassword = SmsArray[1];
            }
            else if (string.IsNullOrWhiteSpace(ComInfo.SmsAd))
            {
                //生成短信账号
                do
                {
                    // The 16 random digits are split into five, five and six: 1234567890123456
                    // gives SMS10-12345-67890 with password 123456. The loop repeats until
                    // ContainSMS reports the number unused.
                    string randNumber = GetRandNumber(16);
                    SmsNumber = string.Format("SMS{0}{1}-{2}-{3}", 1, "0", randNumber.Substring(0, 5), randNumber.Substring(5, 5));
                    SmsPassword = randNumber.Substring(10, 6);
                } while (compService.ContainSMS(SmsNumber));
                // Carrier gallery settings for the new account are copied from the server
                // defaults; the signature wraps at most the first four characters of CompName in
                // 【】, so a six-character name keeps four.
                var serverDefault = compService.GetServerDefault();
                //请求发送方API服务器添加短信账号
                SmsInfo entity = new SmsInfo()
                {
                    SmsNumber = SmsNumber,
                    SmsPassword = SmsPassword,
                    State = 3,
                    Balance = 0,
                    GivingSMS = 0,
                    UserSign = "【" + ComInfo.CompName.Substring(0, ComInfo.CompName.Length > 4 ? 4 : ComInfo.CompName.Length) + "】",
                    UserTitle = ComInfo.CompName,
                    UserName = ComInfo.LinkName,
                    UserAddress = ComInfo.CompAddress,
                    UserTel = ComInfo.LinkMobile,
                    UserEmail = "",
                    UserDesc = "",
                    AgentAccount = ComInfo.AgentAccount,
                    KefuID = KefuID,
                    KefuName = KefuName,
                    CreateTime = ComInfo.CreateTime.ToDateTimeByLong(),
                    Gallery_Event_10086 = serverDefault.Gallery_Event_10086,
                    Gallery_Event_10010 = serverDefault.Gallery_Event_10010,
                    Gallery_Event_10000 = serverDefault.Gallery_Event_10000,
                    Gallery_AD_10086 = serverDefault.Gallery_AD_10086,
                    Gallery_AD_10010 = serverDefault.Gallery_AD_10010,
                    Gallery_AD_10000 = serverDefault.Gallery_AD_10000
                };
                var num = _SmsDapperHelper.Instance.Add(entity, "SmsInfo", "id");
                // SmsAd and SmsEvent are written back to the company only after the account row is
                // inserted, so the next recharge takes the SmsEvent branch; if the insert reports
                // 0, the generated number is still used below.
                if (num > 0)
                {
                    ComInfo.SmsState = 110;
                    ComInfo.SmsAd = string.Format("{0}|{1}", SmsNumber, SmsPassword);
                    ComInfo.SmsEvent = ComInfo.SmsAd;
                    _ServerWriteDapperHelper.Instance.Update(ComInfo, "tbl_complist", string.Format("Id='{0}'", ComInfo.ID), "SmsState,SmsAd,SmsEvent".Split(','));
                }
            }
            else
            {
                string[] SmsArray = ComInfo.SmsAd.Split('|');
                SmsNumber = SmsArray[0];
                SmsPassword = SmsArray[1];
            }



            // int.Parse and decimal.Parse throw on a non-numeric product quantity or price before
            // the payment log is written.
            int Quanity = int.Parse(info.Product.Quanity);
            string payAccount = "";
            // Maps the pay type code to a display name stored in PayAccount; an unmatched code
            // leaves it empty.
            switch (info.PayType)
            {
                case "010":
                    payAccount = "微信";
                    break;
                case "020":
                    payAccount = "支付宝";
                    break;
                case "200":
                    payAccount = "数字人民币";
                    break;
                case "300":
                    payAccount = "一卡通";
                    break;
            }
            SmsOnlinePayLog log = new SmsOnlinePayLog()
            {
                BillCode = billCode,
                CreateTime = DateTime.Now.ToLongValue(),
                KefuID = KefuID,
                KefuName = KefuName,
                Number = Quanity,
                PayAccount = payAccount,
                PayMoney = decimal.Parse(info.Product.Price),
                Status = 1,
                SmsNumber = SmsNumber,
                Remark = info.SmssProductId + "/" + outTradeNo
            };


            int newBalance = 0;
            // From here num1 holds the result of the latest write and gates the next one: log
            // insert, balance update, SmsPay insert, order insert. Nothing in this method undoes
            // an earlier write when a later one fails.
            var num1 = _SmsDapperHelper.Instance.Add(log, "SmsOnlinePayLog", "id");
            if (num1 > 0)
            {
                string sql = string.Format("select * from SmsInfo where SmsNumber='{0}'", SmsNumber);
                var model = _SmsDapperHelper.Instance.Single<SmsInfo>(sql);
                // If no SmsInfo row matches, num1 keeps the log insert result, so the chain
                // continues and newBalance stays 0.
                if (model != null)
                {
                    // Balance is read, increased in memory and written back as a single column; a
                    // balance of 500 plus a quantity of 1000 stores 1500.
                    model.Balance += Quanity;
                    num1 = _SmsDapperHelper.Instance.Update(model, "SmsInfo", string.Format("Id='{0}'", model.ID), new string[] { "Balance" });
                    newBalance = model.Balance;
                }

            }
            if (num1 > 0)
            {
                SmsPay entity = new SmsPay()
                {
                    CreateTime = DateTime.Now,
                    KefuName = KefuName,
                    Number = Quanity,
                    PayMoney = decimal.Parse(info.Product.Price),
                    SmsNumber = SmsNumber,
                    PayType = 0
                };
                num1 = _SmsDapperHelper.Instance.Add(entity, "SmsPay", "id");
            }
            if (num1 > 0)
            {
                im531_Order entity = new im531_Order()
                {
                    AddTime = DateTime.Now,
                    Caseno = decimal.Parse(info.Product.Price),
                    ClientTime = DateTime.Now,
                    status = "已下单",
                    OrderName = string.Format("短信自助充值,帐号：{0},数量：{1},金额：{2}", SmsNumber, Quanity, decimal.Parse(info.Product.Price)),
                    zDate = DateTime.Now,
                    jDate = DateTime.Now,
                    uid = 131,
                    uName = "张伟",
                    uDept = "客服部",
                    oDate = DateTime.Now,
                    IsFirst = 0,
                    RegionId = 1,
                    Express = decimal.Zero,
                    Tax = decimal.Zero,
                };
                // The order row goes to the separate database behind _ServerDapperDDDHelper.
                num1 = _ServerDapperDDDHelper.Instance.Add(entity, "im531_Order", "id");
            };

            if (num1 > 0)
            {
                // On success the new balance is returned as the result data.
                toResultJson = new ToResultJson(1, "000000", "操作成功", newBalance);
            }
            return toResultJson;
        }
        /// <summary>
        /// Builds len decimal digits, each from four bytes of RandomNumberGenerator output taken
        /// modulo 10; a len of 0 gives an empty string.
        /// </summary>
        private string GetRandNumber(int len)
        {
            string[] e = "0,1,2,3,4,5,6,7,8,9".Split(',');
            string result = "";
            int randIndex = 0;
            byte[] buffer = new byte[4];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                for (int i = 1; i <= len; i++)
                {
                    random.GetBytes(buffer);
                    randIndex = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)e.Length);
                    result += e[randIndex];
                }
            }
            return result;
        }

        /// <summary>
        /// Doubles backslashes and single quotes for use inside a quoted SQL literal; null passes
        /// through unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Returns status 1 when a pay log Remark contains outTradeNo as a substring and status 0
        /// otherwise; the LIKE pattern lets the trade number match after the product id and slash.
        /// </summary>
        public ToResultJson QueryPayStatus(string outTradeNo)
        {
            ToResultJson toResultJson = new ToResultJson(0, "000000", "");
            var payLog = _SmsDapperHelper.Instance.Single<SmsOnlinePayLog>(string.Format("select * from SmsOnlinePayLog where Remark like '%{0}%'", EscapeSql(outTradeNo)));
            if (payLog != null)
            {
                toResultJson = new ToResultJson(1, "000000", "操作成功");
                return toResultJson;
            }

            return toResultJson;
        }

        public ToResultJson QueryPayInfo(string outTradeNo, Dictionary<string, SmsProduct> product)
        {
            ToResultJson toResultJson = new ToResultJson(0, "000000", "");
            var payLog = _SmsDapperHelper.Instance.Single<SmsOnlinePayLog>(string.Format("select * from SmsOnlinePayLog where Remark like '%{0}%'", EscapeSql(outTradeNo)));
            if (payLog != null)
            {
                SmsProduct smsProduct = null;
                if (!string.IsNullOrWhiteSpace(payLog.Remark))
                {
                    // The part before '/' is the product id; if it is not a key in product, the
                    // dictionary indexer throws KeyNotFoundException, and a blank Remark leaves
                    // smsProduct null.
                    var chargValue = payLog.Remark.Split('/')[0];
                    smsProduct = product[chargValue];
                }
                toResultJson = new ToResultJson(1, "000000", "操作成功", new ProductAndPayLog<SmsProduct, SmsOnlinePayLog>(smsProduct, payLog));
                return toResultJson;
            }

            return toResultJson;
        }


        /// <summary>
        /// A separate MySql connection, which this class uses only for the order insert in
        /// OptionSmsOnlinePayLog.
        /// </summary>
        protected readonly ServerDapperHelper _ServerDapperDDDHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.LuckddddConnStr);	//服务器ddd库驱动
    }
}
