/*
 * Syncs a member's points for one order to the WeChat card package. It reads the order's rows from
 * tbl_member_point_log and passes them to WxCardPackageService.UpdateCardPointInfo. When a point
 * row of type 9 is found, it also sends a referrer SMS.
 */
using System;
using System.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Core;
using System.Linq;
using Newtonsoft.Json;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Common.Log4Net;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
        public void CardTicketWriteOff(OrderLog model)
        {
        }
        /// <summary>
        /// Runs only when member.CardID is not "0000" and the member's level row exists. Any
        /// exception is logged and swallowed, so callers never see a failure. orderMem is used only
        /// as an argument to SMSRefererSend.
        /// </summary>
        public void UpdateCardPackagePoint(OrderLog model, MemCard member, MemberAccount memberAccount, MemCard orderMem = null)
        {
            try
            {
	            if (member.CardID != "0000")
                {
                    // Looks up the level by member.LevelID. If no row matches, the method ends
                    // without updating the card package.
                    var memberLevel = this._GarvetraDapperWriteHelper.Instance.Single<MemberLevel>("tbl_member_level", $" Id='{member.LevelID}'", new[] { "*" });
                    if (memberLevel != null)
                    {
                        // When RevokeState is 0, every log row for this company, bill and member
                        // is used. Otherwise the query also filters on PointType 5.
                        if (model.RevokeState == 0)
                        {
                            // The Contains check runs before Get, so the card package is updated
                            // only when at least one matching row exists.
                            if (this._GarvetraDapperWriteHelper.Instance.Contains("tbl_member_point_log",
                                $"CompID={this._WorkContext.CompID} and BillCode='{model.BillCode}' and MemID='{member.Id}'"))
                            {
                                var pointLogInfoList = this._GarvetraDapperWriteHelper.Instance.Get<PointLog>(
                                    "tbl_member_point_log",
                                    $"CompID={this._WorkContext.CompID} and BillCode='{model.BillCode}' and MemID='{member.Id}'",
                                    new[] { "*" });
                                new WxCardPackageService(this._WorkContext).UpdateCardPointInfo(member, pointLogInfoList, memberLevel,
                                    memberAccount, "");

                                // Sending the SMS needs four things: a type 9 row, a non-empty
                                // mobile number that passes IsMobile, and SysArguments.IsSystemSMS
                                // equal to 1. Only the first type 9 row is passed on.
                                if (pointLogInfoList.Any(p => p.PointType == 9) && !String.IsNullOrEmpty(member.Mobile) && member.Mobile.IsMobile() && SysArguments.IsSystemSMS == 1)
                                {
                                    var pointLogInfo = pointLogInfoList.Where(p => p.PointType == 9).FirstOrDefault();
                                    if (pointLogInfo != null)
                                    {
                                        SMSRefererSend(model, orderMem, member, pointLogInfo, "HYXFTJRTZ");
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (this._GarvetraDapperWriteHelper.Instance.Contains("tbl_member_point_log",
                                $"CompID={this._WorkContext.CompID} and BillCode='{model.BillCode}' and PointType={5} and MemID='{member.Id}'"))
                            {
                                var pointLogInfoList = this._GarvetraDapperWriteHelper.Instance.Get<PointLog>(
                                    "tbl_member_point_log",
                                    $"CompID={this._WorkContext.CompID} and BillCode='{model.BillCode}' and PointType={5} and MemID='{member.Id}'",
                                    new[] { "*" });
                                new WxCardPackageService(this._WorkContext).UpdateCardPointInfo(member, pointLogInfoList, memberLevel,
                                    memberAccount, "");
                            }
                        }

                    }
	            }
            }
            catch (Exception ex)
            {
	            // Logs the exception message and the exception itself. The method then returns
	            // normally.
	            LoggerHelper.Error($"卡包更新失败：{ex.Message}", ex);
            }
        }
    }
}
