/*
 * Moves a member's coupon to another member and reads a coupon's details for the transfer view, on
 * top of company-scoped queries over the coupon send log. TransferMemconpon checks the source
 * record, the coupon's transfer flag and the receiving card, then marks the old record
 * transferred, clones it for the receiver and writes a transfer record before one unit-of-work
 * commit. Only after a successful commit does it try to push WeChat notices through two template
 * paths, whose failures are logged and never change the returned result. GetByID, GetByShopID and
 * GetAll all go through GetList, so every lookup here is limited to the current CompID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO;
using Luck.Common.Log4Net;
using Luck.Garvetra.Data;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public partial class ConponSendLogService : ServiceBase
    {
        #region 会员优惠券转赠


        /// <summary>
        /// 会员优惠券转赠实体
        /// </summary>
        /// <param name="id"></param>
        /// <param name="MemId"></param>
        /// <returns></returns>
        public ToResultJson TransferMemconpon(string id,string MemId)
        {
            // The lookup goes through GetList, so a record from another company comes back as null
            // and is reported as not found.
            ConponSendLog sendEntity = GetByID(id);
            if (sendEntity == null)
            {
                return new ToResultJson(0, "140001", "您删除的数据未找到");
            }
            // This compares the raw MemId argument with the record's owner before the receiving
            // card is loaded, so giving a coupon to its current holder is refused early.
            if(sendEntity.MemID == MemId)
            {
                return new ToResultJson(0, "009902",I18n.T("转出转入会员不能一致", "zh_CN"));
            }
            // A value of 1 means this record was already handed on; the clone created below starts
            // at 0, so it can be transferred again.
            if (sendEntity.IsTransferred == 1)
            {
                return new ToResultJson(0, "009902",I18n.T("优惠券已被领取", "zh_CN"));
            }
            // An EndTime of 0 is treated as having no end date and skips the expiry check.
            // Otherwise it is compared with DateTime.Now.ToShortValue(), so both values must use
            // that same numeric form.
            if (sendEntity.EndTime != 0 && sendEntity.EndTime < DateTime.Now.ToShortValue())
            {
                return new ToResultJson(0, "009902", I18n.T("优惠券已过期", "zh_CN"));
            }
            // Any State above 0 blocks the transfer; only records with State 0 (or below) can
            // move.
            if (sendEntity.State > 0)
            {
                return new ToResultJson(0, "140001", I18n.T("优惠券已被使用或者商家强制制作费", "zh_CN"));
            }
            var conponService = new ConponService(_WorkContext);
            var conponInfo = conponService.GetByID(sendEntity.ConponID);
            // IsTransfer is set on the coupon definition, not on the sent record, so one setting
            // covers every copy of that coupon.
            if (conponInfo.IsTransfer == 0)
            {
                return new ToResultJson(0, "009902", I18n.T("优惠券不允许转赠", "zh_CN"));
            }
            var memCardService = new MemCardService(_WorkContext);
            var memCard = memCardService.GetByID(MemId);
            if (memCard == null)
            {
                return new ToResultJson(0, "210010", I18n.T("会员信息不存在", "zh_CN"));
            }
            // These steps set the old record to transferred and create the receiver's copy. The
            // status reported is decided only by the _UnitOfWork.Commit call that follows the
            // three repository calls.
            sendEntity.IsTransferred = 1;
            _ConponSendLogRepository.Update(sendEntity);
            ConponSendLog sendEntityNew = new ConponSendLog();
            // InjectFrom copies matching properties from the old record, so the new one keeps its
            // code, quota, dates, shop and coupon id. Only Id, MemID and IsTransferred are
            // overwritten next.
            sendEntityNew.InjectFrom(sendEntity);
            // Without a new id the copy would share the old record's key.
            sendEntityNew.Id = IdWorker.Current.nextId();
            sendEntityNew.MemID = memCard.Id;
            sendEntityNew.IsTransferred = 0;
            _ConponSendLogRepository.Create(sendEntityNew);
            ConponTransferLog memTransferLog = new ConponTransferLog();
            memTransferLog.Id = IdWorker.Current.nextId();
            memTransferLog.MemID = sendEntity.MemID;
            memTransferLog.ToMemID = memCard.Id;
            memTransferLog.ConponCode = sendEntity.ConponCode;
            memTransferLog.ConponID = sendEntity.ConponID;
            // SendConponID points at the receiver's new record, while MemID keeps the giver, so
            // the transfer can be traced both ways.
            memTransferLog.SendConponID = sendEntityNew.Id;
            memTransferLog.CompID = _WorkContext.CompID;
            memTransferLog.CreateUid = _WorkContext.User.UID;
            memTransferLog.CreateTime = DateTime.Now.ToLongValue();
            memTransferLog.ShopID = sendEntity.ShopID;
            _ConponTransferLogRepository.Create(memTransferLog);
            var result = new ToResultJson();
            // A commit returning true gives status 1 and false gives 0. The same value is passed
            // to CreateLog and chooses the success or failure return below.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            // The operation log is written whether or not the commit succeeded, with the status
            // byte recording which happened.
            CreateLog(null, memTransferLog, ActionsType.Create, I18n.T("优惠券管理", "zh_CN"), "会员优惠券转赠", (byte)result.status);
            if (result.status == 1)
            {
                // The receiver's WeChat member row is looked up by company, member id, AppType 0
                // and the authorizer app id. A null result just skips the pushes.
                var memInfo = _GarvetraDapperHelper.Instance.Single<WxMember>($@"select * from wx_member where CompID={_WorkContext.CompID} and MemID='{memCard.Id}' and AppType=0 and AppID='{_WorkContext.AuthorizerAppID}'");
                // Notices are attempted only when both the authorizer and original app ids are
                // present; otherwise success is returned with no push.
                if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                {
                    if (memInfo != null && !string.IsNullOrWhiteSpace(memInfo.OpenID))
                    {
                        var tempService = new WxPushMsgTemplateService(_WorkContext);
                        var result2 = tempService.GetTemplateMsg(_WorkContext.CompID, "HYYHQZS");
                        // isGMTemp ends true only when the "HYYHQZS" template has an Id and State
                        // 1. When AuthType is 1, the lookup must also pass again through the
                        // GALVATRO service.
                        bool isGMTemp = false;                        
                        if (!string.IsNullOrWhiteSpace(result2.Id)&& result2.State == 1)
                        {
                            isGMTemp = true;
                            if (_WorkContext.AuthType == 1)
                            {
                                // result2 is replaced here, so the Token and TempCode later used
                                // for the push come from this second lookup when AuthType is 1.
                                result2 = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("HYYHQZS", _WorkContext.CompID);
                                if (!string.IsNullOrWhiteSpace(result2.Id) && result2.State == 1)
                                {
                                    isGMTemp = true;
                                }
                                else
                                {
                                    isGMTemp = false;
                                }
                            }
                        }
                        bool isTemTemp = false;
                        var tempCode = string.Empty;
                        try
                        {
                            // Category template "HYYHQDZTZ". When found and active, its temp_code
                            // is used. With AuthType 1, the second lookup must also be active, but
                            // tempCode stays from the first.
                            var resultTem = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("HYYHQDZTZ");
                            if (resultTem != null)
                            {
                                if (!string.IsNullOrWhiteSpace(resultTem.id) && resultTem.state == 1)
                                {
                                    isTemTemp = true;
                                    tempCode = resultTem.temp_code;
                                    if (_WorkContext.AuthType == 1)
                                    {
                                        var resultTem2 = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYYHQDZTZ", _WorkContext.CompID);
                                        if (resultTem2 != null && !string.IsNullOrWhiteSpace(resultTem2.id) && resultTem2.state == 1)
                                        { 
                                            isTemTemp = true;
                                        }
                                        else
                                        {
                                            isTemTemp = false;
                                        }
                                    }
                                }
                            }
                            else if(_WorkContext.AuthType == 1)
                            {
                                var resultTem2 = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYYHQDZTZ", _WorkContext.CompID);
                                if (resultTem2 != null && !string.IsNullOrWhiteSpace(resultTem2.id) && resultTem2.state == 1)
                                {
                                    tempCode = resultTem2.temp_code;
                                    isTemTemp = true;
                                }
                                else
                                {
                                    isTemTemp = false;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.Error($"查询类目消息模板失败:{ex.Message}", ex);
                        }

                        // The two pushes are independent: either or both may be sent, depending on
                        // which template checks passed.
                        if (isGMTemp || isTemTemp)
                        {
                            try
                            {
                                if (isGMTemp)
                                {
                                    //推送优惠券转赠赠送消息给接受方
                                    dynamic conponTemple = new System.Dynamic.ExpandoObject();
                                    conponTemple.title = conponInfo.Title;
                                    conponTemple.code = sendEntity.ConponCode;
                                    conponTemple.card_id = memCard.CardID;
                                    var result3 = tempService.GetWaChartNew(conponTemple, "HYYHQZS", memCard, memInfo.OpenID, result2.Token, result2.TempCode, null);

                                }
                                // This inner try keeps a category-template failure from affecting
                                // the first push. The outer catch below covers errors from the
                                // first push itself.
                                try
                                {
                                    if (isTemTemp && !string.IsNullOrWhiteSpace(memInfo.OpenID))
                                    {
                                        // A missing level row gives an empty LevelName rather than
                                        // an error.
                                        var memGrade = _GarvetraDapperHelper.Instance.Single<MemberLevel>(string.Format("SELECT * FROM tbl_member_level where Id = '{0}'", memCard.LevelID));
                                        SendCategoryTemplateDto sendCategoryTemplateDto = new SendCategoryTemplateDto();
                                        sendCategoryTemplateDto.CardName = memCard.CardName;
                                        // A Sex of 0 and 1 each map to one fixed label; any other
                                        // value maps to the third label.
                                        sendCategoryTemplateDto.Sex = memCard.Sex == 0 ? "女" : memCard.Sex == 1 ? "男" : "保密";
                                        sendCategoryTemplateDto.CardID = memCard.CardID;
                                        // This keeps the last three characters of the card number,
                                        // so "12345678" becomes "678". A number of three
                                        // characters or fewer, such as "12", is used whole.
                                        sendCategoryTemplateDto.EndCardID = memCard.CardID.Length > 3 ? memCard.CardID.Substring(memCard.CardID.Length - 3) : memCard.CardID;
                                        sendCategoryTemplateDto.PlateNumber = memCard.PlateNumber;
                                        sendCategoryTemplateDto.LevelName = memGrade == null ? "" : memGrade.LevelName;
                                        sendCategoryTemplateDto.CreateTime = DateTime.Now.ToLongValue();
                                        sendCategoryTemplateDto.ShopName = _WorkContext.ShopName;
                                        sendCategoryTemplateDto.ConponName = conponInfo.Title;
                                        sendCategoryTemplateDto.ConponCode = sendEntity.ConponCode;
                                        //消息类型为兑换券时，查询商品标题
                                        string goodsName = string.Empty;
                                        // The goods name is queried only for category 3, the only
                                        // case below that reads it; other categories leave it
                                        // empty.
                                        if (conponInfo.Category == 3)
                                        {
                                            var goodsInfo = _GarvetraDapperHelper.Instance.Single<GoodsInfo>($@"select GoodsName from tbl_goods where CompID={_WorkContext.CompID} and Id='{conponInfo.DiscountGoodsCode}' ");
                                            goodsName = goodsInfo == null ? "" : goodsInfo.GoodsName;
                                        }
                                        // Categories 1 and 6 print Quota to two decimals, so 50
                                        // becomes "50.00". Categories 2 and 7 multiply by 10
                                        // first, so 0.85 becomes "8.50". Any other category leaves
                                        // ConponContent unset.
                                        switch (conponInfo.Category)
                                        {
                                            case 1:
                                                sendCategoryTemplateDto.ConponContent = sendEntity.Quota.ToString("f2") + "元非油代金券";
                                                break;
                                            case 2:
                                                sendCategoryTemplateDto.ConponContent = (sendEntity.Quota * 10).ToString("f2") + "折非油折扣券";
                                                break;
                                            case 3:
                                                sendCategoryTemplateDto.ConponContent = goodsName + "兑换券";
                                                break;
                                            case 6:
                                                sendCategoryTemplateDto.ConponContent = sendEntity.Quota.ToString("f2") + "元油品代金券";
                                                break;
                                            case 7:
                                                sendCategoryTemplateDto.ConponContent = (sendEntity.Quota * 10).ToString("f2") + "折油品折扣券";
                                                break;
                                        }
                                        // ValidType 1 gets a fixed text. Types 2, 3 and 4 format
                                        // the record's EndTime with NumberToDate. Any other type
                                        // leaves BecomeDueTime unset.
                                        switch (conponInfo.ValidType)
                                        {
                                            case 1:
                                                sendCategoryTemplateDto.BecomeDueTime = "永久有效";
                                                break;
                                            case 2:
                                            case 4:
                                            case 3:
                                                sendCategoryTemplateDto.BecomeDueTime = sendEntity.EndTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss");
                                                break;
                                        }
                                        var resultCategory = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(sendCategoryTemplateDto, memInfo.OpenID, _WorkContext.OriginalAppID, "HYYHQDZTZ", tempCode);
                                        // A failed send is only written to the Redis log with the
                                        // error code and message; no exception is raised.
                                        if (!resultCategory.IsSuccess)
                                        {
                                            LoggerHelper.Redis($"模板消息HYYHQDZTZ发送失败token:{_WorkContext.OriginalAppID},code:{resultCategory.errcode},msg:{resultCategory.ChineseMessage},优惠券券号：{sendCategoryTemplateDto.ConponCode}企业ID：{_WorkContext.CompID}");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LoggerHelper.Error($"模板消息HYYHQDZTZ发送失败token:{_WorkContext.OriginalAppID},原因:{ex.Message}", ex);
                                }
                            }
                            catch (Exception ex)
                            { 
                                LoggerHelper.Error($"转赠发送优惠券微信报错："+ex.Message,ex);
                            }
                        }
                    }
                }
                // Once the commit has succeeded, success is returned whatever happened to the
                // notices.
                return new ToResultJson(1, "000000");
            }
            else
            {
                // Reached only when the commit returned false; no error message is attached.
                return new ToResultJson(0, "009902");
            }
        }
        /// <summary>
        /// 获取会员优惠券赠送
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetMemConponSendInfo(string SId)
        {
            // Both null and a blank Id count as missing, through the same company-scoped GetByID.
            var sendEntity = GetByID(SId);
            if (sendEntity == null || string.IsNullOrWhiteSpace(sendEntity.Id))
            {
                return new ToResultJson(0, "210010", I18n.T("会员优惠券不存在", "zh_CN"));
            }
            // Unlike TransferMemconpon, this does not check IsTransferred or expiry. IsTransferred
            // is returned in the dto so the caller can decide.
            if (sendEntity.State > 0)
            {
                return new ToResultJson(0, "210010", I18n.T("优惠券已被使用或者强制作废", "zh_CN"));
            }
            var memCardService = new MemCardService(_WorkContext);
            // This loads the card of the record's current owner, whose name and avatar are shown
            // as the giver.
            var memCard = memCardService.GetByID(sendEntity.MemID);
            if (memCard == null)
            {
                return new ToResultJson(0, "210010", I18n.T("会员信息不存在", "zh_CN"));
            }
            var conponService = new ConponService(_WorkContext);
            // Limit and transfer settings come from the coupon definition, while codes, dates and
            // amounts come from the sent record.
            var conponInfo = conponService.GetByID(sendEntity.ConponID);
            var result = new MemConponSendInfoDto();
            result.CardID = memCard.CardID;
            result.CardName = memCard.CardName;
            result.Avatar = memCard.Avatar;
            result.Title = conponInfo.Title;
            result.ConponCode = sendEntity.ConponCode;
            result.State = sendEntity.State;
            result.StartTime = sendEntity.StartTime;
            result.EndTime = sendEntity.EndTime;
            result.Category = sendEntity.Category;
            result.Quota = sendEntity.Quota;
            result.IsTransferred = sendEntity.IsTransferred;
            result.IsLimitReceiveTotal = conponInfo.IsLimitReceiveTotal;
            result.LimitReceiveTotal = conponInfo.LimitReceiveTotal;
            result.IsLimitUse = conponInfo.IsLimitUse;
            result.LimitUseDays = conponInfo.LimitUseDays;
            result.LimitUseCount = conponInfo.LimitUseCount;
            result.IsLimitReceive = conponInfo.IsLimitReceive;
            result.LimitReceiveDays = conponInfo.LimitReceiveDays;
            result.LimitReceiveCount = conponInfo.LimitReceiveCount;
            result.IsTransfer = conponInfo.IsTransfer;
            // SendQuota holds the original amount and SurplusQuota the current Quota, so the
            // caller can show both what was issued and what is left.
            result.SendQuota = sendEntity.OriginalQuota;
            result.SurplusQuota = sendEntity.Quota;
            return new ToResultJson()
            {
                status = 1,
                code = "000000",
                data = result
            };
        }
        #endregion

        #region 实体方法

        /// <summary>
        /// 通过id获取实体
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ConponSendLog GetByID(string id)
        {
            // Returns null when no record in the current company has this id.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }
        /// <summary>
        /// 根据门店获取赠送接受券（用于线上转销售交接）
        /// </summary>
        /// <returns></returns>
        public List<ConponSendLog> GetByShopID( )
        {
            // Lists only records of the current shop that have not been transferred. Records
            // marked with IsTransferred 1 by a transfer drop out, while their clones appear.
            return GetAll().Where(p => p.ShopID == _WorkContext.ShopID&&p.IsTransferred==0).ToList();
        }
        #endregion



        /// <summary>
        /// 获取全部列表
        /// </summary>
        /// <returns></returns>
        public IQueryable<ConponSendLog> GetAll()
        {
            // Public entry for queries. It adds nothing to GetList, so every caller gets the
            // company filter.
            return GetList();
        }
        /// <summary>
        /// 获取列表(共有)
        /// </summary>
        /// <returns></returns>
        private IQueryable<ConponSendLog> GetList()
        {
            // Filters by the work context's CompID. The query stays an IQueryable, so callers can
            // add conditions before it runs.
            return _ConponSendLogRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID);
        }
    }
}
