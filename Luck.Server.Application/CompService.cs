/*
 * Serves company records in tbl_complist and related data: lookups by code, id or mobile,
 * registration, updates, WeChat bindings, value-added service state, advert settings and payment
 * merchant selection. Most SQL runs through SqlSugarTools._ServerWriteDapperHelper, while shop and
 * member rows come from a company's own database through SqlSugarTools._DbReads. Several lookups
 * pass through LuckCache, and the methods that change those rows remove the same keys, such as
 * code.ToLower() + ":CompInfo" and "global:CompValueService:{id}". Merchant strings take the form
 * merchant|terminal|channel, where channel "01" may carry installment fields after '$'. The class
 * has no fields, so each call depends only on the database, configuration and cache.
 */
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Domain.Entities;
using Luck.Server.DTO;
using System;
using System.Collections.Generic;
using Luck.SqlSugarOrm.Core;
using System.Linq;
using System.Text;
using Dapper;
using Luck.Garvetra.Core;
using Luck.Common.Log4Net;
using Luck.Common.Extensions;
using Luck.Common.Core;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System.Net;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Luck.Server.Application
{
    public class CompService
    {
        /// <summary>
        /// Looks up a database-server row by id in the list from GetCacheV8DataBaseList. That list
        /// leaves out deleted and customized servers, so this returns null for them.
        /// FindV8DataBaseInfoByID reads the row directly without those filters.
        /// </summary>
        public VipDbServer FindV8DataBaseInfo(int dbId)
        {
            return GetCacheV8DataBaseList().FirstOrDefault(p => p.Id == dbId);
        }

        /// <summary>
        /// Returns non-customized database servers, optionally narrowed by the comma-separated id
        /// list in the ServiceDbID setting. Example: ServiceDbID "2,5" keeps only servers 2 and 5.
        /// An empty or missing setting keeps every row that GetCacheV8DataBaseList returns.
        /// </summary>
        public List<VipDbServer> GetV8DataBaseList()
        {
            var dbs = GetCacheV8DataBaseList();
            string strCompDB = string.Empty;
            try
            {
                // A failure to read the setting is logged and leaves strCompDB empty, which falls
                // through to the unfiltered list at the end.
                strCompDB = Configs.AppSettingsValue("ServiceDbID", "");
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("配置文件缺少 ServiceDbID", ex);
            }
            if (!string.IsNullOrEmpty(strCompDB))
            {
                // int.Parse runs outside the try above. An entry that is not a whole number, such
                // as the empty middle entry of "2,,5" or a letter, throws a FormatException to the
                // caller instead of being skipped.
                int[] cdbs = strCompDB.Split(',').Select(int.Parse).ToArray();
                // A listed id is still dropped when its server is customized, because both
                // conditions must hold.
                return dbs.Where(p => p.IsCustomized == 0 && cdbs.Contains(p.Id)).ToList();
            }
            return dbs.Where(p => p.IsCustomized == 0).ToList();
        }

        public List<VipDbServer> GetCacheV8DataBaseList()
        {
            // Each call runs this query; nothing here keeps the result. Only rows that are neither
            // deleted nor customized come back, and FindV8DataBaseInfo and GetV8DataBaseList work
            // from that set.
            string sql = "SELECT * FROM tbl_v8_database WHERE IsDelete=0 and IsCustomized=0";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<VipDbServer>(sql);
        }

        public VipDbServer FindV8DataBaseInfoByID(int dbId)
        {
            // Reads the row by id with no IsDelete or IsCustomized filter, so deleted and
            // customized servers are found here.
            string sql = "SELECT * FROM tbl_v8_database WHERE Id=" + dbId;
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<VipDbServer>(sql);
        }

        public CompInfo GetCompMerchantInfoByCompCode(string compCode)
        {
            // Selects only the payment columns: the quick-payment flag, the merchant string, the
            // sign key and the merchant-manage id, which is what GetCompPaymentInfo needs. Every
            // other CompInfo property stays at its default.
            string sql = @"SELECT a.Id,a.CompCode,a.IsEnableQuickPayment,a.MerchantCode,a.SignKey,a.MerchantManageID FROM tbl_complist a WHERE a.CompCode=@CompCode";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CompInfo>(sql, new { CompCode = compCode });
        }


        /// <summary>
        /// 根据企业代码获取企业商户号信息
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public CompInfo GetCompInfoByCode(string code)
        {
            // The cache key lower-cases the code, so "ABC" and "abc" share one entry, while the
            // loader receives the code as it was passed. RefreshCompInfoByCode and
            // UpdateCompNameByID remove this same key, so the next call reloads the row through
            // GetCompInfoByCompCode.
            return LuckCache.CacheInstance.Get(code.ToLower() + ":CompInfo", compcode =>
            {
                return this.GetCompInfoByCompCode(compcode);
            }, code);
        }

        /// <summary>
        /// 查询企业系统类型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetCompSysTypeByID(int id)
        {
            // Caches the CompSysType column per company under a global key. The loader receives
            // the id as a string because GetCompSysTypeByCompId takes a string.
            return LuckCache.CacheInstance.Get($"global:comp_sys_type:{id}", compid =>
            {
                return this.GetCompSysTypeByCompId(compid);
            }, id.ToString());
        }

        /// <summary>
        /// Reads straight from the database, not the cache. When no company has this code it
        /// returns an empty CompInfoDto with default properties rather than null, so callers must
        /// check a field such as ID to tell the cases apart.
        /// </summary>
        public CompInfoDto GetCompInfoDtoByCode(string code)
        {
            CompInfo dbComp = GetCompInfoByCompCode(code);
            CompInfoDto returnComp = new CompInfoDto();
            if (dbComp != null)
            {
                returnComp.ID = dbComp.ID.ToString();
                returnComp.CompCode = dbComp.CompCode;
                returnComp.CompName = dbComp.CompName;
                returnComp.Province = dbComp.CompProvince;
                returnComp.City = dbComp.CompCity;
                returnComp.Area = dbComp.CompArea;
                returnComp.CompAddress = dbComp.CompAddress;
                returnComp.LinkName = dbComp.LinkName;
                returnComp.LinkMobile = dbComp.LinkMobile;
                returnComp.DBServerID = dbComp.DBServerID;
                returnComp.UserNum = dbComp.UserNum;
                returnComp.Type = dbComp.State;
                returnComp.VersionType = dbComp.VersionType;
                returnComp.Content = dbComp.Remark;
                returnComp.AgentAccount = dbComp.AgentAccount;
                // ExpiryAt holds the EndTime column, renamed in the query, as a long value; it is
                // converted here to a DateTime.
                returnComp.PassDate = dbComp.ExpiryAt.ToDateTimeByLong();
                returnComp.SystemType = dbComp.SystemType;
                returnComp.VersionName = dbComp.VersionName;
                returnComp.InterfaceKey = dbComp.InterfaceKey;
            }

            return returnComp;
        }

        /// <summary>
        /// 公众号授权信息
        /// </summary>
        /// <param name="compId"></param>
        /// <returns></returns>
        public CompWxAuth GetCompWxAuthInfo(int compId)
        {
            // Only the active row (IsDelete=0) counts. HYJJOAuth deletes and reinserts rows in
            // this table, and GetMemjiujiuCompID reads AuthPlat from the row returned here.
            string sql = "SELECT * FROM tbl_v8_comp_wx_info WHERE IsDelete=0 AND CompID=" + compId;
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CompWxAuth>(sql);
        }
        public CompList FindCompInfoByID(int compID)
        {
            // Reads the raw tbl_complist row with no joins. GetMemjiujiuCompID uses it for
            // AgentAccount.
            string sql = $" select * from tbl_complist where Id={compID} ";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CompList>(sql);
        }

        /// <summary>
        ///  根据企业ID获取企业信息
        /// </summary>
        /// <param name="compID"></param>
        /// <returns></returns>
        public CompInfo GetCompInfoByID(int compID)
        {
            // The inner join on tbl_v8_database means a company whose DBServerID has no database
            // row yields null here. GetCompInfoByCompCode uses left joins and still returns such a
            // company. The WeChat and version joins are left joins, so their columns are null when
            // those rows are missing.
            string sql = @"SELECT * from (SELECT a.Id,a.IsFullDataForMember,a.CompCode,a.CompName,a.CompProvince,a.CompCity,a.CompArea,a.CompAddress,a.CompTel,a.LinkName,a.LinkMobile,a.UserNum,a.SmsState,a.SmsEvent,a.SmsAd,a.SmsMMS,a.Remark,a.CreateTime,a.EndTime as ExpiryAt,a.KefuUID as KefuID,a.KefuUName as KefuName,a.AgentAccount,a.DBServerID,a.State,a.CompSource as Source,a.ClientID,a.CustomSkin,a.VersionType,a.InterfaceKey,a.ComIndustry,a.SystemType,a.IsEnableQuickPayment,a.MerchantCode,a.SignKey,a.MerchantManageID,a.LastLoginTime,a.M1Type,a.CompStatus,a.CompState as EmailState,a.AgentTag,a.IsShangMiCashier,a.ShopNum,a.CompSysType,b.ServerName,b.IsDelete as DbState,b.DbInfo,b.DbInfoOutside,b.LogDbInfo,b.LogDbInfoOutside,b.ReadDbInfo,b.ReadDbInfoOutside,b.ReadLogDbInfo,b.ReadLogDbInfoOutside,b.IsCustomized,c.AuthorizerAppID,c.OriginalAppID,c.NickName,c.QRCode,c.ServiceType,c.VerifyType,c.PrincipalName,c.Alias,d.VersionName,c.AuthType FROM tbl_complist a INNER JOIN tbl_v8_database b ON a.DBServerID=b.Id LEFT JOIN tbl_v8_comp_wx_info c on a.Id=c.CompID and c.IsDelete=0 LEFT JOIN tbl_v8_version d on a.VersionType = d.Id ) o where o.Id=@Id";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CompInfo>(sql, new { Id = compID });
        }

        public CompInfo RefreshCompInfoByCode(string code)
        {
            // Null or empty codes return null before the cache is touched, which also keeps the
            // ToLower call below from failing.
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            // Removing the entry first makes the following GetCompInfoByCode reload the row from
            // GetCompInfoByCompCode and store the fresh copy.
            LuckCache.CacheInstance.Remove(code.ToLower() + ":CompInfo");
            return GetCompInfoByCode(code);
        }

        public CompInfo GetAddConponRedisServicesCompInfoByCode(string code)
        {
            // Bypasses the ":CompInfo" cache and reads the current row on every call.
            return GetCompInfoByCompCode(code);
        }

        public int IsExistCompLinkMobile(int compId, string mobile)
        {
            // Counts other companies (Id different from compId) that have SystemType 3, State not
            // 1 and this link mobile. A result above zero means another such company already uses
            // the number.
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<int>($"select count(1) from tbl_complist where Id!={compId} and LinkMobile=@LinkMobile and SystemType = 3 and State!=1", new { LinkMobile = mobile });
        }

        /// <summary>
        ///根据企业代码获取企业商户号信息
        /// </summary>
        /// <param name="compCode"></param>
        /// <returns></returns>
        private CompInfo GetCompInfoByCompCode(string compCode)
        {
            // Left joins keep the company even when its database, WeChat authorization or version
            // row is missing, and the WeChat join takes only the active row (IsDelete=0). This is
            // the loader behind the ":CompInfo" cache entries and GetCompInfoDtoByCode.
            string sql = @"SELECT * from (SELECT a.Id,a.CompCode,a.CompName,a.CompProvince,a.CompCity,a.CompArea,
            a.CompAddress,a.CompTel,a.LinkName,a.LinkMobile,a.UserNum,a.SmsState,a.SmsEvent,a.SmsAd,a.SmsMMS,
            a.Remark,a.CreateTime,a.EndTime as ExpiryAt,a.KefuUID as KefuID,a.KefuUName as KefuName,a.AgentAccount,
            a.DBServerID,a.State,a.CompSource as Source,a.ClientID,a.CustomSkin,a.VersionType,a.InterfaceKey,
            a.ComIndustry,a.SystemType,a.IsEnableQuickPayment,a.MerchantCode,a.SignKey,a.MerchantManageID,
            a.LastLoginTime,a.M1Type,a.CompStatus,a.CompState as EmailState,a.AgentTag,a.IsShangMiCashier,
            a.ShopNum,a.CompType,a.IsTest,b.ServerName,b.IsDelete as DbState,b.DbInfo,b.DbInfoOutside,b.LogDbInfo,
            b.LogDbInfoOutside,b.ReadDbInfo,b.ReadDbInfoOutside,b.ReadLogDbInfo,b.ReadLogDbInfoOutside,b.IsCustomized,
            c.AuthorizerAppID,c.OriginalAppID,c.NickName,c.QRCode,c.ServiceType,c.VerifyType,c.PrincipalName,c.Alias,
            d.VersionName,d.Skin,c.AuthType,a.IsAlreadyLogin,d.VersionLogo,a.IsEnablelakalaPayment,a.CreateUid,a.ToOfficialTime,
            a.InitchainTime,b.IsWelrelixOil,a.CompSysType,c.AuthPlat FROM tbl_complist a 
            LEFT JOIN tbl_v8_database b ON a.DBServerID=b.Id LEFT JOIN tbl_v8_comp_wx_info c on a.Id=c.CompID and c.IsDelete=0 
            LEFT JOIN tbl_v8_version d on a.VersionType = d.Id ) o where o.CompCode=@CompCode";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CompInfo>(sql, new { CompCode = compCode });
        }

        /// <summary>
        /// 查询企业系统类型
        /// </summary>
        /// <param name="compid"></param>
        /// <returns></returns>
        private string GetCompSysTypeByCompId(string compid)
        {
            // Returns the CompSysType column as text. This is the loader for GetCompSysTypeByID,
            // which caches the result.
            string sql = @"SELECT CompSysType from tbl_complist where ID=" + compid;
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<string>(sql);
        }

        public int UpdateLastLoginTime(int compID)
        {
            // Loads the full row by id, sets LastLoginTime and passes only that column name to
            // GetUpdateSql, so the other values in the loaded object are not listed for the
            // update.
            var compinfo = GetCompInfoByID(compID);
            if (compinfo != null)
            {
                // The time is stored as a local-time string in yyyy-MM-dd HH:mm:ss form, unlike
                // the long values from ToLongValue used for other times in this class.
                compinfo.LastLoginTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string sql = SqlDbTool.GetUpdateSql<CompInfo>(compinfo, "tbl_complist", $"Id='{compinfo.ID}'", "LastLoginTime");
                return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.ExecuteCommand(sql);
                
            }
            // Zero means no company was found. Because GetCompInfoByID joins the database table, a
            // company without a database row also gives zero.
            return 0;
        }


        /// <summary>
        /// Updates the company name, contact name and contact mobile and sets IsAlreadyLogin to 1
        /// in one statement. It then drops the cached CompInfo so GetCompInfoByCode reloads it.
        /// </summary>
        public int UpdateCompNameByID(int compId, string CompName,string LinkName,string LinkMobile)
        {
            int result = 0;
            var compinfo = GetCompInfoByID(compId);
            if (compinfo != null)
            {
                compinfo.CompName = CompName;
                compinfo.LinkName = LinkName;
                compinfo.LinkMobile = LinkMobile;
                compinfo.IsAlreadyLogin = 1;
                string sql = SqlDbTool.GetUpdateSql<CompInfo>(compinfo, "tbl_complist", $"Id='{compinfo.ID}'",new string []{ "CompName","LinkName", "LinkMobile","IsAlreadyLogin" });
                result = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.ExecuteCommand(sql);
            }
            // result can only be positive when compinfo was found, so compinfo is not null here.
            // Nothing is removed from the cache when the update changed no rows.
            if (result > 0)
            {
                LuckCache.CacheInstance.Remove(compinfo.CompCode.ToLower() + ":CompInfo");
            }
            return result;
        }

        public CompInfo GetCompInfoByLinkMobile(string linkMobile)
        {
           // Uses the same inner join on tbl_v8_database as GetCompInfoByID, so a company without
           // a database row is not found by mobile either. No version columns are selected here.
           string sql = @"SELECT * from (SELECT a.Id,a.CompCode,a.CompName,a.CompProvince,a.CompCity,a.CompArea,a.CompAddress,a.CompTel,a.LinkName,a.LinkMobile,a.UserNum,a.SmsState,a.SmsEvent,a.SmsAd,a.SmsMMS,a.Remark,a.CreateTime,a.EndTime as ExpiryAt,a.KefuUID as KefuID,a.KefuUName as KefuName,a.AgentAccount,a.DBServerID,a.State,a.CompSource as Source,a.ClientID,a.CustomSkin,a.VersionType,a.InterfaceKey,a.ComIndustry,a.SystemType,a.IsEnableQuickPayment,a.MerchantCode,a.SignKey,a.MerchantManageID,a.LastLoginTime,a.M1Type,a.CompStatus,a.CompState as EmailState,a.AgentTag,a.IsShangMiCashier,a.ShopNum,b.ServerName,b.IsDelete as DbState,b.DbInfo,b.DbInfoOutside,b.LogDbInfo,b.LogDbInfoOutside,b.ReadDbInfo,b.ReadDbInfoOutside,b.ReadLogDbInfo,b.ReadLogDbInfoOutside,c.AuthorizerAppID,c.OriginalAppID,c.NickName,c.QRCode,c.ServiceType,c.VerifyType FROM tbl_complist a INNER JOIN tbl_v8_database b ON a.DBServerID=b.Id LEFT JOIN tbl_v8_comp_wx_info c on a.Id=c.CompID and c.IsDelete=0 ) o where o.LinkMobile=@LinkMobile";

            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CompInfo>(sql, new { LinkMobile = linkMobile });
        }

        public Agent GetAgentByAccount(string account)
        {
            // The account goes into the key as given, with no case change, so differently cased
            // accounts are cached separately.
            var cacheKey = $"global:Agent:{account}";
            return LuckCache.CacheInstance.Get(cacheKey, acc =>
            {
                return GetByAgentByAccount(acc);
            }, account);
        }

        /// <summary>
        /// Loader for GetAgentByAccount; reads sys_agent_info directly.
        /// </summary>
        Agent GetByAgentByAccount(string account)
        {
            string sql = $"SELECT * from sys_agent_info where Account=@Account";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<Agent>(sql, new { Account = account });
        }

        /// <summary>
        /// Looks up the agent's org number for a channel and falls back once to the agent that
        /// created it. Example: account "A" has no row, or a blank OrgNo, for the channel, and A's
        /// CreateAgent is "B". The method then returns B's row for that channel. That row may
        /// itself be null or blank, because there is no further fallback.
        /// </summary>
        public AgentOrgNoInfo FindAgentOrgNoInfo(string account, string channel_type)
        {
            string sql = $"SELECT * from sys_agent_orgno_info where AgentAccount=@AgentAccount and ChannelType=@ChannelType ";
            var info = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<AgentOrgNoInfo>(sql, new { AgentAccount = account, ChannelType = channel_type });
            if(info == null || string.IsNullOrWhiteSpace(info.OrgNo))
            {
                // Uses the cached agent lookup, so CreateAgent comes from GetAgentByAccount's
                // cache entry.
                Agent agent_model = GetAgentByAccount(account);
                if(agent_model != null && !string.IsNullOrWhiteSpace(agent_model.CreateAgent))
                {
                    sql = $"SELECT * from sys_agent_orgno_info where AgentAccount=@AgentAccount and ChannelType=@ChannelType ";
                    info = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<AgentOrgNoInfo>(sql, new { AgentAccount = agent_model.CreateAgent, ChannelType = channel_type });
                }
            }
            return info;
        }

        /// <summary>
        /// 获取企业商户号信息
        /// </summary>
        /// <param name="compCode">企业编码</param>
        /// <returns>支付参数</returns>
        public CompPaymentDto GetCompPaymentInfo(string compCode)
        {
            // The returned DTO is never null. When no company row exists it keeps its default
            // values.
            CompPaymentDto recom = new CompPaymentDto();
            CompInfo comp = GetCompMerchantInfoByCompCode(compCode);
            if (comp != null)
            {
                // The flag is set as soon as the company exists. Only the legacy branch below
                // resets it to 0, and only when the merchant string does not split into three
                // parts.
                recom.IsEnableQuickPayment = 1;
                
                if (!string.IsNullOrEmpty(comp.MerchantManageID))
                {
                    // A merchant-manage record takes priority over the older MerchantCode and
                    // SignKey columns on tbl_complist. The older columns are read only when
                    // MerchantManageID is empty.
                    recom.MerchantManageID = comp.MerchantManageID;
                    var model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<MerchantCodeDto>($"SELECT * FROM tbl_merchant_manage where IsDelete = 0 and Id='{comp.MerchantManageID}'");
                    if (model != null)
                    {
                        // MerchantCodeStr is expected as "merchant|terminal|channel". Any other
                        // part count leaves the codes empty while IsEnableQuickPayment stays 1.
                        var merstr = model.MerchantCodeStr.Split('|');
                        recom.IsEnablePayFenQi = 0;
                        if (merstr.Length == 3)
                        {
                            // The codes are filled only when the company has quick payment
                            // switched on. Otherwise only MerchantManageID is set and
                            // IsEnablePayFenQi is 0.
                            if (comp.IsEnableQuickPayment == 1)
                            {
                                recom.MerchantCode = merstr[0];
                                recom.TerminalID = merstr[1];
                                recom.PayChannelType = merstr[2];
                                recom.SignKey = model.SignKey;
                                if (recom.PayChannelType == "01")
                                {
                                    // For channel "01" the merchant part may carry installment
                                    // settings after '$'. Example: "M100$1$12|T7|01" gives
                                    // MerchantCode "M100", TerminalID "T7", IsEnablePayFenQi 1 and
                                    // FenQiNum "12". "M100$1|T7|01" leaves FenQiNum at its
                                    // default. A non-numeric second part makes Convert.ToInt32
                                    // throw.
                                    var strfq = recom.MerchantCode.Split('$');
                                    if (strfq.Length > 1)
                                    {
                                        recom.IsEnablePayFenQi = Convert.ToInt32(strfq[1]);
                                        recom.MerchantCode = strfq[0];
                                        recom.FenQiNum = strfq.Length > 2 ? strfq[2] : recom.FenQiNum;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(comp.MerchantCode))
                {
                    //以下做兼容处理 200716
                    var merstr = comp.MerchantCode.Split('|');
                    // Legacy path: the company's own MerchantCode column is parsed with the same
                    // "merchant|terminal|channel" and '$' rules, and the sign key is taken from
                    // the company row instead of a merchant-manage record.
                    recom.IsEnablePayFenQi = 0;
                    if (merstr.Length == 3)
                    {
                        if (comp.IsEnableQuickPayment == 1)
                        {
                            recom.MerchantCode = merstr[0];
                            recom.TerminalID = merstr[1];
                            recom.PayChannelType = merstr[2];
                            recom.SignKey = comp.SignKey;
                            if (recom.PayChannelType == "01")
                            {
                                var strfq = recom.MerchantCode.Split('$');
                                if (strfq.Length > 1)
                                {
                                    recom.IsEnablePayFenQi = Convert.ToInt32(strfq[1]);
                                    recom.MerchantCode = strfq[0];
                                    recom.FenQiNum = strfq.Length > 2 ? strfq[2] : recom.FenQiNum;
                                }
                            }
                        }
                    }
                    else
                    {
                        // This is the only place quick payment is turned off: a legacy merchant
                        // string that does not have exactly three parts.
                        recom.IsEnableQuickPayment = 0;
                    }
                }
            }
            return recom;
        }
        

        /// <summary>
        /// 保存预付款引导加微订单信息
        /// </summary>
        /// <param name="model">预付款引导加微订单信息</param>
        /// <returns>操作结果</returns>
        public bool SetPrePaymentLog(PrePaymentLog model)
        {
            // Builds the INSERT from the model's properties through SqlDbTool and reports success
            // when at least one row was written.
            string sql = SqlDbTool.GetInsertSql<PrePaymentLog>(model, "tbl_v8_wxmall_prepayment_log");
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.ExecuteCommand(sql) > 0;
        }

        /// <summary>
        /// 获取预付款引导加微订单信息
        /// </summary>
        /// <param name="billCode"></param>
        /// <param name="compId"></param>
        /// <returns></returns>
        public PrePaymentLog GetPrePaymentLogInfo(string billCode, int compId)
        {
            // Looks up a prepayment log by company id and bill code together, so the same bill
            // code under two companies gives two separate rows.
            string sql = $"SELECT * FROM tbl_v8_wxmall_prepayment_log where CompID=@CompID and BillCode=@BillCode";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<PrePaymentLog>(sql, new { CompID = compId, BillCode = billCode });
        }

        /// <summary>
        /// 开通账户
        /// </summary>
        /// <param name="compinfoDto"></param>
        /// <param name="ding"></param>
        /// <returns></returns>
        public ToResultJson OpenCompInfo(CompInfoDto compinfoDto, string ding)
        {
            // First registration step: a duplicate company code stops here with code "100022"
            // before anything is written.
            if (SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<CompInfo>("select * from tbl_complist where CompCode = @CompCode", new { CompCode = compinfoDto.CompCode }).Any())
            {
                return new ToResultJson(0, "100022");
            }
            if (!String.IsNullOrWhiteSpace(compinfoDto.AgentAccount))
            {

                // An agent account that is set must exist, checked through the cached agent
                // lookup; otherwise code "100024" is returned.
                if (GetAgentByAccount(compinfoDto.AgentAccount) == null)
                {
                    return new ToResultJson(0, "100024");
                }
            }
            // The requested version must exist in tbl_v8_version, or registration stops with
            // "100023".
            SoftVersion softVsmodel = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<SoftVersion>("SELECT * FROM tbl_v8_version WHERE Id='" + compinfoDto.VersionType + "'");
            if (softVsmodel == null)
            {
                return new ToResultJson(0, "100023");
            }

            // Reads the StoreManagement switch configured for the company's AgentTag; its value
            // sets ShopNum on the new company below.
            int HasStoreManagement = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<int>("SELECT StoreManagement FROM tbl_v8_wx_open_platform_config_official WHERE AgentTag=@AgentTag LIMIT 1 ", new { AgentTag = compinfoDto.AgentTag });
            // Registration source 6 always enables store management, whatever the configuration
            // row says.
            if (compinfoDto.RegSource == 6)
            {
                HasStoreManagement = 1;
            }

            // The default configuration row supplies the database server for the new company,
            // copied into DBServerID from VSDBServer.
            var serverDefault = GetServerDefault();

            List<string> excSqlList = new List<string>();
            // Times are stored as long values from ToLongValue, and the trial ends 14 days after
            // creation unless State is 3 below. InterfaceKey is 8 lowercase hex characters from
            // CreateInterfaceKey, and ShopNum is 1 only when store management is on.
            CompList comp = new CompList
            {
                CompCode = compinfoDto.CompCode,
                CompName = compinfoDto.CompName,
                CompProvince = compinfoDto.Province,
                CompCity = compinfoDto.City,
                CompArea = compinfoDto.Area,
                CompAddress = compinfoDto.CompAddress,
                CompTel = "",
                LinkName = compinfoDto.LinkName,
                LinkMobile = compinfoDto.LinkMobile,
                LinkEmail = "",
                UserNum = compinfoDto.UserNum,
                AgentAccount = compinfoDto.AgentAccount,
                ComIndustry = 0,
                Remark = compinfoDto.Content,
                KefuID = compinfoDto.KefuID,
                KefuName = compinfoDto.KefuName,
                State = compinfoDto.Type,
                SystemType = compinfoDto.SystemType,
                VersionType = compinfoDto.VersionType,
                CreateTime = DateTime.Now.ToLongValue(),
                EndTime = DateTime.Now.AddDays(14).ToLongValue(),
                DBServerID = serverDefault.VSDBServer,
                From = 1,
                InterfaceKey = CreateInterfaceKey(8),
                CustomSkin = 0,
                RegSource = compinfoDto.RegSource,
                AgentTag = compinfoDto.AgentTag,
                ShopNum = HasStoreManagement == 1 ? 1 : 0
            };
            // Companies created with State 3 get one year from now instead of the 14-day period.
            if (comp.State == 3)
            {
                comp.EndTime = DateTime.Now.AddYears(1).ToLongValue();
            }

            // The third argument leaves the ID column out of the insert, so the database assigns
            // the key. Only one statement is placed in the list.
            excSqlList.Add(SqlDbTool.GetInsertSql<CompList>(comp, "tbl_complist", "ID"));

            ToResultJson result = new ToResultJson(0, "");
            // Runs the statement list on the server write helper. True means the insert went
            // through, and only then is the notification attempted.
            if (SqlSugarTools.ExecuteList(excSqlList, SqlSugarTools._ServerWriteDapperHelper.Instance))
            {
                string lastErr = "";
                try
                {
                    // The notification is sent only for companies without an agent and only when a
                    // recipient was supplied. Its failure is logged and does not change the
                    // success result.
                    if (String.IsNullOrEmpty(comp.AgentAccount) && !String.IsNullOrEmpty(ding))
                    {
                        SendDingDing(ding, comp, out lastErr);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("钉钉客服推送信息：" + lastErr, ex);
                }
                // The success payload returns the new company code and name together with fixed
                // starting login details.
                result.status = 1;
                result.code = "000000";
                result.msg = "企业账户新增成功";
                result.data = new
                {
                    compcode = comp.CompCode,
                    compname = comp.CompName,
                    username = "admin",
                    userpassword = "123456"
                };

            }
            else
            {
                // An insert failure comes back with code "009902"; status stays 0 from the
                // constructor.
                result.code = "009902";
                result.msg = "企业账户新增失败";
            }

            return result;
        }
        /// <summary>
        /// 根据会员价码ID获取会员价码信息
        /// </summary>
        /// <param name="payCode"></param>
        /// <returns></returns>
        public MpCompPayCodeOutputDto GetPayCodeInfo(string payCode)
        {
            // Joins the company table only to add CompCode. A pay code whose company row is
            // missing still comes back, with CompCode null.
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<MpCompPayCodeOutputDto>("SELECT a.*,b.CompCode FROM tbl_v8_platform_mp_paycode a" +
                    " LEFT JOIN tbl_complist b ON a.CompID = b.ID where a.Id = @Id", new { Id = payCode });
        }

        /// <summary>
        /// 获取企业注册默认配置参数
        /// </summary>
        /// <returns></returns>
        public ServerDefault GetServerDefault()
        {
            // Reads the single default-configuration row. OpenCompInfo uses its VSDBServer field
            // as the new company's database server.
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<ServerDefault>("select * from sys_comp_default_config");
        }
        #region 创建interfaceKey
        /// <summary>
        /// Builds a random lowercase hex key from length/2 random bytes. Example: length 8 gives 4
        /// bytes and 8 hex characters, while an odd length such as 7 gives 3 bytes and 6
        /// characters. GetNonZeroBytes excludes zero bytes, so the pair "00" never appears in the
        /// key.
        /// </summary>
        private string CreateInterfaceKey(int length)
        {
            byte[] keys = new byte[length / 2];
            System.Security.Cryptography.RandomNumberGenerator rngServiceProvide = new System.Security.Cryptography.RNGCryptoServiceProvider();
            rngServiceProvide.GetNonZeroBytes(keys);
            StringBuilder str = new StringBuilder(length);
            for (int i = 0; i < keys.Length; i++)
            {
                // {0:X2} writes each byte as two uppercase hex digits; the whole string is
                // lower-cased when returned.
                str.Append(String.Format("{0:X2}", keys[i]));
            }
            return str.ToString().ToLower();
        }
        #endregion

        public CompTransferLogDto GetCompTransferLogInfo(int CompID)
        {
            // Only transfer-log rows with Type 0 are read.
            string sql = $"select * from tbl_comp_transfer_log where CompID={CompID} and Type=0";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CompTransferLogDto>(sql);
        }

        /// <summary>
        /// 收款商家版-获取附近门店
        /// </summary>
        /// <param name="memX">会员位置的经度</param>
        /// <param name="memY">会员位置的纬度</param>
        /// <param name="page">当前页</param>
        /// <param name="rows">页显示条数</param>        
        /// <returns></returns>
        public List<CollectMoneyListDto> GetNearbyCompShop(string memX, string memY, int page, int rows, out int total)
        {
            // Pages are numbered from 1, and page 0 is treated like page 1. Example: page 3 with
            // 10 rows gives skip 20, so LIMIT 20,10 returns rows 21 to 30.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            var skip = page == 0 ? 0 : (page - 1) * rows;
            parameters.AddOrReplace("skip", skip);
            parameters.AddOrReplace("rows", rows);

            string limitStr = " LIMIT @skip,@rows  ";

            // Lists shops of companies with CompStatus 1 that are not independent and that either
            // have State 2 or an EndTime later than NOW().
            string sb = $@"SELECT a.CompID,a.longitude,a.latitude,a.CompImage,b.CompName,b.CompAddress,b.CompCode,b.LinkMobile,GetDistance(1,1,a.longitude,a.latitude) as idx  FROM tbl_v8_comp_mp_info a INNER JOIN tbl_complist b ON a.CompID=b.ID WHERE a.IsIndependent=0 AND b.CompStatus=1 AND (b.State=2 OR (b.State!=2 AND b.EndTime>NOW()))";

            #region 分页查询SQL
            // SQL_CALC_FOUND_ROWS with the following SELECT FOUND_ROWS() makes MySQL report the
            // row count before LIMIT. GetPaged reads that count into total.
            string strSQL = $@"SELECT SQL_CALC_FOUND_ROWS *  FROM  ({sb.ToString()}) tbl " + limitStr + " ; SELECT FOUND_ROWS() as total;";
            #endregion

            total = 0;
            // Runs on the read connection string instead of the shared write helper. An empty or
            // null page comes back as an empty list, never null.
            var data = new MySqlDapperRepository(DBConnectionStrings.WelrelixManageCenterReadConnStr).GetPaged<CollectMoneyListDto>(strSQL, out total, parameters);
            if (data == null || data.Any() == false)
            {
                return new List<CollectMoneyListDto>();
            }
            return data;
        }

        /// <summary>
        /// 收款商家版-浏览记录
        /// </summary>
        /// <param name="openId">openid</param>
        /// <returns></returns>
        public List<CollectMoneyBrowseLogDto> GetCollectMoneyBrowseLog(string openId)
        {
            // Returns the ten most recent store visits for this OpenID among companies with
            // CompStatus 1, then filters out expired companies in memory.
            string strSQL = $"SELECT a.CompID,b.CompName,c.CompImage,b.CompCode,b.SystemType,b.VersionType,b.AgentTag,b.State,b.EndTime,b.DBServerID" +
                $" from tbl_v8_platform_mp_store_log a INNER JOIN tbl_complist b ON a.CompID=b.ID LEFT JOIN tbl_v8_comp_mp_info c ON a.CompID=c.CompID" +
                $" where a.OpenID=@OpenID AND b.CompStatus=1 ORDER BY a.CreateTime DESC LIMIT 10";
            var data = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<CollectMoneyBrowseLogDto>(strSQL, new { OpenID = openId });

            // Expiry times are compared as long values from ToLongValue, the same unit as EndTime
            // and ExpirationTime.
            long time = DateTime.Now.ToLongValue();
            List<CollectMoneyBrowseLogDto> result = new List<CollectMoneyBrowseLogDto>();
            foreach (var x in data)
            {
                // Drops "luck"-tagged companies whose State is not 2 and whose EndTime is not
                // later than now. Example: AgentTag "luck", State 1 and an EndTime before now is
                // skipped; the same company with State 2 is kept.
                if (x.AgentTag != "luck" || x.State == 2 || x.EndTime > time)
                {
                    // For "welrelix" companies with SystemType 0, 1, 2 or 4 the same expiry rule
                    // applies. Other tags and other system types pass this test.
                    if (x.AgentTag != "welrelix" || !(x.SystemType == 0 || x.SystemType == 1 || x.SystemType == 2 || x.SystemType == 4) || x.State == 2 || x.EndTime > time)
                    {
                        // Companies with SystemType 3 are also checked against their master shop,
                        // read from the company's own database found by DBServerID in
                        // SqlSugarTools._DbReads.
                        if (x.AgentTag == "welrelix" && x.SystemType == 3)
                        {
                            ServerSqlSugarHelper db;
                            SqlSugarTools._DbReads.TryGetValue(x.DBServerID, out db);

                            var shopinfo = db.Instance.Ado.SqlQuerySingle<ShopInfo>($"select * from tbl_shop where CompID={x.CompID} and IsMasterShop=1");
                            if (shopinfo != null)
                            {
                                // An ExpirationTime of 0 or less means no expiry. A positive value
                                // in the past removes the record from the result.
                                if(shopinfo.ExpirationTime>0 && shopinfo.ExpirationTime < time)
                                {
                                    continue;
                                }
                            }
                        }
                        result.Add(x);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 收款商家版-浏览记录添加
        /// </summary>
        /// <param name="openId">openid</param>
        /// <param name="compId">企业ID</param>
        /// <returns></returns>
        public ToResultJson BrowseLogManagerment(string openId, int compId)
        {
            // Keeps one browse row per company and OpenID. A new pair is inserted, and a known
            // pair has its CreateTime refreshed, which moves it to the top of
            // GetCollectMoneyBrowseLog's newest-first list.
            ToResultJson resultRequest = new ToResultJson(0, "");
            string sql = "SELECT  * FROM tbl_v8_platform_mp_store_log where CompID=@CompID and OpenID=@OpenID";
            Server.Domain.Entities.LuckServer.System.CollectMoneyBrowseLog model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<Server.Domain.Entities.LuckServer.System.CollectMoneyBrowseLog>(sql, new { CompID = compId, OpenID = openId });
            if (model == null)
            {
                Server.Domain.Entities.LuckServer.System.CollectMoneyBrowseLog bs = new Server.Domain.Entities.LuckServer.System.CollectMoneyBrowseLog();
                bs.OpenID = openId;
                bs.CompID = compId;
                bs.CreateTime = DateTime.Now.ToLongValue();
                resultRequest.status = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.ExecuteCommand(Common.Core.SqlDbTool.GetInsertSql<Server.Domain.Entities.LuckServer.System.CollectMoneyBrowseLog>(bs, "tbl_v8_platform_mp_store_log")) > 0 ? 1 : 0;
            }
            else
            {
                model.CreateTime = DateTime.Now.ToLongValue();
                resultRequest.status = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.ExecuteCommand(Common.Core.SqlDbTool.GetUpdateSql<Server.Domain.Entities.LuckServer.System.CollectMoneyBrowseLog>(model, "tbl_v8_platform_mp_store_log", $"Id='{model.ID}'", "CreateTime")) > 0 ? 1 : 0;
            }

            // status is 1 when the insert or update touched a row, and code is set to "000000" or
            // "999999" to match.
            if (resultRequest.status == 1)
            {
                resultRequest.code = "000000";
            }
            else
            {
                resultRequest.code = "999999";
            }
            return resultRequest;
        }

        /// <summary>
        /// 收款商家版-获取企业商户信息
        /// </summary>
        /// <param name="compCode">企业编码</param>        
        /// <returns></returns>
        public CollectMoneyInfoDto GetCollectMoneyInfo(string compCode)
        {
            // Joins the company's mini-program info to its company row by company code. The result
            // is null when the company has no mini-program row.
            string strSQL = "SELECT a.CompID,a.longitude,a.latitude,b.CompName,b.CompAddress,b.CompCode,b.LinkMobile,a.CompImage,a.AppID,a.AppSecret,a.IsIndependent,a.AuditState,a.IsAuthorize,b.AgentTag from tbl_v8_comp_mp_info a" +
                $"\r\nINNER JOIN tbl_complist b ON a.CompID = b.ID where CompCode = @CompCode";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CollectMoneyInfoDto>(strSQL, new { CompCode = compCode });
        }


        public CollectInfoDto GetCollectInfo(string compId)
        {
            string strSQL = $"SELECT ID,AppID,AppSecret,IsIndependent from tbl_v8_comp_mp_info where CompID = @CompID";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CollectInfoDto>(strSQL, new { CompID = compId });
        }

        public MPCollectMoneyListInfoDto GetCollectMoneyAuthorizationInfo(string appId)
        {
            // Finds mini-program settings by AppID, including whether authorization is needed,
            // whether it is authorized and its audit state.
            string sql = "SELECT ID,CompID,AppID,AppSecret,IsIndependent,IsNeedAuthorize,IsAuthorize,AuditState FROM tbl_v8_comp_mp_info WHERE AppID=@AppID";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<MPCollectMoneyListInfoDto>(sql, new { AppID = appId });
        }

        /// <summary>
        /// 普通授权小程序
        /// </summary>
        /// <param name="appId"></param>
        /// <returns></returns>
        public string GetPlatformAppSecret(string appId)
        {
            string model = string.Empty;
            // Reads the AppSecret configured for this AppID in the platform mini-program
            // configuration.
            string sql = "SELECT AppSecret FROM tbl_v8_platform_mp_main_config WHERE AppID=@AppID";
            model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<string>(sql, new { AppID = appId });
            return model;
        }

        /// <summary>
        /// 独立小程序
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public CollectMoneyAuthorizationInfoDto GetAppIdAndSecret(string tag)
        {
            // AgentTag can hold several tags separated by '|', and the two LIKE patterns find the
            // tag followed by or preceded by a '|'. Example: tag "ab" matches "ab|cd" and "cd|ab".
            string sql = "SELECT AppID,AppSecret FROM tbl_v8_platform_mp_main_config WHERE AgentTag LIKE @TagPrefix or AgentTag LIKE @TagSuffix";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CollectMoneyAuthorizationInfoDto>(sql, new { TagPrefix = "%" + tag + "|%", TagSuffix = "%|" + tag + "%" });
        }

        /// <summary>
        /// 收款商家版-判断独立小程序
        /// </summary>
        /// <param name="appId"></param>
        /// <returns></returns>
        public int GetMpRunMode(string appId)
        {
            int model = 0;
            // Reads the run mode configured for the AppID in tbl_v8_platform_mp_run_mode.
            string sql = "SELECT RunMode FROM tbl_v8_platform_mp_run_mode WHERE AppID=@AppID";
            model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<int>(sql, new { AppID = appId });
            return model;
        }

        /// <summary>
        /// 查看餐饮收银二维码Id数据
        /// </summary>
        /// <param name="Id">二维码Id</param>        
        /// <returns></returns>
        public V8RestaurantCode FindRestaurantCodeInfo(string Id)
        {
            string sql = $"select * from tbl_v8_restaurant_code where Id=@Id";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<V8RestaurantCode>(sql, new { Id = Id });
        }

        /// <summary>
        /// 根据企业代码查看餐饮收银二维码Id数据
        /// </summary>
        /// <param name="compcode">企业代码</param>        
        /// <returns></returns>
        public V8RestaurantCode FindRestaurantCodeInfoByCompCode(string compcode)
        {
            // Finds a restaurant code row by company code. Rows made by CreateRestaurantCyQRCode
            // are created without a company code.
            string sql = $"select * from tbl_v8_restaurant_code where CompCode=@compcode";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<V8RestaurantCode>(sql, new { compcode = compcode });
        }

        /// <summary>
        /// 获取企业系统定义的增值服务列表
        /// </summary>
        public List<WelrelixValueAddedService> GetValueAddedServices()
        {
            // The whole service catalogue is cached under one global key with no company suffix.
            // It is separate from the per-company "global:ValueAddedServices:{compId}" entries.
            const string cacheKey = "global:ValueAddedServices";
            return LuckCache.CacheInstance.Get<List<WelrelixValueAddedService>>(cacheKey, () =>
            {
                return GetAllValueAddedServices();
            });
        }

        private List<WelrelixValueAddedService> GetAllValueAddedServices()
        {
            string sql = $"SELECT * FROM tbl_v8_addedvalue";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<WelrelixValueAddedService>(sql);
        }

        /// <summary>
        /// 获取企业开通的增值服务列表
        /// </summary>
        /// <param name="compId"></param>
        public List<WelrelixValueServiceLog> GetCompValueServiceLogs(int compId, string agentTag)
        {
            // The key is per company, and it is one of the two keys that
            // RemoveGetCompValueServiceCacheList deletes.
            var cacheKey = $"global:ValueAddedServices:{compId}";
            return LuckCache.CacheInstance.Get<List<WelrelixValueServiceLog>>(cacheKey, (_compId) =>
            {
                return GetAllCompValueServiceLogs(_compId);
            }, compId.ToString());
        }

        List<WelrelixValueServiceLog> GetAllCompValueServiceLogs(string compId)
        {
            // Combines two kinds of active services. The first half reads company-wide purchases
            // (IsPermanent 0 with a PassDate not before now, or 1 for permanent) and fills
            // ShopLogId with '' and ShopID with '0'. The second half reads per-shop purchases
            // (IsPermanent 3 with a PassDate, or 2 for permanent) with their shop ids. The WHERE
            // tests on columns of a drop rows with no matching log, so those left joins act like
            // inner joins.
            string sql = $@"SELECT a.Id,'' as ShopLogId,b.AddvalueId AS ServiceId,a.PassDate,b.ServiceName,a.CompId,'0' as ShopID,a.CreateTime,a.IsPermanent,a.AgentId 
FROM
        tbl_v8_addedvalue_log_detail b
        LEFT JOIN tbl_v8_addedvalue_log a ON a.Id = b.LogId AND a.IsPermanent IN (0,1) AND a.IsDelete = 0
WHERE a.CompId ={compId} and ((a.PassDate>={DateTime.Now.ToLongValue()} and a.IsPermanent=0) or a.IsPermanent=1)
union all
        SELECT
        a.Id,b.Id as ShopLogId,c.AddvalueId AS ServiceId,b.PassDate,c.ServiceName,b.CompId,b.ShopID,b.CreateTime,a.IsPermanent,a.AgentId 
FROM
        tbl_v8_addedvalue_log_shopdetail b
        LEFT JOIN tbl_v8_addedvalue_log a ON a.Id = b.LogId AND a.IsDelete=0 AND a.IsPermanent IN (2,3)
        INNER JOIN tbl_v8_addedvalue_log_detail c ON c.ShopLogId = b.Id 
WHERE b.CompId ={compId} and b.IsDelete = 0 and ((b.PassDate>={DateTime.Now.ToLongValue()} and a.IsPermanent=3) or a.IsPermanent=2)";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<WelrelixValueServiceLog>(sql);
        }

        public List<WelrelixValueServiceLog> GetCompValueService(CompInfo comp)
        {
            // Cached under "global:CompValueService:{id}", a different key from
            // GetCompValueServiceLogs. Only comp.ID is used, which lets GetCompValueServiceByCache
            // pass a CompInfo that holds just an ID.
            var cacheKey = $"global:CompValueService:{comp.ID}";
            return LuckCache.CacheInstance.Get<List<WelrelixValueServiceLog>>(cacheKey, (_compId) =>
            {
                return GetAllCompValueService(_compId);
            }, comp.ID.ToString());
        }

        /// <summary>
        /// 清除企业增值服务缓存
        /// </summary>
        /// <param name="compId"></param>
        public void RemoveGetCompValueServiceCacheList(string compId)
        {
            // Both per-company service caches are removed, so the next GetCompValueService and
            // GetCompValueServiceLogs calls reload from the log tables.
            string cacheKey = $"global:CompValueService:{compId}";
            LuckCache.CacheInstance.Remove(cacheKey);


            //清除后台云店长微店小程序跳转里的三个老版获取企业有效服务的缓存
            cacheKey = $"global:ValueAddedServices:{compId}";
            LuckCache.CacheInstance.Remove(cacheKey);
        }

        List<WelrelixValueServiceLog> GetAllCompValueService(string compId)
        {
            // Uses the same two-part union as GetAllCompValueServiceLogs, but also joins the
            // service catalogue. It keeps only services whose Permissions is empty or null and
            // returns that column too.
            string sql = $@"SELECT
        a.Id,'' as ShopLogId,b.AddvalueId AS ServiceId,a.PassDate,b.ServiceName,a.CompId,'0' as ShopID,a.CreateTime,a.IsPermanent,a.AgentId,c.Permissions
FROM
        tbl_v8_addedvalue_log_detail b
        LEFT JOIN tbl_v8_addedvalue_log a ON a.Id = b.LogId AND a.IsPermanent IN (0,1) AND a.IsDelete = 0
		LEFT JOIN tbl_v8_addedvalue c ON b.AddvalueId = c.Id
WHERE a.CompId ={compId} and (c.Permissions = '' OR c.Permissions IS NULL) and ((a.PassDate>={DateTime.Now.ToLongValue()} and a.IsPermanent=0) or a.IsPermanent=1)           
union all
        SELECT
        a.Id,b.Id as ShopLogId,c.AddvalueId AS ServiceId,b.PassDate,c.ServiceName,b.CompId,b.ShopID,b.CreateTime,a.IsPermanent,a.AgentId,d.Permissions
FROM
        tbl_v8_addedvalue_log_shopdetail b
        LEFT JOIN tbl_v8_addedvalue_log a ON a.Id = b.LogId AND a.IsDelete=0 AND a.IsPermanent IN (2,3)
        INNER JOIN tbl_v8_addedvalue_log_detail c ON c.ShopLogId = b.Id
		LEFT JOIN tbl_v8_addedvalue d ON c.AddvalueId = d.Id
WHERE
        b.CompId ={compId} and b.IsDelete = 0 and (d.Permissions = '' OR d.Permissions IS NULL) and ((b.PassDate>={DateTime.Now.ToLongValue()} and a.IsPermanent=3) or a.IsPermanent=2)";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<WelrelixValueServiceLog>(sql);
        }

        /// <summary>
        /// 查询企业微信用户是否已经绑定企业
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public StaffQyUser FindBindForWechat(Jscode2sessionResult param)
        {
            // Finds the enterprise-WeChat staff row by the corp id and user id from the session
            // result.
            string sql = $"SELECT * from tbl_v8_qywx_staff_info where qy_corpid=@qy_corpid and qy_userid=@qy_userid";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<StaffQyUser>(sql, new { qy_corpid = param.corpid, qy_userid = param.userid });
        }

        /// <summary>
        /// 用户绑定企业
        /// </summary>
        /// <param name="param">qy_corpid,qy_userid,CompID,MasterId,openid,ShopID</param>
        /// <returns></returns>
        public ToResultJson BindForQyWechat(StaffQyUser param)
        {
            // Upserts a binding keyed on corp id and user id. An existing row gets CompID,
            // MasterId, openid and ShopID replaced; otherwise a new row is inserted with a fresh
            // IdWorker id.
            var model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<StaffQyUser>("SELECT * FROM tbl_v8_qywx_staff_info WHERE qy_corpid=@qy_corpid and qy_userid=@qy_userid", new { qy_corpid=param.qy_corpid,qy_userid= param.qy_userid});
            if (model != null)
            {
                model.CompID = param.CompID;
                model.MasterId = param.MasterId;
                model.openid = param.openid;
                model.ShopID = param.ShopID;
                if (SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.ExecuteCommand(SqlDbTool.GetUpdateSql<Server.Domain.Entities.StaffQyUser>(model, "tbl_v8_qywx_staff_info", $"Id='{model.Id}'", "CompID", "MasterId", "openid", "ShopID")) > 0)
                {
                    return new ToResultJson(1, "000000");
                }
                // An update that changed no rows returns "990116" without trying an insert.
                return new ToResultJson(0, "990116");
            }
            // The generated id overwrites any Id the caller set on param.
            param.Id = Garvetra.Core.IdWorker.Current.nextId();
            string sql = SqlDbTool.GetInsertSql<StaffQyUser>(param, "tbl_v8_qywx_staff_info", "");
            ToResultJson result = new ToResultJson(0, "");
            if (SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.ExecuteCommand(sql) > 0)
            {
                result.status = 1;
                result.code = "000000";
                result.msg = "企业微信绑定成功";
            }
            else
            {
                result.code = "990116";
                result.msg = "企业微信绑定失败";
            }

            return result;
        }
        /// <summary>
        /// 获取企业微信授权信息
        /// </summary>
        /// <param name="Corpid"></param>
        /// <returns></returns>
        public QyAuthCode GetQyAuthCode(string Corpid)
        {
            var model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<QyAuthCode>("SELECT * FROM tbl_v8_qywx_authorizer WHERE Corpid=@Corpid", new { Corpid });
            if (model != null)
            {
                return model;
            }
            return null;
        }
        /// <summary>
        /// 新增企业微信账户信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ToResultJson OptionQyAuthCode(QyAuthCode param)
        {
            // A corp id that is already present stops with "990115", and the existing row is left
            // unchanged.
            var model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<QyAuthCode>("SELECT * FROM tbl_v8_qywx_authorizer WHERE Corpid=@Corpid", new { Corpid=param.Corpid });
            if (model != null)
            {
                return new ToResultJson(0, "990115");
            }
            param.Id = Garvetra.Core.IdWorker.Current.nextId();
            string sql = SqlDbTool.GetInsertSql<QyAuthCode>(param, "tbl_v8_qywx_authorizer", "");
            ToResultJson result = new ToResultJson(0, "");
            if (SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.ExecuteCommand(sql) > 0)
            {
                result.status = 1;
                result.code = "000000";
                result.msg = "企业微信绑定成功";
            }
            else
            {
                result.status = 1;
                result.code = "000000";
                result.msg = "企业微信绑定成功";
            }
            return result;
        }

        public bool ContainSMS(string smsNumber)
        {
            // Uses the separate _ServerWriteSSDapperHelper connection. Any row in SmsInfo with
            // this number makes the result true.
            return SqlSugarTools._ServerWriteSSDapperHelper.Instance.Ado.SqlQuery<CompInfo>("select * from SmsInfo where SmsNumber = @SmsNumber", new { SmsNumber = smsNumber }).Any();
        }

        /// <summary>
        /// 企业微信绑定的对应的企业代码
        /// </summary>
        /// <param name="corpid"></param>
        /// <returns></returns>
        public string FindCompCodeByCropidForWechat(string corpid)
        {
            string qyCompNum = string.Empty;
            // Takes one staff row for the corp id, maps its CompID to the company code through
            // GetCompInfoByID, and returns an empty string when either lookup finds nothing.
            string sql = $"SELECT * from tbl_v8_qywx_staff_info where qy_corpid=@qy_corpid";
            var model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<StaffQyUser>(sql, new { qy_corpid = corpid });
            if (model != null)
            {
                var compinfo = GetCompInfoByID(model.CompID);
                if (compinfo != null)
                {
                    qyCompNum = compinfo.CompCode;
                }
            }
            return qyCompNum;
        }

        /// <summary>
        /// 获取企业版成功案例统计数前2的数据
        /// </summary>
        /// <returns></returns>
        public List<SuccessStoryDto> GetTopSuccessStorys()
        {
            // Returns the two cases with the most views.
            string strSQL = $"SELECT Id,Title,Covers,Views FROM tbl_v8_successful_case ORDER BY Views DESC LIMIT 2";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<SuccessStoryDto>(strSQL);
        }

        /// <summary>
        /// 获取企业版成功案例分类信息
        /// </summary>
        /// <returns></returns>
        public List<Server.Domain.Entities.LuckServer.System.SuccessStoryClass> GetSuccessStoryClass()
        {
            string strSQL = $"SELECT Id,ClassName FROM tbl_v8_successful_case_class ORDER BY Sort DESC";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<Server.Domain.Entities.LuckServer.System.SuccessStoryClass>(strSQL);
        }

        /// <summary>
        /// 获取企业版成功案例分页数据
        /// </summary>
        /// <returns></returns>
        public List<SuccessStoryDto> GetSuccessStorysListPage(int page, int rows, out int total, int classId, int storyId = 0)
        {
            // Paging follows the same rule as GetNearbyCompShop: pages 0 and 1 both start at row
            // 0.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            var skip = page == 0 ? 0 : (page - 1) * rows;
            parameters.AddOrReplace("skip", skip);
            parameters.AddOrReplace("rows", rows);

            string limitStr = " LIMIT @skip,@rows  ";

            StringBuilder sbSQLPart = new StringBuilder();
            // A classId of 0 means every class. A non-zero storyId is left out of the results.
            if (classId != 0)
            {
                sbSQLPart.Append(" AND ClassID=@classId");
                parameters.AddOrReplace("classId", classId);
            }
            if(storyId!=0)
            {
                sbSQLPart.Append(" AND Id!=@storyId");
                parameters.AddOrReplace("storyId", storyId);
            }

            // The filters are appended after "where 1=1" so each optional clause can start with
            // AND.
            string strSQL = $"SELECT Id,Title,Covers,Views,Author FROM tbl_v8_successful_case where 1=1 {sbSQLPart.ToString()}";

            #region 分页查询SQL
            string strSQLPaged = $@"SELECT SQL_CALC_FOUND_ROWS *  FROM  ({strSQL.ToString()}) tbl " + limitStr + " ; SELECT FOUND_ROWS() as total;";
            #endregion

            total = 0;
            var data = new MySqlDapperRepository(DBConnectionStrings.WelrelixManageCenterReadConnStr).GetPaged<SuccessStoryDto>(strSQLPaged, out total, parameters);
            if (data == null || data.Any() == false)
            {
                return new List<SuccessStoryDto>();
            }
            return data;
        }

        /// <summary>
        /// 获取企业版成功案例详情
        /// </summary>
        /// <returns></returns>
        public SuccessStoryInfoDto GetSuccessStoryInfo(int id)
        {
            string strSQL = $"SELECT Id,Title,Covers,Views,Author,Content,ClassID FROM tbl_v8_successful_case WHERE Id={id}";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<SuccessStoryInfoDto>(strSQL);
        }

        /// <summary>
        /// 获取客服
        /// </summary>
        /// <returns></returns>
        public WelrelixCustomerDto SetRandomCustomer()
        {
            // Rotates through sys_user rows marked IsWelrelixKefu in id order. The id handed out
            // last is kept in the "WelrelixCustomer" string key, and each call takes the next
            // larger id, wrapping to the smallest when none is left. Example: kefu ids 3, 7 and 9
            // with stored id 7 return 9; stored id 9 returns 3.
            string customerId = LuckCache.CacheInstance.StringGet("WelrelixCustomer");
            if (string.IsNullOrEmpty(customerId))
            {
                customerId = "0";
            }
            string strSQL = "SELECT id,UserName as person,Avatar as HeadImage,WeChatCode as WechatNumber,WeChatQrCode as WechatQRCode,NickName,DingDingCode as DingDing FROM sys_user WHERE IsWelrelixKefu=1 AND id>{0} ORDER BY id LIMIT 1";
            WelrelixCustomerDto model = new WelrelixCustomerDto();
            try
            {
                // customerId is formatted into the query as text; it is either the cached id or
                // "0".
                model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<WelrelixCustomerDto>(string.Format(strSQL, customerId));
                if (model == null)
                {
                    customerId = "0";
                    model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<WelrelixCustomerDto>(string.Format(strSQL, customerId));
                }
                // Stores the chosen id for one day. After the entry expires, the rotation restarts
                // from the lowest id.
                LuckCache.CacheInstance.StringSet("WelrelixCustomer", model.id.ToString(), DateTime.Now.AddDays(1));

            }
            catch (Exception)
            {
                // On any failure in the try block, the rotation restarts from the first kefu.
                customerId = "0";
                model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<WelrelixCustomerDto>(string.Format(strSQL, customerId));
                LuckCache.CacheInstance.StringSet("WelrelixCustomer", model.id.ToString(), DateTime.Now.AddDays(1));
            }
            return model;
        }

        /// <summary>
        /// 获取客服信息
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        public WelrelixCustomerDto GetCustomerInfo(int customerId)
        {
            // Searches the cached list of all sys_user rows, not only those flagged as kefu.
            return GetCustomerCacheList().FirstOrDefault(p => p.id == customerId);
        }

        public List<WelrelixCustomerDto> GetCustomerCacheList()
        {
            // Loads every sys_user row with the same column aliases as SetRandomCustomer and
            // caches the list under one global key.
            return LuckCache.CacheInstance.Get<List<WelrelixCustomerDto>>("global:WelrelixCustomer:All", () =>
           {
               string sql = $"SELECT id,UserName as person,Avatar as HeadImage,WeChatCode as WechatNumber,WeChatQrCode as WechatQRCode,NickName,DingDingCode as DingDing FROM sys_user";
               return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<WelrelixCustomerDto>(sql);
           });
        }

        public void RemoveCustomerCacheList()
        {
            // Removes the list and reloads it at once, so the next reader finds a fresh copy.
            LuckCache.CacheInstance.Remove("global:WelrelixCustomer:All");
            GetCustomerCacheList();
        }

        #region 会员久久授权
        /// <summary>
        /// 接口授权
        /// </summary>
        /// <param name="compID">企业ID</param>
        /// <param name="compCode">企业代码</param>
        public ToResultJson HYJJOAuth(int compID, string compCode, string agentTag)
        {
            // Authorizes this company's public account by copying the WeChat authorization of the
            // platform company chosen by GetMemjiujiuCompID. It needs an active "会员久久" or
            // "会员久久查询版" service: the full service is checked first, and the query version is
            // checked when the full one is missing or lapsed.
            var compValueServices = GetCompValueServiceLogs(compID, agentTag);
            if (compValueServices.Any(p => p.ServiceName == "会员久久" || p.ServiceName == "会员久久查询版"))
            {
                //执行授权操作
                var item = compValueServices.FirstOrDefault(p => p.ServiceName == "会员久久");
                //会员久久以及查询版不处于生效期内
                bool isFlag = false;
                if (item != null)
                {
                    // A service counts as valid when it is permanent (IsPermanent 1) or when its
                    // PassDate, compared by day through ToShortValue, is today or later. A
                    // PassDate of 0 is never valid unless the service is permanent.
                    if (item.IsPermanent == 1 || (item.PassDate > 0 && item.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                    {
                        isFlag = true;
                    }
                    else
                    {
                        item = compValueServices.FirstOrDefault(p => p.ServiceName == "会员久久查询版");
                        if (item != null)
                        {
                            if (item.IsPermanent == 1 || (item.PassDate > 0 && item.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                            {
                                isFlag = true;
                            }
                            else
                            {
                                isFlag = false;
                            }

                        }
                        else
                        {
                            isFlag = false;
                        }
                    }
                }
                else
                {
                    // Reached only when no "会员久久" row exists. Since the Any test above found one
                    // of the two names, the query-version row is present here.
                    item = compValueServices.FirstOrDefault(p => p.ServiceName == "会员久久查询版");
                    if (item.IsPermanent == 1 || (item.PassDate > 0 && item.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                    {
                        isFlag = true;
                    }
                    else
                    {
                        isFlag = false;
                    }
                }
                if (isFlag)
                {
                    // The source authorization belongs to the platform company chosen by
                    // GetMemjiujiuCompID, not to this company.
                    var hyjjcompinfo = GetCompWxAuthInfo(Convert.ToInt32(GetMemjiujiuCompID(compID)));

                    if (hyjjcompinfo != null && hyjjcompinfo.Id > 0)
                    {
                        try
                        {
                            //先清空接口记录
                            if (GetCompWxAuthInfo(compID) != null)
                            {
                                // Existing authorization rows for this company are deleted before
                                // the copy is inserted. The delete and the insert are separate
                                // commands.
                                SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.ExecuteCommand($"DELETE FROM tbl_v8_comp_wx_info WHERE CompID={compID}");
                            }
                            //插入授权绑定记录：目前是自动授权功能，授权
                            int compwx_AuthPlat = 0;
                            string sql = "INSERT INTO tbl_v8_comp_wx_info(CompID, AuthorizerAppID, OriginalAppID, QRCode, NickName, ServiceType, VerifyType, AuthorizedTime, IsDelete, DeleteTime, DeleteUid, PrincipalName, Alias, AuthType,AuthPlat) VALUES (@CompID, @AuthorizerAppID, @OriginalAppID, @QRCode, @NickName, @ServiceType, @VerifyType, @AuthorizedTime, 0, NULL, 0, @PrincipalName, @Alias, @AuthType, @AuthPlat)";
                            // App ids are prefixed with this company's id and an underscore.
                            // Example: company 42 copying "wx1" stores AuthorizerAppID "42_wx1".
                            // AuthType is OpenPlatform and AuthPlat is 0.
                            var insertParams = new
                            {
                                CompID = compID,
                                AuthorizerAppID = compID + "_" + hyjjcompinfo.AuthorizerAppID,
                                OriginalAppID = compID + "_" + hyjjcompinfo.OriginalAppID,
                                QRCode = hyjjcompinfo.QRCode,
                                NickName = hyjjcompinfo.NickName,
                                ServiceType = hyjjcompinfo.ServiceType,
                                VerifyType = hyjjcompinfo.VerifyType,
                                AuthorizedTime = DateTime.Now.ToLongValue(),
                                PrincipalName = hyjjcompinfo.PrincipalName,
                                Alias = hyjjcompinfo.Alias,
                                AuthType = (int)WeChatAuthType.OpenPlatform,
                                AuthPlat = compwx_AuthPlat
                            };
                            if (SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.ExecuteCommand(sql, insertParams) > 0)
                            {
                                // Clears and reloads the cached CompInfo so its WeChat columns
                                // reflect the new row.
                                RefreshCompInfoByCode(compCode);
                                return new ToResultJson() { status = 1, msg = "授权成功" };
                            }
                        }
                        catch (Exception ex)
                        {
                            return new ToResultJson() { status = 0, msg = "授权失败" };
                        }
                    }
                    else
                    {
                        // The platform company has no active authorization row, so there is
                        // nothing to copy.
                        return new ToResultJson() { status = 0, msg = "会员久久微信功能已下线,详情请联系客服" };
                    }
                }
                else
                {
                    return new ToResultJson() { status = 0, msg = "增值服务已过期" };
                }
            }
            else
            {
                return new ToResultJson() { status = 0, msg = "未开通增值服务" };
            }
            return new ToResultJson() { status = 0, msg = "未开通增值服务" };
        }

        /// <summary>
        /// 获取某个会员久久账号体验的门店列表
        /// </summary>
        /// <returns></returns>
        public List<WxMemberElteVoDto> GetWxMemberElteVoList(string unionId, string openid, string memIds)
        {
            //此处有两种情况，第一是会员久久的公众号可以取到unionId，这种情况下只要这个会员久久的账号绑定过门店，这些门店都可以用会员久久授权公众号
            //另外情况是会员久久公众号取不到unionId，只能按openid来匹配，这种情况仅限某个门店能用会员久久授权公众号
            //2022-11-9 增加openid和memids匹配，这样确保会员久久的绑定关系真实准确
            List<WxMemberElteVoDto> returnlist = new List<WxMemberElteVoDto>();
            // Chooses the binding query. It matches by UnionID when one is given, and otherwise by
            // OpenID. When memIds is also given, it matches OpenID plus LOCATE(MemID, @MemIds),
            // which tests whether the member id occurs as a substring of the memIds text.
            string sql = $"select * from tbl_v8_memberjiujiu where UnionID=@UnionID";
            if (string.IsNullOrEmpty(unionId))
            {
                sql = $"select * from tbl_v8_memberjiujiu where OpenID=@OpenID";
            }
            if (!string.IsNullOrWhiteSpace(memIds) && string.IsNullOrEmpty(unionId))
            {
                sql = $"select * from tbl_v8_memberjiujiu where OpenID=@OpenID and locate(MemID,@MemIds) ";
            }
            var list = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<WxMemberElteVo>(sql, new { UnionID = unionId, OpenID = openid, MemIds = memIds });
            if (list != null && list.Any())
            {
                // The company ids are joined into IN lists for three batch queries, and each
                // binding is then resolved from memory.
                int[] compids = list.Select(p => p.CompID).ToArray();
                string strCompIds = string.Join(",", compids);
                // Loads only company-wide "会员久久" and "会员久久查询版" logs that are permanent or not yet
                // past their date, newest first.
                string sqlserviceslog = $"SELECT a.Id,b.AddvalueId AS ServiceId,a.PassDate,b.ServiceName,a.CompId,a.CreateTime,a.IsPermanent,a.AgentId FROM tbl_v8_addedvalue_log_detail b LEFT JOIN tbl_v8_addedvalue_log a ON a.Id = b.LogId AND a.IsPermanent IN (0,1) AND a.IsDelete = 0 WHERE a.CompId in ({strCompIds}) and b.ServiceName IN ('会员久久','会员久久查询版') and ((a.PassDate >= {DateTime.Now.ToLongValue()} and a.IsPermanent=0) or a.IsPermanent=1) order by a.CreateTime desc";
                List<WelrelixValueServiceLog> compValueService = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<WelrelixValueServiceLog>(sqlserviceslog);
                var compinfowxauthlist = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<CompWxAuth>($"SELECT * FROM tbl_v8_comp_wx_info WHERE CompId in ({strCompIds}) and AuthType={(int)WeChatAuthType.OpenPlatform} ");
                var compinfolist = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<CompInfoOutDto>($"SELECT ID,CompCode,CompName,AgentTag FROM tbl_complist WHERE Id in ({strCompIds})");
                foreach (var item in list)
                {
                    var memjj_item = new WxMemberElteVoDto();
                    memjj_item.UnionID = item.UnionID;
                    memjj_item.OpenID = item.OpenID;
                    memjj_item.NickName = item.NickName;
                    memjj_item.HeadImgUrl = item.HeadImgUrl;
                    // MemjiujiuState is 0 when none of the bound companies has a matching service
                    // log. It is 1 when this company has a valid one, 2 when other companies do
                    // but this one does not, and 3 when the service is valid but the company lacks
                    // an OpenPlatform authorization row.
                    memjj_item.MemjiujiuState = 0;
                    if (compValueService != null && compValueService.Any())
                    {
                        // The first log for this company counts when it is permanent or when its
                        // PassDate day is after today.
                        var log_memjj = compValueService.FirstOrDefault(p => p.CompId == item.CompID && (p.IsPermanent == 1 || (p.PassDate > 0 && p.PassDate.ToDateTimeByLong().ToShortValue() > DateTime.Now.ToShortValue())));
                        if(log_memjj != null && !string.IsNullOrWhiteSpace(log_memjj.Id))
                        {
                            memjj_item.MemjiujiuState = 1;
                        }
                        else
                        {
                            memjj_item.MemjiujiuState = 2;
                        }
                    }
                    if(memjj_item.MemjiujiuState == 1)
                    {
                        if(compinfowxauthlist != null && compinfowxauthlist.Any())
                        {
                            var memjj_wxauth = compinfowxauthlist.FirstOrDefault(p => p.CompID == item.CompID);
                            if(memjj_wxauth == null || memjj_wxauth.Id <= 0)
                            {
                                memjj_item.MemjiujiuState = 3;
                            }
                        }
                        else
                        {
                            memjj_item.MemjiujiuState = 3;
                        }
                    }
                    // The binding's stored code and name are used by default and are replaced by
                    // the current company row when one is found. AgentTag stays empty unless the
                    // company row supplies it.
                    memjj_item.CompCode = item.CompCode;
                    memjj_item.CompName = item.CompName;
                    memjj_item.AgentTag = "";
                    var memjj_compinfo = compinfolist.FirstOrDefault(p => p.ID == item.CompID);
                    if (memjj_compinfo != null)
                    {
                        memjj_item.CompCode = memjj_compinfo.CompCode;
                        memjj_item.CompName = memjj_compinfo.CompName;
                        memjj_item.AgentTag = memjj_compinfo.AgentTag;
                    }
                    returnlist.Add(memjj_item);
                }
            }
            return returnlist;
        }
        /// <summary>
        ///  会员久久绑定
        /// </summary>
        /// <param name="info">绑定信息</param>
        /// <param name="isSwitch">是否是账号切换授权</param>
        /// <returns></returns>
        public ToResultJson AddWxMemberElteVoInfo(WxMemberElteVo info, bool isSwitch = false)
        {
            // Reads the company's bindings first to decide which deletes are needed. Then the
            // deletes and the insert run inside one UseTran call.
            var db = SqlSugarTools._ServerWriteDapperHelper.Instance;
            string sql = "select * from tbl_v8_memberjiujiu WHERE CompID=@CompID";
            var list = db.Ado.SqlQuery<WxMemberElteVo>(sql, new { CompID = info.CompID });
            // A member already bound to this company is replaced rather than duplicated. With
            // isSwitch set, any binding of the same OpenID to this company is removed too.
            bool deleteByMem = list != null && list.Where(p => p.MemID == info.MemID).Any();
            bool deleteByOpenId = isSwitch && list != null && list.Where(p => p.OpenID == info.OpenID).Any();

            string mysql = "INSERT INTO tbl_v8_memberjiujiu(`Id`, `UnionID`, `NickName`, `HeadImgUrl`, `CompID`, `CompName`, `CompCode`, `OpenID`, `MemID`) VALUES (@Id, @UnionID, @NickName, @HeadImgUrl, @CompID, @CompName, @CompCode, @OpenID, @MemID);";

            var tranResult = db.Ado.UseTran(() =>
            {
                if (deleteByMem)
                {
                    db.Ado.ExecuteCommand("DELETE from tbl_v8_memberjiujiu WHERE CompID=@CompID and MemID=@MemID", new { CompID = info.CompID, MemID = info.MemID });
                }
                if (deleteByOpenId)
                {
                    db.Ado.ExecuteCommand("DELETE  from tbl_v8_memberjiujiu WHERE CompID=@CompID and OpenID=@OpenID", new { CompID = info.CompID, OpenID = info.OpenID });
                }
                // The Id comes from the caller's info object; nothing here generates one.
                db.Ado.ExecuteCommand(mysql, new
                {
                    Id = info.Id,
                    UnionID = info.UnionID,
                    NickName = info.NickName,
                    HeadImgUrl = info.HeadImgUrl,
                    CompID = info.CompID,
                    CompName = info.CompName,
                    CompCode = info.CompCode,
                    OpenID = info.OpenID,
                    MemID = info.MemID
                });
            });

            if (tranResult.IsSuccess)
            {
                return new ToResultJson() { status = 1, msg = "绑定成功" };
            }
            else
            {
                return new ToResultJson() { status = 0, msg = "绑定失败" };
            }
        }
        /// <summary>
        ///  会员久久删除绑定
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="memId"></param>
        /// <param name="flag">0--单个删除，1--批量删除</param>
        /// <returns></returns>
        public ToResultJson DeleteWxMemberElteVoInfo(int compId, string memId, int flag = 0)
        {
            var db = SqlSugarTools._ServerWriteDapperHelper.Instance;
            // Builds parameters for one member or, with flag 1, for a comma-separated list.
            // Example: memId "'12', \"34\"" becomes @MemID0 = 12 and @MemID1 = 34, giving "MemID
            // in (@MemID0,@MemID1)". A null memId becomes one empty-string parameter.
            var parameters = new List<SugarParameter> { new SugarParameter("@CompID", compId) };
            string mysql = "DELETE  from tbl_v8_memberjiujiu WHERE CompID=@CompID and MemID=@MemID";
            if (flag == 1)
            {
                string[] memIdArr = (memId ?? string.Empty).Split(',');
                List<string> paramNames = new List<string>();
                for (int i = 0; i < memIdArr.Length; i++)
                {
                    string name = "@MemID" + i;
                    paramNames.Add(name);
                    // Spaces and surrounding single or double quotes are stripped from each id
                    // before it is bound.
                    parameters.Add(new SugarParameter(name, memIdArr[i].Trim().Trim('\'', '"').Trim()));
                }
                mysql = $"DELETE  from tbl_v8_memberjiujiu WHERE CompID=@CompID and MemID in ({string.Join(",", paramNames)})";
            }
            else
            {
                parameters.Add(new SugarParameter("@MemID", memId));
            }
            var tranResult = db.Ado.UseTran(() =>
            {
                // Whichever statement was built runs once inside the transaction with all
                // collected parameters.
                db.Ado.ExecuteCommand(mysql, parameters.ToArray());
            });
            if (tranResult.IsSuccess)
            {
                return new ToResultJson() { status = 1, msg = "删除绑定成功" };
            }
            else
            {
                return new ToResultJson() { status = 0, msg = "删除绑定失败" };
            }
        }

        /// <summary>
        /// 获取会员久久状态信息
        /// </summary>
        /// <returns>0 未绑定会员久久</returns>
        /// <returns>1 已绑定会员酒 未开通服务 </returns>
        /// <returns>2 已绑定会员久久 已开通服务</returns>
        /// <returns>3 已绑定会员久久 已开通服务且未授权门店</returns>
        public int GetCompGALVATROState(int compID, string agentTag)
        {
            // Returns 4 when the platform company's authorization lacks either app id, before any
            // service is checked. After that it returns 0 when neither named service exists, 1
            // when one is valid, 2 when the ones present have lapsed, and 3 when a service is
            // valid but this company has no OpenPlatform authorization row.
            int state = 0;
            var hyjjcompinfo = GetCompWxAuthInfo(Convert.ToInt32(GetMemjiujiuCompID(compID)));
            if (hyjjcompinfo == null || string.IsNullOrWhiteSpace(hyjjcompinfo.AuthorizerAppID) || string.IsNullOrWhiteSpace(hyjjcompinfo.OriginalAppID))
            {
                return 4;
            }
            var compValueServices = GetCompValueServiceLogs(compID, agentTag);//增值服务情况  
            if (compValueServices.Any(p => p.ServiceName == "会员久久" || p.ServiceName == "会员久久查询版"))
            {
                var item = compValueServices.FirstOrDefault(p => p.ServiceName == "会员久久");
                if (item != null)
                {
                    if (item.IsPermanent == 1 || (item.PassDate > 0 && item.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                    {
                        state = 1;
                    }
                    else
                    {
                        // Falls back to the query version when the full "会员久久" service has lapsed.
                        // With no query version, the state is 2.
                        item = compValueServices.FirstOrDefault(p => p.ServiceName == "会员久久查询版");
                        if (item != null)
                        {
                            if (item.IsPermanent == 1 || (item.PassDate > 0 && item.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                            {
                                state = 1;
                            }
                            else
                            {
                                state = 2;
                            }

                        }
                        else
                        {
                            state = 2;
                        }
                    }
                }
                else
                {
                    // Reached only when "会员久久" is absent, so by the Any test above the
                    // query-version row is present.
                    item = compValueServices.FirstOrDefault(p => p.ServiceName == "会员久久查询版");
                    if (item != null)
                    {
                        if (item.IsPermanent == 1 || (item.PassDate > 0 && item.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                        {
                            state = 1;
                        }
                        else
                        {
                            state = 2;
                        }
                    }
                }
                if (state == 1)
                {
                    // Only OpenPlatform authorization rows count as authorized; without one, state
                    // 1 becomes 3.
                    var compinfowxauthlist = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<CompWxAuth>($"SELECT * FROM tbl_v8_comp_wx_info WHERE CompID={compID} AND AuthType={(int)WeChatAuthType.OpenPlatform}");
                    if (compinfowxauthlist == null || compinfowxauthlist.Any() == false)
                    {
                        state = 3;
                    }
                }
            }
            else
            {
                state = 0;
            }
            return state;
        }
        #endregion

        /// <summary>
        /// 发送钉钉消息通知
        /// </summary>
        /// <param name="dingding">推送人钉钉号</param>
        /// <param name="compInfo"></param>
        /// <param name="lastErr"></param>
        public bool SendDingDing(string dingding, CompList compInfo, out string lastErr)
        {
            // Sends a text message to the given user ids through DingTalk. It first fetches an
            // access token, then calls an asynchronous corporate-message method whose parameters
            // are built as a query string. It returns false and puts the exception message in
            // lastErr on any failure, without throwing. On success lastErr holds the response
            // body.
            bool result = false;
            lastErr = string.Empty;
            string appkey = "<DINGTALK_APP_KEY>";
            string appsecret = "<DINGTALK_APP_SECRET>";
            string tokenurl = $"https://oapi.dingtalk.com/gettoken?corpid={appkey}&corpsecret={appsecret}";
            try
            {
                #region 获取Token
                // Code page 65001 is UTF-8. The token response is parsed as JSON, and its
                // "access_token" field is used as the session.
                Encoding encode = Encoding.GetEncoding(65001);
                WebClient wclent = new WebClient();
                byte[] pagedata = wclent.DownloadData(tokenurl);
                JObject jsonrq = (JObject)JsonConvert.DeserializeObject(encode.GetString(pagedata).Trim().ToString());
                #endregion

                #region 调用接口
                string internalurl = "?method=dingtalk.corp.message.corpconversation.asyncsend";
                internalurl += "&agent_id=<DINGTALK_AGENT_ID>";
                internalurl += "&session=" + jsonrq["access_token"].ToString();
                internalurl += "&timestamp=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                internalurl += "&v=2.0";
                internalurl += "&msgtype=text";
                internalurl += "&userid_list=" + dingding;
                string AppName = "商户收银宝";
                // The app name in the message depends on AgentTag. The version name comes from
                // SoftVersionService, with "未知版本" when the version is not found.
                if (compInfo.AgentTag == "welrelix")
                {
                    AppName = "示例平台";
                }
                SoftVersion model = new SoftVersionService().GetByID(compInfo.VersionType);
                string bbmc = "未知版本";
                if (model != null)
                {
                    bbmc = model.VersionName;
                }
                // The message content is a JSON object with a single "content" field holding the
                // company code, shop name, app name and version.
                internalurl += "&msgcontent={" + $"\"content\": \"接客啦！企业代码：{compInfo.CompCode}，店铺名称：{compInfo.CompName}，注册{AppName}{bbmc}，把握机会及时回访联系哟，如您在忙可转发给需要我的小伙伴哟！\"" + "}";
                internalurl += "&format=json";
                internalurl += "&simplify=true";
                encode = Encoding.GetEncoding(65001);
                // The response body is kept in lastErr so the caller can log it.
                pagedata = wclent.DownloadData("https://eco.taobao.com/router/rest" + internalurl);
                lastErr = encode.GetString(pagedata).Trim().ToString();
                #endregion
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                lastErr = ex.Message;
                LoggerHelper.Error("钉钉客服推送信息：" + lastErr, ex);
            }
            return result;
        }

        /// <summary>
        ///  企业重置公众号授权
        /// </summary>
        /// <returns></returns>
        public ToResultJson CompInitializationWxInfo(int compId)
        {
            // Removes both the member bindings and the WeChat authorization rows for the company
            // in one ExecuteList call.
            List<string> excSqlList = new List<string>();
            excSqlList.Add($"DELETE from tbl_v8_memberjiujiu WHERE CompID={compId}");
            excSqlList.Add($"DELETE from tbl_v8_comp_wx_info WHERE CompID={compId}");
            if (SqlSugarTools.ExecuteList(excSqlList, SqlSugarTools._ServerWriteDapperHelper.Instance))
            {
                return new ToResultJson() { status = 1, msg = "删除成功" };
            }
            else
            {
                return new ToResultJson() { status = 0, msg = "删除失败" };
            }
        }

        public List<CompVersion> GetCompVersion(string account, string agentTag)
        {
            List<CompInfo> comps = new List<CompInfo>();
            // With an account, lists that agent's companies under the tag; without one, lists
            // companies under the tag that have no agent. Only companies with CompType 1 are
            // included in either case.
            if (!string.IsNullOrEmpty(account))
            {
                comps = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<CompInfo>("SELECT * FROM tbl_complist WHERE AgentAccount=@AgentAccount AND AgentTag=@AgentTag AND CompType=1", new { AgentAccount = account, AgentTag = agentTag });
            }
            else
            {
                comps = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<CompInfo>("SELECT * FROM tbl_complist WHERE AgentTag=@AgentTag AND( AgentAccount='' OR AgentAccount IS NULL) AND CompType=1", new { AgentTag = agentTag });
            }

            List<CompVersion> list = new List<CompVersion>();
            if (comps != null && comps.Count > 0)
            {
                var bbs = comps.Select(x => x.VersionType).ToList();
                // Versions for all the companies are fetched in one IN query. A company whose
                // version is missing is left out of the result.
                var bblist = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<SoftVersion>("SELECT * FROM tbl_v8_version WHERE Id IN('" + string.Join("','", bbs) + "')");
                foreach (var item in comps)
                {
                    var bbinfo = bblist.Find(x => x.Id == item.VersionType);
                    if (bbinfo != null)
                    {
                        CompVersion model = new CompVersion();
                        model.VersionName = bbinfo.VersionName;
                        model.CompCode = item.CompCode;
                        model.InterfaceKey = item.InterfaceKey;
                        // The interface URL depends on SystemType: LittleShop and Chain read
                        // ChainInterfaceUrl from settings, Lqb uses a fixed host, and Restaurant
                        // reads InterfaceUrl. Other types leave the URL unset.
                        switch (item.SystemType)
                        {
                            case (int)CompSystemType.LittleShop:
                            case (int)CompSystemType.Chain:
                                model.InterfaceUrl = Configs.AppSettingsValue("ChainInterfaceUrl");
                                break;
                            case (int)CompSystemType.Lqb:
                                model.InterfaceUrl = "gs.vendor.example";
                                break;
                            case (int)CompSystemType.Restaurant:
                                model.InterfaceUrl = Configs.AppSettingsValue("InterfaceUrl");
                                break;
                        }
                        model.ImageUrl = bbinfo.ImageUrl;
                        list.Add(model);
                    }
                }
            }
            return list;
        }

        //获取企业广告参数
        public string GetCompAd(string code)
        {
            try
            {
                // Returns the IsShowAD column as text. A query failure is logged and gives "0".
                string sql = "SELECT IsShowAD FROM tbl_complist where CompCode = @CompCode;";
                return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<string>(sql, new { CompCode = code });
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("获取企业广告参数"+ex.Message , ex);
                return "0";
            }
        }
        /// <summary>
        /// 修改企业是否归还登录子账号 --- 会员久久自动授权需要用到
        /// </summary>
        /// <param name="compId">企业Id</param>
        public ToResultJson CloseAlreadyLogin(int compId)
        {
            try
            {
                // Sets IsAlreadyLogin to 1 on the company row. A missing company, an update that
                // changes no row, or an exception all give status 0.
                var isOk = 0;
                var compinfo = GetCompInfoByID(compId);
                if (compinfo != null)
                {
                    compinfo.IsAlreadyLogin = 1;
                    isOk = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.ExecuteCommand(SqlDbTool.GetUpdateSql<CompInfo>(compinfo, "tbl_complist", $"Id='{compinfo.ID}'", new[] { "IsAlreadyLogin" }));
                }
                return isOk > 0 ? new ToResultJson() { status = 1, msg = "操作成功" } : new ToResultJson() { status = 0, msg = "操作失败" };
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(">" + ex.Message, ex);
            }
            return new ToResultJson() { status = 0, msg = "操作失败" };
        }
        /// <summary>
        /// 获取微服务平台创建订单时登录账号信息
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public string FindWxServiceLoginCompInfo(string orderId)
        {
            // Takes the order's log row with EventId 1 and returns its company code. The result is
            // an empty string when there is no such row or the code is blank.
            string sql = "select * from tbl_wxserviceplatfrom_order_log where OrderId=@OrderId and EventId=1";
            var compinfo = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<WxServicePlatfromOrderLog>(sql, new { OrderId = orderId });
            if (compinfo != null && !string.IsNullOrWhiteSpace(compinfo.CompCode))
            {
                return compinfo.CompCode; ;
            }
            else
            {
                return "";
            }
        }

        public int GetCompLogoutState(int compId)
        {
            try
            {
                // Returns the first State value for the company, or -1 when there is no row or the
                // query fails.
                string sql = $"SELECT State FROM tbl_complist_logout where CompID = {compId};";
                var result = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<int>(sql);
                return result.Any() ? result[0] : -1;
            }
            catch { }
            return -1;
        }

        public bool SaveCompLogout(int compId)
        {
            // Deletes any earlier logout row and inserts a new one with State 0, both in one
            // command. The VALUES list is positional: a new IdWorker id, the company id and 0.
            string sql = $"DELETE FROM `tbl_complist_logout` where CompID = {compId};INSERT INTO `tbl_complist_logout` VALUES ('{IdWorker.Current.nextId()}',{compId},0);";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.ExecuteCommand(sql) > 0;
        }

        /// <summary>
        /// 查询支付宝小程序是否需要展示广告
        /// </summary>
        /// <param name="compId"></param>
        /// <returns></returns>
        public ToResultJson QueryAliPayAppletAdIsShow(int compId)
        {
            string strSQL = $"SELECT * from tbl_complist where Id={compId}";
            var comp = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CompInfo>(strSQL);
            if (comp == null)
            {
                return new ToResultJson(0, "009905", "企业信息不存在");
            }
            //获取支付宝小程序广告展示状态 0表示 不展示，1 展示，2 24小时不展示，3 永不展示
            var hasAd = 0;
            // Maps IsShowAD to the reply: Yes gives 1 and No gives 0. NotShow gives 0 while the
            // cache key set by UpdateAliPayAppletAdIsShow exists, and 1 once it has expired. Any
            // other value gives 0.
            if (comp.IsShowAD == AlipayAppletAdIsShow.Yes)
            {
                hasAd = 1;
            }
            else if (comp.IsShowAD == AlipayAppletAdIsShow.No)
            {
                hasAd = 0;
            }
            else if (comp.IsShowAD == AlipayAppletAdIsShow.NotShow)
            {
                if (LuckCache.CacheInstance.StringExist($"global:IsShowAliPayAppletAd:{comp.CompCode}"))
                {
                    hasAd = 0;
                }
                else {
                    hasAd = 1;
                }
            }
            else
            {
                hasAd = 0;
            }
            return new ToResultJson(1, "000000", "操作成功",new { isShowAd = hasAd});
        }

        /// <summary>
        /// 支付宝小程序广告展示控制
        /// </summary>
        /// <param name="operateType">
        /// 操作类型[1：关闭广告至次日，2：永久关闭广告]
        /// </param>
        /// <param name="compId"></param>
        /// <returns></returns>
        public ToResultJson UpdateAliPayAppletAdIsShow(int operateType, int compId)
        {
            string strSQL = $"SELECT * from tbl_complist where Id={compId}";
            var comp = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CompInfo>(strSQL);
            if (comp == null)
            {
                return new ToResultJson(0, "009905", "企业信息不存在");
            }
            // Type 1 hides the ad until the next midnight: the cache key expires at
            // DateTime.Now.AddDays(1).Date and IsShowAD becomes NotShow. Example: set at 15:00,
            // the key lives until 00:00 the next day, after which QueryAliPayAppletAdIsShow
            // returns 1 again.
            if (operateType == 1)
            {
                var next = DateTime.Now.AddDays(1).Date;
                LuckCache.CacheInstance.StringSet($"global:IsShowAliPayAppletAd:{comp.CompCode}", comp.CompCode, next);
                comp.IsShowAD = AlipayAppletAdIsShow.NotShow;
            }
            else if (operateType == 2)
            {
                // Type 2 sets No, which QueryAliPayAppletAdIsShow always reports as 0.
                comp.IsShowAD = AlipayAppletAdIsShow.No;
            }
            else {
                return new ToResultJson(0, "009901", "操作类型错误");
            }

            // Only IsShowAD is written to the row. For type 2 the cache is left untouched.
            int isOk = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.ExecuteCommand(SqlDbTool.GetUpdateSql<CompInfo>(comp, "tbl_complist", $"Id='{comp.ID}'", new[] { "IsShowAD" }));

            return isOk > 0 ? new ToResultJson() { status = 1, msg = "操作成功" } : new ToResultJson() { status = 0, msg = "操作失败" };
        }

        //获取公众号绑定的长久授权微信企业代码
        public string GetMemjiujiuCompID(int compId)
        {
            // Picks the platform company whose authorization this company borrows. AuthPlat
            // Memjiujiu maps to the "welrelix" id, and any other AuthPlat, or no authorization
            // row, maps to the "luck" id; both are read through GetAuthorizationCompID. An agent
            // with a non-zero MemjiujiuCompID overrides either choice. Example: AuthPlat Memjiujiu
            // with an agent whose MemjiujiuCompID is 55 gives "55".
            string memjiujiucompId = string.Empty;
            //获取企业信息
            var compInfo = FindCompInfoByID(compId);
            //获取公众号绑定的授权企业
            var wxAuthInfo = GetCompWxAuthInfo(compId);
            if (wxAuthInfo != null)
            {
                //公众号授权方式  0--会员酒授权 1--会员久久授权
                if (wxAuthInfo.AuthPlat == (int)AuthenticationPlatform.Memjiujiu)
                {
                    ///会员久久
                    memjiujiucompId = GetAuthorizationCompID("welrelix");
                }
                else
                {
                    ///第三方会员酒
                    memjiujiucompId = GetAuthorizationCompID("luck");
                }
            }
            else
            {
                ///第三方会员酒
                memjiujiucompId = GetAuthorizationCompID("luck");
            }
            //代理商授权时，如果设置了授权企业则使用企业授权，否则使用平台授权
            if (!(string.IsNullOrEmpty(compInfo.AgentAccount)))
            {
                var agent = GetAgentByAccount(compInfo.AgentAccount);
                if (agent != null && agent.MemjiujiuCompID != 0)
                {
                    memjiujiucompId = agent.MemjiujiuCompID.ToString();
                }
            }
            return memjiujiucompId;
        }

        /// <summary>
        /// 获取公众号绑定的长久授权微信企业代码
        /// </summary>
        /// <param name="compInfo"></param>
        /// <returns></returns>
        public string GetMemjiujiuCompID(CompInfo compInfo)
        {
            // Makes the same choice as the int overload but takes an already loaded CompInfo, so
            // the company row is not read again. Only ID and AgentAccount are used.
            string memjiujiucompId = string.Empty;
            //获取公众号绑定的授权企业
            var wxAuthInfo = GetCompWxAuthInfo(compInfo.ID);
            if (wxAuthInfo != null)
            {
                //公众号授权方式  0--会员酒授权 1--会员久久授权
                if (wxAuthInfo.AuthPlat == (int)AuthenticationPlatform.Memjiujiu)
                {
                    ///会员久久
                    memjiujiucompId = GetAuthorizationCompID("welrelix");
                }
                else
                {
                    ///第三方会员酒
                    memjiujiucompId = GetAuthorizationCompID("luck");
                }
            }
            else
            {
                ///第三方会员酒
                memjiujiucompId = GetAuthorizationCompID("luck");
            }
            //代理商授权时，如果设置了授权企业则使用企业授权，否则使用平台授权
            if (!(string.IsNullOrEmpty(compInfo.AgentAccount)))
            {
                var agent = GetAgentByAccount(compInfo.AgentAccount);
                if (agent != null && agent.MemjiujiuCompID != 0)
                {
                    memjiujiucompId = agent.MemjiujiuCompID.ToString();
                }
            }
            return memjiujiucompId;
        }

        /// <summary>
        /// 收款商家版-独立小程序 -- 代理商账号
        /// </summary>
        /// <param name="agentaccount"></param>
        /// <returns></returns>
        public CollectMoneyAuthorizationInfoDto GetAgentAppIdAndSecret(string agentaccount)
        {
            // Reads the mini-program configuration for one agent account, including the program
            // name and URL.
            string sql = " SELECT AppID,AppSecret,SProgramName,SProgramURL FROM tbl_v8_platform_mp_main_config WHERE AgentAccount =@AgentAccount ";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CollectMoneyAuthorizationInfoDto>(sql, new { AgentAccount = agentaccount });
        }

        public Speech GetSpeech(string package)
        {
            // Reads the speech-synthesis credentials for an app package name.
            string sql = @"SELECT app_id,app_key,sercert_key  FROM `sys_speech_synthesis` where package_name=@package";
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<Speech>(sql, new { package = package });
        }

        /// <summary>
        /// Property names match the selected column names, so the query maps onto them directly.
        /// </summary>
        public class Speech
        {
            public string app_id { get; set; }
            public string app_key { get; set; }
            public string sercert_key { get; set; }
        }

        public string GetCompCategoryByCompCode(int compid)
        {
            // Despite the method name, it takes a company id and reads CompCategory by ID.
            string sql = $"select CompCategory from tbl_complist where ID=" + compid;
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<string>(sql);
        }

        /// <summary>
        /// 获取系统促销插件
        /// </summary>
        /// <param name="compid"></param>
        /// <param name="compcode"></param>
        /// <param name="agentAccount"></param>
        /// <returns></returns>
        public ToResultJson GetGroupBuyAdvertView(int compid, string compcode, string agentAccount)
        {
            // Decides whether the group-buy advert is shown. A company code listed in
            // NoGroupBuyingAdvertComp never sees it. Otherwise a company with no agent, or with an
            // agent listed in GroupBuyingAdvertAgent, sees it when GroupBuyingAdvertIndustry is
            // empty or lists its CompCategory. Example: agent list "A1,A2", agentAccount "A2" and
            // an empty industry list give IsGroupBuyingAdvert 1 with the configured URL, title and
            // image.
            ToResultJson rj = new ToResultJson(1, "000000");
            GroupBuyAdvertDto gba = new GroupBuyAdvertDto();
            string sql = $"select CompCategory from tbl_complist where ID=" + compid;
            string comCategory = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<string>(sql);

            //团购推广插件配置的代理商
            string[] noGroupBuyingAdvertAgent = string.IsNullOrEmpty(Configs.AppSettingsValue("GroupBuyingAdvertAgent")) ? new string[0] : Configs.AppSettingsValue("GroupBuyingAdvertAgent").Split(',');
            //团购推广插件配置的行业
            string[] gbaIndustry = string.IsNullOrEmpty(Configs.AppSettingsValue("GroupBuyingAdvertIndustry")) ? new string[0] : Configs.AppSettingsValue("GroupBuyingAdvertIndustry").Split(',');

            //没有展示团购推广插件的企业代码
            string[] noGroupBuyingAdvertComp = string.IsNullOrEmpty(Configs.AppSettingsValue("NoGroupBuyingAdvertComp")) ? new string[0] : Configs.AppSettingsValue("NoGroupBuyingAdvertComp").Split(',');
            gba.IsGroupBuyingAdvert = 0;
            if (noGroupBuyingAdvertComp.Contains(compcode) == true)
            {
                gba.IsGroupBuyingAdvert = 0;
            }
            else if (string.IsNullOrWhiteSpace(agentAccount) == true || noGroupBuyingAdvertAgent.Contains(agentAccount))
            {
                // An empty industry setting means every category qualifies.
                if (gbaIndustry.Length == 0 || (gbaIndustry.Length != 0 && gbaIndustry.Contains(comCategory)))
                {
                    gba.IsGroupBuyingAdvert = 1;
                    gba.GroupBuyingAdvertUrl = Configs.AppSettingsValue("GroupBuyingAdvertUrl");
                    gba.GroupBuyingAdvertTitle = Configs.AppSettingsValue("GroupBuyingAdvertTitle");
                    gba.GroupBuyingAdvertImage = Configs.AppSettingsValue("GroupBuyingAdvertImage");
                    gba.IsGroupBuyingAdvertSubmitForm = Configs.AppSettingsValue("IsGroupBuyingAdvertSubmitForm");
                }
            }
            rj.data = gba;
            return rj;
        }
        /// <summary>
        /// 会员扫码登录查询付款商户信息
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="compInfo"></param>
        /// <param name="workContext"></param>
        /// <param name="outDto"></param>
        /// <returns></returns>
        public ToResultJson FindPayMerchantCodeInfoByLogin(string sn, CompInfo compInfo, ChainWorkContext workContext, ref MasterLoginOutputDto outDto)
        {
            // Looks up payment codes at login. A device SN bound to a merchant record for this
            // company supplies the codes directly, and a device bound to another company rejects
            // the login with "009901". Otherwise the company's payment info goes through
            // FindPayMerchantCodeInfoNew. outDto is filled in place.
            bool isUseDevicemerCode = false;
            outDto.FenQiNum = "";
            if (!string.IsNullOrWhiteSpace(sn))
            {
                string sql = "SELECT * FROM tbl_merchant_posdevice where DeviceSN = @DeviceSN and IsDelete=0";
                var posdevice = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<CompPosDeviceNew>(sql, new { DeviceSN = sn });
                if (posdevice != null && string.IsNullOrWhiteSpace(posdevice.DeviceSN) == false && string.IsNullOrWhiteSpace(posdevice.MerchantManageID) == false)
                {
                    var model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<MerchantCodeDto>($"SELECT * FROM tbl_merchant_manage where IsDelete = 0 and Id='{posdevice.MerchantManageID}'");
                    if (model != null)
                    {
                        if (posdevice.CompID == compInfo.ID)
                        {
                            isUseDevicemerCode = true;
                            outDto.IsEnableQuickPayment = 1;
                            string[] paycodeArr = model.MerchantCodeStr.Split('|');
                            // Device codes use the same "merchant|terminal|channel" split, without
                            // the '$' installment handling, so FenQiNum stays empty on this path.
                            // If the split does not give three parts, only IsEnableQuickPayment is
                            // set.
                            if (paycodeArr.Length == 3)
                            {
                                outDto.MerchantCode = paycodeArr[0]; ;
                                outDto.TerminalID = paycodeArr[1];
                                outDto.PayChannelType = paycodeArr[2];
                                outDto.SignKey = model.SignKey;
                            }
                        }
                        else
                        {
                            return new ToResultJson(0, "009901", "该设备无法登录当前企业");
                        }
                    }
                }
            }
            if (isUseDevicemerCode == false)
            {
                // The company-level codes become the last fallback inside
                // FindPayMerchantCodeInfoNew. The installment flag decides whether only channel
                // "01" merchants may be picked from a rotation.
                CompPaymentDto paymentInfo = GetCompPaymentInfo(compInfo.CompCode);
                bool isFenqi = false;
                if (paymentInfo.IsEnablePayFenQi == 1)
                {
                    isFenqi = true;
                }
                ShopMerchantCodePayOutDto checkresult = FindPayMerchantCodeInfoNew(paymentInfo, 1, workContext, isFenqi);
                if (checkresult.status != 1)
                {
                    // Any failure, including a missing key, terminal or merchant code, turns quick
                    // payment off instead of failing the login.
                    outDto.IsEnableQuickPayment = 0;
                }
                else
                {
                    outDto.IsEnableQuickPayment = 1;
                    outDto.MerchantCode = checkresult.PayMerchantCode;
                    outDto.TerminalID = checkresult.PayTerminalID;
                    outDto.PayChannelType = checkresult.PayChannelType;
                    outDto.SignKey = checkresult.PaySignKey;
                    outDto.FenQiNum = checkresult.FenQiNum;
                }
            }
            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 高级分流查询支付商户号
        /// </summary>
        /// <param name="comppayinfo">企业级商户号</param>
        /// <param name="orderType">订单类型</param>
        /// <param name="workContext">上下文</param>
        /// <param name="IsFenQiPay">是否是花呗分期</param>
        /// <returns></returns>
        public ShopMerchantCodePayOutDto FindPayMerchantCodeInfoNew(CompPaymentDto comppayinfo, int orderType, ChainWorkContext workContext, bool IsFenQiPay = false)
        {
            // Decides which merchant account pays for an order by trying sources in order and
            // stopping at the first that yields codes. It tries the member's chosen channel, then
            // the weighted rotation, then the shop's default relation, all from the
            // merchant-manage tables. Next it tries the same three in the legacy shop
            // merchant-code tables, then the shop's own terminal, the company's merchant record
            // and finally the company codes passed in. MerchantCodeSource records the winner: 3
            // member channel, 2 rotation, 1 shop default or terminal, 0 company.
            ServerSqlSugarHelper dbread = SqlSugarTools._DbReads[workContext.DBServerID];
            int isGetMerCode = 0;//是否已经获取到商户号信息
            int shopNewMerCodeFlag = 0;
            // Recharge order types set ShuntType 1 and every other type uses 0. The flag picks the
            // member's recharge or consume channel and the matching rotation rows.
            if (orderType == (int)FinancialType.Recharge || orderType == (int)FinancialType.RechargeByPay)
            {
                shopNewMerCodeFlag = 1;
            }
            {
                //---->组织基础返回数据
                ShopMerchantCodePayOutDto payoutdto = new ShopMerchantCodePayOutDto() { ShuntType = shopNewMerCodeFlag, status = 0, msg = "未配置支付商户信息" };

                bool isenable_mer = false;
                // CompService holds no fields, so this new instance reads the same cached service
                // list this one would.
                var compvalueservice = new CompService().GetCompValueServiceLogs(workContext.CompID, workContext.AgentTag);
                if (compvalueservice != null)
                {
                    //已经开通了高级分流
                    if (compvalueservice.Any(p => p.ServiceName == "支付分流"))
                    {
                        // Takes the first "支付分流" row that is company-wide (IsPermanent 0 or 1) or
                        // belongs to this shop (2 or 3).
                        var cvslog = compvalueservice.FirstOrDefault(p => p.ServiceName == "支付分流" && ((p.ShopID == workContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                        if (cvslog != null)
                        {
                            // The service is valid when it is permanent (1 or 2) or when the end
                            // of its PassDate day is after now. Example: a PassDate on some day
                            // keeps the service on until 23:59:59 of that day.
                            if (cvslog.IsPermanent == 1 || cvslog.IsPermanent == 2 || (cvslog.PassDate > 0 && DateTime.Parse(cvslog.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) > DateTime.Now))
                            {
                                isenable_mer = true;
                            }
                        }
                    }
                }

                // A shop that does not exist for this company ends the search with "门店信息不存在".
                ShopInfo shopinfo = dbread.Instance.Ado.SqlQuerySingle<ShopInfo>($"select * from tbl_shop where Id='{workContext.ShopID}' and CompID={workContext.CompID}");
                if (shopinfo != null)
                {
                    #region 获取会员账户的充值支付渠道、消费支付渠道
                    // The member row in tbl_user, found by UID, carries RechargePayChannel and
                    // ConsumePayChannel, which hold the relation ids the member prefers.
                    Master masterInfo = dbread.Instance.Ado.SqlQuerySingle<Master>($" select * from tbl_user where CompID={workContext.CompID} and Id='{workContext.UID}' ");
                    #endregion
                    // These are the shop's merchant relations in the merchant-manage tables. When
                    // there are none, the new-style steps are skipped and the legacy steps run.
                    var shopMuliMerCodeList = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<ShopMerchantCodeNew>($"SELECT * FROM tbl_merchant_shop_relation where CompID={workContext.CompID} and ShopID='{shopinfo.Id}' and IsDelete = 0 ");
                    if (shopMuliMerCodeList != null && shopMuliMerCodeList.Any())
                    {
                        //企业启用了支付分流权益服务
                        if (isenable_mer)
                        {
                            #region 分流账户--门店绑定会员账户（消费渠道、充值渠道）
                            if (masterInfo != null)
                            {
                                ShopMerchantCodeNew merModel = null;
                                //需要获取充值支付账号
                                if (shopNewMerCodeFlag == 1)
                                {
                                    if (string.IsNullOrWhiteSpace(masterInfo.RechargePayChannel) == false)
                                    {
                                        if (shopMuliMerCodeList != null && shopMuliMerCodeList.Any(p => p.Id == masterInfo.RechargePayChannel))
                                        {
                                            merModel = shopMuliMerCodeList.FirstOrDefault(p => p.Id == masterInfo.RechargePayChannel);
                                        }
                                    }
                                }
                                else
                                {
                                    if (string.IsNullOrWhiteSpace(masterInfo.ConsumePayChannel) == false)
                                    {
                                        if (shopMuliMerCodeList != null && shopMuliMerCodeList.Any(p => p.Id == masterInfo.ConsumePayChannel))
                                        {
                                            merModel = shopMuliMerCodeList.FirstOrDefault(p => p.Id == masterInfo.ConsumePayChannel);
                                        }
                                    }
                                }

                                if (merModel != null)
                                {
                                    // The relation points to a merchant-manage row whose
                                    // MerchantCodeStr holds "merchant|terminal|channel". The sign
                                    // key comes from that same row.
                                    var multimerceinfo = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<MerchantCodeDto>($"SELECT * FROM tbl_merchant_manage where IsDelete = 0 and Id='{merModel.MerchantManageID}'");
                                    if (multimerceinfo != null)
                                    {
                                        var merstr = multimerceinfo.MerchantCodeStr.Split('|');
                                        if (merstr.Length == 3)
                                        {
                                            payoutdto.IsNewMerchant = 1;
                                            payoutdto.status = 1;
                                            payoutdto.MerchantCodeSource = 3;
                                            payoutdto.MerchantShopRelationID = "";
                                            payoutdto.MerchantShopShuntDetailID = "";
                                            payoutdto.ShopMerchantCodeID = multimerceinfo.Id;
                                            payoutdto.MerShuntNumID = "";
                                            payoutdto.PayMerchantCode = merstr[0];
                                            payoutdto.PayTerminalID = merstr[1];
                                            payoutdto.PayChannelType = merstr[2];
                                            payoutdto.PaySignKey = multimerceinfo.SignKey;

                                            if (payoutdto.PayChannelType == "01")
                                            {
                                                // Same '$' rule as GetCompPaymentInfo: "M1$1$6"
                                                // yields merchant "M1", installments on and FenQiNum
                                                // "6".
                                                var strfq = payoutdto.PayMerchantCode.Split('$');
                                                if (strfq.Length > 1)
                                                {
                                                    payoutdto.PayMerchantCode = strfq[0];
                                                    payoutdto.IsEnablePayFenQi = Convert.ToInt32(strfq[1]);
                                                    payoutdto.FenQiNum = strfq.Length > 2 ? strfq[2] : payoutdto.FenQiNum;
                                                }
                                            }
                                            // isGetMerCode = 1 marks that a new-style source
                                            // produced codes, which skips the legacy steps.
                                            isGetMerCode = 1;
                                        }
                                    }
                                }
                            }
                            #endregion
                            #region 分流账户--门店绑定会员账户（无，按权重分流）
                            // The weighted rotation runs only when the member had no usable
                            // channel.
                            if (payoutdto.status == 0)
                            {
                                // Reads the rotation rule for this shop and ShuntType. ShuntRule
                                // is the number of times one merchant is reused before the
                                // rotation moves on, compared against UseNum below.
                                ShopMerchantCodeShuntNew shopMerCodeShunt = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<ShopMerchantCodeShuntNew>($"select * from tbl_merchant_shop_shunt where ShopID='{workContext.ShopID}' and CompID={workContext.CompID} and ShuntType={shopNewMerCodeFlag} ");
                                if (shopMerCodeShunt != null)
                                {
                                    string sql = $" SELECT sd.Id,sd.ShopID,sd.MerchantShopShuntID,sd.MerchantShopRelationID,re.MerchantManageID,ge.ChannelType,ge.MerchantCode,ge.MerchantCodeStr,ge.TerminalID,ge.SignKey,ge.WeChatFee,ge.AlipayFee,ge.DebitCardFee,ge.DebitCardFeeLimit,ge.CreditCardFee FROM tbl_merchant_shop_shunt_details sd LEFT JOIN tbl_merchant_shop_relation re ON re.Id = sd.MerchantShopRelationID LEFT JOIN tbl_merchant_manage ge ON ge.Id = re.MerchantManageID WHERE sd.ShopID = '{workContext.ShopID}' AND sd.CompID={workContext.CompID} AND sd.MerchantShopShuntID = '{shopMerCodeShunt.Id}' AND re.IsDelete = 0 AND ge.IsDelete = 0  ";
                                    var paylist = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<ShopMerchantCodeShuntDetailsPayNewDto>(sql);
                                    if (paylist != null && paylist.Any())
                                    {
                                        // For installment payments only channel "01" merchants
                                        // remain. With none, the method returns "当前门店不支持花呗分期支付"
                                        // immediately.
                                        if (IsFenQiPay)
                                        {
                                            if (paylist.Any(p => p.ChannelType == "01") == false)
                                            {
                                                payoutdto = new ShopMerchantCodePayOutDto() { status = 0, msg = "当前门店不支持花呗分期支付" };
                                                return payoutdto;
                                            }
                                            paylist = paylist.Where(p => p.ChannelType == "01").ToList();
                                        }

                                        if (paylist != null && paylist.Any())
                                        {
                                            string merShuntNumID = "";
                                            ShopMerchantCodeShuntDetailsPayNewDto paymodel = null;
                                            if (paylist.Count == 1)
                                            {
                                                paymodel = paylist[0];
                                            }
                                            else
                                            {
                                                //获取最新的订单分流记录
                                                ShopMerchantCodeShuntNumNew shuntnuminfonew = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<ShopMerchantCodeShuntNumNew>($"select * from tbl_merchant_shop_shunt_num where ShopID='{workContext.ShopID}' and CompID={workContext.CompID} and ShuntType={shopNewMerCodeFlag} order by CreateTime desc LIMIT 1 ");

                                                // The newest count row says which merchant was used
                                                // last and how often. Example with candidates [A, B,
                                                // C] and ShuntRule 3: last B with UseNum 2 picks B
                                                // again and passes that row's id as MerShuntNumID;
                                                // last B with UseNum 3 picks C; last C with UseNum 3
                                                // wraps to A. No count row, or a last merchant no
                                                // longer in the list, picks A.
                                                if (shuntnuminfonew == null)
                                                {
                                                    paymodel = paylist[0];
                                                }
                                                else
                                                {
                                                    // The count row's MerchantManageID is matched
                                                    // against the detail row's Id.
                                                    ShopMerchantCodeShuntDetailsPayNewDto mermodel = paylist.FirstOrDefault(p => p.Id == shuntnuminfonew.MerchantManageID);
                                                    if (mermodel == null)
                                                    {
                                                        paymodel = paylist[0];
                                                    }
                                                    else
                                                    {
                                                        if (shopMerCodeShunt.ShuntRule > shuntnuminfonew.UseNum)
                                                        {
                                                            // MerShuntNumID is set only when the same merchant
                                                            // continues; it stays empty when a different
                                                            // merchant is picked.
                                                            merShuntNumID = shuntnuminfonew.Id;
                                                            paymodel = mermodel;
                                                        }
                                                        else
                                                        {
                                                            int sindex = paylist.IndexOf(mermodel);
                                                            if (paylist.Count == sindex + 1)
                                                            {
                                                                paymodel = paylist[0];
                                                            }
                                                            else
                                                            {
                                                                paymodel = paylist[sindex + 1];
                                                            }
                                                        }

                                                    }
                                                }
                                            }
                                            // A selected merchant with a blank MerchantCodeStr
                                            // sets nothing, which leaves status 0 for the
                                            // default-relation step.
                                            if (paymodel != null && string.IsNullOrEmpty(paymodel.MerchantCodeStr) == false)
                                            {
                                                string[] merstr = paymodel.MerchantCodeStr.Split('|');
                                                if (merstr.Length == 3)
                                                {
                                                    payoutdto.IsNewMerchant = 1;
                                                    payoutdto.status = 1;
                                                    payoutdto.MerchantCodeSource = 2;
                                                    payoutdto.MerchantShopRelationID = paymodel.MerchantShopRelationID;
                                                    payoutdto.MerchantShopShuntDetailID = paymodel.Id;
                                                    payoutdto.ShopMerchantCodeID = paymodel.MerchantManageID;
                                                    payoutdto.MerShuntNumID = merShuntNumID;
                                                    payoutdto.PayMerchantCode = merstr[0];
                                                    payoutdto.PayTerminalID = merstr[1];
                                                    payoutdto.PayChannelType = merstr[2];
                                                    payoutdto.PaySignKey = paymodel.SignKey;

                                                    if (payoutdto.PayChannelType == "01")
                                                    {
                                                        var strfq = payoutdto.PayMerchantCode.Split('$');
                                                        if (strfq.Length > 1)
                                                        {
                                                            payoutdto.PayMerchantCode = strfq[0];
                                                            payoutdto.IsEnablePayFenQi = Convert.ToInt32(strfq[1]);
                                                            payoutdto.FenQiNum = strfq.Length > 2 ? strfq[2] : payoutdto.FenQiNum;
                                                        }
                                                    }
                                                    isGetMerCode = 1;
                                                }
                                                else
                                                {
                                                    // A rotation merchant whose string does not split
                                                    // into three parts stops the whole search with
                                                    // "分流商户号设置错误" instead of falling back.
                                                    payoutdto = new ShopMerchantCodePayOutDto() { status = 0, msg = "分流商户号设置错误" };
                                                    return payoutdto;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                        // The shop's default relation (IsDefault 1) is tried whether or not the
                        // rotation service is enabled.
                        if (payoutdto.status == 0)
                        {
                            //获取门店默认商户号
                            ShopMerchantCodeNew merModel = shopMuliMerCodeList.FirstOrDefault(p => p.IsDefault == 1);
                            if (merModel != null && string.IsNullOrWhiteSpace(merModel.MerchantManageID) == false)
                            {
                                var merchantmodel = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<MerchantCodeDto>($"SELECT * FROM tbl_merchant_manage where IsDelete = 0 and Id='{merModel.MerchantManageID}'");
                                if (merchantmodel != null)
                                {
                                    var merstr = merchantmodel.MerchantCodeStr.Split('|');
                                    if (merstr.Length == 3)
                                    {
                                        payoutdto.IsNewMerchant = 1;
                                        payoutdto.status = 1;
                                        payoutdto.MerchantCodeSource = 1;
                                        payoutdto.MerchantShopRelationID = "";
                                        payoutdto.MerchantShopShuntDetailID = "";
                                        payoutdto.ShopMerchantCodeID = merchantmodel.Id;
                                        payoutdto.MerShuntNumID = "";
                                        payoutdto.PayMerchantCode = merstr[0];
                                        payoutdto.PayTerminalID = merstr[1];
                                        payoutdto.PayChannelType = merstr[2];
                                        payoutdto.PaySignKey = merchantmodel.SignKey;

                                        if (payoutdto.PayChannelType == "01")
                                        {
                                            var strfq = payoutdto.PayMerchantCode.Split('$');
                                            if (strfq.Length > 1)
                                            {
                                                payoutdto.PayMerchantCode = strfq[0];
                                                payoutdto.IsEnablePayFenQi = Convert.ToInt32(strfq[1]);
                                                payoutdto.FenQiNum = strfq.Length > 2 ? strfq[2] : payoutdto.FenQiNum;
                                            }
                                        }
                                        isGetMerCode = 1;
                                    }
                                    else
                                    {
                                        // A malformed default-relation string also stops the
                                        // search, with "门店默认商户号设置错误".
                                        payoutdto = new ShopMerchantCodePayOutDto() { status = 0, msg = "门店默认商户号设置错误" };
                                        return payoutdto;
                                    }
                                }
                            }
                        }
                    }

                    // Legacy steps run only when no new-style source produced codes. They read
                    // tbl_shop_merchantcode from the company's read database and report
                    // IsNewMerchant 0.
                    if (isGetMerCode == 0)
                    {
                        #region 旧版门店商户号
                        List<ShopMerchantCode> shopMerCodeList = dbread.Instance.Ado.SqlQuery<ShopMerchantCode>($" select * from tbl_shop_merchantcode where CompID={workContext.CompID} and ShopID='{shopinfo.Id}' and IsDelete = 0 ");
                        if (shopMerCodeList != null && shopMerCodeList.Any())
                        {
                            if (isenable_mer)
                            {
                                if (masterInfo != null)
                                {
                                    ShopMerchantCode merModel = null;
                                    if (shopNewMerCodeFlag == 1)
                                    {
                                        if (string.IsNullOrWhiteSpace(masterInfo.RechargePayChannel) == false)
                                        {
                                            if (shopMerCodeList.Any(p => p.Id == masterInfo.RechargePayChannel))
                                            {
                                                merModel = shopMerCodeList.FirstOrDefault(p => p.Id == masterInfo.RechargePayChannel);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (string.IsNullOrWhiteSpace(masterInfo.ConsumePayChannel) == false)
                                        {
                                            if (shopMerCodeList.Any(p => p.Id == masterInfo.ConsumePayChannel))
                                            {
                                                merModel = shopMerCodeList.FirstOrDefault(p => p.Id == masterInfo.ConsumePayChannel);
                                            }
                                        }
                                    }

                                    if (merModel != null)
                                    {
                                        // Legacy rows keep the whole "merchant|terminal|channel"
                                        // string in PayMerchantCode and have their own PaySignKey.
                                        // A malformed member-channel string is ignored here, so
                                        // the rotation step still gets a try.
                                        string[] merstr = merModel.PayMerchantCode.Split('|');
                                        if (merstr.Length == 3)
                                        {
                                            payoutdto.IsNewMerchant = 0;
                                            payoutdto.status = 1;
                                            payoutdto.MerchantCodeSource = 3;
                                            payoutdto.MerchantShopRelationID = "";
                                            payoutdto.MerchantShopShuntDetailID = "";
                                            payoutdto.ShopMerchantCodeID = merModel.Id;
                                            payoutdto.MerShuntNumID = "";
                                            payoutdto.PayMerchantCode = merstr[0];
                                            payoutdto.PayTerminalID = merstr[1];
                                            payoutdto.PayChannelType = merstr[2];
                                            payoutdto.PaySignKey = merModel.PaySignKey;

                                            if (payoutdto.PayChannelType == "01")
                                            {
                                                var strfq = payoutdto.PayMerchantCode.Split('$');
                                                if (strfq.Length > 1)
                                                {
                                                    payoutdto.PayMerchantCode = strfq[0];
                                                    payoutdto.IsEnablePayFenQi = Convert.ToInt32(strfq[1]);
                                                    payoutdto.FenQiNum = strfq.Length > 2 ? strfq[2] : payoutdto.FenQiNum;
                                                }
                                            }
                                        }
                                    }
                                }
                                if (payoutdto.status == 0)
                                {
                                    // Legacy rotation rules come from the company's read database,
                                    // and the candidates are ordered by CreateTime.
                                    ShopMerchantCodeShunt shopMerCodeShunt = dbread.Instance.Ado.SqlQuerySingle<ShopMerchantCodeShunt>($"select * from tbl_shop_merchantcode_shunt where ShopID='{workContext.ShopID}' and CompID={workContext.CompID} and ShuntType={shopNewMerCodeFlag} ");
                                    if (shopMerCodeShunt != null)
                                    {
                                        string sql = $" select sd.ShopID,sd.ShopMerchantCodeShuntID,sd.ShopMerchantCodeID,me.PayChannelType,me.PayMerchantCode,me.PayTerminalID,me.PaySignKey from tbl_shop_merchantcode_shunt_details sd LEFT JOIN tbl_shop_merchantcode me ON sd.CompID = me.CompID AND sd.ShopMerchantCodeID = me.Id WHERE sd.ShopID = '{workContext.ShopID}' AND sd.CompID ={workContext.CompID} AND sd.ShopMerchantCodeShuntID = '{shopMerCodeShunt.Id}' AND me.IsDelete = 0 ORDER BY sd.CreateTime ";
                                        var paylist = dbread.Instance.Ado.SqlQuery<ShopMerchantCodeShuntDetailsPayDto>(sql);
                                        if (paylist != null && paylist.Any())
                                        {
                                            if (IsFenQiPay)
                                            {
                                                if (paylist.Any(p => p.PayChannelType == "01") == false)
                                                {
                                                    payoutdto = new ShopMerchantCodePayOutDto() { status = 0, msg = "当前门店不支持花呗分期支付" };
                                                    return payoutdto;
                                                }
                                                paylist = paylist.Where(p => p.PayChannelType == "01").ToList();
                                            }

                                            if (paylist != null && paylist.Any())
                                            {
                                                string merShuntNumID = "";
                                                ShopMerchantCodeShuntDetailsPayDto paymodel = null;
                                                if (paylist.Count == 1)
                                                {
                                                    paymodel = paylist[0];
                                                }
                                                else
                                                {
                                                    //获取最新的订单分流记录
                                                    ShopMerchantCodeShuntNum shuntnuminfo = dbread.Instance.Ado.SqlQuerySingle<ShopMerchantCodeShuntNum>($"select * from tbl_shop_merchantcode_shunt_num where ShopID='{workContext.ShopID}' and CompID={workContext.CompID} and ShuntType={shopNewMerCodeFlag} order by CreateTime desc LIMIT 1 ");
                                                    if (shuntnuminfo == null)
                                                    {
                                                        paymodel = paylist[0];
                                                    }
                                                    else
                                                    {
                                                        // Legacy count rows store the three parts
                                                        // separately. They are rejoined with '|' and
                                                        // matched, together with the sign key and
                                                        // merchant-code id, against the candidates' combined
                                                        // strings. Example: parts "M1", "T2" and "01" match
                                                        // a candidate whose PayMerchantCode is "M1|T2|01".
                                                        string mercode = shuntnuminfo.PayMerchantCode + "|" + shuntnuminfo.PayTerminalID + "|" + shuntnuminfo.PayChannelType;
                                                        ShopMerchantCodeShuntDetailsPayDto mermodel = paylist.FirstOrDefault(p => p.PayMerchantCode == mercode && p.PaySignKey == shuntnuminfo.PaySignKey && p.ShopMerchantCodeID == shuntnuminfo.ShopMerchantCodeID);
                                                        if (mermodel == null)
                                                        {
                                                            paymodel = paylist[0];
                                                        }
                                                        else if (shopMerCodeShunt.ShuntRule > shuntnuminfo.UseNum)
                                                        {
                                                            merShuntNumID = shuntnuminfo.Id;
                                                            paymodel = mermodel;
                                                        }
                                                        else
                                                        {
                                                            int sindex = paylist.IndexOf(mermodel);
                                                            if (paylist.Count == sindex + 1)
                                                            {
                                                                paymodel = paylist[0];
                                                            }
                                                            else
                                                            {
                                                                paymodel = paylist[sindex + 1];
                                                            }
                                                        }
                                                    }
                                                }
                                                if (paymodel != null && string.IsNullOrEmpty(paymodel.PayMerchantCode) == false)
                                                {
                                                    string[] merstr = paymodel.PayMerchantCode.Split('|');
                                                    if (merstr.Length == 3)
                                                    {
                                                        payoutdto.IsNewMerchant = 0;
                                                        payoutdto.status = 1;
                                                        payoutdto.MerchantCodeSource = 2;
                                                        payoutdto.MerchantShopRelationID = "";
                                                        payoutdto.MerchantShopShuntDetailID = "";
                                                        payoutdto.ShopMerchantCodeID = paymodel.ShopMerchantCodeID;
                                                        payoutdto.MerShuntNumID = merShuntNumID;
                                                        payoutdto.PayMerchantCode = merstr[0];
                                                        payoutdto.PayTerminalID = merstr[1];
                                                        payoutdto.PayChannelType = merstr[2];
                                                        payoutdto.PaySignKey = paymodel.PaySignKey;

                                                        if (payoutdto.PayChannelType == "01")
                                                        {
                                                            var strfq = payoutdto.PayMerchantCode.Split('$');
                                                            if (strfq.Length > 1)
                                                            {
                                                                payoutdto.PayMerchantCode = strfq[0];
                                                                payoutdto.IsEnablePayFenQi = Convert.ToInt32(strfq[1]);
                                                                payoutdto.FenQiNum = strfq.Length > 2 ? strfq[2] : payoutdto.FenQiNum;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        payoutdto = new ShopMerchantCodePayOutDto() { status = 0, msg = "分流商户号设置错误" };
                                                        return payoutdto;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (payoutdto.status == 0)
                            {
                                //获取门店默认商户号
                                ShopMerchantCode merModel = shopMerCodeList.FirstOrDefault(p => p.IsDefault == 1);
                                // The legacy default needs both an id and a non-empty code string.
                                if (merModel != null && string.IsNullOrWhiteSpace(merModel.Id) == false && string.IsNullOrEmpty(merModel.PayMerchantCode) == false)
                                {
                                    string[] merstr = merModel.PayMerchantCode.Split('|');
                                    if (merstr.Length == 3)
                                    {
                                        payoutdto.IsNewMerchant = 0;
                                        payoutdto.status = 1;
                                        payoutdto.MerchantCodeSource = 1;
                                        payoutdto.MerchantShopRelationID = "";
                                        payoutdto.MerchantShopShuntDetailID = "";
                                        payoutdto.ShopMerchantCodeID = merModel.Id;
                                        payoutdto.MerShuntNumID = "";
                                        payoutdto.PayMerchantCode = merstr[0];
                                        payoutdto.PayTerminalID = merstr[1];
                                        payoutdto.PayChannelType = merstr[2];
                                        payoutdto.PaySignKey = merModel.PaySignKey;

                                        if (payoutdto.PayChannelType == "01")
                                        {
                                            var strfq = payoutdto.PayMerchantCode.Split('$');
                                            if (strfq.Length > 1)
                                            {
                                                payoutdto.PayMerchantCode = strfq[0];
                                                payoutdto.IsEnablePayFenQi = Convert.ToInt32(strfq[1]);
                                                payoutdto.FenQiNum = strfq.Length > 2 ? strfq[2] : payoutdto.FenQiNum;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        payoutdto = new ShopMerchantCodePayOutDto() { status = 0, msg = "门店默认商户号设置错误" };
                                        return payoutdto;
                                    }
                                }
                            }
                        }
                        //门店自身的支付终端信息
                        if (payoutdto.status == 0)
                        {
                            // The shop-terminal fallback needs the shop's sign key and terminal
                            // id, and takes the merchant code and channel from the company info.
                            // When the shop also has its own PayMerchantCode, the second block
                            // overwrites the code with it and applies the '$' rule. Example: a
                            // shop with key and terminal but no code uses
                            // comppayinfo.MerchantCode; giving the shop the code "S9" makes
                            // PayMerchantCode "S9".
                            if (!string.IsNullOrEmpty(shopinfo.PaySignKey) && !string.IsNullOrEmpty(shopinfo.PayTerminalID))
                            {
                                payoutdto.IsNewMerchant = 0;
                                payoutdto.status = 1;
                                payoutdto.MerchantCodeSource = 1;
                                payoutdto.PayChannelType = comppayinfo.PayChannelType;
                                payoutdto.PayMerchantCode = comppayinfo.MerchantCode;
                                payoutdto.PaySignKey = shopinfo.PaySignKey;
                                payoutdto.PayTerminalID = shopinfo.PayTerminalID;
                                payoutdto.IsEnablePayFenQi = comppayinfo.IsEnablePayFenQi;
                                payoutdto.FenQiNum = comppayinfo.FenQiNum;
                            }
                            if (!string.IsNullOrEmpty(shopinfo.PaySignKey) && !string.IsNullOrEmpty(shopinfo.PayTerminalID) && !string.IsNullOrEmpty(shopinfo.PayMerchantCode))
                            {
                                payoutdto.IsNewMerchant = 0;
                                payoutdto.status = 1;
                                payoutdto.MerchantCodeSource = 1;
                                payoutdto.PayChannelType = comppayinfo.PayChannelType;
                                payoutdto.PaySignKey = shopinfo.PaySignKey;
                                payoutdto.PayTerminalID = shopinfo.PayTerminalID;
                                payoutdto.PayMerchantCode = shopinfo.PayMerchantCode;
                                if (payoutdto.PayChannelType == "01")
                                {
                                    var strfq = payoutdto.PayMerchantCode.Split('$');
                                    if (strfq.Length > 1)
                                    {
                                        payoutdto.PayMerchantCode = strfq[0];
                                        payoutdto.IsEnablePayFenQi = Convert.ToInt32(strfq[1]);
                                        payoutdto.FenQiNum = strfq.Length > 2 ? strfq[2] : payoutdto.FenQiNum;
                                    }
                                }
                            }
                        }
                        //企业商户号
                        if (payoutdto.status == 0)
                        {
                            // Next the company's merchant-manage record is used. Channel and
                            // terminal come from its own columns, and the merchant part from
                            // MerchantCodeStr.
                            var compMerchant = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<MerchantCodeDto>($"SELECT * FROM tbl_merchant_manage where IsDelete = 0 and Id='{comppayinfo.MerchantManageID}'");
                            if (compMerchant != null)
                            {
                                payoutdto.IsNewMerchant = 1;
                                payoutdto.status = 1;
                                payoutdto.MerchantCodeSource = 0;
                                payoutdto.MerchantShopRelationID = "";
                                payoutdto.MerchantShopShuntDetailID = "";
                                payoutdto.ShopMerchantCodeID = compMerchant.Id;
                                payoutdto.PayChannelType = compMerchant.ChannelType;
                                payoutdto.PaySignKey = compMerchant.SignKey;
                                payoutdto.PayTerminalID = compMerchant.TerminalID;
                                // Only the first '|' part of MerchantCodeStr is used here.
                                payoutdto.PayMerchantCode = compMerchant.MerchantCodeStr.Split('|')[0];
                                if (payoutdto.PayChannelType == "01")
                                {
                                    var strfq = payoutdto.PayMerchantCode.Split('$');
                                    if (strfq.Length > 1)
                                    {
                                        payoutdto.PayMerchantCode = strfq[0];
                                        payoutdto.IsEnablePayFenQi = Convert.ToInt32(strfq[1]);
                                        payoutdto.FenQiNum = strfq.Length > 2 ? strfq[2] : payoutdto.FenQiNum;
                                    }
                                }
                            }
                        }
                        // Last resort: the company codes passed in are copied as they are. Because
                        // this step sets status 1 unconditionally, the legacy block always ends
                        // with status 1.
                        if (payoutdto.status == 0)
                        {
                            payoutdto.IsNewMerchant = 0;
                            payoutdto.status = 1;
                            payoutdto.MerchantCodeSource = 0;
                            payoutdto.PayChannelType = comppayinfo.PayChannelType;
                            payoutdto.PaySignKey = comppayinfo.SignKey;
                            payoutdto.PayTerminalID = comppayinfo.TerminalID;
                            payoutdto.PayMerchantCode = comppayinfo.MerchantCode;
                            payoutdto.IsEnablePayFenQi = comppayinfo.IsEnablePayFenQi;
                            payoutdto.FenQiNum = comppayinfo.FenQiNum;
                        }
                        #endregion
                    }

                    // Every path that reaches this point has status 1: new-style sources set it
                    // together with isGetMerCode, and the legacy block ends with its last resort.
                    // So these checks always run, and a missing sign key, terminal id or merchant
                    // code turns the result into a failure that names the missing item.
                    if (payoutdto.status == 1)
                    {
                        if (string.IsNullOrWhiteSpace(payoutdto.PaySignKey))
                        {
                            return new ShopMerchantCodePayOutDto() { status = 0, msg = "缺少支付终端密钥" };
                        }
                        if (string.IsNullOrWhiteSpace(payoutdto.PayTerminalID))
                        {
                            return new ShopMerchantCodePayOutDto() { status = 0, msg = "缺少支付终端号" };
                        }
                        if (string.IsNullOrWhiteSpace(payoutdto.PayMerchantCode))
                        {
                            return new ShopMerchantCodePayOutDto() { status = 0, msg = "缺少支付商户号" };
                        }
                    }
                    return payoutdto;
                }
                payoutdto = new ShopMerchantCodePayOutDto() { status = 0, msg = "门店信息不存在" };
                return payoutdto;
            }
        }

        /// <summary>
        /// 获取客户端跟上门判断是否展示售后入口的开关
        /// </summary>
        /// <param name="agentAccount"></param>
        /// <param name="agentTag"></param>
        /// <param name="compType"></param>
        /// <returns></returns>
        public ToResultJson GetShouhouIsShow(string agentAccount, string agentTag, int compType)
        {
            // Decides whether the after-sales entry is shown (data 1) or hidden (data 0). CompType
            // 1 hides it. The "welrelix" tag, having no agent, or an empty NoShouHouAgent setting
            // shows it. Otherwise it is hidden when the agent or the agent that created it is
            // listed. Example: setting "A1,A2" with agent "B" created by "A2" gives 0.
            if (compType == 1)
            {
                return new ToResultJson(1, "000000") { data = 0 };
            }
            if (agentTag == "welrelix")
            {
                return new ToResultJson(1, "000000") { data = 1 };
            }

            if (string.IsNullOrWhiteSpace(agentAccount))
            {
                return new ToResultJson(1, "000000") { data = 1 };
            }

            var NoShouHouAgent = Configs.AppSettingsValue("NoShouHouAgent");
            if (string.IsNullOrWhiteSpace(NoShouHouAgent))
            {
                return new ToResultJson(1, "000000") { data = 1 };
            }
            string[] NoShouHouAgents = NoShouHouAgent.Split(',');
            if (NoShouHouAgents == null || NoShouHouAgents.Any() == false)
            {
                return new ToResultJson(1, "000000") { data = 1 };
            }
            var rj = new ToResultJson(1, "000000") { data = 1 };
            // The agent is read directly from sys_agent_info, not through the GetAgentByAccount
            // cache. An unknown account keeps data 1.
            var agentmodel = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<Server.Domain.Entities.Agent>("SELECT * FROM sys_agent_info where Account = @Account", new { Account = agentAccount });
            if (agentmodel != null)
            {
                if (NoShouHouAgents.Contains(agentmodel.Account))
                {
                    rj.data = 0;
                }
                else if (string.IsNullOrWhiteSpace(agentmodel.CreateAgent) == false && NoShouHouAgents.Contains(agentmodel.CreateAgent))
                {
                    rj.data = 0;
                }
            }
            return rj;
        }

        /// <summary>
        /// 获取企业版本信息
        /// </summary>
        /// <param name="versionid">版本ID</param>
        /// <returns></returns>
        public Server.DTO.tbl_v8_version FindVersionInfoByID(int versionid)
        {
            // Deleted versions are excluded.
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<Server.DTO.tbl_v8_version>(string.Format("select * from tbl_v8_version where Id={0} and IsDelete=0", versionid));
        }

        /// <summary>
        /// 获取企业价值服务缓存数据
        /// </summary>
        /// <param name="compid"></param>
        /// <returns></returns>
        public string GetCompValueServiceByCache(int compid)
        {
            // Wraps the id in a bare CompInfo because GetCompValueService uses only ID. The cached
            // list is returned as JSON text.
            return JsonConvert.SerializeObject(GetCompValueService(new CompInfo() { ID = compid }));
        }


        public ClientDownloadUrlDto GetClientDownloadUrl(string account, string agentTag)
        {
            // With an account, reads that agent's download URLs for the tag; without one, reads
            // the tag's row that has no agent. The initial empty DTO is replaced by the query
            // result in both branches.
            ClientDownloadUrlDto model = new ClientDownloadUrlDto();
            if (!string.IsNullOrEmpty(account))
            {
                model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<ClientDownloadUrlDto>("SELECT * FROM sys_agent_client_downloadurl WHERE AgentAccount=@AgentAccount and AgentTag=@AgentTag", new { AgentAccount = account, AgentTag = agentTag });
            }
            else
            {
                model = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuerySingle<ClientDownloadUrlDto>("SELECT * FROM sys_agent_client_downloadurl WHERE (AgentAccount is null or AgentAccount='') and AgentTag=@AgentTag", new { AgentTag = agentTag });
            }
            return model;
        }

        /// <summary>
        /// 获取公众号授权的企业Id
        /// </summary>
        /// <param name="agentTag">0:luck会员酒平台 1：nake会员久久平台</param>
        /// <returns></returns>
        public string GetAuthorizationCompID(string agentTag)
        {
            // Values come from the "global:Agent:{tag}" string key when it is present. Otherwise
            // GetAuthorizationCompIDCatch reads the value and caches it.
            string model= LuckCache.CacheInstance.StringGet("global:Agent:" + agentTag);
            if (!string.IsNullOrEmpty(model))
            {
                return model;
            }
            return  GetAuthorizationCompIDCatch(agentTag);
        }
        /// <summary>
        /// 获取公众号授权的企业Id
        /// </summary>
        /// <param name="agentTag">0:luck会员酒平台 1：nake会员久久平台</param>
        /// <returns></returns>
        public string GetAuthorizationCompIDCatch(string agentTag)
        {
            // "welrelix" reads WelrelixMemCloudCompID, and any other non-empty tag reads
            // MemjiujiuCompID. Both come from system_dict_data rows with status 0 through the
            // _WelrelixCommonWriteHelper connection. Only non-blank values are cached, and no
            // expiry is passed. An empty tag returns "" without a query.
            string model = "";
            if (string.IsNullOrEmpty(agentTag) == false)
            {
                if (agentTag == "welrelix")
                {
                    model = SqlSugarTools._WelrelixCommonWriteHelper.Instance.Ado.SqlQuerySingle<string>("SELECT `value` FROM system_dict_data WHERE label='WelrelixMemCloudCompID' and `status`=0");
                    if (!string.IsNullOrWhiteSpace(model))
                    {
                        LuckCache.CacheInstance.StringSet("global:Agent:welrelix",model);
                    }
                }
                else
                {
                    model = SqlSugarTools._WelrelixCommonWriteHelper.Instance.Ado.SqlQuerySingle<string>("SELECT `value` FROM system_dict_data WHERE label='MemjiujiuCompID' and `status`=0");
                    if (!string.IsNullOrWhiteSpace(model))
                    {
                        LuckCache.CacheInstance.StringSet("global:Agent:luck", model);
                    }
                }
            }
            return model;
        }

        public List<string> GetCompIdByDbId(int dbId)
        {
            // Lists the company ids on one database server, leaving out companies of the LqbAdmin
            // software type.
            string sql = "SELECT Id from tbl_complist where CompSysType!= " + (int)CompSoftwareType.LqbAdmin + " and DBServerID=" + dbId;
            return SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<string>(sql);
        }

        /// <summary>
        /// 生成餐饮收银公众号二维码
        /// </summary>
        /// <returns></returns>
        public ToResultJson CreateRestaurantCyQRCode(int createnum)
        {
            // Creates createnum restaurant codes, each 8 characters drawn from 16 hex characters,
            // which allows 16^8 = 4,294,967,296 codes. All codes in one call share the same
            // creation time.
            long createtime = DateTime.Now.ToLongValue();
            //定义餐饮收银码
            var InitialLetterArr = "0123456789ABCDEF";
            string QRCodeUrlFormat = "https://sc.vendor.example/so?c={0}";
            // All existing codes are loaded once, so each new code can be checked in memory
            // against both the table and the current batch.
            var tbl_v8_restaurant_codes = SqlSugarTools._ServerWriteDapperHelper.Instance.Ado.SqlQuery<V8RestaurantCode>(string.Format("select * from tbl_v8_restaurant_code"));
            List<V8RestaurantCode> restaurant_codeModelList = new List<V8RestaurantCode>();
            for (int i = 0; i < createnum; i++)
            {
                string QRCodeNumber = "";
                while (string.IsNullOrWhiteSpace(QRCodeNumber))
                {
                    // Each attempt seeds a new Random from the clock. An attempt that produces a
                    // code already in the batch or the table is discarded, and the loop tries
                    // again.
                    Random ra = new Random(unchecked((int)DateTime.Now.Ticks));
                    for (int k = 0; k < 8; k++)
                    {
                        QRCodeNumber = QRCodeNumber + InitialLetterArr[ra.Next(InitialLetterArr.Length)];
                    }
                    if (restaurant_codeModelList.Any(p => p.Id == QRCodeNumber))
                    {
                        QRCodeNumber = "";
                        continue;
                    }
                    if (tbl_v8_restaurant_codes.Any(p => p.Id == QRCodeNumber))
                    {
                        QRCodeNumber = "";
                        continue;
                    }

                }
                // Classify is Normal and the URL is the fixed format with the code filled in. No
                // company is assigned here.
                var model = new V8RestaurantCode()
                {
                    Id = QRCodeNumber,
                    Classify = (int)V8RestaurantCodeClassifyType.Normal,
                    QRCodeUrl = string.Format(QRCodeUrlFormat, QRCodeNumber),
                    CreateTime = createtime
                };
                restaurant_codeModelList.Add(model);
            }
            // All inserts go through one ExecuteList call. On success the result lists each new
            // code with its URL; otherwise status is 0 with code "009902".
            List<string> sqlList = SqlDbTool.GetInsertSqlArray<V8RestaurantCode>(restaurant_codeModelList, "tbl_v8_restaurant_code");
            ToResultJson result = new ToResultJson(0, "009902");
            result.status = SqlSugarTools.ExecuteList(sqlList, SqlSugarTools._ServerWriteDapperHelper.Instance) == true ? 1 : 0;
            if (result.status == 1)
            {
                result.code = "000000";
                result.msg = "操作成功";
                result.data = restaurant_codeModelList.Select(p => new { Id = p.Id, Url = p.QRCodeUrl }).ToList();
            }
            return result;
        }



    }
}
