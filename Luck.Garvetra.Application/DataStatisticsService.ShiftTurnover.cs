/*
 * Recomputes and stores the statistics of a shift handover. Both methods load a shift record
 * scoped to the caller's company and choose shop and operator filters, which are cleared in
 * certain admin cases when the company setting IsAdminWork is 1. They then call
 * GetUserShiftTurnoverStatisticsByDate over the span from the record's StatisticalTime to its
 * turnover time, copy counts and totals onto the record, serialize the detail lists to JSON,
 * Update the record and commit the unit of work. SaveMGShiftTurnOverDataAgain reworks a shift
 * already handed over and keeps its recorded turnover time. GetUserShiftTurnoverStatistics closes
 * the caller's open shift at the current time and returns the computed data.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Server.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    public partial class DataStatisticsService : ServiceBase
    {
        /// <summary>
        /// 重新统计操作员数据
        /// </summary>
        /// <returns></returns>
        public ToResultJson SaveMGShiftTurnOverDataAgain(string id)
        {
            // Only a shift whose status is already 交班 can be recomputed, so an open shift or an id
            // from another company yields "交班数据不存在".
            var model = this._UserShiftTurnoverStatisticsRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id && p.TurnOverStatus == (int)TurnoverStatus.交班);
            if (model == null)
            {
                return new ToResultJson(0, "999999", "交班数据不存在");
            }
            var inComePayTypes = new List<string>() { "002", "003" };//充值、会员续费
            // The operator is used only as an existence check. It must still belong to the shift's
            // company and shop and must not be deleted, or the method stops before any statistics
            // are gathered.
            var oper = new MasterService(_WorkContext).GetAll(false).Where(p => p.CompID == _WorkContext.CompID && p.ShopID == model.ShopID && p.IsDelete != (int)IsDeleteEnum.Deleted).FirstOrDefault(p => p.Id == model.OperatorUid);
            if (oper == null)
            {
                return new ToResultJson(0, "999999", "操作员信息不存在");
            }
            SysArgumentsDto sysArguments = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            var shopId = model.ShopID;
            var uid = model.OperatorUid;
            // When the company setting IsAdminWork is 1 and the caller is the admin user recomputing
            // their own shift, the shop and operator filters are passed as empty strings. In every
            // other case they come from the shift record.
            if (sysArguments.IsAdminWork == 1 && _WorkContext.UserCode == "admin" && model.OperatorUid == _WorkContext.UID)
            {
                shopId = "";
                uid = "";
            }
            // The original StatisticalTime and TurnOverTime are reused, so the recount covers
            // exactly the window the shift was closed with.
            var data = this.GetUserShiftTurnoverStatisticsByDate(model.StatisticalTime, model.TurnOverTime, shopId, uid);
            model.OpenCardNum = data.OpenCardNum;
            model.OpenCardDetail = JsonConvert.SerializeObject(data.OpenCardDetail);
            model.SaleCardAmount = data.SaleCardAmount;
            model.MemberDelayTotalCash = data.MemberDelayTotalCash;
            model.MemberDelayTotalMoney = data.MemberDelayTotalMoney;
            model.SaleCardDetail = JsonConvert.SerializeObject(data.SaleCardDetail);
            model.MemberDelayTotalAmount = data.MemberDelayTotalAmount;
            model.MemberDelayDetail = JsonConvert.SerializeObject(data.MemberDelayDetail);
            model.ConsumeCount = data.ConsumeCount;
            model.MemberConsumeNum = data.MemberConsumeNum;
            model.SankeConsumeNum = data.SankeConsumeNum;
            model.ConsumeTotalAmount = data.ConsumeTotalAmount;
            model.PostageTotalAmount = data.PostageTotalAmount;
            // A null consume detail is stored as "[]", while the other detail fields are
            // serialized as given, so a null list there becomes the JSON text null.
            model.ConsumeDetail = data.ConsumeDetail != null ? JsonConvert.SerializeObject(data.ConsumeDetail) : "[]";
            model.PreferentialDetail = JsonConvert.SerializeObject(data.PreferentialDetail);
            model.RedeemTotalPoint = data.RedeemTotalPoint;
            data.ConsumeInCome = data.ConsumeDetail != null && data.ConsumeDetail.Any(p => !inComePayTypes.Contains(p.code)) ? data.ConsumeDetail.Where(p => !inComePayTypes.Contains(p.code)).Sum(p => p.amount) : 0;
            model.MemberTopUpCount = data.MemberTopUpCount;
            model.TopUpTotalAmount = data.TopUpTotalAmount;
            model.TopUpDetail = JsonConvert.SerializeObject(data.TopUpDetail);
            model.TopUpGiveAmount = data.TopUpGiveAmount;
            model.WithdrawalCashTotalAmount = data.WithdrawalCashTotalAmount;
            data.TopUpInCome = data.TopUpDetail != null && data.TopUpDetail.Any(p => !inComePayTypes.Contains(p.code)) ? data.TopUpDetail.Where(p => !inComePayTypes.Contains(p.code)).Sum(p => p.amount) : 0;
            model.MemberRechargeCount = data.MemberRechargeCount;
            model.RechargeCountTotalAmount = data.RechargeCountTotalAmount;
            model.RechargeCountDetail = JsonConvert.SerializeObject(data.RechargeCountDetail);
            model.RechargeCountPreferentialDetail = JsonConvert.SerializeObject(data.RechargeCountPreferentialDetail);
            data.RechargeCountInCome = data.RechargeCountDetail != null && data.RechargeCountDetail.Any(p => !inComePayTypes.Contains(p.code)) ? data.RechargeCountDetail.Where(p => !inComePayTypes.Contains(p.code)).Sum(p => p.amount) : 0;
            model.ReturnGoodsTotalAmount = data.ReturnGoodsTotalAmount;
            model.ReturnGoodsDetail = JsonConvert.SerializeObject(data.ReturnGoodsDetail);
            data.ReturnGoodsOutCome = data.ReturnGoodsDetail != null && data.ReturnGoodsDetail.Any(p => !inComePayTypes.Contains(p.code)) ? data.ReturnGoodsDetail.Where(p => !inComePayTypes.Contains(p.code)).Sum(p => p.amount) : 0;
            model.TotalInCome = data.TotalInCome;
            model.TotalInComeDetail = JsonConvert.SerializeObject(data.TotalInComeDetail);
            // Update alone does not end the operation. The record is persisted when the unit of
            // work commits below, and the status is taken from that commit's result.
            this._UserShiftTurnoverStatisticsRepository.Update(model);
            var toResultJson = new ToResultJson
            {
                status = _UnitOfWork.Commit() ? 1 : 0
            };
            if (toResultJson.status == 1)
            {
                return new ToResultJson(1, "000000", "操作成功");
            }
            else
            {
                // A failed commit returns code 009902 with no message text.
                return new ToResultJson(0, "009902");
            }
        }



        /// <summary>
        /// 先统计数据再保存
        /// 获取用户交班统计
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetUserShiftTurnoverStatistics()
        {
            // Finds the caller's own open (未交班) shift in the current shop. Without one, nothing is
            // computed and "交班数据异常" is returned.
            var model = this._UserShiftTurnoverStatisticsRepository.Single(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.OperatorUid == _WorkContext.User.UID && p.TurnOverStatus == (int)TurnoverStatus.未交班, true);
            if (model == null)
            {
                return new ToResultJson(0, "999999", "交班数据异常");
            }
            var inComePayTypes = new List<string>() { "002", "003" };//充值、会员续费
            // The close time is the current time, converted to the long form held in TurnOverTime
            // and StatisticalTime. It is written to the record and also bounds the statistics
            // window.
            var turnOverTime = DateTime.Now.ToLongValue();
            model.TurnOverTime = turnOverTime;
            SysArgumentsDto sysArguments = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            var shopId = _WorkContext.ShopID;
            var uid = _WorkContext.UID;
            // Unlike the recount path, this branch clears the filters for any admin caller when
            // IsAdminWork is 1, not just when the shift is the admin's own.
            if (sysArguments.IsAdminWork == 1 && _WorkContext.UserCode == "admin")
            {
                shopId = "";
                uid = "";
            }
            var data = this.GetUserShiftTurnoverStatisticsByDate(model.StatisticalTime, turnOverTime, shopId, uid);
            model.OpenCardNum = data.OpenCardNum;
            model.OpenCardDetail = JsonConvert.SerializeObject(data.OpenCardDetail);
            model.SaleCardAmount = data.SaleCardAmount;
            model.MemberDelayTotalCash = data.MemberDelayTotalCash;
            model.MemberDelayTotalMoney = data.MemberDelayTotalMoney;
            model.SaleCardDetail = JsonConvert.SerializeObject(data.SaleCardDetail);
            model.MemberDelayTotalAmount = data.MemberDelayTotalAmount;
            model.MemberDelayDetail = JsonConvert.SerializeObject(data.MemberDelayDetail);
            model.ConsumeCount = data.ConsumeCount;
            model.MemberConsumeNum = data.MemberConsumeNum;
            model.SankeConsumeNum = data.SankeConsumeNum;
            model.ConsumeTotalAmount = data.ConsumeTotalAmount;
            model.PostageTotalAmount = data.PostageTotalAmount;
            model.ConsumeDetail = data.ConsumeDetail != null ? JsonConvert.SerializeObject(data.ConsumeDetail) : "[]";
            model.PreferentialDetail = JsonConvert.SerializeObject(data.PreferentialDetail);
            model.RedeemTotalPoint = data.RedeemTotalPoint;
            // Sums detail amounts whose code is outside inComePayTypes and stores the result on
            // data, which is returned to the caller. For example, entries {001: 50, 002: 30} give
            // 50, because 002 is excluded. A null list, or one with only excluded codes, gives 0.
            data.ConsumeInCome = data.ConsumeDetail != null && data.ConsumeDetail.Any(p => !inComePayTypes.Contains(p.code)) ? data.ConsumeDetail.Where(p => !inComePayTypes.Contains(p.code)).Sum(p => p.amount) : 0;
            model.MemberTopUpCount = data.MemberTopUpCount;
            model.TopUpTotalAmount = data.TopUpTotalAmount;
            model.TopUpDetail = JsonConvert.SerializeObject(data.TopUpDetail);
            model.TopUpGiveAmount = data.TopUpGiveAmount;
            model.WithdrawalCashTotalAmount = data.WithdrawalCashTotalAmount;
            // Uses the same rule for top-up details: the amounts of entries not coded 002 or 003
            // are summed, and the result is 0 when none qualify.
            data.TopUpInCome = data.TopUpDetail != null && data.TopUpDetail.Any(p => !inComePayTypes.Contains(p.code)) ? data.TopUpDetail.Where(p => !inComePayTypes.Contains(p.code)).Sum(p => p.amount) : 0;
            model.MemberRechargeCount = data.MemberRechargeCount;
            model.RechargeCountTotalAmount = data.RechargeCountTotalAmount;
            model.RechargeCountDetail = JsonConvert.SerializeObject(data.RechargeCountDetail);
            model.RechargeCountPreferentialDetail = JsonConvert.SerializeObject(data.RechargeCountPreferentialDetail);
            // Uses the same rule for recharge-count details.
            data.RechargeCountInCome = data.RechargeCountDetail != null && data.RechargeCountDetail.Any(p => !inComePayTypes.Contains(p.code)) ? data.RechargeCountDetail.Where(p => !inComePayTypes.Contains(p.code)).Sum(p => p.amount) : 0;
            model.ReturnGoodsTotalAmount = data.ReturnGoodsTotalAmount;
            model.ReturnGoodsDetail = JsonConvert.SerializeObject(data.ReturnGoodsDetail);
            // Return-goods amounts outside the excluded codes are summed as an outgoing figure
            // rather than income.
            data.ReturnGoodsOutCome = data.ReturnGoodsDetail != null && data.ReturnGoodsDetail.Any(p => !inComePayTypes.Contains(p.code)) ? data.ReturnGoodsDetail.Where(p => !inComePayTypes.Contains(p.code)).Sum(p => p.amount) : 0;
            model.TotalInCome = data.TotalInCome;
            model.TotalInComeDetail = JsonConvert.SerializeObject(data.TotalInComeDetail);
            this._UserShiftTurnoverStatisticsRepository.Update(model);
            // The status given in the constructor is overwritten straight away by the commit
            // result, so only the commit decides success.
            var toResultJson = new ToResultJson(1, "000000")
            {
                status = _UnitOfWork.Commit() ? 1 : 0
            };
            if (toResultJson.status == 1)
            {
                // Re-reads the record after the commit to confirm it still exists under the
                // caller's company.
                var dbModel = this._UserShiftTurnoverStatisticsRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == model.Id);
                if (dbModel == null)
                {
                    return new ToResultJson(0, "999999", "交班数据不存在");
                }
                // The stored turnover time must equal the TurnOverTime carried in data. On a
                // mismatch the call reports "交班数据异常", and the computed data is not returned even
                // though the commit has already happened.
                if (dbModel != null && dbModel.TurnOverTime != data.TurnOverTime)
                {
                    return new ToResultJson(0, "999999", "交班数据异常");
                }
                // On success, the result carries the statistics object, including the income sums
                // computed above, which are not stored on the record.
                toResultJson.data = data;
            }
            else
            {
                toResultJson = new ToResultJson(0, "999999", "交班数据异常");
            }
            return toResultJson;
        }

    }
}
