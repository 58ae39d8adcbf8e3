/*
 * Looks up member cards and checks member data for duplicates, with each repository query and SQL
 * statement here filtered by the current company's CompID from _WorkContext. Most lookups also
 * skip soft-deleted rows (IsDelete 0), and the HaveDel and NoCheckDelete variants drop that
 * filter. Simple lookups use repository lambdas. Joined reads build SQL text run through the
 * Dapper helper, with string inputs passed through MySqlHelper.EscapeString. The referral tree is
 * emitted as a flat JSON node list by recursion. Duplicate checks return status 1 with "000000" on
 * success, or status 0 with a code for the first conflict found.
 */
using Jiguang.JPush;
using Jiguang.JPush.Model;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.TuyaIoT;
using Luck.Utils.Printer;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.DTO;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Transactions;
using Microsoft.JScript;
using QRCoder;
using MemCardInfoDto = Luck.Garvetra.DTO.MemCardInfoDto;
using MySqlHelper = MySql.Data.MySqlClient.MySqlHelper;
using EmitMapper;
using Omu.ValueInjecter;
using System.Drawing;
using Luck.Garvetra.LogStrategy;

namespace Luck.Garvetra.Application
{
	public partial class MemCardService : ServiceBase
	{
        #region 会员卡主档查询
        /// <summary>
        /// 获取推荐会员树形JSON数据
        /// </summary>
        /// <returns></returns>
        public string GetRefererTreeChildJson(Garvetra.Domain.Entities.MemCard memCard, int index)
		{
			// The three services are created once per call and reused for every referred member on
			// this level, but each node still costs three separate lookups.
			var memberLevelService = new MemberLevelService(this._WorkContext);
			var shopService = new ShopInfoService(this._WorkContext);
			var memberAccountService = new MemberAccountService(this._WorkContext);

			var list = _MemCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Referer == memCard.Id, null, true).ToList();

