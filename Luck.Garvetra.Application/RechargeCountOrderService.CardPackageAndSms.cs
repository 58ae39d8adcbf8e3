/*
 * Runs the follow-up work for a count-recharge order: it writes off WeChat card coupons the order
 * used, pushes point changes to the member's card package, and sends template SMS notifications.
 * Every query is scoped to `_WorkContext.CompID`. Each step reads the order's `Id`, `BillCode` or
 * `MemID` to find its related records, then calls an external service or helper: `WxApiHelper`,
 * `WxCardPackageService` or `SmsSendHelper`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.Text;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Enum;
using System.Data;
using Luck.Garvetra.DTO;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using EmitMapper;
using Luck.Garvetra.Core;
using Luck.Garvetra.SMS;
using Luck.Weixin.DTO;
using Luck.Weixin.Application;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Luck.Server.Application;
using Luck.Utils.Printer;
using Newtonsoft.Json.Serialization;

namespace Luck.Garvetra.Application;

public partial class RechargeCountOrderService : BusinessService
{
	/// <summary>
	/// Gathers the coupon send IDs logged against this order. For each matching send log with
	/// `State` 1 that is not transferred, it finds the ticket whose `VolumeID` equals the log's
	/// `ConponID`, plus the use log with `State` 2 that carries the same code.
	/// </summary>
	private void CardTicketWriteOff(RechargeCountOrder model)
	{
		if (_ConponUseLogRepository.Contains((ConponUseLog p) => p.CompID == _WorkContext.CompID && p.OrderID == model.Id))
		{
			List<string> sendIds = _ConponUseLogRepository.Get((ConponUseLog p) => p.CompID == _WorkContext.CompID && p.OrderID == model.Id).Select((ConponUseLog p) => p.ConponSendID)
				.ToList();
			if (_ConponSendLogRepository.Contains((ConponSendLog p) => p.CompID == _WorkContext.CompID && p.State == 1 && sendIds.Contains(p.Id) && p.IsTransferred == 0))
			{
				foreach (ConponSendLog conponLog in _ConponSendLogRepository.Get((ConponSendLog p) => p.CompID == _WorkContext.CompID && p.State == 1 && sendIds.Contains(p.Id) && p.IsTransferred == 0))
				{
					WxCardTicket wxCardTicket = _WxCardTicketRepository.Single((WxCardTicket p) => p.VolumeID == conponLog.ConponID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
					WxCardTicketUseLog wxCardTicketUseLog = _WxCardTicketUseLogRepository.Single((WxCardTicketUseLog p) => p.CardTicketCode == conponLog.ConponCode && p.State == 2 && p.CompID == _WorkContext.CompID);
					// The checks short-circuit, so `CardConsume` runs only when both records
					// exist. The use log moves to `State` 3 with the order's time and bill code
					// only when the call returns `errcode` 0; otherwise the record is left
					// unchanged.
					if (wxCardTicket != null && !string.IsNullOrEmpty(wxCardTicket.Id) && wxCardTicketUseLog != null && !string.IsNullOrEmpty(wxCardTicketUseLog.Id) && WxApiHelper.CardConsume(wxCardTicketUseLog.CompID, wxCardTicket.card_id, wxCardTicketUseLog.CardTicketCode).errcode == 0)
					{
						wxCardTicketUseLog.State = 3;
						wxCardTicketUseLog.UseTime = model.CreateTime;
						wxCardTicketUseLog.BillCode = model.BillCode;
						_WxCardTicketUseLogRepository.Update(wxCardTicketUseLog);
					}
				}
			}
		}
	}

	/// <summary>
	/// Any exception is logged and swallowed, so a card package failure does not abort the caller.
	/// </summary>
	private void UpdateCardPackagePoint(RechargeCountOrder model, MemCard member, MemberAccount memberAccount)
	{
		try
		{
			// Members whose `CardID` is "0000" are skipped entirely.
			if (member.CardID != "0000")
			{
				MemberLevel memberLevel = _GarvetraDapperHelper.Instance.Single<MemberLevel>("tbl_member_level", " Id='" + EscapeSqlValue(member.LevelID) + "'", new string[1] { "*" });
				if (memberLevel != null)
				{
					// A non-revoked order passes every point log row for its bill code. A revoked
					// order passes only the rows with `PointType` 5.
					if (model.RevokeState == 0)
					{
						if (_GarvetraDapperHelper.Instance.Contains("tbl_member_point_log", $"CompID={_WorkContext.CompID} and BillCode='{EscapeSqlValue(model.BillCode)}'"))
						{
							List<PointLog> getPoints = _GarvetraDapperHelper.Instance.Get<PointLog>("tbl_member_point_log", $"CompID={_WorkContext.CompID} and BillCode='{EscapeSqlValue(model.BillCode)}'");
							new WxCardPackageService(_WorkContext).UpdateCardPointInfo(member, getPoints, memberLevel, memberAccount);
						}
					}
					else if (_GarvetraDapperHelper.Instance.Contains("tbl_member_point_log", $"CompID={_WorkContext.CompID} and BillCode='{EscapeSqlValue(model.BillCode)}' and PointType={5}"))
					{
						List<PointLog> getPoints2 = _GarvetraDapperHelper.Instance.Get<PointLog>("tbl_member_point_log", $"CompID={_WorkContext.CompID} and BillCode='{EscapeSqlValue(model.BillCode)}' and PointType={5}");
						new WxCardPackageService(_WorkContext).UpdateCardPointInfo(member, getPoints2, memberLevel, memberAccount);
					}
				}
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.Error($"卡包更新失败：{ex.Message}", ex);
		}
	}

	/// <summary>
	/// Prepares a value for a quoted SQL literal by doubling backslashes and single quotes, e.g.
	/// `O'Ne\x` becomes `O''Ne\\x`. A null input returns null.
	/// </summary>
	private static string EscapeSqlValue(string value)
	{
		return value?.Replace("\\", "\\\\").Replace("'", "''");
	}

	/// <summary>
	/// Returns without sending when the template is missing or `IsAble` is not 1. Only the "HYXCTZ"
	/// key fills the parameters; any other key leaves the dictionary empty, so no SMS goes out.
	/// </summary>
	private void SMSSend(RechargeCountOrder model, MemCard member, MemberAccount memberAccount, string templateKey)
	{
		SMSMsgTemplateOutputDto templateMsg = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg(templateKey);
		if (templateMsg == null || templateMsg.IsAble != 1)
		{
			return;
		}

		IDictionary<string, string> templateParameters = new Dictionary<string, string>();
		if (templateKey == "HYXCTZ")
		{
			templateParameters.Add("姓名", member.CardName);
			templateParameters.Add("性别", member.Sex == 0 ? "女士" : "先生");
			templateParameters.Add("卡号", member.CardID);
			// Takes the last three characters, e.g. "88001234" gives "234". IDs of three
			// characters or fewer are used whole.
			templateParameters.Add("卡片尾号", (member.CardID.Length > 3) ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID);
			// `f2` keeps two decimals, e.g. 50 becomes "50.00".
			templateParameters.Add("续次金额", model.DiscountMoney.ToString("f2"));
			templateParameters.Add("续次时间", $"{model.CreateTime}".ToDate());
			// The two detail entries differ only in whether each card's expiry is included.
			templateParameters.Add("续次详情", GetCountDetail(model, 1));
			templateParameters.Add("续次详情不显示过期时间", GetCountDetail(model, 0));
			templateParameters.Add("当前时间", $"{model.CreateTime}".ToDate());
			var shop = new ShopInfoService(_WorkContext).GetByID(model.ShopID);
			templateParameters.Add("店面", (shop != null) ? shop.ShopName : string.Empty);
			templateParameters.Add("消费获得积分", model.TotalPoint.RemoveZero());
			templateParameters.Add("账户余额", model.CurrentMoney.RemoveZero());
			templateParameters.Add("会员账户积分", model.CurrentPoint.RemoveZero());
		}

		if (templateParameters.Any())
		{
			new SmsSendHelper(_WorkContext).SendSysSMS(templateKey, templateParameters, member.Mobile);
		}
	}

	/// <summary>
	/// Builds one entry per undeleted count card sharing this order's member and bill code.
	/// `TotalNum` is shown with "0.##" (10.50 becomes "10.5") when `IsLimit` is 1, and as "不限次"
	/// otherwise. An `IsShowPassDate` of 1 adds the expiry, where a `PassDate` of 0 becomes "永久有效".
	/// Two cards render as "（A：数量3）、（B：数量不限次）".
	/// </summary>
	private string GetCountDetail(RechargeCountOrder model, int IsShowPassDate)
	{
		StringBuilder sb = new StringBuilder();
		var countCards = _MemberCountCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.MemID == model.MemID && p.BillCode == model.BillCode);
		if (countCards != null)
		{
			// `j` places the "、" separator only between entries, never before the first.
			int j = 0;
			foreach (var card in countCards)
			{
				if (j != 0)
				{
					sb.Append("、");
				}
				var time = "";
				if (card.PassDate == 0)
				{
					time = "永久有效";
				}
				else
				{
					time = card.PassDate.ToString().NumberToShortDate();
				}
				if (card.IsLimit == 1)
				{
					if (IsShowPassDate == 1)
					{
						sb.AppendFormat("（{0}：数量{1},过期时间:{2}）", card.GoodsName, card.TotalNum.ToString("0.##"), time);
					}
					else
					{
						sb.AppendFormat("（{0}：数量{1}）", card.GoodsName, card.TotalNum.ToString("0.##"));
					}
				}
				else
				{
					if (IsShowPassDate == 1)
					{
						sb.AppendFormat("（{0}：数量{1},过期时间:{2}）", card.GoodsName, "不限次", time);
					}
					else
					{
						sb.AppendFormat("（{0}：数量{1}）", card.GoodsName, "不限次");
					}
				}
				j++;
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// Level-change overload for "HYSJJTZ". The old level name comes from `oLevel`, while the new
	/// one is looked up from the member's current `LevelID`, so it reflects whatever level the
	/// member holds at the time of the call.
	/// </summary>
	private void SMSSend(RechargeCountOrder model, MemCard member, MemberLevel oLevel, string templateKey)
	{
		SMSMsgTemplateOutputDto templateMsg = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg(templateKey);
		if (templateMsg == null || templateMsg.IsAble != 1)
		{
			return;
		}

		IDictionary<string, string> templateParameters = new Dictionary<string, string>();
		if (templateKey == "HYSJJTZ")
		{
			templateParameters.Add("姓名", member.CardName);
			templateParameters.Add("性别", member.Sex == 0 ? "女士" : "先生");
			templateParameters.Add("卡号", member.CardID);
			templateParameters.Add("卡片尾号", (member.CardID.Length > 3) ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID);
			templateParameters.Add("旧等级", oLevel.LevelName);
			new MemberLevelService(_WorkContext).GetByID(member.LevelID);
			templateParameters.Add("新等级", new MemberLevelService(_WorkContext).GetByID(member.LevelID).LevelName);
			new ShopInfoService(_WorkContext).GetByID(model.ShopID);
			templateParameters.Add("店面", new ShopInfoService(_WorkContext).GetByID(model.ShopID).ShopName);
			templateParameters.Add("当前时间", $"{model.CreateTime}".ToDate());
		}

		// The dictionary stays empty for any other template key, so nothing is sent.
		if (templateParameters.Any())
		{
			new SmsSendHelper(_WorkContext).SendSysSMS(templateKey, templateParameters, member.Mobile);
		}
	}
}
