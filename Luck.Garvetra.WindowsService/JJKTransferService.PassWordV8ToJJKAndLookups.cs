/*
 * Rewrites stored member-card passwords in a company's database from a reversibly encrypted form
 * to MD5 hashes, after checking that company's admin credentials, and runs pre-checks for moving a
 * company back between the JJK and V8 systems. Both entry points resolve a company through the
 * private lookups, which query two server databases held in instance fields and return an empty
 * object or "" instead of throwing. Callers therefore test Id <= 0 or a blank value rather than
 * catching exceptions. Separate helpers insert or update the transfer log and shift a JJK
 * company's expiry date according to the log state.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities.JJKData;
using Luck.Server.DTO;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;

namespace Luck.Garvetra.WindowsService
{
    public partial class JJKTransferService
    {
        /// <summary>
        /// Returns code 1/"000000" when every card update commits, 0/"009901" for a failed check or
        /// an exception outside the transaction, and 0/"009902" after a rollback; msg is never
        /// assigned, so the rollback result carries an empty message.
        /// </summary>
        public ToResultJson JJKPassWordToV8(string V8CompCode, string V8Account, string V8Password, string UserName)
        {
            var isSuccess = false;
            string msg = string.Empty;
            try
            {
                var compinfo = GetV8CompInfo(V8CompCode);
                // GetV8CompInfo returns an empty CompInfo with ID 0 when its query throws, so this
                // one test covers both "no row" and "lookup failed".
                if (compinfo == null || compinfo.ID <= 0) return new ToResultJson(0, "009901", "新纳客V8企业信息不存在");
                // The same connection string feeds the pooled helper used for reads and the
                // explicit connection used for the transactional writes below.
                var connStr = DBConnectionStrings.GetConnectionStringByMySQL(compinfo.DBServerID, SecureHelper.DecryptConnectionString(compinfo.DbInfo));
                GarvetraDapperHelper masterpool = new GarvetraDapperHelper(DatabaseType.MySql, connStr);
                ShopInfo shopinfo = masterpool.Instance.Single<ShopInfo>(string.Format("select * from tbl_shop where IsMasterShop=1 and CompID={0}", compinfo.ID));
                Master masterinfo = masterpool.Instance.Single<Master>(string.Format("select * from tbl_user where UserAccount='admin' and CompID={0}", compinfo.ID));
                if (masterinfo == null || string.IsNullOrWhiteSpace(masterinfo.Id)) return new ToResultJson(0, "009901", "该新纳客企业管理员信息不存在");
                // The account must match exactly (case-sensitive Equals), and the supplied
                // plain-text password is MD5-hashed and compared ordinally with the stored hash,
                // the same hash later written to each card.
                if (!masterinfo.UserAccount.Equals(V8Account) || string.CompareOrdinal(SecureHelper.MD5(V8Password), masterinfo.Password) != 0)
                    return new ToResultJson(0, "009901", "该新纳客企业管理员账户或者密码不正确");
                using (MySqlConnection v8conn = new MySqlConnection(connStr))
                {
                    v8conn.Open();
                    // All card updates share this one transaction so they commit or roll back
                    // together; the card list itself is read through the pool, outside the
                    // transaction.
                    IDbTransaction v8trans = v8conn.BeginTransaction();
                    try
                    {
                        #region 会员卡密码
                        //处理会员卡密码
                        List<MemCard> memcardList = masterpool.Instance.Get<MemCard>(string.Format("select * from tbl_member_card where CompID={0} and CardId!='0000'", compinfo.ID));
                        if (memcardList != null)
                        {
                            foreach (MemCard item in memcardList)
                            {
                                // Blank or whitespace passwords are left untouched.
                                if (!string.IsNullOrWhiteSpace(item.PassWord))
                                {
                                    string jiejiampass = item.PassWord;
                                    try
                                    {
                                        jiejiampass = SecureHelper.Decrypt(item.PassWord);
                                    }
                                    catch
                                    {
                                        // A password that Decrypt rejects skips only that card
                                        // instead of aborting the whole batch.
                                        continue;
                                    }
                                    item.PassWord = SecureHelper.MD5(jiejiampass);
                                    string[] field = { "PassWord" };
                                    // Only the PassWord column is written, keyed on the card's Id.
                                    string sqlupdate = SqlDbTool.GetUpdateSql(item, "tbl_member_card", "Id='" + item.Id + "'", field);
                                    // Passing v8trans enlists the statement in the transaction
                                    // opened above; without it the update would commit on its own.
                                    SqlMapper.Execute(v8conn, sqlupdate, null, v8trans);
                                }
                            }
                        }
                        #endregion
                        v8trans.Commit();
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        isSuccess = false;
                        LoggerHelper.Error(string.Format("久久客数据迁移新纳客失败：{0}--{1}", msg, ex.Message), ex);
                        // Any exception during the loop undoes every card already updated in this
                        // run.
                        v8trans.Rollback();
                    }
                }
                if (isSuccess)
                {
                    return new ToResultJson(1, "000000", string.IsNullOrWhiteSpace(msg) ? "久久客密码转v8成功" : msg);
                }
                else
                {
                    return new ToResultJson(0, "009902", msg);
                }
            }
            catch (Exception e)
            {
                // Catches failures before the transaction, such as lookups or opening the
                // connection, and reports a generic 009901 result.
                LoggerHelper.Error(string.Format("久久客密码转v8：数据更新失败:{0}", e.Message), null);
                return new ToResultJson(0, "009901", "久久客密码转v8失败");
            }
        }
        
        /// <summary>
        /// Runs a chain of checks, each returning 009901 on failure: the JJK company exists, a
        /// transfer log exists and its State is not 2, a JJK connection string is found, and the V8
        /// company exists.
        /// </summary>
        public ToResultJson V8ToJJK(string JJKCompCode, string V8CompCode, string UserName)
        {
            var isSuccess = false;
            try
            {

                //新纳客企业信息转换
                var jjkcompinfo = GetJJKCompInfo(JJKCompCode);
                if (jjkcompinfo == null || jjkcompinfo.Id <= 0) return new ToResultJson(0, "009901", "久久客企业信息不存在");
                var translog = GetTransferLog(jjkcompinfo.Id);
                // GetTransferLog returns an empty log on error, so a blank Id is treated the same
                // as "never upgraded".
                if (translog != null && !string.IsNullOrWhiteSpace(translog.Id))
                {
                    // State 2 is the value that makes UpdateJJKCompInfo restore the saved expiry
                    // date, and it is rejected here.
                    if (translog.State == 2) return new ToResultJson(0, "009901", "该企业已撤回久久客版本");
                }
                else
                {
                    return new ToResultJson(0, "009901", "该企业未升级为新纳客V8,不能进行撤回操作");
                }
                // GetJJKSoftConnString returns "" on failure, which the next line catches.
                var jjkConnStr = GetJJKSoftConnString(jjkcompinfo.Id);
                if (string.IsNullOrWhiteSpace(jjkConnStr)) return new ToResultJson(0, "009901", "久久客企业数据库连接信息不存在");
                var compinfo = GetV8CompInfo(V8CompCode);
                if (compinfo == null || compinfo.ID <= 0) return new ToResultJson(0, "009901", "新纳客V8企业信息不存在");
                var connStr = DBConnectionStrings.GetConnectionStringByMySQL(compinfo.DBServerID, SecureHelper.DecryptConnectionString(compinfo.DbInfo));

                GarvetraDapperHelper jjkpool = new GarvetraDapperHelper(DatabaseType.MySql, jjkConnStr);
                GarvetraDapperHelper masterpool = new GarvetraDapperHelper(DatabaseType.MySql, connStr);
                //获取久久客的企业店铺信息
                JJK_ShopInfo jjkshopinfo = jjkpool.Instance.Single<JJK_ShopInfo>(string.Format("select * from tbl_shop where IsMasterShop=1 and CompID={0}", jjkcompinfo.Id));
                JJK_MasterInfo jjkmasterinfo = jjkpool.Instance.Single<JJK_MasterInfo>(string.Format("select * from tbl_master where MasterAccount='admin' and CompID={0}", jjkcompinfo.Id));
                ShopInfo shopinfo = masterpool.Instance.Single<ShopInfo>(string.Format("select * from tbl_shop where IsMasterShop=1 and CompID={0}", compinfo.ID));
                Master masterinfo = masterpool.Instance.Single<Master>(string.Format("select * from tbl_user where UserAccount='admin' and CompID={0}", compinfo.ID));
                using (MySqlConnection v8conn = new MySqlConnection(jjkConnStr))
                {
                    v8conn.Open();
                    IDbTransaction v8trans = v8conn.BeginTransaction();
                }
                if (isSuccess)
                {
                    return new ToResultJson(1, "000000", "新纳客撤回久久客成功");
                }
                else
                {
                    return new ToResultJson(0, "009902", "新纳客撤回久久客失败");
                }

            }
            catch
            {
                // Unlike JJKPassWordToV8, exceptions here propagate to the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// Both helpers are built per instance; if the JJKServerDbContext entry is missing from the
        /// config file, ConnectionStrings returns null and constructing the service throws.
        /// </summary>
        ServerDapperHelper _V8ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
        ServerDapperHelper _JJKServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, ConfigurationManager.ConnectionStrings["JJKServerDbContext"].ConnectionString);

        /// <summary>
        /// Null passes through; other values have quotes and special characters escaped, so they
        /// can be placed inside single-quoted literals in the string-built SQL below.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// 获取久久客公司信息
        /// </summary>
        private JJK_CompInfo GetJJKCompInfo(string compCode)
        {
            try
            {
                string sql = string.Format(" select * from tbl_complist where CompCode='{0}' ", EscapeSql(compCode));
                return this._JJKServerDapperHelper.Instance.Single<JJK_CompInfo>(sql);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("久久客数据迁移新纳客：获取久久客企业信息异常：compCode:{0}", compCode), ex);
                // The empty object has Id 0, which callers test with Id <= 0.
                return new JJK_CompInfo();
            }
        }

        /// <summary>
        /// 获取久久客企业数据连接
        /// </summary>
        private string GetJJKSoftConnString(int CompID)
        {
            // Integer division picks the server slot: CompID 125000 gives 12 - 11 = 1, and CompID
            // 50000 gives 5 - 11 = -6, which is raised to 0.
            var key = CompID / 10000 - 11;
            if (key <= 0) key = 0;
            try
            {
                // Reads the WriteDBInfo_OutSide column from the tbl_dbserver row whose Sort equals
                // the computed key.
                string sql = string.Format(" SELECT WriteDBInfo_OutSide FROM tbl_dbserver where Sort={0} order by Sort asc ", key); ;
                return _JJKServerDapperHelper.Instance.Single<string>(sql);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("久久客数据迁移新纳客：获取久久客企业数据库连接信息：CompID:{0}", CompID), ex);
                // An empty string signals failure to the caller instead of an exception.
                return "";
            }
        }

        /// <summary>
        /// 获取新纳客V8公司信息
        /// </summary>
        private CompInfo GetV8CompInfo(string compCode)
        {
            try
            {
                // The inner join drops companies without a matching tbl_v8_database row, while
                // WeChat data is left-joined only for non-deleted rows when SystemType > 2. Column
                // aliases such as EndTime as ExpiryAt rename the columns for mapping onto
                // CompInfo, and the outer filter keeps only CompStatus=1 rows with the escaped
                // code.
                string sql = "select * from (SELECT a.Id,a.CompCode,a.CompName,a.CompProvince,a.CompCity,a.CompArea,a.CompAddress,a.CompTel,a.LinkName,a.LinkMobile,a.UserNum,a.SmsState,a.SmsEvent,a.SmsAd,a.SmsMMS,a.Remark,a.CreateTime,a.EndTime as ExpiryAt,a.KefuUID as KefuID,a.KefuUName as KefuName,a.AgentAccount,a.DBServerID,a.State,a.CompSource as Source,a.ClientID,a.CustomSkin,a.VersionType,a.InterfaceKey,a.ComIndustry,a.SystemType,a.IsEnableQuickPayment,a.MerchantCode,a.SignKey,a.MerchantManageID,a.LastLoginTime,a.M1Type,a.CompStatus,b.ServerName,b.IsDelete as DbState,b.DbInfo,b.DbInfoOutside,b.LogDbInfo,b.LogDbInfoOutside,b.ReadDbInfo,b.ReadDbInfoOutside,b.ReadLogDbInfo,b.ReadLogDbInfoOutside,c.AuthorizerAppID,c.OriginalAppID,c.NickName,c.QRCode,c.ServiceType,c.VerifyType FROM tbl_complist a INNER JOIN tbl_v8_database b ON a.DBServerID=b.Id LEFT JOIN tbl_v8_comp_wx_info c on a.Id=c.CompID and c.IsDelete=0 and a.SystemType > 2 and a.CompStatus=1) o where o.CompStatus=1 and o.CompCode='" + EscapeSql(compCode) + "'";
                return this._V8ServerDapperHelper.Instance.Single<CompInfo>(sql);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("久久客数据迁移新纳客：获取新纳客V8企业信息：compCode:{0}", compCode), ex);
                // Returns an object with ID 0 rather than null, so callers test ID <= 0.
                return new CompInfo();
            }
        }

        /// <summary>
        /// 获取久久客迁移记录
        /// </summary>
        private JJK_TransferLog GetTransferLog(int CompID)
        {
            try
            {
                string sql = string.Format(" select * from tbl_jjktransferlog where JJKCompID={0} ", CompID);
                return this._JJKServerDapperHelper.Instance.Single<JJK_TransferLog>(sql);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("久久客数据迁移新纳客：获取久久客迁移记录异常：CompID:{0}", CompID), ex);
                // The empty log has a blank Id, which callers read as "no record".
                return new JJK_TransferLog();
            }
        }

        /// <summary>
        /// A blank Id means insert, with a fresh Id from IdWorker assigned first; otherwise only
        /// JJKToV8Time, State and UserName are updated. It returns true only when rows were
        /// affected, and any exception yields false.
        /// </summary>
        private bool SaveJJKTransferLog(JJK_TransferLog model)
        {
            int Affected = 0;
            try
            {
                if (string.IsNullOrWhiteSpace(model.Id))
                {
                    model.Id = IdWorker.Current.nextId();
                    Affected = this._JJKServerDapperHelper.Instance.Add(model, "tbl_jjktransferlog", "");
                }
                else
                {
                    //修改
                    string[] filed = { "JJKToV8Time", "State", "UserName" };
                    Affected = this._JJKServerDapperHelper.Instance.Update(model, "tbl_jjktransferlog", "Id='" + model.Id + "'", filed);

                }
                return Affected != 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A blank log Id or State 1 moves the current ExpiryDate into ExpiryDateRemark and sets
        /// ExpiryDate to yesterday. State 2 restores ExpiryDate from the remark and clears the
        /// remark. Exceptions come back through msg.
        /// </summary>
        public bool UpdateJJKCompInfo(JJK_TransferLog model, JJK_CompInfo jjkCompInfo, out Exception msg)
        {
            int Affected = 0;
            msg = null;
            try
            {
                if (string.IsNullOrWhiteSpace(model.Id))
                {
                    jjkCompInfo.ExpiryDateRemark = jjkCompInfo.ExpiryDate;
                    // Yesterday is taken from the local clock and formatted yyyy-MM-dd.
                    jjkCompInfo.ExpiryDate = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
                    string[] field = { "ExpiryDateRemark", "ExpiryDate" };
                    Affected = this._JJKServerDapperHelper.Instance.Update(jjkCompInfo, "tbl_complist", "Id='" + jjkCompInfo.Id.ToString() + "'", field);
                }
                else
                {
                    if (model.State == 1)
                    {
                        jjkCompInfo.ExpiryDateRemark = jjkCompInfo.ExpiryDate;
                        jjkCompInfo.ExpiryDate = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
                        string[] field = { "ExpiryDateRemark", "ExpiryDate" };
                        Affected = this._JJKServerDapperHelper.Instance.Update(jjkCompInfo, "tbl_complist", "Id='" + jjkCompInfo.Id.ToString() + "'", field);
                    }
                    else if (model.State == 2)
                    {
                        // A blank remark restores an empty ExpiryDate rather than null.
                        jjkCompInfo.ExpiryDate = string.IsNullOrWhiteSpace(jjkCompInfo.ExpiryDateRemark) ? "" : jjkCompInfo.ExpiryDateRemark;
                        jjkCompInfo.ExpiryDateRemark = "";
                        string[] field = { "ExpiryDateRemark", "ExpiryDate" };
                        Affected = this._JJKServerDapperHelper.Instance.Update(jjkCompInfo, "tbl_complist", "Id='" + jjkCompInfo.Id.ToString() + "'", field);
                    }
                }
                // Any other State leaves Affected at 0, so the method reports false without
                // touching the row.
                return Affected != 0;
            }
            catch (Exception ex)
            {
                msg = ex;
                return false;
            }
        }

    }
}
