/*
 * Manages WeChat card tickets bound to coupons for the current company. Create, Update and Delete
 * each call WxApiHelper first. The matching local WxCardTicket row is written only when that call
 * returns errcode 0; the method then commits the shared unit of work and clears the company's
 * cached card list. Paged lists are read with raw MySQL through the Dapper helper.
 * SendWeChatCardTicket mass-sends a card to followers and then queues a not-used log for each
 * member through CreateCardTicketLog. Most reads use a per-company cache list that also holds
 * deleted rows, so each reader filters IsDelete itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Repository;
using Luck.Common.Extensions;
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Redis;
using Luck.Garvetra.Data.Enums.Server;
using Luck.Weixin.DTO;
using Luck.Weixin.Application;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public class WxCardTicketService : ServiceBase
    {
        private readonly IWxCardTicketRepository _wx_card_ticketRepository;
        private readonly IWxCardTicketUseLogRepository _wx_card_ticket_use_logRepository;
        private readonly IWxMemberRepository _Wx_memberRepository;
        private readonly IConponInfoRepository _ConponInfoRepository;
        private readonly IConponSendLogRepository _ConponSendLogRepository;
        private GarvetraDapperHelper _GarvetraDapperHelper;

        public WxCardTicketService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // All five repositories are built on the same unit-of-work Context and ReadContext, so
            // one _UnitOfWork.Commit saves pending changes from any of them together.
            // SendWeChatCardTicket relies on this to save member logs and coupon quota changes in
            // a single commit.
            this._wx_card_ticketRepository = new WxCardTicketRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._wx_card_ticket_use_logRepository = new WxCardTicketUseLogRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._Wx_memberRepository = new WxMemberRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._ConponInfoRepository = new ConponInfoRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            _ConponSendLogRepository = new ConponSendLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Used only by the two paged list queries. It opens its own MySql connection from
            // ReadConnectString instead of going through the unit of work.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        #region 缓存
        /// <summary>
        /// 根据优惠券ID获取微信卡券CardId
        /// </summary>
        /// <returns></returns>
        public string GetCardId(string couponId)
        {
            // Reads the cache, which also holds deleted rows, so soft-deleted cards are skipped
            // here. Returns an empty string, not null, when no card is bound to the
            // coupon.
            var cardEntity = this.GetCacheList().Find(x => x.VolumeID == couponId && x.IsDelete == 0);
            if (cardEntity != null)
                return cardEntity.card_id;
            return "";
        }
        #endregion

        #region 卡券管理 CRUD
        /// <summary>
        /// 添加
        /// </summary>
        /// <returns></returns>
        public ToResultJson Create(WxCardTicketInputDto inputDto)
        {
            ToResultJson toResultJson = new ToResultJson();
            // The three image checks run before any lookup or remote call. ulogo_url and logo_url
            // are separate fields, and both must be non-empty.
            if (string.IsNullOrEmpty(inputDto.ulogo_url))
            {
                toResultJson.status = 0;
                toResultJson.msg = I18n.T("请重新上传商户Logo", "zh_CN");
                return toResultJson;
            }
            if (string.IsNullOrEmpty(inputDto.logo_url))
            {
                toResultJson.status = 0;
                toResultJson.msg = I18n.T("请重新上传商户Logo(微信)", I18n.GetLanguage());
                return toResultJson;
            }
            if (string.IsNullOrEmpty(inputDto.icon_url_list))
            {
                toResultJson.status = 0;
                toResultJson.msg = I18n.T("请重新上传微信封面图片", I18n.GetLanguage());
                return toResultJson;
            }
            // The coupon must exist and not be soft-deleted. Its Quota, validity and discount
            // settings drive most of the card definition below.
            ConponService conponService = new ConponService(_WorkContext);
            ConponInfo conponInfo = conponService.GetByID(inputDto.VolumeID);
            if (conponInfo == null || string.IsNullOrEmpty(conponInfo.Id) || conponInfo.IsDelete == 1)
            {
                toResultJson.status = 0;
                toResultJson.msg = I18n.T("优惠券获取数据失败", I18n.GetLanguage());
                return toResultJson;
            }
            string text = _WorkContext.WeChatDomain;
            int num = 0;
            // Maps the coupon Category to the integer that is cast to CardType for the DTO
            // constructor: 1 gives 4, 2 gives 2, 3 gives 3, and any other category leaves 0.
            switch (conponInfo.Category)
            {
                case 1:
                    num = 4;
                    break;
                case 2:
                    num = 2;
                    break;
                case 3:
                    num = 3;
                    break;
            }
            CardInfoJsonDto cardInfoJsonDto = new CardInfoJsonDto((Luck.Garvetra.Data.Enums.Server.CardType)num);
            CardBaseInfoDto cardBaseInfoDto = new CardBaseInfoDto
            {
                brand_name = inputDto.brand_name,
                can_give_friend = (inputDto.can_give_friend == 1),
                code_type = inputDto.code_type,
                color = inputDto.color,
                use_custom_code = true
            };
            // custom_url is used as the query string of the OAuth authorize path on the WeChat
            // domain, with the company id added last. For example, x=1 yields
            // {domain}/ThirdOAuth2/Authorize?x=1&WeChatCompID={CompID}. When it is empty, all
            // three custom_url fields stay unset.
            if (!string.IsNullOrEmpty(inputDto.custom_url))
            {
                cardBaseInfoDto.custom_url = text + "/ThirdOAuth2/Authorize?" + inputDto.custom_url + "&WeChatCompID=" + _WorkContext.CompID;
                cardBaseInfoDto.custom_url_name = inputDto.custom_url_name;
                cardBaseInfoDto.custom_url_sub_title = inputDto.custom_url_sub_title;
            }
            cardBaseInfoDto.description = inputDto.description;
            // The per-person get limit, the per-person use limit and the sku stock quantity below
            // all take the coupon's Quota.
            cardBaseInfoDto.get_limit = conponInfo.Quota;//每人领取数量
            cardBaseInfoDto.use_limit = conponInfo.Quota;//每人使用数量
            cardBaseInfoDto.logo_url = inputDto.logo_url;
            cardBaseInfoDto.notice = inputDto.notice;
            if (!string.IsNullOrEmpty(inputDto.promotion_url))
            {
                cardBaseInfoDto.promotion_url = text + "/ThirdOAuth2/Authorize?" + inputDto.promotion_url + "&WeChatCompID=" + _WorkContext.CompID;
                cardBaseInfoDto.promotion_url_name = inputDto.promotion_url_name;
                cardBaseInfoDto.promotion_url_sub_title = inputDto.promotion_url_sub_title;
            }
            cardBaseInfoDto.service_phone = inputDto.service_phone;
            cardBaseInfoDto.title = inputDto.title;
            Wxksku wxksku = new Wxksku();
            wxksku.quantity = conponInfo.Quota;//领取总量
            cardBaseInfoDto.sku = wxksku;
            Wxkdate_info wxkdate_info = new Wxkdate_info();
            _ = DateTime.Now;
            // Fixed time range is the default type. ValidType 1 and 2 keep it, 3 and 4 switch to a
            // fixed term, and any other ValidType leaves both timestamps unset.
            wxkdate_info.type = Data.Enums.Server.Card_DateInfo_Type.DATE_TYPE_FIX_TIME_RANGE.ToString();
            if (conponInfo.ValidType == 1)//无限制
            {
                // Unlimited validity runs from midnight today to the far end of the calendar.
                wxkdate_info.begin_timestamp = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd")).DateTimeToUnixInt();
                wxkdate_info.end_timestamp = Convert.ToDateTime("9999-12-31").DateTimeToUnixInt();
            }
            else if (conponInfo.ValidType == 2)//日期范围
            {
                // ValidStartTime and ValidEndTime are long values compared directly. The end must
                // be after the start, and the start may not be before today's date in the same
                // long form; otherwise nothing is sent to WeChat.
                if (conponInfo.ValidStartTime >= conponInfo.ValidEndTime)
                {
                    toResultJson.status = 0;
                    toResultJson.msg = I18n.T("结束日期必须大于开始日期！", I18n.GetLanguage());
                    return toResultJson;
                }
                if (conponInfo.ValidStartTime < DateTime.Now.Date.ToLongValue())
                {
                    toResultJson.status = 0;
                    toResultJson.msg = I18n.T("开始日期必须大于等于今天！", I18n.GetLanguage());
                    return toResultJson;
                }
                // The long becomes a date by taking its first eight digits as yyyyMMdd and
                // inserting dashes at positions 4 and 7, so digits yyyyMMddHHmmss become
                // yyyy-MM-dd. The time part is dropped, so each timestamp is at midnight.
                wxkdate_info.begin_timestamp = Convert.ToDateTime(conponInfo.ValidStartTime.ToString().Substring(0, 8).Insert(4, "-").Insert(7, "-")).DateTimeToUnixInt();
                wxkdate_info.end_timestamp = Convert.ToDateTime(conponInfo.ValidEndTime.ToString().Substring(0, 8).Insert(4, "-").Insert(7, "-")).DateTimeToUnixInt();
            }
            else if (conponInfo.ValidType == 3)//相对领取时间（短期）
            {
                // For a relative term, begin_timestamp is 0 here and 1 in the long-term branch.
                // end_timestamp is the end of a day counted from now: ValidDays 7 gives today plus
                // 6 days at 23:59:59 here, and today plus 8 days in the long-term branch.
                wxkdate_info.type = Data.Enums.Server.Card_DateInfo_Type.DATE_TYPE_FIX_TERM.ToString();
                wxkdate_info.begin_timestamp = 0;
                wxkdate_info.end_timestamp = Convert.ToDateTime(DateTime.Now.AddDays((double)(conponInfo.ValidDays - 1)).ToString("yyyy-MM-dd 23:59:59")).DateTimeToUnixInt();
            }
            else if (conponInfo.ValidType == 4)//相对领取时间（长期）
            {
                wxkdate_info.type = Data.Enums.Server.Card_DateInfo_Type.DATE_TYPE_FIX_TERM.ToString();
                wxkdate_info.begin_timestamp = 1;
                wxkdate_info.end_timestamp = Convert.ToDateTime(DateTime.Now.AddDays((double)(conponInfo.ValidDays + 1)).ToString("yyyy-MM-dd 23:59:59")).DateTimeToUnixInt();
            }
            cardBaseInfoDto.date_info = wxkdate_info;
            cardInfoJsonDto.base_info = cardBaseInfoDto;
            CardAdvanceInfoDto cardAdvanceInfoDto = new CardAdvanceInfoDto();
            AbstractClass abstractClass = new AbstractClass();
            abstractClass.Abstract = inputDto.Abstract;
            abstractClass.icon_url_list = inputDto.icon_url_list;
            cardAdvanceInfoDto.Abstract = abstractClass;
            // business_service is a comma-separated string copied item by item into a list. An
            // empty value leaves the list unset.
            if (!string.IsNullOrEmpty(inputDto.business_service))
            {
                List<string> list = new List<string>();
                string[] array = inputDto.business_service.Split(',');
                for (int i = 0; i < array.Length; i++)
                {
                    list.Add(array[i]);
                }
                cardAdvanceInfoDto.business_service = list;
            }
            cardInfoJsonDto.advanced_info = cardAdvanceInfoDto;
            // num2, num3 and num4 go to CreateCardCoupon in that order. num2 is the discount
            // complement, num3 the minimum spend in cents and num4 the face value in cents. Each
            // stays 0 where its branch does not apply.
            int num2 = 0;
            int num3 = 0;
            int num4 = 0;
            if (conponInfo.Category == 1)
            {
                cardInfoJsonDto.CardType =  Data.Enums.Server.CardType.GENERAL_COUPON;
                // UseType 1 keeps no minimum spend. UseType 2 sets it, e.g. WithUseAmount 100.00
                // becomes 10000.
                if (conponInfo.UseType == 1)//代金券
                    num3 = 0;
                else if (conponInfo.UseType == 2)//满减券
                    num3 = Convert.ToInt32(conponInfo.WithUseAmount * Convert.ToDecimal(100));
                //优惠券
                if (conponInfo.DiscountWay == 1)//固定面值
                    num4 = Convert.ToInt32(conponInfo.DiscountValue * Convert.ToDecimal(100));
                else if (conponInfo.DiscountWay == 2)//随机面值
                {
                    Random random = new Random();
                    // Draws a value uniformly between DiscountStartValue and DiscountEndValue,
                    // rounds it to two decimals and converts it to cents. For example, bounds 5
                    // and 10 with a draw of 0.4 give 7.00, which becomes 700.
                    num4 = Convert.ToInt32(Math.Round(Convert.ToDecimal((random.NextDouble() * Convert.ToDouble(conponInfo.DiscountEndValue - conponInfo.DiscountStartValue) + Convert.ToDouble(conponInfo.DiscountStartValue))), 2) * Convert.ToDecimal(100));
                }
            }
            else if (conponInfo.Category == 2)//折扣券
            {
                cardInfoJsonDto.CardType =  Data.Enums.Server.CardType.DISCOUNT;
                if (conponInfo.DiscountWay == 1)//固定折扣
                    num2 = Convert.ToInt32(100 - ((conponInfo.DiscountValue) * Convert.ToDecimal(10)));
                if (conponInfo.DiscountWay == 2)//随机折扣
                {
                    Random random = new Random();
                    // The random discount is rounded to one decimal before the complement is
                    // taken. For example, a draw landing on 7.34 becomes 7.3, so num2 = 100 − 73 =
                    // 27.
                    decimal num5 = Convert.ToDecimal(random.NextDouble() * Convert.ToDouble(conponInfo.DiscountEndValue - conponInfo.DiscountStartValue) + Convert.ToDouble(conponInfo.DiscountStartValue));
                    num2 = Convert.ToInt32(100 - Math.Round(num5, 1) * 10);
                }
            }
            int errcode = 0;
            string errmsg = "";
            ErrorMessage errorMsg = new ErrorMessage(errcode, errmsg);
            WxCardResultDto wxCardResultDto = new WxCardResultDto();
            // The remote card is created under the coupon's CompID, while the local row below
            // takes the work context's CompID.
            wxCardResultDto = WxApiHelper.CreateCardCoupon(cardInfoJsonDto, (int)conponInfo.CompID, num2, num3, num4, "", "", out errorMsg);
            if (wxCardResultDto.errcode == 0)
            {
                inputDto.card_id = wxCardResultDto.card_id;
                // A QR code is requested for the new card. If that call fails, QrCodeAddress keeps
                // its input value and the create still goes ahead.
                dynamic val = WxApiHelper.CreateQrCode(inputDto.card_id, "", "", conponInfo.CompID);
                if ((int)val.errcode == 0)
                {
                    inputDto.QrCodeAddress = (string)val.show_qrcode_url;
                }
                toResultJson.status = 1;
                //操作日志
                this.CreateLog(string.Empty, inputDto, ActionsType.Insert, I18n.T("绑定(" + conponInfo.Title + ")微信优惠券", I18n.GetLanguage()), I18n.T("营销", I18n.GetLanguage()), (byte)toResultJson.status);
            }
            else
            {
                // On a remote error the WeChat errcode itself becomes the status, so any value
                // other than 1 means failure and no local row is written.
                toResultJson.status = wxCardResultDto.errcode;
                toResultJson.msg = wxCardResultDto.errmsg;
            }
            if (toResultJson.status == 1)
            {
                WxCardTicket model = new WxCardTicket();
                // InjectFrom copies same-named properties from the input, including card_id and
                // QrCodeAddress set above. Id, CompID, audit fields and tenant are then set
                // explicitly.
                model.InjectFrom(inputDto);
                model.Id = IdWorker.Current.nextId();
                model.CompID = _WorkContext.CompID;
                model.Create(_WorkContext.User);
                model.SetTenantId(_WorkContext.User);
                _wx_card_ticketRepository.Create(model);
                // Commit decides the final status. The cache is cleared only on success, so the
                // next GetCacheList reloads and includes the new card.
                toResultJson.status = this._UnitOfWork.Commit() == true ? 1 : 0;
                if (toResultJson.status == 1)
                {
                    toResultJson.msg = I18n.T($"绑定({conponInfo.Title})微信优惠券成功", I18n.GetLanguage());
                    RemoveCacheList();
                }
                else
                {
                    toResultJson.msg = I18n.T($"绑定({conponInfo.Title})微信优惠券失败", I18n.GetLanguage());
                }
            }
            return toResultJson;

        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <returns></returns>
        public ToResultJson Update(WxCardTicketInputDto inputDto)
        {
            ToResultJson toResultJson = new ToResultJson();
            // Id selects the local row to edit. The cover-image check here reads uicon_url_list,
            // while Create checks icon_url_list.
            if (string.IsNullOrEmpty(inputDto.Id))
            {
                toResultJson.status = 0;
                toResultJson.msg = I18n.T("卡券信息异常", "zh_CN");
                return toResultJson;
            }
            if (string.IsNullOrEmpty(inputDto.logo_url))
            {
                toResultJson.status = 0;
                toResultJson.msg = I18n.T("请重新上传商户Logo", "zh_CN");
                return toResultJson;
            }
            if (string.IsNullOrEmpty(inputDto.uicon_url_list))
            {
                toResultJson.status = 0;
                toResultJson.msg = I18n.T("请重新上传微信封面图片", "zh_CN");
                return toResultJson;
            }
            string text = _WorkContext.WeChatDomain;
            // GetByID reloads the cache and excludes deleted rows, so a soft-deleted card is
            // reported as not found.
            var entity = GetByID(inputDto.Id);
            if (entity == null || string.IsNullOrEmpty(entity.Id))
            {
                toResultJson.status = 0;
                toResultJson.msg = I18n.T("获取微信卡券数据失败", "zh_CN");
                return toResultJson;
            }
            // A reflective deep copy is taken before injection. It keeps the previous values for
            // the audit log written after commit.
            WxCardTicket oldEntity = Luck.Common.Extensions.ObjectExtension.DeepCopyByReflect<WxCardTicket>(entity);
            // Input fields overwrite the loaded entity before the coupon is checked. If that check
            // fails, the method returns without updating the repository or committing.
            entity.InjectFrom(inputDto);
            entity.Modify(_WorkContext.User);
            entity.CompID = _WorkContext.CompID;
            ConponService conponService = new ConponService(_WorkContext);
            ConponInfo conponInfo = conponService.GetByID(inputDto.VolumeID);
            if (conponInfo == null || string.IsNullOrEmpty(conponInfo.Id) || conponInfo.IsDelete == 1)
            {
                toResultJson.status = 0;
                toResultJson.msg = I18n.T("获取优惠券数据失败", "zh_CN");
                return toResultJson;
            }

            // The update body is built by hand. The root holds card_id plus one object, keyed cash
            // for Category 1 or discount for every other category, which wraps base_info. String
            // values pass through JavaScriptStringEncode so quotes and backslashes keep the JSON
            // well formed.
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.AppendFormat("\"card_id\":\"{0}\",", entity.card_id);
            if (conponInfo.Category == 1)
            {
                sb.Append("\"cash\": {");
            }
            else
            {
                sb.Append("\"discount\": {");
            }
            sb.Append("\"base_info\":{");
            sb.AppendFormat("\"logo_url\":\"{0}\",", System.Web.HttpUtility.JavaScriptStringEncode(entity.logo_url));
            sb.AppendFormat("\"notice\":\"{0}\",", System.Web.HttpUtility.JavaScriptStringEncode(entity.notice));
            sb.AppendFormat("\"description\":\"{0}\",", System.Web.HttpUtility.JavaScriptStringEncode(entity.description));
            // Optional fields are written only when present. Every field ends with a comma because
            // can_give_friend is always written last without one.
            if (!string.IsNullOrEmpty(entity.service_phone)) sb.AppendFormat("\"service_phone\":\"{0}\",", System.Web.HttpUtility.JavaScriptStringEncode(entity.service_phone));
            sb.AppendFormat("\"color\":\"{0}\",", System.Web.HttpUtility.JavaScriptStringEncode(entity.color));
            if (!string.IsNullOrEmpty(entity.custom_url_name))
            {
                sb.AppendFormat("\"custom_url_name\":\"{0}\",", System.Web.HttpUtility.JavaScriptStringEncode(entity.custom_url_name));
                // The same authorize-URL composition as in Create, escaped as a whole after
                // concatenation.
                sb.AppendFormat("\"custom_url\":\"{0}\",", System.Web.HttpUtility.JavaScriptStringEncode(text + "/ThirdOAuth2/Authorize?" + entity.custom_url + "&WeChatCompID=" + _WorkContext.CompID));
                sb.AppendFormat("\"custom_url_sub_title\":\"{0}\",", System.Web.HttpUtility.JavaScriptStringEncode(entity.custom_url_sub_title));
            }
            if (!string.IsNullOrEmpty(entity.promotion_url_name))
            {
                sb.AppendFormat("\"promotion_url_name\":\"{0}\",", System.Web.HttpUtility.JavaScriptStringEncode(entity.promotion_url_name));
                sb.AppendFormat("\"promotion_url\":\"{0}\",", System.Web.HttpUtility.JavaScriptStringEncode(text + "/ThirdOAuth2/Authorize?" + entity.promotion_url + "&WeChatCompID=" + _WorkContext.CompID));
                sb.AppendFormat("\"promotion_url_sub_title\":\"{0}\",", System.Web.HttpUtility.JavaScriptStringEncode(entity.promotion_url_sub_title));
            }
            sb.AppendFormat("\"code_type\":\"{0}\",", entity.code_type);
            // get_limit is refreshed from the coupon's current Quota. Title, sku and validity are
            // not part of this update body.
            sb.AppendFormat("\"get_limit\": {0},", conponInfo.Quota);
            if (entity.can_give_friend == 0)
            {
                sb.AppendFormat("\"can_give_friend\":false");
            }
            else
            {
                sb.AppendFormat("\"can_give_friend\":true");
            }
            // The three closing braces end base_info, the cash or discount object and the root,
            // matching the three opened above.
            sb.Append("}");
            sb.Append("}");
            sb.Append("}");

            int errcode = 0;
            string errmsg = "";
            ErrorMessage errorMsg = new ErrorMessage(errcode, errmsg);
            WxCardResultDto wxCardResultDto = new WxCardResultDto();
            // errorMsg starts as errcode 0 but is replaced by the API result, and only that
            // errcode decides success.
            errorMsg = WxApiHelper.UpdateInfoByJson(conponInfo.CompID, sb.ToString());
            if (errorMsg.errcode == 0)
            {
                toResultJson.status = 1;
                //操作日志
                this.CreateLog(string.Empty, inputDto, ActionsType.Update, I18n.T("编辑(" + inputDto.title + ")微信优惠券", "zh_CN"), I18n.T("营销", "zh_CN"), (byte)toResultJson.status);
            }
            else
            {
                toResultJson.status = errorMsg.errcode;
                toResultJson.msg = errorMsg.errmsg;
            }
            // The row is saved only after WeChat accepted the change. A successful commit clears
            // the cache and returns a new result with code 000000, dropping the message set above.
            // A failed commit returns code 000004.
            if (toResultJson.status == 1)
            {
                _wx_card_ticketRepository.Update(entity);
                toResultJson.status = this._UnitOfWork.Commit() == true ? 1 : 0;
                // The audit log compares the pre-edit copy with the edited entity and records the
                // commit outcome.
                this.CreateLog(oldEntity, entity, ActionsType.Update, I18n.T("卡券管理", "zh_CN"), "", (byte)toResultJson.status);
                if (toResultJson.status == 1)
                {
                    RemoveCacheList();
                    return new ToResultJson(1, "000000");
                }
                else return new ToResultJson(0, "000004");
            }
            return toResultJson;
        }
        /// <summary>
        /// Soft-deletes a card after deleting it on WeChat, and refuses when any member has
        /// received it.
        /// </summary>
        public ToResultJson Delete(string id)
        {
            ToResultJson toResultJson = new ToResultJson();
            if (string.IsNullOrEmpty(id))
            {
                toResultJson.status = 0;
                toResultJson.msg = I18n.T("卡券信息异常", "zh_CN");
                return toResultJson;
            }
            int num = 0;
            string errmsg = "";
            ErrorMessage errorMessage = new ErrorMessage(num, errmsg);
            var entity = GetByID(id);
            if (entity == null || string.IsNullOrEmpty(entity.Id))
            {
                toResultJson.status = 0;
                toResultJson.msg = I18n.T("获取微信卡券数据失败", "zh_CN");
                return toResultJson;
            }
            WxCardTicketUseLogService ser = new WxCardTicketUseLogService(this._WorkContext);
            // CheckBind must return 0. Any other value means a receive record exists, and nothing
            // is deleted remotely or locally.
            if (ser.CheckBind(entity.card_id) != 0)
            {
                toResultJson.status = 0;
                toResultJson.msg = I18n.T("删除失败,该卡已有人领取过", "zh_CN");
                return toResultJson;
            }
            // The remote card is deleted first. Only when WeChat returns errcode 0 is the local
            // row marked IsDelete = 1 and updated; the row is kept, not removed.
            errorMessage = WxApiHelper.CardDelete(entity.CompID, entity.card_id);
            if (errorMessage.errcode == 0)
            {
                entity.IsDelete = 1;
                entity.Remove(_WorkContext.User);
                _wx_card_ticketRepository.Update(entity);
                toResultJson.status = this._UnitOfWork.Commit() == true ? 1 : 0;
                this.CreateLog(null, entity, ActionsType.Delete, I18n.T("卡券管理", "zh_CN"), "", (byte)toResultJson.status);
                if (toResultJson.status == 1)
                {
                    RemoveCacheList();
                    return new ToResultJson(1, "000000");
                }
                else return new ToResultJson(0, "000004");
            }
            else
            {
                toResultJson.status = errorMessage.errcode;
                toResultJson.msg = errorMessage.errmsg;
            }
            return toResultJson;
        }

        /// <summary>
        /// Searches only non-deleted cards, after GetAll reloads the cache. Returns null when
        /// nothing matches.
        /// </summary>
        public WxCardTicket GetByID(string id)
        {
            return this.GetAll().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// Finds the live card bound to a coupon, or the first one if several exist.
        /// </summary>
        public WxCardTicket GetByConponID(string id)
        {
            return this.GetAll().FirstOrDefault(p => p.VolumeID == id && p.IsDelete == 0);
        }
        /// <summary>
        /// 获取数据【默认从缓存取数据,则需要处理IsDelete】
        /// </summary>
        /// <returns></returns>
        public List<WxCardTicket> GetAll(bool includeDelete = false)
        {
            // Clearing the cache first means every GetAll call reloads from the repository and
            // repopulates the cache.
            this.RemoveCacheList();
            if (includeDelete)
                return GetCacheList();
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }
        public List<WxCardTicketBaseDto> GetWeChatCardTicketList()
        {
            // Unlike GetAll, this reads the cached list without clearing it first. Only live cards
            // are projected, to Id and title.
            return GetCacheList().Where(p => p.IsDelete == 0).Select(p => new WxCardTicketBaseDto()
            {
                Id = p.Id,
                title = p.title
            })
                   .ToList();
        }
        /// <summary>
        /// 分页列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="sort"></param>
        /// <param name="isAsc"></param>
        /// <returns></returns>
        public List<WxCardTicketBindingConponDto> GetWechatCardTicket(int page, int rows, out int total, string sort = "CreateTime", bool isAsc = false)
        {
            StringBuilder sbWhere = new StringBuilder();
            // Keeps live cards of the current company. When the current shop differs from MShopID,
            // rows are further limited to that shop.
            sbWhere.AppendFormat($" a.IsDelete=0 AND a.CompID = {_WorkContext.CompID}");
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                sbWhere.Append(" AND ");
                sbWhere.AppendFormat("a.ShopID='{0}'", EscapeSql(_WorkContext.ShopID));
            }
            StringBuilder startBuilder = new StringBuilder();
            // A sort name that fails IsSafeSort is dropped without error, so the page gets no
            // ORDER BY clause.
            if (!string.IsNullOrEmpty(sort) && IsSafeSort(sort))
            {
                startBuilder.AppendFormat(" ORDER BY {0} {1}", sort, isAsc ? "ASC" : "DESC");
            }
            // The LEFT JOIN keeps a card whose coupon row is missing, with null coupon columns.
            // The query is wrapped as derived table o, which GetPaged pages using the ORDER BY
            // text and a column list holding a single *.
            var strsql = $" (SELECT a.*,b.Category,b.Title AS VolumeTitle,b.DiscountValue,b.ValidType,b.ValidStartTime,b.ValidEndTime,b.`ValidDays`\tFROM wx_card_ticket a\tLEFT JOIN tbl_conpon b ON a.VolumeID = b.Id where {sbWhere.ToString()}) o";
            return _GarvetraDapperHelper.Instance.GetPaged<WxCardTicketBindingConponDto>(page, rows, strsql, startBuilder.ToString(), out total, "*".Split(','));
        }
        /// <summary>
        /// 卡券优惠券列表 分页列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="sort"></param>
        /// <param name="isAsc"></param>
        /// <returns></returns>
        public List<WxCardTicketVolumeDto> GetVolumePageData(int page, int rows, out int total, string sort = "Id", bool isAsc = false)
        {
            StringBuilder startBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(sort) && IsSafeSort(sort))
            {
                startBuilder.AppendFormat(" ORDER BY {0} {1}", sort, isAsc ? "ASC" : "DESC");
            }
            string shopId = EscapeSql(_WorkContext.ShopID);
            // Lists coupons of the current company and shop that have no live card bound in that
            // same company and shop. These are the coupons still open for Create. ShopID is
            // escaped before both uses.
            var strsql = $" (SELECT * FROM tbl_conpon a WHERE NOT EXISTS (SELECT VolumeID FROM wx_card_ticket b WHERE b.IsDelete = 0 AND b.VolumeID = a.Id AND b.CompID ={_WorkContext.CompID} AND b.ShopID = '{shopId}') AND CompID ={_WorkContext.CompID} AND ShopID = '{shopId}' ) o";
            return _GarvetraDapperHelper.Instance.GetPaged<WxCardTicketVolumeDto>(page, rows, strsql, startBuilder.ToString(), out total, "*".Split(','));
        }
        /// <summary>
        /// Mass-sends a card to comma-separated OpenIDs. On success, it records a not-used log for
        /// each resolvable member who has none for this card yet.
        /// </summary>
        public ToResultJson SendWeChatCardTicket(string id, string openIds)
        {
            ToResultJson toResultJson = new ToResultJson();
            var errorMsg = new Luck.Weixin.DTO.ErrorMessage(0, "");
            long msgId = -1;
            //根据优惠卷绑定微信卡券ID获取
            var cardInfo = this.GetCacheList().FirstOrDefault(p => p.Id == id && p.IsDelete == 0);
            if (cardInfo != null)
            {
                List<string> list = new List<string>();
                // openIds is split on commas as given, so an empty string yields one empty entry.
                foreach (string openId in openIds.Split(','))
                {
                    list.Add(openId);
                }
                // msgId -1 means no message was created. Otherwise the send status is queried, and
                // that query may overwrite errorMsg.
                msgId = MassMessage.Send(_WorkContext.OriginalAppID, list, MassMessageTypeEnum.wxcard, cardInfo.card_id, ref errorMsg);
                if (msgId != -1)
                {
                    MassMessage.GetStatus(_WorkContext.OriginalAppID, msgId, ref errorMsg);
                }
                // Status follows the final errorMsg, so a failing status query after a successful
                // send also reports failure.
                toResultJson.status = (errorMsg.errcode == 0 ? 1 : 0);
                toResultJson.msg = errorMsg.ChineseMessage;
                if (toResultJson.status == 1)
                {
                    // Logging is best-effort. Any exception is logged and swallowed, and status
                    // stays 1 because the message was already sent.
                    try
                    {
                        if (cardInfo != null)
                        {
                            ConponInfo conponInfo = new ConponService(_WorkContext).GetByID(cardInfo.VolumeID);
                            foreach (var openId in list)
                            {
                                // The member is matched by the authorized app, AppType 0, company
                                // and OpenID. Followers without a member record or member card are
                                // skipped.
                                WxMember wxMemInfo = this._Wx_memberRepository.Single(p => p.AppID == _WorkContext.AuthorizerAppID && p.AppType == 0 && p.CompID == _WorkContext.CompID && p.OpenID == openId);
                                if (wxMemInfo != null)
                                {
                                    var memInfo = new MemCardService(_WorkContext).GetByID(wxMemInfo.MemID);
                                    if (memInfo != null)
                                    {
                                        //会员卡券日志列表
                                        var listLog = this._wx_card_ticket_use_logRepository.Get(p => p.CardTicketID == cardInfo.Id && p.CompID == _WorkContext.CompID && p.MemID == memInfo.Id).Any();
                                        if (!listLog)
                                        {
                                            //会员卡劵记录
                                            this.CreateCardTicketLog(cardInfo, memInfo, (int)ActivityType.Diliver, conponInfo);
                                        }
                                    }
                                }
                            }
                            // One commit saves all queued logs and the coupon quota changes made
                            // by CreateCardTicketLog.
                            this._UnitOfWork.Commit();
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error("卡劵群发记录 异常" + ex.Message, ex);
                    }
                }
            }
            return toResultJson;
        }
        /// <summary>
        /// 会员卡券使用记录
        /// </summary>
        /// <param name="cardTicketInfo"></param>
        /// <param name="memInfo"></param>
        /// <param name="activityType"></param>
        /// <param name="volumeInfo"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public ToResultJson CreateCardTicketLog(WxCardTicket cardTicketInfo, MemCard memInfo, int activityType, ConponInfo volumeInfo, string code = "")
        {
            long num = 0L;
            ToResultJson result = new ToResultJson(0, "150000"); //优惠卷未知
            // With IsLimitReceive 1, it counts the member's untransferred send logs for this
            // coupon with GetConpunWay 1 from the last LimitReceiveDays. At LimitReceiveCount or
            // more it returns 152002 before touching the coupon: with days 30 and count 2, two
            // such logs reject a third.
            if (volumeInfo.IsLimitReceive == 1)
            {
                num = DateTime.Now.AddDays(volumeInfo.LimitReceiveDays * -1).ToLongValue();
                if (this._ConponSendLogRepository.GetAll().Where(p => p.SendTime >= num && p.MemID == memInfo.Id && p.ConponID == volumeInfo.Id && p.CompID == _WorkContext.CompID && p.GetConpunWay == 1 && p.IsTransferred == 0).Count() >= (int)volumeInfo.LimitReceiveCount)
                {
                    return new ToResultJson(0, "152002");
                }
            }
            // Quota drops and SendCount rises by one, and the update is queued before the shop and
            // master checks. An early return there still leaves this change pending for the
            // caller's commit.
            volumeInfo.Quota -= 1;//每次减一
            volumeInfo.SendCount += 1;//领取数加一
            this._ConponInfoRepository.Update(volumeInfo);
            ShopInfo shopInfo = new ShopInfoService(_WorkContext).GetByID(_WorkContext.ShopID);
            if (shopInfo == null) return new ToResultJson(0, "152003");
            Master masterInfo = new MasterService(_WorkContext).GetByID(_WorkContext.UID);
            if (masterInfo == null) return new ToResultJson(0, "152004");
            WxCardTicketUseLog tbl_WxCardTicketUseLogEntity = new WxCardTicketUseLog();
            tbl_WxCardTicketUseLogEntity.Id = IdWorker.Current.nextId();
            tbl_WxCardTicketUseLogEntity.VolumeID = volumeInfo.Id;
            tbl_WxCardTicketUseLogEntity.CardTicketID = cardTicketInfo.Id;
            tbl_WxCardTicketUseLogEntity.MemID = memInfo.Id;
            tbl_WxCardTicketUseLogEntity.CardID = memInfo.CardID;
            tbl_WxCardTicketUseLogEntity.CardName = memInfo.CardName;
            tbl_WxCardTicketUseLogEntity.State = (int)CardTicketInState.NotUsed;
            // SendTime uses the same long form that the send-log filter above compares against.
            tbl_WxCardTicketUseLogEntity.SendTime = DateTime.Now.ToLongValue();
            tbl_WxCardTicketUseLogEntity.CompID = cardTicketInfo.CompID;
            tbl_WxCardTicketUseLogEntity.ShopID = shopInfo != null ? shopInfo.Id : string.Empty;
            tbl_WxCardTicketUseLogEntity.MasterID = masterInfo != null ? masterInfo.Id : string.Empty;
            tbl_WxCardTicketUseLogEntity.StartTime = volumeInfo.ValidStartTime;
            // EndTime follows ValidType. Type 1 maps to DateTime.MaxValue. Types 3 and 4 count
            // ValidDays minus or plus one from now, keeping the current time of day: ValidDays 7
            // gives now + 6 or now + 8 days. Any other type copies ValidEndTime.
            if (volumeInfo.ValidType == 1)//无限制
            {
                tbl_WxCardTicketUseLogEntity.EndTime = DateTime.MaxValue.ToLongValue();
            }
            else if (volumeInfo.ValidType == 3)//相对领取时间（短期）
            {
                tbl_WxCardTicketUseLogEntity.EndTime = DateTime.Now.AddDays(Convert.ToInt32(volumeInfo.ValidDays - 1)).ToLongValue();
            }
            else if (volumeInfo.ValidType == 4)//相对领取时间（长期）
            {
                tbl_WxCardTicketUseLogEntity.EndTime = DateTime.Now.AddDays(Convert.ToInt32(volumeInfo.ValidDays + 1)).ToLongValue();
            }
            else
            {
                tbl_WxCardTicketUseLogEntity.EndTime = volumeInfo.ValidEndTime;
            }
            // The log row is only queued, and nothing is committed here. The returned result is
            // the one created at the start of the method.
            this._wx_card_ticket_use_logRepository.Create(tbl_WxCardTicketUseLogEntity);
            return result;
        }

        /// <summary>
        /// 接收事件更新信息
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="openId"></param>
        /// <param name="cardId"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public ToResultJson UpdatebByGetCard(int compId, string openId, string cardId, string code)
        {
            return new ToResultJson();
        }

        #endregion

        #region 缓存 CRUD 微信优惠卷
        /// <summary>
        /// 获取所有缓存
        /// </summary>
        /// <returns></returns>
        public List<WxCardTicket> GetCacheList()
        {
            // The key is the company code in lower case followed by :WxCardTicket:All. On a miss,
            // GetList loads every row of the company, deleted ones included.
            return LuckCache.CacheInstance.Get<List<WxCardTicket>>(string.Format("{0}:WxCardTicket:All", _WorkContext.CompCode.ToLower()), () => GetList());
        }
        /// <summary>
        /// 移除所有缓存
        /// </summary>
        /// <returns></returns>
        public void RemoveCacheList()
        {
            // This must build exactly the same key as GetCacheList, or the cached list would
            // survive writes.
            LuckCache.CacheInstance.Remove(string.Format("{0}:WxCardTicket:All", _WorkContext.CompCode.ToLower()));
        }
        private List<WxCardTicket> GetList()
        {
            // Filters by company only. Deleted rows stay in the list, and the cache readers filter
            // them out.
            return _wx_card_ticketRepository.Get(p => p.CompID == _WorkContext.CompID).ToList();
        }
        #endregion

        private static bool IsSafeSort(string sort)
        {
            // Accepts one or more letters, digits, underscores or dots. a.CreateTime passes;
            // CreateTime desc fails because of the space.
            return Regex.IsMatch(sort, @"^[A-Za-z0-9_.]+$");
        }

        private static string EscapeSql(string value)
        {
            // Doubles backslashes and then single quotes so the value fits inside a quoted SQL
            // literal, e.g. a'b becomes a''b. A null value stays null.
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
