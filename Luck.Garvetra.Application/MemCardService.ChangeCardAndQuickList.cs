/*
 * Implements four member-card operations: unlocking or activating a card, changing a member's card
 * number, building member-centre statistics, and quick-search lists for picking a member. Unlock
 * and card change share one flow. They load the card, stage repository changes, commit once
 * through _UnitOfWork, and on success send optional WeChat or SMS notices inside a try/catch.
 * Every outcome is then written with CreateLog. Statistics combine a LINQ query over member cards
 * with raw SQL counts, and both use the same company and shop filters. The quick lists try an
 * exact card-number match before a fuzzy search capped at 20 rows.
 */
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Weixin.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Core;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {

        #region 会员解锁
        /// <summary>
        /// 会员解锁
        /// </summary>
        /// <param name="Id">会员ID</param>
        /// <returns></returns>
        public ToResultJson MemVerification(string Id)
        {
            // Starts as success and is downgraded only when the commit fails; the two early-return
            // paths build their own result.
            var result = new ToResultJson(1, "000000");
            var memCard = GetByID(Id);
            if (memCard == null)
            {
                return new ToResultJson(0, "210010", I18n.T("会员信息不存在"));
            }
            // The card, the activation order and the account changes are only staged here; all of
            // them are saved together by the single Commit further down.
            memCard.State = 0;//状态设为0
            _MemCardRepository.Update(memCard);

            var infodto = new WxMemberService(_WorkContext).GetMenberCardInfo(memCard.Id);
            // The account must exist: its Money and Point are copied onto the order, and it is
            // updated after the gift activities run.
            var memberaccount = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == memCard.Id);
            //售卡记录
            var selModel = new SellingCardOrder();
            string id = IdWorker.Current.nextId();
            // The bill code is derived from the same generated id that becomes the order's primary
            // key, so the two stay paired.
            string BillCode = SingleNumGenerator.AutoGenerateBillCode(id, BillTypeEnum.激活单);
            selModel.Id = id;
            selModel.BillCode = BillCode;
            selModel.MemID = memCard.Id;
            // decimal.Parse throws on a non-numeric SaleMoney; that happens before the commit, so
            // nothing staged above is saved.
            selModel.CardMoney = decimal.Parse(infodto.SaleMoney);
            selModel.Source = 0;
            selModel.ShopID = this._WorkContext.ShopID;
            selModel.CompID = this._WorkContext.CompID;
            selModel.CreateUid = this._WorkContext.UID;
            selModel.CreateTime = DateTime.Now.ToLongValue();
            selModel.OrderType = (int)BillInOutTypeEnum.VIP卡激活;
            // Snapshots the balance and points before any new-member gifts are applied below, so
            // the order records the pre-gift values.
            selModel.CurrentMoney = memberaccount.Money;
            selModel.CurrentPoint = memberaccount.Point;
            _SellingCardOrderRepository.Create(selModel);


            var memservice = new MemCardService(_WorkContext);
            Dictionary<string, string> dictBillSerialNo = new Dictionary<string, string>();
            List<object> giftIdlist = new List<object>();//赠券生成集合
            List<object> giftCoulist = new List<object>();//赠折扣券生成集合

            //赠送新人活动
            bool isAct = false;
            DateTime dtNow = DateTime.Now;
            // isAct must be true and the returned list non-empty before any activity runs; when
            // isAct is false the list is ignored even if it is populated.
            var newpopularization = memservice.IsNewGift(memCard, null, dtNow, 3, out isAct);
            if (isAct)
            {
                if (newpopularization != null && newpopularization.Any())
                {
                    foreach (var item in newpopularization)
                    {
                        // The serial-number dictionary and both gift lists are passed by ref, so
                        // every activity in the loop adds to the same collections.
                        memservice.UseActivity(item, memCard, memberaccount, dtNow, ref dictBillSerialNo, ref giftIdlist, ref giftCoulist);
                    }
                }
            }
            // Updated after the activities so that any balance or point changes UseActivity made
            // to this object are staged with the rest.
            _MemberAccountRepository.Update(memberaccount);
            // One commit saves the card state, the activation order and the account together;
            // status is 1 only if it succeeds.
            result.status = _UnitOfWork.Commit() ? 1 : 0;

            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = I18n.T("会员激活失败");
            }
            else
            {
                // The success message names the card holder and card number; it is also the text
                // passed to CreateLog below.
                result.msg = string.Format(I18n.T("会员激活") + "，" + I18n.T("姓名：") + "{0}," + I18n.T("卡号") + "：{1}", memCard.CardName, memCard.CardID);


                // The notice is sent only after a successful commit and is wrapped so that any
                // exception is logged without changing the returned result.
                try
                {
                    //发送短信
                    var sysParamCache = new SysArgumentService(_WorkContext);
                    var sysparam = sysParamCache.GetCacheByCompID(false);
                    SMSMsgTemplateService templateService = new SMSMsgTemplateService(_WorkContext);
                    var msgTemplate = templateService.GetTemplateMsg("HYGSSDTZ");
                    // Three conditions must all hold: the template is enabled, the mobile passes
                    // IsMobile, and the company-level system SMS switch is on.
                    if (msgTemplate.IsAble == 1 && memCard.Mobile.IsMobile() && sysparam.IsSystemSMS == 1)
                    {
                        IDictionary<string, string> dictionary = new Dictionary<string, string>();
                        dictionary.Add(I18n.T("姓名") ?? "", memCard.CardName);
                        dictionary.Add(I18n.T("性别") ?? "", memCard.Sex == 0 ? "女士" : "先生");
                        dictionary.Add(I18n.T("卡号") ?? "", memCard.CardID);
                        // The tail is the last three characters when the card ID is longer than
                        // three, otherwise the whole ID; for example "A12345" gives "345" and "12"
                        // stays "12".
                        dictionary.Add(I18n.T("卡片尾号") ?? "", (memCard.CardID.Length > 3 ? memCard.CardID.Substring(memCard.CardID.Length - 3) : memCard.CardID));
                        dictionary.Add(I18n.T("新卡状态") ?? "", I18n.T("正常"));
                        dictionary.Add(I18n.T("当前时间") ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                        ShopInfoService shopInfoService = new ShopInfoService(_WorkContext);
                        ShopInfo shop = shopInfoService.GetByID(memCard.ShopID);
                        // GetByID's result is dereferenced directly; a missing shop throws here,
                        // which the surrounding catch logs.
                        dictionary.Add(I18n.T("店面") ?? "", shop.ShopName);

                        new SmsSendHelper(_WorkContext).SendSysSMS("HYGSSDTZ", dictionary, memCard.Mobile);
                        //提醒会员
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error(ex.Message, ex);
                }
            }
            // The log is written on both the success and the failure path, and the status is cast
            // to a byte for storage.
            CreateLog(null, memCard, ActionsType.修改, I18n.T("会员解锁"), result.msg, (byte)result.status);

            return result;
        }
        #endregion
        #region 会员换卡


        /// <summary>
        /// 会员换卡
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson MemChangeCard(MemCardChangeCardInputDto model)
        {
            // Same pattern as the unlock flow: success by default, overwritten only if the commit
            // fails.
            var result = new ToResultJson(1, "000000");
            var memCard = GetByID(model.Id);
            if (memCard == null)
            {
                return new ToResultJson(0, "210010", I18n.T("会员信息不存在"));
            }
            // The uniqueness check covers every non-deleted card in the company, including this
            // member's own card, so a NewCard equal to the current number is rejected as a
            // duplicate.
            if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.CardID == model.NewCard && p.IsDelete == 0))
            {
                return new ToResultJson(0, "210001", I18n.T("新会员卡号重复"));
            }

            // A new number must also not collide with any non-deleted daughter card in the
            // company; both checks return code 210001 with different messages.
            if (_MemberDaughterCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.DauCardID == model.NewCard && p.IsDelete == 0))
            {
                return new ToResultJson(0, "210001", I18n.T("新会员卡号与子卡重复"));
            }
            //原卡号
            string oldId = memCard.CardID;
            // The previous number is kept in oldId before this overwrite because both the SMS and
            // the audit log need old and new values.
            memCard.CardID = model.NewCard;//更换会员新卡
            _MemCardRepository.Update(memCard);

            // Only the card number change is committed; the notifications below are not part of
            // the transaction.
            result.status = _UnitOfWork.Commit() ? 1 : 0;



            string before = "";
            string after = "";
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = I18n.T("会员换卡失败");
            }
            else
            {
                result.msg = string.Format(I18n.T("会员换卡，新卡卡号：") + "{0}", memCard.CardID);

                //发送模板通知=============================
                try
                {
                    // The WeChat notice is attempted only when both app IDs are configured and the
                    // member has an OpenID for the authorizer app.
                    if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                    {
                        var wxMemService = new WxMemberService(_WorkContext);
                        var openId = wxMemService.GetOpenID(memCard.Id, _WorkContext.AuthorizerAppID);
                        if (!string.IsNullOrWhiteSpace(openId))
                        {
                            var wxpushSmsSend = new WxPushMsgTemplateService(_WorkContext);
                            var wxpushSms = wxpushSmsSend.GetTemplateMsg(_WorkContext.CompID, "HYXXBGTZ");
                            bool IsGALVATRO = false;
                            // The company's own template must exist and be enabled before anything
                            // is sent. When AuthType is 1, the template is replaced by the one
                            // from GALVATROWxPushMsgTemplateService, and that one must also be
                            // enabled, otherwise nothing is sent.
                            if (!string.IsNullOrWhiteSpace(wxpushSms.Id) && wxpushSms.State == 1)
                            {
                                IsGALVATRO = true;
                                if (_WorkContext.AuthType == 1)//第三发授权
                                {
                                    wxpushSms = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("HYXXBGTZ", _WorkContext.CompID);

                                    if (!string.IsNullOrWhiteSpace(wxpushSms.Id) && wxpushSms.State == 1)
                                    {
                                        IsGALVATRO = true;
                                    }
                                    else//若嘉宾未设置取集合订阅消息
                                    {
                                        IsGALVATRO = false;
                                    }
                                }
                            }

                            if (IsGALVATRO)
                            {
                                // Token and TempCode come from whichever template object won the
                                // selection above; a send failure is only logged and does not
                                // alter the result.
                                ErrorMessage errorMessage = wxpushSmsSend.GetWaChartNew(null, "HYXXBGTZ", memCard, openId, wxpushSms.Token, wxpushSms.TempCode, memCard.CardID);
                                if (!errorMessage.IsSuccess)
                                {
                                    LoggerHelper.Redis("模板消息HYXXBGTZ发送失败" + ",code:" + errorMessage.errcode + ",msg:" + errorMessage.ChineseMessage);
                                }
                            }
                        }
                    }

                    //发送短信
                    var sysParamCache = new SysArgumentService(_WorkContext);
                    var sysparam = sysParamCache.GetCacheByCompID(false);
                    SMSMsgTemplateService templateService = new SMSMsgTemplateService(_WorkContext);
                    var msgTemplate = templateService.GetTemplateMsg("HYHKTZ");
                    // Sends the SMS under the same three conditions as the unlock notice, using a
                    // different template code; the new and old numbers both go into the
                    // placeholders.
                    if (msgTemplate.IsAble == 1 && memCard.Mobile.IsMobile() && sysparam.IsSystemSMS == 1)
                    {
                        IDictionary<string, string> dictionary = new Dictionary<string, string>();
                        dictionary.Add(I18n.T("姓名") ?? "", memCard.CardName);
                        dictionary.Add(I18n.T("性别") ?? "", memCard.Sex == 0 ? "女士" : "先生");
                        dictionary.Add(I18n.T("新卡卡号") ?? "", memCard.CardID);
                        dictionary.Add(I18n.T("旧卡卡号") ?? "", oldId);
                        dictionary.Add(I18n.T("当前时间") ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                        ShopInfoService shopInfoService = new ShopInfoService(_WorkContext);
                        ShopInfo shop = shopInfoService.GetByID(memCard.ShopID);
                        dictionary.Add(I18n.T("店面") ?? "", shop.ShopName);

                        new SmsSendHelper(_WorkContext).SendSysSMS("HYHKTZ", dictionary, memCard.Mobile);
                        //提醒会员
                    }
                   

                }
                catch (Exception ex)
                {
                    LoggerHelper.Error(ex.Message, ex);
                }
            }
            // The before and after strings are built from oldId and the current CardID even when
            // the commit failed, so a failed attempt still records the intended change.
            before = "原卡号：" + oldId;
            after = "新卡号：" + memCard.CardID;
            CreateLog(before, after, ActionsType.修改, I18n.T("会员换卡"), result.msg, (byte)result.status);

            return result;
        }
        #endregion
        #region 获得会员中心统计信息
        public ToResultJson GetMemCardStatisticsInfo()
        {
            ToResultJson result = new ToResultJson(1, "000000");
            // This is a deferred query; the shop filters below are appended to it and only run
            // when each Count executes.
            var membercard = _MemCardRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.CardID != "0000");
            string sqlmem1 = "select count(a.Id) from tbl_member_card a ";
            // The SQL where clause mirrors the LINQ filter so that the raw-SQL counts for members
            // who stopped buying cover the same member set.
            string sqlwhere1 = string.Format("where a.CompID={0} and a.IsDelete=0 and a.CardID !='0000'", _WorkContext.CompID);
            var SysParam = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            //指定店铺
            if (_WorkContext.ShopID != _WorkContext.MShopID )
            {
                // At a non-main shop without member sharing, both members of this shop and members
                // of the main shop are counted.
                if (SysParam.MemberIsSharedBetweenShop != 1)
                {
                    membercard = membercard.Where(p => p.ShopID == _WorkContext.ShopID || p.ShopID == _WorkContext.MShopID);
                    sqlwhere1 += string.Format(" and (a.ShopID = '{0}' or a.ShopID = '{1}')", this._WorkContext.ShopID,this._WorkContext.MShopID);
                }
                //连锁店
                if (SysParam.CloseBetweenShop == 1)
                {
                    membercard = membercard.Where(p => p.ShopID == _WorkContext.ShopID);
                    sqlwhere1 += string.Format(" and ShopID = '{0}' ", this._WorkContext.ShopID);
                }
            }


            long starttime = 0;
            long endtime = 0;
            //新增会员==================
            //当日新增会员数
            starttime = DateTime.Now.ToLongValue() / 1000000 * 1000000;
            endtime = DateTime.Now.AddDays(1).ToLongValue() / 1000000 * 1000000;
            var todayMemCard = membercard.Count(p => p.CreateTime >= starttime && p.CreateTime < endtime);
            //本周新增会员数
            if (DateTime.Now.Date == DateTime.Now.GetFirstDayOfThisWeek().Date)
            {
                starttime = DateTime.Now.AddDays(-6).ToLongValue() / 1000000 * 1000000;
                endtime = (DateTime.Now.ToLongValue() / 1000000 + 1) * 1000000;
            }
            else
            {
                starttime = DateTime.Now.GetFirstDayOfThisWeek().AddDays(1).ToLongValue() / 1000000 * 1000000;
                endtime = (DateTime.Now.GetFirstDayOfThisWeek().AddDays(7).ToLongValue() / 1000000 + 1) * 1000000;
            }
            var weekMemCard = membercard.Count(p => p.CreateTime >= starttime && p.CreateTime < endtime);

            //本月新增会员数
            starttime = ((DateTime.Now.ToLongValue() / 100000000 * 100) + 1) * 1000000;
            endtime = ((DateTime.Now.AddMonths(1).ToLongValue() / 100000000 * 100) + 1) * 1000000;
            var monthMemCard = membercard.Count(p => p.CreateTime >= starttime && p.CreateTime < endtime);

            //会员生日统计==================
            //当日生日会员
            var todayBirthday = membercard.Where(p => p.BirthdayMonth == DateTime.Now.Month && p.BirthdayDay == DateTime.Now.Day).Count();

            //本周生日会员
            int weekBirthday = 0;
            // weekdate is seven days after the first day of the week; the branch below depends on
            // whether it falls in the current month.
            var weekdate = DateTime.Now.GetFirstDayOfThisWeek().AddDays(7);
            if (DateTime.Now.Month != weekdate.Month)//不是同一个月的情况
            {
                // When the week crosses into another month, this counts birthdays from today to
                // any later day of this month, plus those in weekdate's month up to weekdate's
                // day.
                weekBirthday = membercard.Where(p => (p.BirthdayMonth == DateTime.Now.Month && p.BirthdayDay >= DateTime.Now.Day) || (p.BirthdayMonth == weekdate.Month && p.BirthdayDay <= weekdate.Day)).Count();
            }
            else if (DateTime.Now.Month == weekdate.Month)//同一个月的情况
            {
                weekBirthday = membercard.Where(p => p.BirthdayMonth == DateTime.Now.Month && p.BirthdayDay >= DateTime.Now.Day && p.BirthdayDay <= weekdate.Day).Count();
            }
            //本月生日会员
            DateTime lastDate = DateTime.Now.GetLastDayOfThisMonth();
            // Counts birthdays from today through the last day of this month; birthdays earlier in
            // the month are not included.
            int monthBirthday = membercard.Where(p => p.BirthdayMonth == DateTime.Now.Month && p.BirthdayDay >= DateTime.Now.Day
            && p.BirthdayMonth == DateTime.Now.Month && p.BirthdayDay <= lastDate.Day).Count();
            MemberAccountService memberAcountService = new MemberAccountService(_WorkContext);
            //会员流失统计==================
            //本周未消费会员
            starttime = DateTime.Now.GetFirstDayOfThisWeek().AddDays(1).ToLongValue() / 1000000 * 1000000;
            // Counts joined card and account rows whose LastBuy is before the start bound. The
            // extra clause also requires the card to have been created before that bound, so
            // members created after it are not counted.
            string sqlApp = string.Format("{0} INNER JOIN tbl_member_account b ON a.Id = b.MemID and a.CompId = b.CompId {1} and b.LastBuy<{2} {3}"
                , sqlmem1, sqlwhere1, starttime, starttime > 0 ? " AND CreateTime <" + starttime.ToString() : "");
            // The same SQL template is reused three times below, with only starttime changing: the
            // week start, the month start, and three months ago.
            int weeknobuy = _GarvetraDapperHelper.Instance.Single<int>(sqlApp);

            //本月未消费会员
            starttime = DateTime.Now.GetFirstDayOfThisMonth().ToLongValue() / 1000000 * 1000000;
            sqlApp = string.Format("{0} INNER JOIN tbl_member_account b ON a.Id = b.MemID and a.CompId = b.CompId {1} and b.LastBuy<{2} {3}"
                , sqlmem1, sqlwhere1, starttime, starttime > 0 ? " AND CreateTime <" + starttime.ToString() : "");
            int monthnobuy = _GarvetraDapperHelper.Instance.Single<int>(sqlApp);

            //3个月未消费会员
            starttime = DateTime.Now.AddMonths(-3).ToLongValue() / 1000000 * 1000000;
            sqlApp = string.Format("{0} INNER JOIN tbl_member_account b ON a.Id = b.MemID and a.CompId = b.CompId {1} and b.LastBuy<{2} {3}"
                , sqlmem1, sqlwhere1, starttime, starttime > 0 ? " AND CreateTime <" + starttime.ToString() : "");
            int monthsnobuy = _GarvetraDapperHelper.Instance.Single<int>(sqlApp);

            //=======会员到期数量


            //会员过期时间
            //当日过期会员
            starttime = DateTime.Now.ToLongValue() / 1000000;
            endtime = DateTime.Now.AddDays(1).ToLongValue() / 1000000;
            int todayPassDate = membercard.Count(p => p.PassDate >= starttime && p.PassDate < endtime);
            //一周内过期会员
            starttime = DateTime.Now.ToLongValue() / 1000000;
            // The end bound is eight days ahead and, for the month count below, thirty-one days
            // ahead; each range includes today's value.
            endtime = DateTime.Now.AddDays(8).ToLongValue() / 1000000;
            int threedayPassDate = membercard.Count(p => p.PassDate >= starttime && p.PassDate < endtime);
            //月过期会员
            starttime = DateTime.Now.ToLongValue() / 1000000;
            endtime = DateTime.Now.AddDays(31).ToLongValue() / 1000000;
            int monthPassDate = membercard.Count(p => p.PassDate >= starttime && p.PassDate < endtime);

            result.status = 1;
            // The anonymous object is returned as-is; its property names are the keys the caller
            // receives.
            result.data = new
            {
                todayMemCard = todayMemCard,
                weekMemCard = weekMemCard,
                monthMemCard,
                todayBirthday,
                weekBirthday,
                monthBirthday,
                weeknobuy = weeknobuy,
                monthnobuy = monthnobuy,
                monthsnobuy = monthsnobuy,
                todayPassDate,
                threedayPassDate,
                monthPassDate
            };
            return result;
        }
        #endregion

        #region 快捷选择会员列表
        /// <summary>
        /// 获取快捷选择会员列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<MemberQuickDto> GetQuickMemberList(MemberQuickInputDto model)
        {
            StringBuilder MainSql = new StringBuilder();
            // The inner join drops members with no account row; the left join keeps members whose
            // level is missing, with a null LevelName.
            MainSql.Append(" select a.Id,a.CardID,a.CardName,a.Mobile,b.Money,b.Point,a.LevelID,c.LevelName,a.Avatar,a.CreateTime,b.TotalPay,b.TotalPoint,b.TotalBuy");
            MainSql.Append(" FROM tbl_member_card a ");
            MainSql.Append(" INNER JOIN  tbl_member_account b ON a.Id=b.MemID AND a.CompID=b.CompID ");
            MainSql.Append(" LEFT JOIN tbl_member_level c ON a.LevelID=c.Id AND a.CompID=c.CompID ");
            MainSql.AppendFormat(" where a.CompID = {0} and a.CardID!='0000' and a.IsDelete = 0 and a.Id != '{0}' ", _WorkContext.CompID);

            List<MemberQuickDto> list = new List<MemberQuickDto>();
            StringBuilder sbWhere = new StringBuilder();
            Dictionary<string, object> dictCondition = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(model.SearchCriteria))
            {
                sbWhere.Append(" and a.CardID=@CardID");
                dictCondition.AddOrReplace("CardID", model.SearchCriteria);

                // The first pass looks only for an exact card-number match and has no shop filter,
                // so a card from another shop can be returned here.
                list = _GarvetraDapperHelper.Instance.Get<MemberQuickDto>(MainSql.ToString() + sbWhere.ToString(), dictCondition).ToList();
            }
            // A non-empty exact match returns immediately, possibly with more than one row, and
            // the fuzzy search is skipped.
            if (list != null && list.Count > 0)
            {
                return list;
            }

            // Both the builder and the parameter dictionary are rebuilt so that the exact-match
            // clause does not carry into the fuzzy query.
            sbWhere = new StringBuilder();
            dictCondition = new Dictionary<string, object>();
            var SysParam = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // The shop restriction applies only to this fuzzy pass, when the caller is not at the
            // main shop and member sharing is off.
            if (_WorkContext.ShopID != _WorkContext.MShopID && SysParam.MemberIsSharedBetweenShop != 1)// 配置连锁会员共享，由共享决定是否切换显示
            {
                sbWhere.AppendFormat(" and a.ShopID = '{0}' ", _WorkContext.ShopID);
            }
            if (!string.IsNullOrEmpty(model.SearchCriteria))
            {
                // One parameter is matched as a substring against card number, name and mobile;
                // for example "138" matches any of the three containing it.
                sbWhere.Append(" and (a.CardID like CONCAT('%', @CardID, '%') or a.CardName like CONCAT('%', @CardID, '%') or a.Mobile like CONCAT('%', @CardID, '%'))");
            }
            // The parameter is added even when SearchCriteria is empty, in which case the filter
            // above is absent and the query returns the 20 newest members.
            dictCondition.AddOrReplace("CardID", model.SearchCriteria);
            // Results are ordered newest first and capped at 20 rows.
            sbWhere.Append(" ORDER BY a.CreateTime DESC LIMIT 0,20 ");

            list = _GarvetraDapperHelper.Instance.Get<MemberQuickDto>(MainSql.ToString() + sbWhere.ToString(), dictCondition).ToList();
            return list;
        }
        #endregion

        #region 按店铺快捷选择会员列表
        /// <summary>
        /// 按店铺获取快捷选择会员列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<MemberQuickDto> GetQuickMemberListByShop(MemberQuickInputDto model)
        {
            StringBuilder MainSql = new StringBuilder();
            // Selects fewer columns than the previous method; the DTO's remaining properties keep
            // their default values.
            MainSql.Append(" select a.Id,a.CardID,a.CardName,a.Mobile,b.Money,b.Point,a.LevelID,c.LevelName");
            MainSql.Append(" FROM tbl_member_card a ");
            MainSql.Append(" INNER JOIN  tbl_member_account b ON a.Id=b.MemID AND a.CompID=b.CompID ");
            MainSql.Append(" LEFT JOIN tbl_member_level c ON a.LevelID=c.Id AND a.CompID=c.CompID ");
            MainSql.AppendFormat(" where a.CompID = {0} and a.CardID!='0000' and a.IsDelete = 0 and a.Id != '{0}' ", _WorkContext.CompID);
            var SysParam = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // Unlike the previous method, the shop restriction is added to the base SQL, so both
            // the exact and the fuzzy passes are limited to this shop.
            if (_WorkContext.ShopID != _WorkContext.MShopID && SysParam.MemberIsSharedBetweenShop != 1)// 非共享会员时仅显示本店会员
            {
                MainSql.AppendFormat(" and a.ShopID = '{0}' ", _WorkContext.ShopID);
            }

            List<MemberQuickDto> list = new List<MemberQuickDto>();
            StringBuilder sbWhere = new StringBuilder();
            Dictionary<string, object> dictCondition = new Dictionary<string, object>();
            //先按卡号精确查找
            if (!string.IsNullOrEmpty(model.SearchCriteria))
            {
                // This pass binds the value to @SearchCriteria, while the fuzzy pass binds it to
                // @CardID; each query gets a fresh dictionary holding only its own name.
                sbWhere.Append(" and a.CardID=@SearchCriteria");
                dictCondition.AddOrReplace("SearchCriteria", model.SearchCriteria);

                list = _GarvetraDapperHelper.Instance.Get<MemberQuickDto>(MainSql.ToString() + sbWhere.ToString(), dictCondition).ToList();
            }
            // Any exact hit within the allowed shops is returned without running the fuzzy search.
            if (list != null && list.Count > 0)
            {
                return list;
            }

            //再按卡号、姓名、手机模糊查找
            sbWhere = new StringBuilder();
            dictCondition = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(model.SearchCriteria))
            {
                sbWhere.Append(" and (a.CardID like CONCAT('%', @CardID, '%') or a.CardName like CONCAT('%', @CardID, '%') or a.Mobile like CONCAT('%', @CardID, '%'))");
            }
            // With empty criteria only the ordering and the 20-row limit apply, so the newest
            // members visible to this shop are returned.
            dictCondition.AddOrReplace("CardID", model.SearchCriteria);
            sbWhere.Append(" ORDER BY a.CreateTime DESC LIMIT 0,20 ");

            list = _GarvetraDapperHelper.Instance.Get<MemberQuickDto>(MainSql.ToString() + sbWhere.ToString(), dictCondition).ToList();
            return list;
        }
        #endregion

    }
}
