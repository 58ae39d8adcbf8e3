/*
 * Records changes to a shop's SMS balance, pages through that history, and handles each user's
 * marketing-SMS prompt record, the configured group-sending window and two downloaded JSON lists.
 * Create saves a log entity through the unit of work and clears the company's cached change-log
 * list only when the commit succeeds. The query and prompt methods send SQL straight to MySQL
 * through Dapper, with reads and writes on separate connection strings. Company, shop, user and
 * agent identity all come from the work context given to the constructor.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using Dapper;
using System;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO;
using Luck.Common.Core;
using Luck.Garvetra.Data;
using Newtonsoft.Json;
using System.IO;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 门店短信包月变动日志
    /// </summary>
    public   class ShopSmsChangeLogService : ServiceBase
    {
        /// <summary>
        /// Entity repository bound to the unit-of-work write and read contexts; only Create uses
        /// it.
        /// </summary>
        private readonly Domain.IShopSmsChangeLogRepository _ShopSmsChangeLogRepository;
   
        /// <summary>
        /// Dapper helper on the read connection string, used to look up the marketing-SMS log.
        /// </summary>
        private Luck.Server.Domain.ServerDapperHelper _ServerDapperHelper = new Server.Domain.ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
        /// <summary>
        /// Same database through the write connection string; inserts and updates of the
        /// marketing-SMS log go through this helper.
        /// </summary>
        private Luck.Server.Domain.ServerDapperHelper _ServerWriteDapperHelper = new Server.Domain.ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);
        public ShopSmsChangeLogService(Server.Application.ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _ShopSmsChangeLogRepository = new Domain.Repository.ShopSmsChangeLogRepository<Domain.GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 增加短信
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToClientJson Create(ShopSmsChangeLog model)
        {
            var result = new ToClientJson(0, "");
            // The id is assigned before the entity is queued, so the row is keyed before the
            // commit.
            model.Id = IdWorker.Current.nextId();
            model.Create(_WorkContext.User);
            _ShopSmsChangeLogRepository.Create(model);
            // status is 1 only when the commit succeeds and 0 otherwise; the message text below
            // depends on it.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            result.msg = string.Format("{0}{1},分店:{2},操作员:{3}", I18n.T("短信数量变动"), result.status == 1 ? I18n.T("成功") : I18n.T("失败"), model.ShopName, _WorkContext.UserName);
            if (result.status == 1)
            {
                // Clearing the cache only after a successful commit leaves the cached list
                // untouched when the write fails.
                RemoveCacheList();
            }
            // The operation log is written for both outcomes and carries the status as a byte.
            this.CreateLog(model, null, ActionsType.新建, I18n.T("门店短信管理"), result.msg, (byte)result.status);
            return result;
        }
        /// <summary>
        /// Returns one page of the company's SMS change log, newest first, and sets total to the
        /// count of all matching rows.
        /// </summary>
        public List<ShopSmsChangeLogDto> GetSmsAllocateLogPage(int page, int rows, ShopSmsChangeLogSearchDto inputDto, out int total)
        {
            total = 0;
            var colSql = new StringBuilder();

            colSql.Append(" select ShopID,ShopName,OptionType,StartSMS,ChangeNum,EndSMS,Remark,CreateTime from tbl_shop_sms_change_log ");
            colSql.AppendFormat(" where CompID={0} ", _WorkContext.CompID);
            /*当前门店处理*/
            if (!string.IsNullOrWhiteSpace(inputDto.ShopID))
            {
                // An explicit shop filter is bound as a parameter rather than formatted into the
                // text.
                colSql.Append(" and ShopID = @ShopID ");
            }
            else
            {
                // With no shop filter, a user whose shop is not the main shop sees only that
                // shop's rows, while a main-shop user sees every shop of the company.
                if (_WorkContext.ShopID != _WorkContext.MShopID)
                {
                    colSql.AppendFormat(" and ShopID = '{0}' ", _WorkContext.ShopID);
                }
            }
            if (!string.IsNullOrEmpty(inputDto.OptionType))
            {
                colSql.Append(" and OptionType=@OptionType ");
            }
            if (!string.IsNullOrWhiteSpace(inputDto.Btime))
            {
                // Both dates are parsed and converted to the long form stored in CreateTime, and
                // both bounds are inclusive.
                colSql.AppendFormat(" and CreateTime>={0} ", Convert.ToDateTime(inputDto.Btime).ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(inputDto.Etime))
            {
                colSql.AppendFormat(" and CreateTime<={0} ", Convert.ToDateTime(inputDto.Etime).ToLongValue());
            }


            // The offset is (page-1)*rows, and page 0 is treated like page 1; for example, page 3
            // with 20 rows gives LIMIT 40, 20.
            var orderStr = string.Format(" ORDER BY CreateTime desc LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // SQL_CALC_FOUND_ROWS followed by FOUND_ROWS() returns the count without the LIMIT in
            // the same round trip, and GetPaged reads it into total.
            var sqlCount = string.Format(" select SQL_CALC_FOUND_ROWS * from ({0}) tbl {1} ;  SELECT FOUND_ROWS() as total; ", colSql.ToString(), orderStr);
            var result = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<ShopSmsChangeLogDto>(sqlCount, out total, new { ShopID = inputDto.ShopID, OptionType = inputDto.OptionType });

            // A null or empty result becomes an empty list, so callers always get a list.
            if (null == result || !result.Any()) return new List<ShopSmsChangeLogDto>();

            return result;
        }

        /// <summary>
        /// 获取当前用户的营销短信记录,不存在时新建
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetSmsGroupSendingLog()
        {
            var gsql = new StringBuilder();
            // Looks up the single record for this company and user id.
            gsql.AppendFormat(" select * from tbl_comp_marketingsms_log where CompID={0} and User='{1}'", _WorkContext.CompID, _WorkContext.UID);
            var CompMarketingsms = _ServerDapperHelper.Instance.Single<CompMarketingsmslogDTO>(gsql.ToString());
            // When no record exists, one is inserted with all flags at 0 and PopUpTime set to now,
            // but the response still carries the first lookup's result, which is null in this
            // case.
            if (CompMarketingsms == null)
            {
                var s = new CompMarketingsmslogDTO();
                s.CompId = _WorkContext.CompID;
                s.IsClick = 0;
                s.IsSend = 0;
                s.IsAlert = 0;
                s.User = _WorkContext.UID;
                s.PopUpTime = DateTime.Now.ToLongValue();
                string SQL = "tbl_comp_marketingsms_log";
                _ServerWriteDapperHelper.Instance.Add(s, SQL, s.Id.ToString());
            }

            return new ToResultJson(1, "000000", "操作成功", CompMarketingsms);
        }

        /// <summary>
        /// 判断当前是否处于短信群发时段
        /// </summary>
        /// <returns></returns>
        public ToResultJson GroupSendingTime()
        {
            var gsql = new StringBuilder();

            // The current time is in the same long form as the configured window bounds.
            long SmsGroupSendingSTime = DateTime.Now.ToLongValue();
            long SmsGroupSendingSETime = Configs.AppSettingsValue("SmsGroupSendingSTime", "").ToLong();
            long SmsGroupSendingETime = Configs.AppSettingsValue("SmsGroupSendingETime", "").ToLong();
            string[] SmsGroupAccount = Configs.AppSettingsValue("SmsGroupAccount", "").Split(',');
            // Agent accounts listed in SmsGroupAccount always get status 0, whatever the time;
            // empty entries, such as those from a blank setting, never match.
            if (SmsGroupAccount.Length != 0)
            {
                 foreach(var item in SmsGroupAccount){
                     if (item == _WorkContext.AgentAccount && item!="") {
                         return new ToResultJson(0, "000000", "操作失败", "");
                      }
                   }  
            }
      
            // Status 1 only when now lies between the configured start and end, both inclusive;
            // for example, start 100, end 200 and now 150 gives 1.
            if (SmsGroupSendingSETime <= SmsGroupSendingSTime && SmsGroupSendingETime >= SmsGroupSendingSTime)
            {
                return new ToResultJson(1, "000000", "操作成功", "");
            }
            else
            {
                return new ToResultJson(0, "000000", "操作失败", "");
            }
        }

        /// <summary>
        /// 更新营销短信记录的状态
        /// </summary>
        public ToResultJson UpdateSmsGroupSendingLog(int t)
        {
            // t picks the column to set: 0 resets PopUpTime to now, 1 sets IsAlert, 2 sets IsClick
            // and 3 sets IsSend.
            string cc = "";

            switch (t)
            {
                case 0:
                    cc = "PopUpTime=" + DateTime.Now.ToLongValue().ToString() + "";
                    break;
                case 1:
                    cc = "IsAlert = 1";
                    break;
                case 2:
                    cc = "IsClick = 1";
                    break;
                case 3:
                    cc = "IsSend = 1";
                    break;
            }

            // Updates the current company's rows for this user; the result below is status 1
            // whatever the update affects.
            string sql = "Update tbl_comp_marketingsms_log set " + cc + " where CompId=" + _WorkContext.CompID + " and User=@UID";
            _ServerWriteDapperHelper.Instance.Update(sql, new { UID = _WorkContext.UID });

            return new ToResultJson(1, "000000", "操作成功", "");
        }
        /// <summary>
        /// 从服务器读取json
        /// </summary>
        /// <returns></returns>
        public List<ToyaIoTFunctionsInfo> Readjson()
        {
            string url = "https://download.example/v8/activity/sms.json";
            string jsontext = "";
            System.Net.WebClient mywebclient = new System.Net.WebClient();
            mywebclient.Credentials = System.Net.CredentialCache.DefaultCredentials;
            // The downloaded bytes are read as UTF-8 text before unescaping.
            using (StreamReader sr = new StreamReader(new MemoryStream(mywebclient.DownloadData(url)), Encoding.GetEncoding("UTF-8")))
            {
                jsontext = sr.ReadToEnd();
                //解决返回值中文字符前多出\\的问题
                jsontext = System.Text.RegularExpressions.Regex.Unescape(jsontext);
            }

            // Each item's name has the placeholder [店名] replaced with the current shop's name
            // before the list is returned.
            var getdata = JsonConvert.DeserializeObject<List<ToyaIoTFunctionsInfo>>(jsontext);
            foreach (var item in getdata)
            {
                item.name = item.name.Replace("[店名]", _WorkContext.ShopName);
            }
            return getdata;
        }
        /// <summary>
        /// 从服务器读取json
        /// </summary>
        /// <returns></returns>
        public List<DTO.Sys.SmskillripetDto> ReadSmskillripejson()
        {
            string url = "https://download.example/v8/activity/smskillripe.json";
            string jsontext = "";
            System.Net.WebClient mywebclient = new System.Net.WebClient();
            mywebclient.Credentials = System.Net.CredentialCache.DefaultCredentials;
            using (StreamReader sr = new StreamReader(new MemoryStream(mywebclient.DownloadData(url)), Encoding.GetEncoding("UTF-8")))
            {
                jsontext = sr.ReadToEnd();
                //解决返回值中文字符前多出\\的问题
                jsontext = System.Text.RegularExpressions.Regex.Unescape(jsontext);
            }

            // Uses the same download and unescape steps as Readjson, but with no placeholder
            // substitution.
            var getdata = JsonConvert.DeserializeObject<List<DTO.Sys.SmskillripetDto>>(jsontext);
     
            return getdata;
        }

        public void RemoveCacheList()
        {
            // The key is the lower-cased company code plus ":ShopSmsChangeLog:All", so only the
            // current company's cached list is removed.
            LuckCache.CacheInstance.Remove(string.Format("{0}:ShopSmsChangeLog:All", _WorkContext.CompCode.ToLower()));
        }
    }
}
