/*
 * Clears one company's data in bulk, choosing rows by CompID: staff commission records, user
 * operation logs, or a fixed set of mall and sign-in tables. Each method deletes through its
 * repositories, commits through the shared unit of work, then writes an operation log carrying the
 * commit outcome. Callers get status 1 with code "000000" after a successful commit, or status 0
 * with "009902" otherwise.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Server.Application;
using Luck.Server.Domain;
using System.Collections.Generic;
using Luck.Garvetra.LogStrategy.MySql;

namespace Luck.Garvetra.Application
{
    public partial class MiniToolsService : ServiceBase
    {
        public ToResultJson ClearStaffComm(int CompId)
        {
            ToResultJson ret = new ToResultJson();

            // The predicate matches on CompID alone, so rows of other companies stay untouched; a
            // CompId with no rows leaves nothing to delete.
            _StaffCommissionLogRepository.Delete(m => m.CompID == CompId);

            #region 提交事务

            // Commit's boolean becomes 1 or 0, so one value serves as the log's byte status and as
            // the test that picks the return below.
            ret.status = _UnitOfWork.Commit() ? 1 : 0;
            #endregion

            #region 操作日志(提交事务后方可写入日志)

            // The log is written even when the commit fails, then with status 0, so failed clears
            // also leave a record.
            CreateLog(null, null, ActionsType.Delete, I18n.T("清除员工提成记录", "zh_CN"), "", (byte)ret.status);


            #endregion

            #region 删除缓存

            if (ret.status == 1)
            {
                // Only the commission log table's cache is removed, and only after a successful
                // commit, so cached reads don't keep returning the deleted rows.
                List<TableEnum> TableEnumList = new List<TableEnum>();
                TableEnumList.Add(TableEnum.StaffCommissionLog);
                RemoveCacheList(TableEnumList);
                return new ToResultJson(1, "000000");

            }
            else
            {
                return new ToResultJson(0, "009902");
            }


            #endregion

        }
        public ToResultJson ClearUserLog(int CompId)
        {
            ToResultJson ret = new ToResultJson();

            // Unlike ClearStaffComm, this method removes no cache after committing.
            _UserLogRepository.Delete(m => m.CompID == CompId);

            #region 提交事务

            ret.status = _UnitOfWork.Commit() ? 1 : 0;
            #endregion

            #region 操作日志(提交事务后方可写入日志)

            CreateLog(null, null, ActionsType.Delete, I18n.T("清除操作日志", "zh_CN"), "", (byte)ret.status);


            #endregion

            if (ret.status == 1)
            {
                return new ToResultJson(1, "000000");

            }
            else
            {
                return new ToResultJson(0, "009902");
            }


        }
        public ToResultJson ClearMall(int CompId)
        {
            ToResultJson ret = new ToResultJson();

            // All twenty-five deletes share the single commit below, so one status and one log
            // entry cover the whole mall reset; no cache is removed here either.
            _MPConsigneeAddressRepository.Delete(m => m.CompID == CompId);
            _MpDelayDeliveryLogRepository.Delete(m => m.CompID == CompId);
            _MPDeliveryInfoRepository.Delete(m => m.CompID == CompId);
            _MPDeliveryRuleSettingRepository.Delete(m => m.CompID == CompId);
            _MPEvaluateLogRepository.Delete(m => m.CompID == CompId);
            _MPFreightRulesTemplateRepository.Delete(m => m.CompID == CompId);
            _MpGroupBuyingGroupLogRepository.Delete(m => m.CompID == CompId);
            _MpGroupBuyingLogRepository.Delete(m => m.CompID == CompId);
            _MpGroupBuyingSettingRepository.Delete(m => m.CompID == CompId);
            _MpHomeSettingGoodRepository.Delete(m => m.CompID == CompId);
            _MpHomeSettingGroupRepository.Delete(m => m.CompID == CompId);
            _MpHomeSettingNoticeRepository.Delete(m => m.CompID == CompId);
            _MpHomeSettingRechargeRepository.Delete(m => m.CompID == CompId);
            _MpHomeSettingRepository.Delete(m => m.CompID == CompId);
            _MPMallOrderReceivingWayRepository.Delete(m => m.CompID == CompId);
            _MpMallOrderSettingRepository.Delete(m => m.CompID == CompId);
            _MPMallShelvesGoodsInfoRepository.Delete(m => m.CompID == CompId);
            _MPMallShelvesGoodsRepository.Delete(m => m.CompID == CompId);
            _MpNoticeRepository.Delete(m => m.CompID == CompId);
            _MpPrintSettingRepository.Delete(m => m.CompID == CompId);
            _MPShoppingCartRepository.Delete(m => m.CompID == CompId);
            _MpSignContinuityLogRepository.Delete(m => m.CompID == CompId);
            _MpSignLogConponRepository.Delete(m => m.CompID == CompId);
            _MpSignLogRepository.Delete(m => m.CompID == CompId);
            _MpSignRuleRepository.Delete(m => m.CompID == CompId);


            #region 提交事务

            ret.status = _UnitOfWork.Commit() ? 1 : 0;
            #endregion

            #region 操作日志(提交事务后方可写入日志)

            CreateLog(null, null, ActionsType.Delete, I18n.T("初始化小程序数据", "zh_CN"), "", (byte)ret.status);


            #endregion

            if (ret.status == 1)
            {
                return new ToResultJson(1, "000000");

            }
            else
            {
                return new ToResultJson(0, "009902");
            }

        }

    }
}
