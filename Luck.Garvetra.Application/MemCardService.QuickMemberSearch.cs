/*
 * Looks up members (card holders) of the current company for quick selection and paged lists,
 * joining card, account and level data and, where enabled, resolving sub-cards (daughter cards) to
 * their main card. GetQuickMemberListPage first tries an exact match on the search text. If that
 * finds nothing and the company setting allows it, the method falls back to a LIKE search with the
 * extra list filters. Every list-returning path runs its rows through
 * ConvertToDaughterCardMemberQuickOutDto, which adds tags, parsed discount rules and sub-card
 * details. Each query is scoped by _WorkContext.CompID, and the shop rules come from the cached
 * SysArgumentService settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {
        #region 查询会员列表（主子卡列表）
        /// <summary>
        /// 获取会员快速记录表
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public List<MemberQuickDto> GetQuickMember(string Id)
        {
            // Query parameters are collected by name; AddOrReplace means a later assignment of the
            // same key overwrites the earlier value.
            Dictionary<string, object> param = new Dictionary<string, object>();
            StringBuilder strSql = new StringBuilder();
            // Money and Point come from the account row, and LevelName comes from the level row.
            strSql.Append(" select a.Id,a.CardID,a.CardName,a.Mobile,b.Money,b.Point,a.LevelID,c.LevelName");
            strSql.Append(" FROM tbl_member_card a ");
            // The INNER JOIN drops any card that has no account row in the same company. The LEFT
            // JOIN below keeps cards whose level is missing, and LevelName is then null.
            strSql.Append(" INNER JOIN  tbl_member_account b ON a.Id=b.MemID AND a.CompID=b.CompID ");
            strSql.Append(" LEFT JOIN tbl_member_level c ON a.LevelID=c.Id AND a.CompID=c.CompID ");
            strSql.Append(" where a.CompID = @CompID and a.CardID!='0000' and a.IsDelete = 0 and a.Id != @CompID ");
            param.AddOrReplace("CompID", _WorkContext.CompID);

            // With a null or empty Id no query runs, and the method returns null rather than an
            // empty list.
            if (!string.IsNullOrEmpty(Id))
            {
                // This is an exact card-number match. At most the 20 most recently created cards
                // are returned.
                strSql.Append(" and a.CardID=@CardID ");
                param.AddOrReplace("CardID", Id);
                strSql.Append(" ORDER BY a.CreateTime DESC LIMIT 0,20 ");
                var query = _GarvetraDapperHelper.Instance.Get<MemberQuickDto>(strSql.ToString(), param).ToList();
                // An empty result also yields null, so callers must treat null as "not found".
                if (query != null && query.Count > 0)
                {
                    return query;
                }
            }
            return null;
        }

        /// <summary>
        /// Model.Type selects the mode. Type 0 is a quick exact lookup, and any other value is a
        /// paged filtered list. The quick lookup can switch itself to list mode when it finds
        /// nothing. The total out value is set to 0 here.
        /// </summary>
        public ToResultJson GetQuickMemberListPage(MemberQuickInputDto model, int page, int rows, out int total)
        {
            total = 0;
            // This text is appended to the inner member-card query. Ordering and LIMIT therefore
            // apply to tbl_member_card rows before the account and level joins.
            string sort_page = " ORDER BY CreateTime desc  LIMIT @skip, @rows ";
            var skip = 0;
            // In quick mode the page argument is ignored: skip stays 0 and rows becomes 20. These
            // values persist into the fuzzy fallback below, because they are already in param.
            if (model.Type == 0)
            {
                //只是查询时，不需要计算skip
                rows = 20;
            }
            else
            {
                // Page numbers are 1-based, and 0 is treated like 1. For example, page 3 with 10
                // rows gives skip (3-1)*10 = 20.
                skip = page == 0 ? 0 : (page - 1) * rows;
            }

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.AddOrReplace("skip", skip);
            param.AddOrReplace("rows", rows);

            StringBuilder fromSql = new StringBuilder();
            fromSql.Append(" select ml.LevelIdentifying, mc.PassWord,mc.CreateTime,mc.BirthdayType,mc.BirthdayYear,mc.BirthdayMonth,mc.BirthdayDay,mc.Id,mc.CardID,mc.CardName,mc.Mobile,mc.PlateNumber,ma.Money,ma.PetrolMoney,ma.DieselOilMoney,ma.NaturalGasMoney,ma.Point,ml.Id as LevelID,ml.LevelName,IFNULL(mc.Avatar,'') as Avatar,ml.DiscountPercent,ml.ClassDiscountRules,ml.PointPercent,mc.State,mc.ShopID,mc.PassDate,mc.Sex,ma.TotalPay,ma.TotalPoint,ma.TotalBuy,ma.GiveMoney,ml.IsEnjoyMemberPrice,");
            // RemainingCount counts usable count-cards. A limited card (IsLimit = 1) adds its
            // Number, and any other card adds 1. Expired and deleted cards are excluded, and
            // PassDate 0 means no expiry. For example, a limited card with Number 5 plus one other
            // card gives 6.
            fromSql.Append(" (select SUM(CASE WHEN IsLimit = 1 THEN Number ELSE 1 END) AS RemainingCount FROM tbl_member_count_card WHERE CompID =@CompID and (PassDate = 0 OR PassDate>= @PassDate) AND IsDelete = 0 and MemID=mc.Id) RemainingCount");
            // The current date is passed in the same ToShortValue form that is used for the
            // sub-card expiry checks below.
            param.AddOrReplace("PassDate", DateTime.Now.ToShortValue());
            param.AddOrReplace("CompID", _WorkContext.CompID);

            // The literal {0} marks where the filtered tbl_member_card subquery will be placed,
            // aliased mc.
            fromSql.Append(" from ({0}) mc INNER JOIN tbl_member_account ma on mc.Id=ma.MemID ");
            fromSql.Append(" INNER JOIN tbl_member_level ml on mc.LevelID=ml.Id ");
            // This is a two-stage template. string.Format here copies fromSql in as an argument,
            // so its own {0} survives unchanged into querySql. Each later string.Format(querySql,
            // ...) fills that placeholder with the member-card filter SQL.
            string querySql = string.Format("SELECT * FROM({0}) tbl; ", fromSql.ToString());

            StringBuilder strSql = new StringBuilder();
            // The base card filter excludes deleted cards, card number '0000' and cards without a
            // level. Quick mode copies this text into tblSql. The fuzzy fallback keeps extending
            // strSql itself, so clauses added to tblSql do not leak into the fallback.
            strSql.Append("select Id,CardID,CardName,Mobile,PlateNumber,LevelID,`PassWord`,CreateTime,BirthdayType,BirthdayYear,BirthdayMonth,BirthdayDay,Avatar,State,ShopID,PassDate,Sex from tbl_member_card where IsDelete = 0 and CardID <> '0000' and LevelID != '' and CompID = @CompID");
            // These are the company settings that drive the shop-isolation rules,
            // IsForbidInputCardID and MemberIsSharedBetweenShop.
            var model_argument = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // When SearchCriteria is empty, both the exact lookup and the text filters are
            // skipped. Only the optional filters below then apply, in whichever mode Type holds.
            if (!string.IsNullOrEmpty(model.SearchCriteria))
            {
                if (model.Type == 0)
                {
                    StringBuilder tblSql = new StringBuilder();
                    tblSql.Append(strSql.ToString());
                    // The restriction applies only when shops are isolated and the caller is not
                    // at the main shop (MShopID).
                    if (model_argument.CloseBetweenShop == 1 && _WorkContext.ShopID != _WorkContext.MShopID)//店店独立:集团下所有门店会员不互通
                    {
                        tblSql.Append(" and ShopID = @ShopID ");
                        param.AddOrReplace("ShopID", _WorkContext.ShopID);
                    }
                    List<MemberQuickDto> querymember = new List<MemberQuickDto>();//用于返回记录
                    // This starts as an empty instance with no Id, so later checks treat it as "no
                    // sub-card" unless a lookup replaces it.
                    MemberDaughterCard memberDaughtercard = new MemberDaughterCard();
                    // Sub-card lookup needs both the caller's request flag and the
                    // "member.manager.dcard" entry in the company's module list.
                    if (model.IsSearchDaughterCard == 1 && _WorkContext.SoftModuleJson.IndexOf("member.manager.dcard") > -1)
                    {
                        //查询子卡开启 并且开通了子卡
                        if (model.IsSearchByCardId == 1)
                        {
                            // When IsSearchByCardId is 1, only the sub-card number is matched.
                            // Otherwise sub-card number, mobile or plate number can match.
                            memberDaughtercard = _MemberDaughterCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.DauCardID == model.SearchCriteria);
                        }
                        else
                        {
                            memberDaughtercard = _MemberDaughterCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && (p.DauCardID == model.SearchCriteria || p.DauMobile == model.SearchCriteria || p.PlateNumber == model.SearchCriteria));
                        }
                        // Find may return null or an instance without Id. Both fall through to the
                        // main-card search.
                        if (memberDaughtercard != null && !string.IsNullOrWhiteSpace(memberDaughtercard.Id))
                        {
                            #region 找到了子卡
                            // Any nonzero State rejects the sub-card before its main card is read.
                            if (memberDaughtercard.State != 0)
                            {
                                return new ToResultJson(ResultCode.Fail, "009905", "该子卡已被锁定或已挂失");
                            }
                            else if (memberDaughtercard.PassDate > 0 && memberDaughtercard.PassDate < DateTime.Now.ToShortValue())
                            {
                                return new ToResultJson(ResultCode.Fail, "009905", "该子卡已过期");
                            }
                            else
                            {
                                // The member is selected by the sub-card's MemId. No ORDER BY or
                                // LIMIT is appended on this path.
                                tblSql.Append(" and Id=@MemId");
                                param.AddOrReplace("MemId", memberDaughtercard.MemId);
                                querymember = _GarvetraDapperHelperWrite.Instance.Get<MemberQuickDto>(string.Format(querySql, tblSql.ToString()), param);
                                if (querymember == null || !querymember.Any())
                                {
                                    return new ToResultJson(ResultCode.Fail, "009905", "该子卡对应主卡信息不存在");
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            #region 未找到子卡 使用主卡逻辑查询
                            // This is the same exact-match main-card search as the two branches
                            // below, used when no sub-card matched.
                            if (model.IsSearchByCardId == 1)
                            {
                                tblSql.Append(" and CardID=@SearchCriteria ");
                            }
                            else
                            {
                                tblSql.Append(" and (CardID=@SearchCriteria OR OutCardID=@SearchCriteria OR Mobile=@SearchCriteria OR PlateNumber=@SearchCriteria) ");
                            }

                            param.AddOrReplace("SearchCriteria", model.SearchCriteria);
                            tblSql.Append(sort_page);
                            querymember = _GarvetraDapperHelperWrite.Instance.Get<MemberQuickDto>(string.Format(querySql, tblSql.ToString()), param);
                            #endregion
                        }

                    }
                    else if (_WorkContext.SoftModuleJson.IndexOf("member.manager.dcard") > -1)
                    {
                        // The module is on but the caller did not ask for sub-cards. If the text
                        // matches a sub-card, the search fails with 210016 instead of being
                        // resolved as a main card.
                        MemberDaughterCard memDcard = _MemberDaughterCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && (model.IsSearchByCardId == 1 ? p.DauCardID == model.SearchCriteria : p.DauCardID == model.SearchCriteria || p.DauMobile == model.SearchCriteria || p.PlateNumber == model.SearchCriteria));
                        if (memDcard != null && !string.IsNullOrWhiteSpace(memDcard.Id))
                        {
                            return new ToResultJson(ResultCode.Fail, "210016");
                        }
                        #region 主卡逻辑查询
                        if (model.IsSearchByCardId == 1)
                        {
                            tblSql.Append(" and CardID=@SearchCriteria");
                        }
                        else
                        {
                            tblSql.Append(" and (CardID=@SearchCriteria OR OutCardID=@SearchCriteria OR Mobile=@SearchCriteria OR PlateNumber=@SearchCriteria)");
                        }
                        param.AddOrReplace("SearchCriteria", model.SearchCriteria);
                        tblSql.Append(sort_page);
                        querymember = _GarvetraDapperHelperWrite.Instance.Get<MemberQuickDto>(string.Format(querySql, tblSql.ToString()), param);
                        #endregion
                    }
                    else
                    {
                        #region 主卡逻辑查询
                        if (model.IsSearchByCardId == 1)
                        {
                            tblSql.Append(" and CardID=@SearchCriteria ");
                        }
                        else
                        {
                            tblSql.Append(" and (CardID=@SearchCriteria OR OutCardID=@SearchCriteria OR Mobile=@SearchCriteria OR PlateNumber=@SearchCriteria)");
                        }

                        param.AddOrReplace("SearchCriteria", model.SearchCriteria);
                        tblSql.Append(sort_page);
                        querymember = _GarvetraDapperHelperWrite.Instance.Get<MemberQuickDto>(string.Format(querySql, tblSql.ToString()), param);
                        #endregion
                    }
                    #region 验证是否查询到了会员
                    // This branch is reached with results from whichever of the three search paths
                    // ran.
                    if (querymember != null && querymember.Any())
                    {
                        //按卡号查询到数据  查询到了子卡也在外面
                        List<DaughterCardMemberQuickOutDto> outlist;
                        // The check applies only to a single hit when CallSource is 1. If the
                        // member's level has an oil discount rule with IsCanOnlyPlateNumber = 1,
                        // the lookup is refused with 210017. The fuzzy fallback below does not
                        // perform this check.
                        if (querymember.Count == 1 && model.CallSource == 1)
                        {
                            var oild = new OilsDiscountService(_WorkContext).GetAll().Find(p => p.LevelID == querymember[0].LevelID);
                            if (oild != null && oild.IsCanOnlyPlateNumber == 1)
                            {
                                return new ToResultJson(ResultCode.Fail, "210017");
                            }
                        }
                        // When the hit came through a sub-card, its details are attached to every
                        // returned row. Otherwise the empty or null instance attaches nothing.
                        outlist = ConvertToDaughterCardMemberQuickOutDto(querymember, memberDaughtercard);
                        return new ToResultJson(ResultCode.Success, "000000", "操作成功", outlist);
                    }
                    else
                    {
                        // When no exact match is found, IsForbidInputCardID = 1 ends the search.
                        // Any other value switches to list mode, and execution continues into the
                        // fuzzy search below.
                        if (model_argument.IsForbidInputCardID == 1)
                        {
                            return new ToResultJson(ResultCode.Fail, "990037", "未查询到记录");
                        }
                        else
                        {
                            // Changing Type to 1 also enables the shop-sharing clause further down
                            // for this fallback search.
                            model.Type = 1;//更改空查询标识
                        }
                    }
                    #endregion
                }

                // The search text is wrapped for substring matching, so "138" becomes "%138%".
                string searchCriteriaLike = $"%{model.SearchCriteria}%";
                // With IsSearchByCardId = 1, even the fallback stays an exact card-number match.
                if (model.IsSearchByCardId == 1)
                {
                    strSql.AppendFormat(" and CardID=@SearchCriteria ", model.SearchCriteria);
                    param.AddOrReplace("SearchCriteria", model.SearchCriteria);
                }
                else
                {
                    // Card number, name, mobile, external card number and plate number are each
                    // matched as substrings.
                    strSql.AppendFormat(" and (CardID like @searchCriteriaLike or CardName like @searchCriteriaLike or Mobile like @searchCriteriaLike OR OutCardID like @searchCriteriaLike OR PlateNumber like @searchCriteriaLike) ", model.SearchCriteria);
                    param.AddOrReplace("searchCriteriaLike", searchCriteriaLike);
                }
            }

            // In list mode, unless members are shared between shops, a branch shop sees only its
            // own members and the main shop's members.
            if (_WorkContext.ShopID != _WorkContext.MShopID && model.Type == 1 && model_argument.MemberIsSharedBetweenShop != 1)
            {
                strSql.Append(" and (ShopID=@ShopID or ShopID=@MShopID ) ");
                param.AddOrReplace("ShopID", _WorkContext.ShopID);
                param.AddOrReplace("MShopID", _WorkContext.MShopID);
            }
            // This clause can be added along with the one above. Both use the same @ShopID value,
            // so shop isolation narrows the result to the current shop only.
            if (model_argument.CloseBetweenShop == 1 && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                strSql.Append(" and ShopID = @ShopID ");
                param.AddOrReplace("ShopID", _WorkContext.ShopID);
            }

            if (!string.IsNullOrEmpty(model.LevelID))
            {
                strSql.Append(" and LevelID = @LevelID ");
                param.AddOrReplace("LevelID", model.LevelID);
            }
            // Model.ShopID acts only as a switch. The filter uses the caller's current shop, as
            // the existing comment notes.
            if (!string.IsNullOrEmpty(model.ShopID))
            {
                strSql.Append(" and ShopID = @ShopID ");
                param.AddOrReplace("ShopID", _WorkContext.ShopID);//门店查询使用当前门店
            }
            if (model.State != null)
            {
                strSql.AppendFormat(" and State = @State", model.State.Value);
                param.AddOrReplace("State", model.State.Value);
            }

            // A zero or negative bound means that side of the range is not filtered. The same
            // holds for the PassDate bounds below.
            if (model.CreateTime_BTime > 0)
            {
                strSql.Append(" and CreateTime >= @CreateTime_BTime ");
                param.AddOrReplace("CreateTime_BTime", model.CreateTime_BTime);
            }
            if (model.CreateTime_ETime > 0)
            {
                strSql.Append(" and CreateTime <= @CreateTime_ETime ");
                param.AddOrReplace("CreateTime_ETime", model.CreateTime_ETime);
            }

            if (model.PassDate_BTime > 0)
            {
                strSql.Append(" AND (PassDate >= @PassDate_BTime)");
                param.AddOrReplace("PassDate_BTime", model.PassDate_BTime);
            }
            if (model.PassDate_ETime > 0)
            {
                // The PassDate > 0 condition keeps never-expiring cards (PassDate 0) out of an
                // "expires before" filter.
                strSql.Append(" AND (PassDate < @PassDate_ETime and PassDate>0)");
                param.AddOrReplace("PassDate_ETime", model.PassDate_ETime);
            }
            // A null or zero BirthdayMonth leaves birthdays unfiltered.
            if (model.BirthdayMonth != null)
            {
                if (model.BirthdayMonth.Value > 0)
                {
                    strSql.Append(" and BirthdayMonth = @BirthdayMonth ");
                    param.AddOrReplace("BirthdayMonth", model.BirthdayMonth.Value);
                }
            }
            // Paging is applied last, after every filter, using the skip and rows values fixed at
            // the top.
            strSql.Append(sort_page);
            // Every clause built above goes into the inner subquery through the two-stage querySql
            // template.
            var query = _GarvetraDapperHelperWrite.Instance.Get<MemberQuickDto>(string.Format(querySql, strSql.ToString()), param);
            if (query != null && query.Any())
            {
                List<DaughterCardMemberQuickOutDto> outlist = ConvertToDaughterCardMemberQuickOutDto(query, null);
                return new ToResultJson(ResultCode.Success, "000000", "操作成功", outlist);
            }
            // Both "no rows" and a null result give the same 990037 failure that the quick mode
            // uses.
            return new ToResultJson(ResultCode.Fail, "990037", "未查询到记录");
        }

        /// <summary>
        /// Converts query rows into output DTOs. Tag data is loaded once per call and then matched
        /// per member in memory. The daughtercard argument may be null or an instance without Id,
        /// and both mean "not a sub-card result".
        /// </summary>
        private List<DaughterCardMemberQuickOutDto> ConvertToDaughterCardMemberQuickOutDto(List<MemberQuickDto> list, MemberDaughterCard daughtercard)
        {
            List<DaughterCardMemberQuickOutDto> outlist = new List<DaughterCardMemberQuickOutDto>();
            MarketingMemTagService _MarketingMemTagService = new MarketingMemTagService(_WorkContext);
            // This is the tag catalogue (Id, TagName, TagColor) that member tag links are resolved
            // against.
            var memListTagList = _MarketingMemTagService.GetMemListTagList();
            // Every member-to-tag link in the company is loaded in one query, not one query per
            // member.
            var memberTagList = _MemberTagRepository.Get(p => p.CompID == _WorkContext.CompID);
            foreach (var item in list)
            {
                DaughterCardMemberQuickOutDto model = new DaughterCardMemberQuickOutDto();
                model.Id = item.Id;
                model.ShopID = item.ShopID;
                model.CardID = item.CardID;
                model.CardName = item.CardName;
                model.PlateNumber = item.PlateNumber;
                model.Mobile = item.Mobile;
                model.LevelID = item.LevelID;
                model.LevelName = item.LevelName;
                // Each balance field passes through the Precision extension with 6.
                model.Money = item.Money.Precision(6);
                model.GiveMoney = item.GiveMoney.Precision(6);
                model.PetrolMoney = item.PetrolMoney.Precision(6);
                model.DieselOilMoney = item.DieselOilMoney.Precision(6);
                model.NaturalGasMoney = item.NaturalGasMoney.Precision(6);
                model.Point = item.Point;
                model.Avatar = item.Avatar;
                model.RemainingCount = item.RemainingCount;
                model.DiscountPercent = item.DiscountPercent;
                model.PointPercent = item.PointPercent;
                model.State = item.State;
                model.IsBirthday = item.IsBirthday;
                model.PassDate = item.PassDate;
                // ClassDiscountRules holds a JSON array of ClassDiscountRulesModel. Null or empty
                // text becomes an empty list instead of null, while malformed JSON makes
                // JsonConvert throw.
                model.ClassDiscountRulesList = string.IsNullOrEmpty(item.ClassDiscountRules) ? new List<ClassDiscountRulesModel>() : JsonConvert.DeserializeObject<List<ClassDiscountRulesModel>>(item.ClassDiscountRules);
                model.Sex = item.Sex;
                model.TotalPay = item.TotalPay;
                model.TotalPoint = item.TotalPoint;
                model.TotalBuy = item.TotalBuy;
                model.IsEnjoyMemberPrice = item.IsEnjoyMemberPrice;
                model.CreateTime = item.CreateTime;
                // Only the fact that a password is set is exposed, as 1 or 0, never the password
                // itself.
                model.IsExistPwd = !string.IsNullOrWhiteSpace(item.PassWord) ? 1 : 0;
                model.IsDaughterCard = 0;
                // An instance without Id, such as the placeholder created by the callers, is
                // treated as absent.
                if (daughtercard != null && !string.IsNullOrWhiteSpace(daughtercard.Id))
                {
                    //主卡查询到了子卡  并不是主子卡返回的列表
                    model.IsDaughterCard = 1;
                    model.DaughterID = daughtercard.Id;
                    model.DauCardID = daughtercard.DauCardID;
                    model.DauCardName = daughtercard.DauCardName;
                    model.DauPlateNumber = daughtercard.PlateNumber;
                    model.IsOpenPwd = daughtercard.IsOpenPwd;
                    model.SingleQuota = daughtercard.SingleQuota;
                    model.SurplusQuota = daughtercard.SurplusQuota;
                    model.DauPassDate = daughtercard.PassDate;
                    model.IsLimitQuota = daughtercard.IsLimitQuota;
                }
                // The tag IDs linked to this member are collected. If there are none, MemListTag
                // is left at its default.
                string[] memTagIds = memberTagList.Where(p => p.MemID == item.Id).Select(p => p.MemTagID).ToArray();
                if (memTagIds.Any())
                {
                    // Only catalogue tags whose Id appears in the member's links are returned,
                    // with name and color.
                    model.MemListTag = memListTagList.Where(p => memTagIds.Contains(p.Id)).Select(p => new MemListTagDto { Id = p.Id, TagName = p.TagName, TagColor = p.TagColor }).ToList();
                }
                model.LevelIdentifying = item.LevelIdentifying;
                outlist.Add(model);
            }
            return outlist;
        }

        /// <summary>
        /// 车牌查询会员
        /// </summary>
        /// <param name="plateNumber">车牌</param>
        /// <param name="IsSearchDaughterCard">是否带子卡的查询</param>
        /// <returns></returns>
        public ToResultJson GetMemberByPlateNumber(string plateNumber, int IsSearchDaughterCard)
        {
            // Unlike the list query, these joins also match on CompID. RemainingCount is read
            // directly from the account row. No ORDER BY or LIMIT is applied, so every matching
            // member is returned.
            Dictionary<string, object> param = new Dictionary<string, object>();
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" select ml.LevelIdentifying, mc.CreateTime,mc.BirthdayType,mc.BirthdayYear,mc.BirthdayMonth,mc.BirthdayDay,mc.Id,mc.CardID,mc.CardName,mc.Mobile,mc.PlateNumber,ma.Money,ma.PetrolMoney,ma.DieselOilMoney,ma.NaturalGasMoney,ma.Point,ml.Id as LevelID,ml.LevelName,IFNULL(mc.Avatar,'') as Avatar,ma.RemainingCount,ma.GiveMoney,ml.DiscountPercent,ml.ClassDiscountRules,ml.PointPercent,mc.State,mc.ShopID,mc.PassDate  ");
            strSql.Append(" from tbl_member_card mc INNER JOIN tbl_member_account ma on mc.Id=ma.MemID and mc.CompID=ma.CompID ");
            strSql.Append(" INNER JOIN tbl_member_level ml on mc.LevelID=ml.Id and mc.CompID=ml.CompID ");
            strSql.Append(" where mc.IsDelete=0 and mc.CardID <> '0000' and mc.LevelID != '' and mc.CompID=@CompID  ");
            param.AddOrReplace("CompID", _WorkContext.CompID);
            // The single {0} receives the complete joined query built in strSql.
            string querySql = "SELECT  *  FROM  ({0}) tbl";
            MemberDaughterCard memberDaughtercard = new MemberDaughterCard();
            List<MemberQuickDto> list = new List<MemberQuickDto>();
            // With IsSearchDaughterCard = 1, the plate number is first matched against sub-cards,
            // and main cards are searched only if no sub-card matched.
            if (IsSearchDaughterCard == 1)
            {
                memberDaughtercard = _MemberDaughterCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.PlateNumber == plateNumber);
                if (memberDaughtercard != null && !string.IsNullOrWhiteSpace(memberDaughtercard.Id))
                {
                    // The sub-card State and expiry rules are the same as in
                    // GetQuickMemberListPage, and they produce the same failure messages.
                    if (memberDaughtercard.State != 0)
                    {
                        return new ToResultJson(ResultCode.Fail, "009905", "该子卡已被锁定或已挂失");
                    }
                    else if (memberDaughtercard.PassDate > 0 && memberDaughtercard.PassDate < DateTime.Now.ToShortValue())
                    {
                        return new ToResultJson(ResultCode.Fail, "009905", "该子卡已过期");
                    }
                    else
                    {
                        // The owning main card is selected by the sub-card's MemId instead of by
                        // plate number.
                        strSql.Append("  and mc.Id=@MemId");
                        param.AddOrReplace("MemId", memberDaughtercard.MemId);
                        list = _GarvetraDapperHelperWrite.Instance.Get<MemberQuickDto>(string.Format(querySql, strSql.ToString()), param);
                        if (list == null || !list.Any())
                        {
                            return new ToResultJson(ResultCode.Fail, "009905", "该子卡对应主卡信息不存在");
                        }
                    }
                }
                else
                {
                    // No sub-card has this plate, so the search falls back to the main card's own
                    // plate number.
                    strSql.Append(" and  mc.PlateNumber=@PlateNumber");
                    param.AddOrReplace("PlateNumber", plateNumber);
                    list = _GarvetraDapperHelperWrite.Instance.Get<MemberQuickDto>(string.Format(querySql, strSql.ToString()), param);
                }
            }
            else
            {
                strSql.Append(" and  mc.PlateNumber=@PlateNumber");
                param.AddOrReplace("PlateNumber", plateNumber);
                list = _GarvetraDapperHelperWrite.Instance.Get<MemberQuickDto>(string.Format(querySql, strSql.ToString()), param);
            }
            // An empty list is still reported as success with code 000000, unlike
            // GetQuickMemberListPage, which reports 990037.
            List<DaughterCardMemberQuickOutDto> outlist = new List<DaughterCardMemberQuickOutDto>();
            if (list != null && list.Count > 0)
            {
                // The sub-card instance may be the empty placeholder, a null Find result or a real
                // match, and only a real match adds sub-card fields.
                outlist = ConvertToDaughterCardMemberQuickOutDto(list, memberDaughtercard);
            }
            return new ToResultJson(ResultCode.Success, "000000", "操作成功", outlist);
        }
        #endregion

    }
}
