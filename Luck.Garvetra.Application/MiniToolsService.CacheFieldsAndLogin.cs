/*
 * Groups maintenance operations for a company: clearing other services' caches, seeding system
 * custom fields from configuration, closing login phone verification and resetting member card
 * passwords. Each cache method builds the owning service with the current work context and calls
 * its RemoveCacheList.
 */
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 系统修复服务类
    /// </summary>
    public partial class MiniToolsService : ServiceBase
    {
        public void RemoveGoodsClassCacheList()
        {
            new GoodsClassService(_WorkContext).RemoveCacheList();
        }
        public void RemoveGoodsSecondaryCodeCacheList()
        {
            new GoodsSecondaryCodeService(_WorkContext).RemoveCacheList();
        }
        public void RemoveGoodsSpecsKeyCacheList()
        {
            new GoodsSpecsKeyService(_WorkContext).RemoveCacheList();
        }
        public void RemoveGoodsSpecsValueCacheList()
        {
            new GoodsSpecsValueService(_WorkContext).RemoveCacheList();
        }
        public void ClearCompCouponCache()
        {
            new ConponService(_WorkContext).RemoveCacheList();
        }

        #region 自定义字段
        /// <summary>
        /// 补充系统字段
        /// </summary>
        /// <returns></returns>
        public ToResultJson AddSystemFields(int compId, string masterId)
        {
            // One timestamp is taken up front so every seeded field gets the same CreateTime.
            long nowLong = DateTime.Now.ToLongValue();

            CustomFieldsConfig systemFields = ConfigureManager.SystemFields;
            // When no configuration is loaded nothing is created, yet Commit still runs and its
            // result sets the status.
            if (systemFields != null)
            {
                foreach (SystemField systemField in systemFields.modules)
                {
                    // Each configured module becomes one non-deleted CustomFields row for the
                    // given company and creator. FieldType is fixed at 1, the module's code is
                    // stored as FieldValue, and its flags are cast to byte.
                    var fields = new Domain.Entities.CustomFields
                    {
                        Id = IdWorker.Current.nextId(),
                        CanSetRequired = (byte)systemField.canrequired,
                        CanSetUsed = (byte)systemField.canused,
                        CompID = compId,
                        CreateTime = nowLong,
                        CreateUid = masterId,
                        FieldName = systemField.name,
                        FieldType = 1,
                        FieldValue = systemField.code,
                        IsCustom = 0,
                        IsDelete = 0,
                        IsRequired = systemField.required,
                        IsUsed = systemField.used,
                        Type = systemField.type,
                    };

                    _CustomFieldsRepository.Create(fields);
                }
            }
            return new ToResultJson() { status = (_UnitOfWork.Commit() ? 1 : 0) };
        }
        #endregion

        #region 登录验证
        public ToResultJson CloseAlreadyLogin(int CompId)
        {
            // The CompService result is logged with its status and passed back unchanged.
            var result = new CompService().CloseAlreadyLogin(CompId);
            CreateLog(null, null, ActionsType.update, I18n.T("关闭登录手机号验证"), "", (byte)result.status);
            return result;
        }
        #endregion

        #region 重置会员密码
        public ToResultJson ResetMemPwd(int CompId)
        {
            // Updates every member card of the company except the one with CardID 0000, storing
            // the MD5 hash from SecureHelper as the password.
            string sql = $"UPDATE tbl_member_card SET `Password`='{SecureHelper.MD5("123456")}' WHERE CompID={CompId} AND CardID!='0000'";
            try
            {
                // A log entry is written only when at least one row changed; zero rows still
                // return success.
                int count = _GarvetraDapperHelper.Instance.Update(sql, null);
                if (count > 0)
                {
                    CreateLog(null, null, ActionsType.update, I18n.T("重置会员密码"), "", (byte)count);
                }
            }
            catch (Exception)
            {
                return new ToResultJson(0, "009902");
            }
            return new ToResultJson(1, "000000");
        }
        #endregion
    }
}
