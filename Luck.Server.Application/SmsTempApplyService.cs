/*
 * Applies a reviewed SMS template application to the company's own database. The application row
 * is read from the manage-center MySQL store, and the company's connection string is built from
 * its DBServerID and decrypted DbInfo. The matching tbl_sms_msg_template row is then updated by
 * CompID and TempKey, and the company's cached template list is removed so it reloads.
 */
using Luck.Common.Utility;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using System;

namespace Luck.Server.Application
{
    public class SmsTempApplyService
    {
        private ServerDapperHelper _ServerDapperHelper = new ServerDapperHelper(Luck.Common.Core.DatabaseType.MySQL, DBConnectionStrings.WelrelixManageCenterReadConnStr);
        /// <summary>
        /// Replaced on each UpdateSmsTemp call with a helper for that company's database.
        /// </summary>
        private GarvetraDapperHelper _garvetraDapperHelper;

        /// <summary>
        /// 更新短信模板信息
        /// <param name="Id">模板申请Id</param>
        /// </summary>
        public void UpdateSmsTemp(string Id)
        {
            SmsTempApply template = _ServerDapperHelper.Instance.Single<SmsTempApply>("SELECT * FROM tbl_v8_smstemp_apply WHERE Id=@Id", new { Id = Id });
            // An unknown Id does nothing: no update and no cache removal.
            if (template != null)
            {
                CompInfo comp = new CompService().GetCompInfoByID(template.CompID);
                _garvetraDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySQL, DBConnectionStrings.GetConnectionStringByMySQL(comp.DBServerID, SecureHelper.DecryptConnectionString(comp.DbInfo)));

                // Only Reject copies State and Reason; every other state enables the template and
                // sets State to 0.
                if (template.State == (int)EnumSmsTempState.Reject)
                {
                    _garvetraDapperHelper.Instance.Update("UPDATE tbl_sms_msg_template SET State=@State,Reason=@Reason WHERE CompID=@CompID AND TempKey=@TempKey", new { State = template.State, Reason = template.Reason, CompID = template.CompID, TempKey = template.TempKey });
                }
                else
                {
                    _garvetraDapperHelper.Instance.Update("UPDATE tbl_sms_msg_template SET IsAble=1,State=0 WHERE CompID=@CompID AND TempKey=@TempKey", new { CompID = template.CompID, TempKey = template.TempKey });
                }

                //清除缓存
                LuckCache.CacheInstance.Remove(string.Format("{0}:SMSMsgTemplate:All", comp.CompCode.ToLower()));
            }
        }
    }
}
