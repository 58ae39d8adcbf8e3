/*
 * Data access for the chain initialisation service. It reads companies waiting for setup
 * (CompStatus 0) and today's failed ones (CompStatus 99), joined with their database server and
 * WeChat info. It also checks and sets CompStatus, looks up SMS balances and loads the flavour
 * template JSON. Reads go through helper fields that are created with the instance, while the
 * status update opens its own connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Domain;
using Luck.Server.DTO;
using MySql.Data.MySqlClient;
using Omu.ValueInjecter;

using Luck.Garvetra.Core;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace Luck.Garvetra.WindowsService
{
    public partial class ChainInitService
    {
        /// <summary>
        /// Both manage-center helpers are built from the same read connection string.
        /// </summary>
        ServerDapperHelper _MBServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
        ServerDapperHelper _ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
        /// <summary>
        /// SMS balance lookups use the LuckServerConnStr database rather than the manage center.
        /// </summary>
        ServerDapperHelper _SmsDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.LuckServerConnStr);
        ServerDapperHelper _WelrelixCommonDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixCommonWriteConnStr);

        #region SQL操作
        /// <summary>
        /// Writes through the WelrelixManageCenterConnStr connection, while the read helpers use the
        /// read connection string. Returns the number of rows changed, which is 0 when no account
        /// has the given ID.
        /// </summary>
        private int UpdateChainInitState(int id, byte status = 1)
        {
            int data = 0;
            string sql = "update tbl_complist set CompStatus=@CompStatus where ID=@ID";
            // A new connection is opened and disposed on each call, so nothing is shared between
            // updates.
            using (var conn = new MySqlConnection(DBConnectionStrings.WelrelixManageCenterConnStr))
            {
                conn.Open();
                data = conn.Execute(sql, new
                {
                    ID = id,
                    CompStatus = status,
                });
            }
            return data;
        }

        private bool ChainCompIsInit(int id)
        {
            // The id is an int and is placed straight into the SQL text, so only digits can appear
            // there.
            string sql = $"select CompStatus from tbl_complist where ID={id}";
            var status = _ServerDapperHelper.Instance.Single<byte>(sql);
            // Only status 1 counts as initialised, so pending (0) and failed (99) both return
            // false.
            return status == 1 ? true : false;
        }
        #endregion

        public List<CompInfo> GetChainInitList()
        {
            // The INNER JOIN drops companies whose DBServerID has no tbl_v8_database row. WeChat
            // columns are filled only when SystemType > 2, because that condition sits in the LEFT
            // JOIN; otherwise they come back null. Unlike the fail list, this query also selects
            // IsWelrelixOil and CompSysType.
            string sql = @"select * from (SELECT a.Id,a.CompCode,a.CompName,a.CompProvince,a.CompCity,a.CompArea,a.CompAddress,a.CompTel,a.LinkName,a.LinkMobile,a.UserNum,a.SmsState,a.SmsEvent,a.SmsAd,a.SmsMMS,a.Remark,a.CreateTime,a.EndTime as ExpiryAt,a.KefuUID as KefuID,a.KefuUName as KefuName,a.AgentAccount,a.DBServerID,a.State,a.CompSource as Source,a.ClientID,a.CustomSkin,a.VersionType,a.InterfaceKey,a.ComIndustry,a.SystemType,a.IsEnableQuickPayment,a.MerchantCode,a.SignKey,a.MerchantManageID,a.LastLoginTime,a.M1Type,a.CompStatus,a.ShopNum,a.AgentTag,b.ServerName,b.IsDelete as DbState,b.DbInfo,b.DbInfoOutside,b.LogDbInfo,b.LogDbInfoOutside,b.ReadDbInfo,b.ReadDbInfoOutside,b.ReadLogDbInfo,b.ReadLogDbInfoOutside,b.IsWelrelixOil,c.AuthorizerAppID,c.OriginalAppID,c.NickName,c.QRCode,c.ServiceType,c.VerifyType,a.CompSysType FROM tbl_complist a INNER JOIN tbl_v8_database b ON a.DBServerID=b.Id LEFT JOIN tbl_v8_comp_wx_info c on a.Id=c.CompID and c.IsDelete=0 and a.SystemType > 2 and a.CompStatus=0) o where o.CompStatus=0";
            return _ServerDapperHelper.Instance.Get<CompInfo>(sql);
        }

        public List<CompInfo> GetChainInitFailList()
        {
            // The same date value gets 000000 and 235959 appended, so the numeric CreateTime
            // comparison covers the whole current day.
            string startTime = DateTime.Now.ToShortValue().ToString() + "000000";
            string endTime = DateTime.Now.ToShortValue().ToString() + "235959";
            // Only companies with status 99 created today are returned. IsWelrelixOil and
            // CompSysType are not selected here, so they keep their default values on CompInfo.
            string sql = $"select * from (SELECT a.Id,a.CompCode,a.CompName,a.CompProvince,a.CompCity,a.CompArea,a.CompAddress,a.CompTel,a.LinkName,a.LinkMobile,a.UserNum,a.SmsState,a.SmsEvent,a.SmsAd,a.SmsMMS,a.Remark,a.CreateTime,a.EndTime as ExpiryAt,a.KefuUID as KefuID,a.KefuUName as KefuName,a.AgentAccount,a.DBServerID,a.State,a.CompSource as Source,a.ClientID,a.CustomSkin,a.VersionType,a.InterfaceKey,a.ComIndustry,a.SystemType,a.IsEnableQuickPayment,a.MerchantCode,a.SignKey,a.MerchantManageID,a.LastLoginTime,a.M1Type,a.CompStatus,a.ShopNum,a.AgentTag,b.ServerName,b.IsDelete as DbState,b.DbInfo,b.DbInfoOutside,b.LogDbInfo,b.LogDbInfoOutside,b.ReadDbInfo,b.ReadDbInfoOutside,b.ReadLogDbInfo,b.ReadLogDbInfoOutside,c.AuthorizerAppID,c.OriginalAppID,c.NickName,c.QRCode,c.ServiceType,c.VerifyType FROM tbl_complist a INNER JOIN tbl_v8_database b ON a.DBServerID=b.Id LEFT JOIN tbl_v8_comp_wx_info c on a.Id=c.CompID and c.IsDelete=0 and a.SystemType > 2 and a.CompStatus=99) o where o.CompStatus=99 and o.CreateTime>={startTime} and o.CreateTime<={endTime}";
            return _ServerDapperHelper.Instance.Get<CompInfo>(sql);
        }

        /// <summary>
        /// Public wrapper over UpdateChainInitState; the affected row count is discarded.
        /// </summary>
        public void CompToInitialization(int Id, byte status)
        {
            UpdateChainInitState(Id, status);
        }

        /// <summary>
        /// 获取客户短信总数
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int GetSMSNumber(CompInfo item)
        {
            int Balance = 0;
            // Accounts with SmsState 0 or no SmsEvent skip the query and report a balance of 0.
            if (item.SmsState > 0 && !string.IsNullOrEmpty(item.SmsEvent))
            {
                // The SMS number is the first '|' segment; for example "A1|B2" gives "A1", and
                // text with no '|' is used whole.
                string SmsNumber = item.SmsEvent.Split('|')[0].ToString();
                // Each single quote is doubled so the value stays inside the quoted SQL literal.
                string safeSmsNumber = SmsNumber.Replace("'", "''");
                Balance = _SmsDapperHelper.Instance.Single<int>($"select Balance from SmsInfo where SmsNumber='{safeSmsNumber}'");
            }
            return Balance;
        }

        public List<GoodsFlavorJsonDto> ReadGoodsFlavorJson()
        {
            // The template is read from the Configs folder under the application base directory,
            // built with a Windows path separator.
            var file = $"{System.AppDomain.CurrentDomain.BaseDirectory}\\Configs\\GoodsFlavorTemplate.json";
            // Encoding.Default makes the decoding depend on the platform's default encoding.
            using (StreamReader sr = new StreamReader(file, Encoding.Default))
            {
                var content = sr.ReadToEnd();
                return JsonConvert.DeserializeObject<List<GoodsFlavorJsonDto>>(Regex.Unescape(content));
            }
        }
    }


    /// <summary>
    /// A plain pair of string key and value.
    /// </summary>
    public class Filed
    {
        public string key { get; set; }
        public string value { get; set; }
    }
}
