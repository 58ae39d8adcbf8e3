/*
 * Looks up member cards, balances, levels, coupons and history for the current company, mostly by
 * a WeChat OpenID joined through wx_member, and computes a member's discounted price for a goods
 * item. Every query is limited to _WorkContext.CompID, and the card queries also skip cards with
 * IsDelete set. Single-record lookups build raw SQL, passing caller strings through
 * EscapeSqlValue, and run it through _GarvetraDapperHelper.Instance. The paged histories use
 * repository queries, or the helper's GetPaged, and then fill shop names in memory from
 * ShopInfoService.BaseList. GetMemDiscountPrice only does arithmetic on level and rule data that
 * the caller gets first, for example from GetWxMemberLevel or GetMPMemberLevel.
 */
using Luck.Common.Utility;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Luck.Common.Extensions;
using System.Data;
using Luck.Garvetra.CacheStrategy.Redis;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public partial class WxMemberService : BusinessService
    {

        /// <summary>
        /// 判断该会员是否已经绑定微信
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public bool IsBindWeChat(string memId)
        {
            // A wx_member row for this company and member id is enough to count as bound, whatever
            // its AppType or AppID.
            return _Wx_memberRepository.Contains(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
        }

        /// <summary>
        /// 通过openid获取会员信息
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public WeChatMemCardDto GetWxMember(string openId)
        {
            // The INNER JOIN on wx_member returns only cards that have a WeChat record with this
            // OpenID. The LEFT JOINs keep the card when it has no account or level row, so Money
            // and Point fall back to 0 and the level columns come back null. No AppType or AppID
            // filter is applied here.
            var sql = $@"select l.LevelIdentifying, mc.Id, mc.CardID,mc.State, mc.CardName,mc.Avatar,mc.ShopID, IFNULL(ma.Money,0)Money,IFNULL(ma.Point,0)Point,l.LevelName,mc.LevelID,l.SaleMoney  from tbl_member_card mc LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID
LEFT JOIN tbl_member_level l ON mc.LevelID=l.Id and mc.CompID=l.CompID INNER JOIN wx_member m ON mc.Id=m.MemID and mc.CompID=m.CompID  where m.OpenID='{EscapeSqlValue(openId)}'
and m.CompID={_WorkContext.CompID} AND mc.IsDelete=0";
            return _GarvetraDapperHelper.Instance.Single<WeChatMemCardDto>(sql);
        }

        /// <summary>
        /// 获取当前会员信息——公众账户
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public WeChatMemCardDto FindWxMemCardInfo(string openId, string appId)
        {
            // Same join shape as GetWxMember, with the three fuel balances added. It is limited to
            // wx_member rows with AppType=0 and the given AppID.
            var sql = $@"select mc.Id, mc.CardID, mc.CardName,mc.Avatar,mc.ShopID, IFNULL(ma.Money,0)Money,IFNULL(ma.PetrolMoney,0)PetrolMoney,IFNULL(ma.DieselOilMoney,0)DieselOilMoney,IFNULL(ma.NaturalGasMoney,0)NaturalGasMoney,IFNULL(ma.Point,0)Point,l.LevelName,mc.LevelID  from tbl_member_card mc LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID
LEFT JOIN tbl_member_level l ON mc.LevelID=l.Id and mc.CompID=l.CompID INNER JOIN wx_member m ON mc.Id=m.MemID and mc.CompID=m.CompID  where m.OpenID='{EscapeSqlValue(openId)}'
and m.CompID={_WorkContext.CompID} and m.AppType=0 and m.AppID='{EscapeSqlValue(appId)}' AND mc.IsDelete=0";
            return _GarvetraDapperHelper.Instance.Single<WeChatMemCardDto>(sql);
        }

        /// <summary>
        /// 获取会员信息
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="isMiniProgram">是否小程序</param>
        /// <returns></returns>
        public WxWeChatMemCardDto GetWxMemberInfo(string openId, bool isMiniProgram = false)
        {
            // The AppID used comes from the work context and not from the caller: the mini-program
            // id when isMiniProgram is true, otherwise the authorizer id.
            var appId = isMiniProgram ? _WorkContext.MiniProgramAppID : _WorkContext.AuthorizerAppID;
            // Returns the widest set of account totals among these lookups (GiveMoney, TotalPay,
            // TotalPoint, TotalBuy), plus card State, PassDate and Mobile. Each missing account
            // value reads as 0.
            var sql = $@"select l.LevelIdentifying, mc.Id, mc.CardID, mc.CardName,mc.Avatar,mc.ShopID,IFNULL(ma.Money,0)Money,IFNULL(ma.GiveMoney,0)GiveMoney,IFNULL(ma.PetrolMoney,0)PetrolMoney,IFNULL(ma.DieselOilMoney,0)DieselOilMoney,IFNULL(ma.NaturalGasMoney,0)NaturalGasMoney,IFNULL(ma.Point,0)Point,IFNULL(ma.TotalPay,0)TotalPay,IFNULL(ma.TotalPoint,0)TotalPoint,IFNULL(ma.TotalBuy,0)TotalBuy,l.LevelName,l.SaleMoney,mc.LevelID,mc.State,mc.PassDate,mc.Mobile  from tbl_member_card mc LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID
LEFT JOIN tbl_member_level l ON mc.LevelID=l.Id and mc.CompID=l.CompID INNER JOIN wx_member m ON mc.Id=m.MemID and mc.CompID=m.CompID  where m.OpenID='{EscapeSqlValue(openId)}'
and m.CompID={_WorkContext.CompID} AND mc.IsDelete=0 and AppID='{appId}'";
            return _GarvetraDapperHelper.Instance.Single<WxWeChatMemCardDto>(sql);
        }

        /// <summary>
        /// 通过手机号码获取会员信息——(前台已校验每个手机号只能有一个卡)
        /// </summary>
        /// <returns></returns>
        public WxWeChatMemCardDto FindWxMemberInfoByMobile(string mobile)
        {
            // Reads the card table alone with no joins, so only the card's own columns can fill
            // the DTO and the account and level fields stay at their defaults.
            var sql = $@"select *from tbl_member_card where Mobile='{EscapeSqlValue(mobile)}' and CompID={_WorkContext.CompID}  AND IsDelete=0";
            return _GarvetraDapperHelper.Instance.Single<WxWeChatMemCardDto>(sql);
        }

        /// <summary>
        /// 通过memId获取会员信息
        /// </summary>
        /// <returns></returns>
        public WxWeChatMemCardDto FindWxMemberInfoByMemID(string memId)
        {
            // Looks up by card Id and not by OpenID, with no wx_member join, so a card with no
            // WeChat binding is still found.
            var sql = $@"select mc.Id, mc.CardID, mc.CardName,mc.Avatar,mc.ShopID,IFNULL(ma.Money,0)Money,IFNULL(ma.PetrolMoney,0)PetrolMoney,IFNULL(ma.DieselOilMoney,0)DieselOilMoney,IFNULL(ma.NaturalGasMoney,0)NaturalGasMoney,IFNULL(ma.Point,0)Point,IFNULL(ma.TotalPay,0)TotalPay,IFNULL(ma.TotalPoint,0)TotalPoint,IFNULL(ma.TotalBuy,0)TotalBuy,l.LevelName,mc.LevelID  from tbl_member_card mc LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID
LEFT JOIN tbl_member_level l ON mc.LevelID=l.Id and mc.CompID=l.CompID where mc.Id='{EscapeSqlValue(memId)}'
and mc.CompID={_WorkContext.CompID} AND mc.IsDelete=0";
            return _GarvetraDapperHelper.Instance.Single<WxWeChatMemCardDto>(sql);
        }

        /// <summary>
        /// 通过openid获取会员等级设置
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public WeChatMemCardLevelDto GetWxMemberLevel(string openId)
        {
            // Returns the level settings that GetMemDiscountPrice reads: DiscountPercent,
            // ClassDiscountRules and IsEnjoyMemberPrice. LevelID is taken from the level row, so
            // it is null when the card's level row is missing.
            var sql = $@"select mc.Id, mc.CardID,l.Id as LevelID,l.LevelName,l.DiscountPercent,l.ClassDiscountRules,l.IsEnjoyMemberPrice from tbl_member_card mc 
LEFT JOIN tbl_member_level l ON mc.LevelID=l.Id and mc.CompID=l.CompID INNER JOIN wx_member m ON mc.Id=m.MemID and mc.CompID=m.CompID  where m.OpenID='{EscapeSqlValue(openId)}'
and m.CompID={_WorkContext.CompID} AND mc.IsDelete=0";
            return _GarvetraDapperHelper.Instance.Single<WeChatMemCardLevelDto>(sql);
        }

        /// <summary>
        /// 注册时可选配置
        /// </summary>
        /// <returns></returns>
        public List<RegFieldDto> GetWxMemRegConfigList()
        {
            // Keeps every non-custom config row, plus custom-field rows whose linked field is not
            // deleted and has IsUsed=1. FieldValue comes from tbl_custom_fields and is null for
            // non-custom rows.
            var sql = $@"select a.*,b.FieldValue from wx_member_register_config a LEFT JOIN tbl_custom_fields b ON a.CustomfieldId=b.Id where a.CompID={_WorkContext.CompID} and (a.IsCustomfield=0 or (b.IsDelete=0 and a.IsCustomfield=1 and b.IsUsed=1 ))";
            return _GarvetraDapperHelper.Instance.Get<RegFieldDto>(sql).ToList();
        }

        /// <summary>
        /// 获取修改个人信息字段
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public MemCardEditDto GetUpdateMemInfo(string openId)
        {
            // Only wx_member rows with AppType=0 match, with no AppID filter. The birthday is
            // returned as separate year, month and day columns for the edit form.
            var sql = $@"select l.LevelIdentifying, mc.Id,mc.CardID, mc.Mobile, mc.CardName,mc.Avatar,mc.Sex,mc.BirthdayYear,mc.BirthdayMonth,mc.BirthdayDay, IFNULL(ma.Money,0)Money from tbl_member_card mc LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID INNER JOIN wx_member m ON mc.Id=m.MemID and mc.CompID=m.CompID 
left join tbl_member_level l on mc.LevelID=l.Id and mc.CompID = l.CompID  where m.OpenID='{EscapeSqlValue(openId)}'
and m.CompID={_WorkContext.CompID} and m.AppType=0 AND mc.IsDelete=0";
            return _GarvetraDapperHelper.Instance.Single<MemCardEditDto>(sql);
        }

        /// <summary>
        /// 获取推荐人信息
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public WxMemCardDto GetWxRecMember(string openId)
        {
            // Looks up the member bound to the given OpenID (its id, card, name, avatar, mobile,
            // money and points), so the caller passes the referrer's OpenID.
            var sql = $@"select mc.Id, mc.CardID, mc.CardName,mc.Avatar,mc.Mobile, IFNULL(ma.Money,0)Money,IFNULL(ma.Point,0)Point from tbl_member_card mc LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID
 INNER JOIN wx_member m ON mc.Id=m.MemID and mc.CompID=m.CompID  where m.OpenID='{EscapeSqlValue(openId)}'
and m.CompID={_WorkContext.CompID} AND mc.IsDelete=0";
            return _GarvetraDapperHelper.Instance.Single<WxMemCardDto>(sql);
        }

        /// <summary>
        /// 计算会员折扣价格
        /// </summary>
        /// <param name="memLevel"></param>
        /// <param name="goodClass"></param>
        /// <param name="price"></param>
        /// <param name="isDiscount"></param>
        /// <param name="specials"></param>
        /// <param name="minDiscount"></param>
        /// <returns></returns>
        public decimal GetMemDiscountPrice(List<ClassDiscountRulesModel> cRuleList, WeChatMemCardLevelDto memLevel, string goodClass, decimal price, int isDiscount, decimal specials, decimal minDiscount)
        {
            // Worked example: price 100, minDiscount 0.9, a class rule with Discount 0.8,
            // isDiscount 1 and no special price. Since 0.9 > 0.8 the multiplier is 0.9 and the
            // result is 90. With a rule Discount of 0.95 the result is 95 instead, so minDiscount
            // acts as a floor on the multiplier.
            var returnPrice = price;
            //如果会员信息没有的-返回原价
            if (memLevel == null)
            {
                // With no level data the price is returned unchanged, before cRuleList is read.
                // Once memLevel is non-null, cRuleList must not be null.
                return returnPrice;
            }
            //如果该商品没有特价或者该会员享受会员价，则都按会员折扣价计算
            var model = cRuleList.Where(m => m.GoodsClassId == goodClass).FirstOrDefault();
            // The member-discount branch runs when the item has no special price (specials == 0)
            // or the level has IsEnjoyMemberPrice == 1. In every other case the special price
            // replaces the price.
            if (specials == 0 || memLevel.IsEnjoyMemberPrice == 1)
            {
                //会员有折扣
                if (isDiscount == 1)
                {
                    // If isDiscount is not 1, returnPrice stays equal to price.
                    if (model != null)
                    {
                        //两者比较-取小
                        if (minDiscount > model.Discount)
                        {
                            // Takes the larger of minDiscount and the class rule's Discount as the
                            // multiplier.
                            returnPrice = price * minDiscount;
                        }
                        else
                        {
                            returnPrice = price * model.Discount;
                        }
                    }
                    else
                    {
                        // With no class rule, the level-wide DiscountPercent is compared with
                        // minDiscount in the same way, and again the larger value is used.
                        if (minDiscount > memLevel.DiscountPercent)
                        {
                            returnPrice = price * minDiscount;
                        }
                        else
                        {
                            returnPrice = price * memLevel.DiscountPercent;
                        }
                    }
                }
            }
            else //商品有特价
            {
                // The special price is used as it is, with no multiplier applied.
                returnPrice = specials;
            }

            // Every path except the null-level return goes through CommonUtil.Precision with 0 as
            // its second argument.
            return CommonUtil.Precision(returnPrice, 0);
        }

        /// <summary>
        /// 通过会员ID获取充值订单记录
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="memId"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MemTopUpOrderOutputDto> GetMemTopUpOrderPage(int page, int rows, string memId, out int total, long startTime, long endTime)
        {
            // A blank or whitespace member id returns an empty page with total 0 and makes no
            // database call.
            if (string.IsNullOrWhiteSpace(memId))
            {
                total = 0;
                return new List<MemTopUpOrderOutputDto>();
            }

            var sbWhere = new StringBuilder();
            // These conditions apply to the columns of the derived table aliased o in the from
            // string, which a.* carries over from tbl_topup_log.
            sbWhere.AppendFormat(" CompID = {0} AND RevokeState = 0 and MemID='{1}' ", _WorkContext.CompID, EscapeSqlValue(memId));

            //开始时间
            if (startTime > 0)
                sbWhere.AppendFormat(" AND CreateTime>='{0}'", startTime);
            // A start or end time of 0 or less adds no bound. When both are given the range is
            // inclusive at both ends.
            if (endTime > 0)
                sbWhere.AppendFormat(" AND CreateTime<='{0}'", endTime);

            // The joins on member card, user and shop are left joins, so a top-up row whose card,
            // user or shop is missing still appears, with null names.
            var from = "(SELECT a.*,b.CardID,b.CardName,c.UserName,d.ShopName FROM tbl_topup_log a LEFT JOIN tbl_member_card b ON a.MemID = b.Id AND a.CompID = b.CompID LEFT JOIN tbl_user c ON a.CreateUid = c.Id AND a.CompID=c.CompID LEFT JOIN tbl_shop d ON a.ShopID = d.Id AND a.CompID = d.CompID order by a.CreateTime desc) o";
            var selects = "Id,BillCode,CreateTime,CardID,CardName,TotalMoney,GiveMoney,RealMoney,UserName,ShopName,Remark,AccountType";
            // GetPaged receives page, rows, the from source, the where text and the column names
            // split from selects, and sets total through its out parameter.
            return _GarvetraDapperHelper.Instance.GetPaged<MemTopUpOrderOutputDto>(page, rows, from, sbWhere.ToString(), out total, selects.Split(new char[] { ',' }));
        }

        /// <summary>
        /// 获取会员消费记录
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="memId"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MemOrderLogDto> GetMemOrderLogPage(int page, int rows, string memId, out int total, long startTime, long endTime)
        {
            // total is set first so that it is already 0 when the blank-memId early return
            // happens.
            total = 0;
            if (string.IsNullOrWhiteSpace(memId))
            {
                return new List<MemOrderLogDto>();
            }

            // Keeps only orders with IsResting == 1 and RevokeState == 0, and leaves out the 收票
            // order type.
            var query = _OrderLogRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.MemID == memId && p.IsResting == 1 && p.RevokeState == 0 && p.OrderType != (int)OrderTypeEnum.收票);

            ShopInfoService shopInfoService = new ShopInfoService(_WorkContext);
            // The whole shop list is loaded on each call and used only to turn ShopID into a name
            // after paging.
            var shopBaseList = shopInfoService.BaseList();

            if (startTime > 0)
                query = query.Where(x => x.CreateTime >= startTime);
            if (endTime > 0)
                query = query.Where(x => x.CreateTime <= endTime);
            // total counts every matching row after the date filters, before paging. Page numbers
            // start at 1: page 3 with rows 10 skips 20 rows and takes 10.
            total = query.Count();
            var returnList = query.OrderByDescending(p => p.CreateTime)
            .Skip((page - 1) * rows).Take(rows)
            .Select(p => new MemOrderLogDto()
            {
                Id = p.Id,
                BillCode = p.BillCode,
                OrderType = p.OrderType,
                CreateTime = p.CreateTime,
                TotalMoney = p.TotalMoney,
                DiscountMoney = p.DiscountMoney,
                TotalNum = p.TotalNum,
                ShopID = p.ShopID,
                ShopName = ""
            }).ToList();
            // Only the rows on the current page are matched to shops. A row whose ShopID is not in
            // the list keeps ShopName as "".
            returnList.ForEach(x =>
            {
                var shop = shopBaseList.Where(p => p.Id == x.ShopID).FirstOrDefault();
                if (shop != null)
                {
                    x.ShopName = shop.ShopName;
                }
            });
            return returnList;
        }

        /// <summary>
        /// 通过会员ID获取积分记录
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="memId"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<WxPointLogDto> PointLogByMemID(int page, int rows, out int total, string memId, long startDate, long endDate)
        {
            // Shop names are filled in the same way as in GetMemOrderLogPage, from a list loaded
            // once per call.
            ShopInfoService shopInfoService = new ShopInfoService(_WorkContext);
            var shopBaseList = shopInfoService.BaseList();


            // Unlike the order and top-up histories, there is no check for a blank memId here.
            // Only company and member id filter the points log, with no revoke or type condition.
            var query = _PointLogRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
            if (startDate > 0)
                query = query.Where(x => x.CreateTime >= startDate);
            if (endDate > 0)
                query = query.Where(x => x.CreateTime <= endDate);
            // total counts all rows in the date range before Skip and Take. Paging starts at page
            // 1, as in the other history methods.
            total = query.Count();
            var returnList = query.OrderByDescending(p => p.CreateTime)
                .Skip((page - 1) * rows).Take(rows)
                .Select(p => new WxPointLogDto()
                {
                    BillCode = p.BillCode,
                    MemID = p.MemID,
                    StartPoint = p.StartPoint,
                    ChangePoint = p.ChangePoint,
                    EndPoint = p.EndPoint,
                    PointType = p.PointType,
                    ChangeInfo = p.ChangeInfo,
                    ShopID = p.ShopID,
                    ShopName = "",
                    CreateTime = p.CreateTime
                }).ToList();

            // A ShopID that matches no shop leaves ShopName as "".
            returnList.ForEach(x =>
            {
                var shop = shopBaseList.Where(p => p.Id == x.ShopID).FirstOrDefault();
                if (shop != null)
                {
                    x.ShopName = shop.ShopName;
                }
            });
            return returnList;
        }

        /// <summary>
        /// 查询推荐人列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="memId"></param>
        /// <returns></returns>
        public List<RefererListDto> GetPersonRefererListPage(int page, int rows, out int total, string memId)
        {
            total = 0;

            // Finds the cards whose Referer equals memId, that is, the members this member
            // referred, leaving out deleted cards.
            var query = _MemCardRepository.Get(p => p.Referer == memId && p.CompID == _WorkContext.CompID && p.IsDelete == (int)YesOrNoEnum.否, null, true);
            // The projection is run with ToList before any sorting, so every referred card is read
            // and the sorting and paging that follow happen in memory.
            var list = query.Select(p => new RefererListDto()
            {
                Avatar = p.Avatar,
                CardID = p.CardID,
                CardName = p.CardName,
                Mobile = p.Mobile,
                CreateTime=p.CreateTime
            }).ToList();
            // total is the count of all referred cards, not of the page returned.
            total = list.Count();
            // Newest first by card CreateTime, then page 1 starts at index 0, for example page 2
            // with rows 5 covers items 5 to 9.
            return list.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).ToList();
        }

        #region 个人页面

        /// <summary>
        /// 获取当前个人页面会员信息
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public WeChatMemCardDto GetPersonalInfo(string openId, string appId)
        {
            // Joins tbl_member_card to itself on Referer to get the referrer's CardName, with ''
            // when the card has no referrer or the referrer's card is not found. Only wx_member
            // rows with AppType=1 and the given AppID match.
            var sql = $@"select mc.Id, mc.CardID,mc.Mobile,mc.State, mc.CardName,mc.Avatar, IFNULL(ma.Money,0)Money,IFNULL(ma.Point,0)Point,l.LevelName,mc.LevelID,IFNULL(ref.CardName,'')RefererName,mc.PassDate  from tbl_member_card mc LEFT JOIN tbl_member_card ref ON mc.CompID=ref.CompID AND mc.Referer=ref.Id LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID
LEFT JOIN tbl_member_level l ON mc.LevelID=l.Id and mc.CompID=l.CompID INNER JOIN wx_member m ON mc.Id=m.MemID and mc.CompID=m.CompID  where m.OpenID='{EscapeSqlValue(openId)}'
and m.CompID={_WorkContext.CompID} and m.AppType=1 and m.AppID='{EscapeSqlValue(appId)}' AND mc.IsDelete=0";
            return _GarvetraDapperHelper.Instance.Single<WeChatMemCardDto>(sql);
        }

        #endregion

        #region 公众号底部菜单页面

        /// <summary>
        /// 获取当前会员信息——公众账户
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public WeChatMemCardPwdDto GetMPMemCardInfo(string openId, string appId)
        {
            // This lookup also returns the card's PassWord column, which the other card lookups do
            // not select.
            var sql = $@"select mc.Id, mc.CardID, mc.CardName,mc.Avatar,mc.PassWord, IFNULL(ma.Money,0)Money,IFNULL(ma.Point,0)Point,l.LevelName,mc.LevelID  from tbl_member_card mc LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID
LEFT JOIN tbl_member_level l ON mc.LevelID=l.Id and mc.CompID=l.CompID INNER JOIN wx_member m ON mc.Id=m.MemID and mc.CompID=m.CompID  where m.OpenID='{EscapeSqlValue(openId)}'
and m.CompID={_WorkContext.CompID} and m.AppType=1 and m.AppID='{EscapeSqlValue(appId)}' AND mc.IsDelete=0";
            return _GarvetraDapperHelper.Instance.Single<WeChatMemCardPwdDto>(sql);
        }

        /// <summary>
        /// 获取会员信息
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public WeChatMemCardInfoDto GetMPWeChatMemCardInfo(string openId, string appId)
        {
            // Combines the card and balance columns with the level's discount settings, so one
            // query gives both display data and pricing inputs.
            var sql = $@"select mc.Id, mc.CardID, mc.CardName,mc.Avatar, IFNULL(ma.Money,0)Money,IFNULL(ma.Point,0)Point,l.LevelName,mc.LevelID,l.DiscountPercent,l.ClassDiscountRules,l.IsEnjoyMemberPrice from tbl_member_card mc LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID
LEFT JOIN tbl_member_level l ON mc.LevelID=l.Id and mc.CompID=l.CompID INNER JOIN wx_member m ON mc.Id=m.MemID and mc.CompID=m.CompID  where m.OpenID='{EscapeSqlValue(openId)}'
and m.CompID={_WorkContext.CompID} and m.AppType=1 and m.AppID='{EscapeSqlValue(appId)}' AND mc.IsDelete=0";
            return _GarvetraDapperHelper.Instance.Single<WeChatMemCardInfoDto>(sql);
        }

        /// <summary>
        /// 获取会员等级设置——公众账户
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public WeChatMemCardLevelDto GetMPMemberLevel(string openId, string appId)
        {
            // The same columns as GetWxMemberLevel, but limited to AppType=1 and one AppID.
            var sql = $@"select mc.Id, mc.CardID,l.Id as LevelID,l.LevelName,l.DiscountPercent,l.ClassDiscountRules,l.IsEnjoyMemberPrice from tbl_member_card mc 
LEFT JOIN tbl_member_level l ON mc.LevelID=l.Id and mc.CompID=l.CompID INNER JOIN wx_member m ON mc.Id=m.MemID and mc.CompID=m.CompID  where m.OpenID='{EscapeSqlValue(openId)}'
and m.CompID={_WorkContext.CompID} and m.AppType=1 and m.AppID='{EscapeSqlValue(appId)}' AND mc.IsDelete=0";
            return _GarvetraDapperHelper.Instance.Single<WeChatMemCardLevelDto>(sql);
        }

        /// <summary>
        /// 获取会员等级说明——公众账户
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public MemLevelRemark GetMPMemberLevelRemark(string openId, string appId)
        {
            // Returns only the level's Remark. Because the level join is a LEFT JOIN, a bound card
            // without a level row gives a row with a null Remark.
            var sql = $@"select l.Remark  from tbl_member_card mc 
LEFT JOIN tbl_member_level l ON mc.LevelID=l.Id and mc.CompID=l.CompID INNER JOIN wx_member m ON mc.Id=m.MemID and mc.CompID=m.CompID  where m.OpenID='{EscapeSqlValue(openId)}'
and m.CompID={_WorkContext.CompID} and m.AppType=1 and m.AppID='{EscapeSqlValue(appId)}' AND mc.IsDelete=0";
            return _GarvetraDapperHelper.Instance.Single<MemLevelRemark>(sql);
        }

        /// <summary>
        /// 获取会员优惠券数量
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public int GetMemCouponNum(string memId)
        {
            // Counts send-log rows with state 0 or 2 that are not transferred, whose coupon is not
            // deleted and belongs to this company, and that either have ValidType=1 or an EndTime
            // not before the current time as given by ToShortValue. COUNT never returns null, so a
            // member with no such coupons gets 0.
            var sql = $@"SELECT IFNULL(COUNT(s.Id),0)CouponNum  FROM  tbl_conpon_send_log s Inner JOIN tbl_conpon c ON s.`ConponID` = c.`Id` WHERE (s.state = 0 or s.state=2) AND c.IsDelete =0 AND c.CompID = '{_WorkContext.CompID}' AND s.`MemID` ='{EscapeSqlValue(memId)}' AND (c.ValidType=1 OR s.EndTime >={DateTime.Now.ToShortValue()}) and s.IsTransferred = 0 ";
            return _GarvetraDapperHelper.Instance.Single<int>(sql);
        }

        #endregion
    }
}
