/*
 * Looks up WeChat push message templates for a company that is first mapped to another company ID
 * through GetMemjiujiuCompID. The constructor maps the given ID, loads that company's info,
 * decrypts its read connection string and builds a MySQL Dapper helper from it.
 * FindWxPushMsgTemplateInfo maps its own argument again and searches a cached list of that
 * company's wx_push_msg_template rows by CompID and TempKey.
 */
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 个别接口跨公司调用时 需要转化其他公司的compid
    /// </summary>
    public class GALVATROWxPushMsgTemplateService
    {
        protected readonly CompInfo _compInfo;
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;
        public GALVATROWxPushMsgTemplateService(int compid)
        {
            // The company info, the connection and the cache key prefix all come from the mapped
            // company, not from the ID passed in.
            int compid_GALVATRO = Convert.ToInt32(new CompService().GetMemjiujiuCompID(compid));
            _compInfo = new CompService().GetCompInfoByID(compid_GALVATRO);
            string connection = DBConnectionStrings.GetConnectionStringByMySQL(_compInfo.DBServerID, SecureHelper.DecryptConnectionString(_compInfo.ReadLogDbInfo));
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, connection);
        }

        public WxPushMsgTemplateOutputDto FindWxPushMsgTemplateInfo(string TempKey, int compid)
        {
            // This mapping is independent of the one in the constructor; only its result filters
            // the cached list and feeds the list query.
            int jjcompId= Convert.ToInt32(new CompService().GetMemjiujiuCompID(compid));
            var tempinfo = new WxPushMsgTemplateOutputDto();
            var temp = GetCacheList(jjcompId).Find(p => p.CompID == jjcompId && p.TempKey == TempKey);
            if (temp != null)
            {
                tempinfo.InjectFrom(temp);
            }
            // When no row matches both CompID and TempKey, an empty DTO is returned rather than
            // null, so callers must check its fields.
            return tempinfo;
        }
        private List<WxPushMsgTemplate> GetCacheList(int compid)
        {
            // The key is the lowercased company code plus ":WxPushMsgTemplate:All", and the
            // delegate loads the rows from the database for the given ID.
            return LuckCache.CacheInstance.Get($"{_compInfo.CompCode.ToLower()}:WxPushMsgTemplate:All", () => GetList(compid));
        }
        private List<WxPushMsgTemplate> GetList(int compid)
        {
            return this._GarvetraDapperHelper.Instance.Get<WxPushMsgTemplate>($" select * from wx_push_msg_template where CompID={compid} ");
        }
    }
}