			StringBuilder sbJson = new StringBuilder();
			// A non-empty result begins with a comma so the caller can append it straight after a
			// parent object; an empty level returns an empty string and adds nothing.
			if (list.Count > 0)
			{
				sbJson.Append(",");

				// Index is the depth counter. At 8 the referred members are written but not
				// expanded further. Recursion ends only when index equals 8 exactly or a level has
				// no referred members.
				if (index == 8)
				{
					for (int i = 0; i < list.Count; i++)
					{
						var model = memberLevelService.GetByID(list[i].LevelID);
						var shopInfo = shopService.GetByID(list[i].ShopID);
						var memberAccount = memberAccountService.GetByMemID(list[i].Id);

						if (i != 0)
						{
							sbJson.Append(",");
						}
						sbJson.Append("{");
						// Text values are escaped for JSON before they are inserted.
						// Sex 0 maps to the female label, 1 to the male label, and anything else
						// to the undisclosed label. Money is written with 2 decimals and Point
						// with 3, so 12.5 becomes "12.50" and 3 becomes "3.000".
						sbJson.AppendFormat("\"id\":\"{0}\",\"pid\":\"{1}\",\"CardID\":\"{2}\",\"CardName\":\"{3}\",\"Level\":\"{4}\",\"Sex\":\"{5} \",\"Mobile\":\"{6}\",\"ShopName\":\"{7}\",\"Money\":\"{8}\",\"Point\":\"{9}\",\"RefererCardID\":\"{10}\"",
											list[i].Id, memCard.Id, HttpUtility.JavaScriptStringEncode(list[i].CardID), HttpUtility.JavaScriptStringEncode(list[i].CardName), HttpUtility.JavaScriptStringEncode(model.LevelName), list[i].Sex.Equals(0) ? "女".T() : list[i].Sex.Equals(1) ? "男".T() : "保密".T(), HttpUtility.JavaScriptStringEncode(list[i].Mobile), HttpUtility.JavaScriptStringEncode(shopInfo.ShopName), memberAccount.Money.ToString("f2"), memberAccount.Point.ToString("f3"), HttpUtility.JavaScriptStringEncode(list[i].RefererCardID));
						sbJson.Append("}");

					}
				}
				else
				{
					for (int i = 0; i < list.Count; i++)
					{
						// Same node layout as the depth-8 branch; only the recursive call after
						// the object differs.
						var model = memberLevelService.GetByID(list[i].LevelID);
						var shopInfo = shopService.GetByID(list[i].ShopID);
						var memberAccount = memberAccountService.GetByMemID(list[i].Id);

						if (i != 0)
						{
							sbJson.Append(",");
						}
						sbJson.Append("{");
						sbJson.AppendFormat("\"id\":\"{0}\",\"pid\":\"{1}\",\"CardID\":\"{2}\",\"CardName\":\"{3}\",\"Level\":\"{4}\",\"Sex\":\"{5} \",\"Mobile\":\"{6}\",\"ShopName\":\"{7}\",\"Money\":\"{8}\",\"Point\":\"{9}\",\"RefererCardID\":\"{10}\"",
											list[i].Id, memCard.Id, HttpUtility.JavaScriptStringEncode(list[i].CardID), HttpUtility.JavaScriptStringEncode(list[i].CardName), HttpUtility.JavaScriptStringEncode(model.LevelName), list[i].Sex.Equals(0) ? "女".T() : list[i].Sex.Equals(1) ? "男".T() : "保密".T(), HttpUtility.JavaScriptStringEncode(list[i].Mobile), HttpUtility.JavaScriptStringEncode(shopInfo.ShopName), memberAccount.Money.ToString("f2"), memberAccount.Point.ToString("f3"), HttpUtility.JavaScriptStringEncode(list[i].RefererCardID));
						// The output stays flat rather than nested: each node carries its parent
						// in "pid", and a node's descendants follow it directly in the same list,
						// each group opened by its own leading comma.
						sbJson.Append("}");
						//递归
						sbJson.Append(GetRefererTreeChildJson(list[i], index + 1));
					}
				}
			}
			return sbJson.ToString();
		}
        /// <summary>
        /// 获取会员资料
        /// </summary>
        /// <returns></returns>
        public MemberCardDto GetMemberCardInfo(string Id)
		{
			// One joined query returns the card, account balances, shop, level and creator names;
			// the LEFT JOINs keep the card even when any of those rows are missing.
			StringBuilder sbSql = new StringBuilder();
			sbSql.Append(" select ml.LevelIdentifying, mc.*,ma.Money,ma.PetrolMoney,ma.DieselOilMoney,ma.NaturalGasMoney,ma.Point,ma.TotalPay,ma.TotalPoint,ma.TotalBuy,ma.TotalCount,ma.GiveMoney,s.ShopName,ml.LevelName,u.UserName CreateUserName,");
			// RemainingCount counts a limited count-card row as its Number and an unlimited row as
			// 1, ignoring rows expired before today (PassDate 0 means no expiry). For example, a
			// limited row with Number 5 plus an unlimited row gives 6.
			sbSql.AppendFormat(" (select SUM(CASE WHEN IsLimit = 1 THEN Number ELSE 1 END) AS RemainingCount FROM tbl_member_count_card WHERE CompID = {1} and (PassDate = 0 OR PassDate>= {0}) AND IsDelete = 0 and MemID=mc.Id) RemainingCount ", DateTimeExtension.ToShortValue(DateTime.Now), _WorkContext.CompID);
			sbSql.Append(" from tbl_member_card mc LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID ");
			sbSql.Append(" LEFT JOIN tbl_shop s ON mc.ShopID=s.Id AND mc.CompID=s.CompID ");
			sbSql.Append(" LEFT JOIN tbl_member_level ml ON mc.LevelID=ml.Id AND mc.CompID=ml.CompID ");
			sbSql.Append(" LEFT JOIN tbl_user u ON mc.CreateUid=u.Id AND mc.CompID=u.CompID ");
			// A null Id is turned into an empty string before escaping, so the query then matches
			// no card.
			sbSql.AppendFormat(" where mc.IsDelete=0 and mc.Id='{0}' and mc.CompID={1} ", MySqlHelper.EscapeString(Id ?? string.Empty), _WorkContext.CompID);

			MemberCardDto memberInfo = _GarvetraDapperHelper.Instance.Single<MemberCardDto>(sbSql.ToString());
			// A missing card yields an empty DTO rather than null, so callers must test Id instead
			// of null.
			if (memberInfo == null || string.IsNullOrWhiteSpace(memberInfo.Id)) return new MemberCardDto();

			// Column aliases map the custom field rows (CustomType 1, keyed by this member's Id)
			// onto MemCustomField's FieldId and FieldValue.
			var memCustomFields = _GarvetraDapperHelper.Instance.Get<MemCustomField>($"SELECT CustomID FieldId, ModelValue FieldValue FROM tbl_custom_field_value where CompID={_WorkContext.CompID} and CustomType = 1 and ModelID = '{MySqlHelper.EscapeString(Id ?? string.Empty)}'");
			memberInfo.MemCustomField = memCustomFields;
			memberInfo.Money = memberInfo.Money.Precision(6);

			MarketingMemTagService marketingMemTagService = new MarketingMemTagService(_WorkContext);
			var memTags=marketingMemTagService.GetMemListTagList();
			//根据会员卡号查询会员卡标签
			var memberTags = _MemberTagRepository.Get(p => p.CompID == _WorkContext.CompID);
            var memTagIds= memberTags.Where(p => p.MemID == Id).Select(p => p.MemTagID).ToArray();
            // MemListTag is assigned only when the member has at least one tag; otherwise it keeps
            // whatever the DTO starts with.
            if (memTagIds.Length>0)
            {
				memberInfo.MemListTag= memTags.Where(p => memTagIds.Contains(p.Id)).Select(p=>new MemListTagDto() { Id=p.Id,TagName=p.TagName,TagColor=p.TagColor }).ToList();
			}
			return memberInfo;
		}
        /// <summary>
        /// 获取会员姓名根据推荐人卡号
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        public MemRefererDto GetMemRefererInfo(string cardId)
		{
			// The input is matched against card number, mobile and face card number alike, and
			// Find picks a single card among any matches.
			var matchedCard = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && (p.CardID == cardId || p.Mobile == cardId || p.OutCardID == cardId));
			MemRefererDto memberInfo = null;
			// ValueInjecter copies same-named properties from the entity; with no match the method
			// returns null.
			if (matchedCard != null)
			{
				memberInfo = new MemRefererDto();
				memberInfo.InjectFrom(matchedCard);
			}
			return memberInfo;
		}

		/// <summary>
		/// 查找执行会员卡信息，会员查找根据门店共享
		/// </summary>
		/// <returns></returns>
		public MemCardInfoDto FindMemCardInfoByShop(string Id)
		{
			var matchedCard = new MemCard();
            SysArgumentService sysArgumentService = new SysArgumentService(_WorkContext);
            SysArgumentsDto model = sysArgumentService.GetCacheByCompID();
            // Search is limited to the current shop only when it is not the MShopID shop and the
            // shared-member setting is anything other than 1.
            if (_WorkContext.ShopID != _WorkContext.MShopID && model.MemberIsSharedBetweenShop != 1)
            {
                matchedCard = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && (p.Id == Id || p.CardID == Id || p.Mobile == Id) && p.ShopID == _WorkContext.ShopID);

            }
            else
			{
                matchedCard = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && (p.Id == Id || p.CardID == Id || p.Mobile == Id));
            }

            MemCardInfoDto memberInfo = null;
			if (matchedCard != null && !string.IsNullOrWhiteSpace(matchedCard.Id))
			{
				memberInfo = new MemCardInfoDto();
				memberInfo.InjectFrom(matchedCard);
			}
			return memberInfo;
		}
		/// <summary>
		/// 查找执行会员卡信息
		/// </summary>
		/// <returns></returns>
		public MemCardInfoDto FindMemCardInfo(string Id)
		{
			// Same Id, card number or mobile match as FindMemCardInfoByShop, with no shop
			// restriction; returns null when nothing matches.
			var matchedCard = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && (p.Id == Id || p.CardID == Id || p.Mobile == Id));
			MemCardInfoDto memberInfo = null;
			if (matchedCard != null)
			{
				memberInfo = new MemCardInfoDto();
				memberInfo.InjectFrom(matchedCard);
			}
			return memberInfo;
		}
		/// <summary>
		/// 获取会员卡信息
		/// </summary>
		/// <returns></returns>
		public MemCard GetByID(string id)
		{
			return _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id && p.IsDelete == 0);
		}

        /// <summary>
        /// 根据微信公众号查询会员
        /// </summary>
        /// <param name="appid"></param>
        /// <returns></returns>
        public WxMember GetWxMemberForAppid(string appid)
        {
            // Finds the member record bound to the given AppID with AppType 3 for this company.
            return _Wx_memberRepository.Find(p => p.CompID == _WorkContext.CompID && p.AppID == appid && p.AppType == 3);
        }

        /// <summary>
        /// 获取会员卡信息
        /// </summary>
        /// <returns></returns>
        public WeChatCardRegisterDto FindMemCardInfoByOpenID(string cardId, string openId)
		{
			// The INNER JOIN means only cards bound to the given OpenID under the context's
			// AuthorizerAppID with AppType 0 are returned, and the card number must match too.
			string sql = $" select mc.Id, mc.CardID, mc.CardName,mc.Avatar from tbl_member_card mc INNER JOIN wx_member wm ON mc.Id=wm.MemID and mc.CompID=wm.CompID where wm.OpenID='{MySqlHelper.EscapeString(openId ?? string.Empty)}' and mc.CompID={this._WorkContext.CompID} and wm.AppType=0 and wm.AppID='{this._WorkContext.AuthorizerAppID}' AND mc.IsDelete=0 and mc.CardID='{ MySqlHelper.EscapeString(cardId ?? string.Empty) }' ";
			return _GarvetraDapperHelper.Instance.Single<WeChatCardRegisterDto>(sql);
		}



		/// <summary>
		/// 获取会员卡信息
		/// </summary>
		/// <returns></returns>
		public Garvetra.Domain.Entities.MemCard GetByIDHaveDel(string id)
		{
			// Unlike GetByID, soft-deleted cards are returned as well.
			return _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
		}

		/// <summary>
		/// 取得会员通过手机号
		/// </summary>
		/// <returns></returns>
		public MemCard GetByMobile(string key)
		{
			return _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Mobile == key && p.IsDelete == 0);
		}

		/// <summary>
		/// 批量获取会员卡信息
		/// </summary>
		/// <returns></returns>
		public List<MemCard> GetByIDs(string[] ids)
		{
			// The card numbered "0000" (the one GetGuest returns) is excluded even when its Id is
			// in the array.
			return _MemCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && ids.Contains(p.Id) && p.CardID != "0000");
		}

		/// <summary>
		/// 获取访客
		/// </summary>
		/// <returns></returns>
		public MemCard GetGuest()
		{
			return _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.CardID == "0000");
		}

		/// <summary>
		/// 获取会员
		/// </summary>
		/// <returns></returns>
		public MemCard GetByIDNoCheckDelete(string id)
		{
			return _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
		}

        /// <summary>
        /// 获取会员通过会员卡号
        /// </summary>
        /// <returns></returns>
        public MemCard GetByCardID(string cardID)
        {
            return _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.CardID == cardID);
        }

        /// <summary>
        /// 获取所有
        /// </summary>
        /// <returns></returns>
        public IQueryable<Garvetra.Domain.Entities.MemCard> GetAll(bool includeDelete = false)
		{
			// Returns IQueryable, so callers can add filters before enumeration; includeDelete
			// only removes the IsDelete test, while the company filter stays either way.
			return includeDelete ? _MemCardRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID) : _MemCardRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);
		}

		/// <summary>
		/// 会员资料重复校验
		/// </summary>
		public ToResultJson MemberInfoIsExist(string cardId, string mobile, string plateNumber, string identityCode, string outCardID, string memberId = "", bool isEdit = true)
		{
			// Both branches forward to the MemberBaseIsExist overload taking a member id; a null
			// or empty memberId is passed on as an empty string.
			if (string.IsNullOrEmpty(memberId))
			{
				return MemberBaseIsExist(cardId, mobile, plateNumber, identityCode, outCardID, "", isEdit);
			}
			else
			{

				return MemberBaseIsExist(cardId, mobile, plateNumber, identityCode, outCardID, memberId, isEdit);
			}
		}

		public ToResultJson IsExistOutCardID(string outCardID, string memberId)
		{
			// An empty face card number is not checked and counts as no conflict.
			if (string.IsNullOrEmpty(outCardID))
			{
				return new ToResultJson(1, "000000");
			}
			// A memberId of "0" or empty is treated as a new member, so any live card with this
			// face number conflicts. Otherwise the member's own record is excluded, so an edit
			// that keeps its face number passes.
			if (memberId != "0" && !string.IsNullOrEmpty(memberId))
			{
				if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OutCardID == outCardID && p.Id != memberId && p.IsDelete == 0))
				{
					return new ToResultJson(0, "210006");
				}
			}
			else
			{

				if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OutCardID == outCardID && p.IsDelete == 0))
				{
					return new ToResultJson(0, "210006");
				}
			}

			return new ToResultJson(1, "000000");
		}

		/// <summary>
		/// 获取微信会员卡
		/// </summary>
		/// <returns></returns>
		public WeChatMemCardDto GetWxMemberInfo(string memId)
		{
			// IFNULL makes Money and Point 0 when the card has no account row; the level name
			// stays null when the level is missing.
			string sql = $"select mc.CardID, mc.CardName,mc.Avatar, IFNULL(ma.Money,0)Money,IFNULL(ma.Point,0)Point,l.LevelName  from tbl_member_card mc LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID\r\nLEFT JOIN tbl_member_level l ON mc.LevelID=l.Id and mc.CompID=l.CompID where mc.Id='{MySqlHelper.EscapeString(memId ?? string.Empty)}' and mc.CompID={this._WorkContext.CompID}";
			return _GarvetraDapperHelper.Instance.Single<WeChatMemCardDto>(sql);
		}
		/// <summary>
		/// 会员单个字段资料验重
		/// </summary>
		public ToResultJson MemberBaseIsExist(string cardId, string mobile, string plateNumber, string identityCode, string outCardID, bool isEdit = true)
		{
			// Fields are checked in order: card number, mobile, plate, identity code, face number.
			// Empty fields are skipped, and the first conflict found is returned.
			if (!string.IsNullOrEmpty(cardId))
			{
				// A card number must be unique among card numbers, face card numbers and daughter
				// card numbers. For example, "A1" clashes with a card whose OutCardID is "A1" and
				// returns status 0 with 210001 and its own message.
				if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.CardID == cardId && p.IsDelete == 0))
				{
					return new ToResultJson(0, "210001");
				}
				else if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OutCardID == cardId && p.IsDelete == 0))
				{
					return new ToResultJson(0, "210001","此卡号与系统已有会员卡面号重复");
				}
				//是否存在于系统子卡列表
				else if (_MemberDaughterCardRepository.Contains(p => p.CompID==_WorkContext.CompID&&p.IsDelete==0&& p.DauCardID == cardId))
                {
					return new ToResultJson(0, "210001", "此卡号已经在系统子卡信息中存在");
				}
			}
			if (!string.IsNullOrEmpty(mobile))
			{
                SysArgumentService sysArgumentService = new SysArgumentService(_WorkContext);
                SysArgumentsDto model = sysArgumentService.GetCacheByCompID();
                // When isEdit is false the mobile is always checked. When true, it is checked only
                // if the company setting IsAllowPhoneRepeat is 0.
                if (!isEdit)
                {
					if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Mobile == mobile && p.IsDelete == 0))
					{
						return new ToResultJson(0, "210002");
					}//验证是否存在于子卡
                    else if (_MemberDaughterCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.DauMobile == mobile))
                    {
						return new ToResultJson(0, "210002", "此手机号已经在系统子卡信息中存在");
					}
                }
                else if (model.IsAllowPhoneRepeat == 0)
                {
					if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Mobile == mobile && p.IsDelete == 0))
					{
						return new ToResultJson(0, "210002");
					}//验证是否存在于子卡
					else if (_MemberDaughterCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.DauMobile == mobile))
					{
						return new ToResultJson(0, "210002", "此手机号已经在系统子卡信息中存在");
					}
				}
			}
			if (!string.IsNullOrEmpty(plateNumber))
			{
				// Plate numbers are checked against main cards first, then daughter cards.
				if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.PlateNumber == plateNumber && p.IsDelete == 0))
				{
                    return new ToResultJson(0, "210003");
                }
                //验证是否存在于子卡
                else if (_MemberDaughterCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.PlateNumber == plateNumber && p.IsDelete == 0))
                {
                    return new ToResultJson(0, "210003", "此车牌号已经在系统子卡信息中存在");
                }
            }
            if (!string.IsNullOrEmpty(identityCode))
			{
				// Identity codes are compared only against main cards, not daughter cards.
				if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IdentityCode == identityCode && p.IsDelete == 0))
				{
					return new ToResultJson(0, "210004");
				}

			}
            if (!string.IsNullOrEmpty(outCardID))
            {
                // Face numbers are cross-checked against card numbers as well, so one value cannot
                // be one card's number and another card's face number; that clash reports 210001,
                // not 210006.
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OutCardID == outCardID && p.IsDelete == 0))
                {
                    return new ToResultJson(0, "210006");
                }
				else if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.CardID == outCardID && p.IsDelete == 0))
				{
					return new ToResultJson(0, "210001", "此卡面号与系统已有会员卡号重复");
				}
				//是否存在于系统子卡列表
				else if (_MemberDaughterCardRepository.Contains(p => p.CompID == _WorkContext.CompID &&p.IsDelete==0&& p.DauCardID == outCardID))
				{
					return new ToResultJson(0, "210006", "此卡面号已经在系统子卡信息中存在");
				}
			}
			return new ToResultJson(1, "000000");
		}
		#endregion
	}
}
