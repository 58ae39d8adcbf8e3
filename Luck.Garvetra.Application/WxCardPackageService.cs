/*
 * Manages one company's WeChat member card. The card definition is built as hand-assembled JSON,
 * sent to WeChat through WxApiHelper, and the matching WxCardPackage row is kept in the local
 * repository. Create, WeChatCardUpdate and WeChatCardDelete call WeChat first and touch the
 * database only when that call succeeds. All four write paths commit through the shared unit of
 * work and then clear the per-company cache that GetCacheList fills lazily from GetList. Point and
 * level changes are pushed to individual members' cards: UpdateCardPointInfo stores its arguments
 * in instance fields and runs UpdateWeChatInfoSync on a background thread over a shallow copy of
 * the service, while UpdateWeChatInfoLevel sends a single update inline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core;
using Luck.Server.Application;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Newtonsoft.Json;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Scoped to one ChainWorkContext. CompID and CompCode from that context select the company's
    /// rows and cache key. WeChatDomain and CompID are combined into every callback URL the card
    /// JSON carries, in the form domain + "/ThirdOAuth2/Authorize?" + query + "&amp;WeChatCompID="
    /// + CompID.
    /// </summary>
    public class WxCardPackageService : ServiceBase
    {
        /// <summary>
        /// 微信卡包信息
        /// </summary>
        private WxCardPackage weChatCardInfo;
        /// <summary>
        /// 会员信息
        /// </summary>
        private MemCard memInfo;
        /// <summary>
        /// 积分日志
        /// </summary>
        private List<PointLog> pLogs;
        /// <summary>
        /// 会员等级
        /// </summary>
        private MemberLevel levelInfo;
        /// <summary>
        /// 会员存储信息
        /// </summary>
        private MemberAccount memAccount;
        /// <summary>
        /// 回调URL
        /// </summary>
        private string url;
        /// <summary>
        /// 实体微信卡包仓储
        /// </summary>
        private readonly IWxCardPackageRepository _wx_card_packageRepository;
        /// <summary>
        /// MemCard仓储接口
        /// </summary>
        private readonly IMemCardRepository _MemCardRepository;
        /// <summary>
        /// 会员等级汇总
        /// </summary>
        private readonly IMemberLevelRepository _MemberLevelRepository;
        /// <summary>
        /// 微信会员服务接口
        /// </summary>
        private readonly IWxMemberRepository _Wx_memberRepository;
        /// <summary>
        /// Two MySQL Dapper helpers: this one is opened on ReadConnectString and the next on
        /// ConnectString. UpdateCardPointInfo loads the card package through the ConnectString one.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;
        protected readonly GarvetraDapperHelper _GarvetraDapperWriteHelper;
        /// <summary>
        /// Every repository is built over the same _UnitOfWork.Context and ReadContext. The methods
        /// below stage changes through these repositories and then call _UnitOfWork.Commit once, so
        /// each method's database changes are saved together or not at all.
        /// </summary>
        public WxCardPackageService(ChainWorkContext _WorkContext)
             : base(_WorkContext)
        {
            _wx_card_packageRepository = new Garvetra.Domain.Repository.WxCardPackageRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemCardRepository = new Garvetra.Domain.Repository.MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberLevelRepository = new Garvetra.Domain.Repository.MemberLevelRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _Wx_memberRepository = new Garvetra.Domain.Repository.WxMemberRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraDapperWriteHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ConnectString);
        }

        #region 公共接口
        /// <summary>
        /// 创建微信会员卡包信息
        /// </summary>
        public ToResultJson Create(WxCardPackageCreateDto inputDto)
        {
            ToResultJson result = new ToResultJson();
            WxCardPackage model = new WxCardPackage();
            // CompID and Id are set before the WeChat call, so the same generated Id is returned
            // in result.data on success and appears in the log entry written at the end on every
            // path.
            model.CompID = _WorkContext.CompID;
            model.Id = Core.IdWorker.Current.nextId();

            // Placeholder only; the out parameter of WxCreateMemCard replaces it.
            ErrorMessage errorMessage = new ErrorMessage(0, "");

            #region 配置会员卡
            // ImageDomain is prefixed to each relative image_url in text_image_list below, for
            // example "/img/a.png" becomes ImageDomain + "/img/a.png".
            string ImageDomain = Configs.AppSettingsValue("ImageDomain");
            string domain = _WorkContext.WeChatDomain;

            // The center entry title decides center_url. "快速买单" clears it and "余额储值" replaces it
            // with the recharge callback URL. Any other title keeps the caller's center_url.
            // Because the DTO itself is changed here, the adjusted value is also what InjectFrom
            // later saves.
            switch (inputDto.center_title)
            {
                case "快速买单":                
                    inputDto.center_url = string.Empty;
                    break;
                case "余额储值":                  
                    inputDto.center_url = domain + "/ThirdOAuth2/Authorize?type=MemCard&action=MPRecharge&WeChatCompID=" + _WorkContext.CompID.ToString();
                    break;
            }

            // The JSON is assembled by hand. Each property inside an object is written with a
            // trailing comma, except the last one, which must not have one. Any new property must
            // keep that pattern or WeChat receives invalid JSON.
            StringBuilder json = new StringBuilder();
            json.Append("{\"card\": {\"card_type\": \"MEMBER_CARD\",\"member_card\": {");
            #region 会员卡模板背景
            // The background picture is optional; when it is empty the key is omitted entirely
            // rather than sent blank.
            if (!string.IsNullOrEmpty(inputDto.background_pic_url))
            {
                json.AppendFormat("\"background_pic_url\": \"{0}\",", JsonText(inputDto.background_pic_url));
            }
            #endregion
            json.Append("\"base_info\": {");
            #region 使用微信支付
            // Only the "微信支付" center title turns on swipe-card payment. That title also suppresses
            // the center_title/center_url pair further down. is_pay_and_qrcode is false in both
            // branches.
            if (inputDto.center_title == "微信支付")
            {
                json.Append("\"pay_info\": {\"swipe_card\":{\"is_swipe_card\":true} },");
                json.Append("\"is_pay_and_qrcode\": false,");
            }
            else
            {
                json.Append("\"pay_info\": {\"swipe_card\":{\"is_swipe_card\":false} },");
                json.Append("\"is_pay_and_qrcode\": false,");
            }
            #endregion
            // Text values go through JsonText so quotes, backslashes and control characters in
            // user input are escaped inside the surrounding quotes.
            json.AppendFormat("\"logo_url\": \"{0}\",", JsonText(inputDto.logo_url));
            json.AppendFormat("\"brand_name\": \"{0}\",", JsonText(inputDto.brand_name));
            #region 条码类型
            json.AppendFormat("\"code_type\": \"{0}\",", JsonText(inputDto.code_type));
            #endregion
            #region 卡券名
            json.AppendFormat("\"title\": \"{0}\",", JsonText(inputDto.title));
            #endregion
            #region 券颜色
            // When no color is chosen, the fixed value "Color010" is sent, so the card always has
            // a color on creation.
            if (!string.IsNullOrEmpty(inputDto.color))
            {
                json.AppendFormat("\"color\": \"{0}\",", JsonText(inputDto.color));
            }
            else
            {
                json.AppendFormat("\"color\": \"{0}\",", "Color010");
            }
            #endregion
            json.AppendFormat("\"notice\": \"{0}\",", JsonText(inputDto.notice));
            json.AppendFormat("\"description\": \"{0}\",", JsonText(inputDto.description));
            // The stock quantity and a permanent validity period are fixed rather than taken from
            // the DTO.
            json.Append("\"sku\": {\"quantity\": 100000000},");
            json.Append("\"date_info\": {\"type\": \"DATE_TYPE_PERMANENT\"},");
            #region 客服电话
            if (!string.IsNullOrEmpty(inputDto.service_phone))
            {
                json.AppendFormat("\"service_phone\": \"{0}\",", JsonText(inputDto.service_phone));
            }
            #endregion
            json.Append("\"use_all_locations\": true,");
            #region 入口类设置
            // The center entry is written only for a non-empty title other than "微信支付". Its URL is
            // whatever the switch above left in center_url.
            if (!string.IsNullOrEmpty(inputDto.center_title) && inputDto.center_title != "微信支付")
            {
                json.AppendFormat("\"center_title\": \"{0}\",", JsonText(inputDto.center_title));
                json.AppendFormat("\"center_url\": \"{0}\",", JsonText(inputDto.center_url));
            }
            // custom_url holds only a query string. For example, "type=MemCard&action=Index" with
            // CompID 12 becomes domain +
            // "/ThirdOAuth2/Authorize?type=MemCard&action=Index&WeChatCompID=12". The name and
            // subtitle are sent only when the URL is present.
            if (!string.IsNullOrEmpty(inputDto.custom_url))
            {
                json.AppendFormat("\"custom_url_name\": \"{0}\",", JsonText(inputDto.custom_url_name));
                json.AppendFormat("\"custom_url\": \"{0}\",", JsonText(domain + "/ThirdOAuth2/Authorize?" + inputDto.custom_url + "&WeChatCompID=" + _WorkContext.CompID.ToString()));
                json.AppendFormat("\"custom_url_sub_title\": \"{0}\",", JsonText(inputDto.custom_url_sub_title));
            }
            // promotion_url is expanded into a full callback URL exactly like custom_url. Its name
            // and subtitle are sent only when it is non-empty.
            if (!string.IsNullOrEmpty(inputDto.promotion_url))
            {
                json.AppendFormat("\"promotion_url_name\": \"{0}\",", JsonText(inputDto.promotion_url_name));
                json.AppendFormat("\"promotion_url\": \"{0}\",", JsonText(domain + "/ThirdOAuth2/Authorize?" + inputDto.promotion_url + "&WeChatCompID=" + _WorkContext.CompID.ToString()));
                json.AppendFormat("\"promotion_url_sub_title\": \"{0}\",", JsonText(inputDto.promotion_url_sub_title));
            }

            // Each user may hold at most one of these cards.
            json.Append("\"get_limit\": 1,");

            // can_share is added only when the DTO value is 1. Any other value omits the key.
            if (inputDto.can_share == 1)
            {
                json.Append("\"can_share\": true,");
            }
            // can_give_friend is the final base_info property, so it carries no trailing comma
            // before the closing brace.
            json.Append("\"can_give_friend\": true");
            #endregion
            json.Append("},");//base_info结束
            json.Append("\"advanced_info\": {");
            #region 会员说明
            // The image list must be a JSON array text longer than two characters, so an empty
            // "[]" is skipped. Items are handled as dynamic objects so that only image_url is
            // rewritten and every other property is re-serialized unchanged.
            if (!string.IsNullOrEmpty(inputDto.text_image_list) && inputDto.text_image_list.Length > 2)
            {
                List<dynamic> jsonList = JsonConvert.DeserializeObject<List<dynamic>>(inputDto.text_image_list);
                foreach (var item in jsonList)
                {
                    item.image_url = ImageDomain + item.image_url;
                }
                string jsonText = JsonConvert.SerializeObject(jsonList);

                json.AppendFormat("\"text_image_list\": {0},", jsonText);
            }
            #endregion
            #region 使用时段限制
            // A comma-separated list becomes a JSON string array. For example, "A,B" becomes
            // ["A","B"]; the trailing comma produced by the loop is cut before the array is
            // written.
            if (!string.IsNullOrEmpty(inputDto.business_service))
            {
                string[] business_service = inputDto.business_service.Split(',');
                string service = string.Empty;
                foreach (string item in business_service)
                {
                    service += "\"" + JsonText(item) + "\",";
                }
                service = service.Substring(0, service.Length - 1);
                json.AppendFormat("\"business_service\": [{0}]", service);
            }
            #endregion
            // advanced_info may end with a comma when text_image_list was written without
            // business_service. That comma is dropped here before the object is closed; an empty
            // advanced_info becomes {}.
            if (json[json.Length - 1] == ',') json.Length--;
            json.Append("},");
            #region 卡券要求
            // custom_cell1 is written only when its URL is set. Its URL gets the same Authorize
            // and WeChatCompID wrapping as custom_url.
            if (!string.IsNullOrEmpty(inputDto.custom_cell1_url))
            {
                json.Append("\"custom_cell1\": {\"name\": \"" + JsonText(inputDto.custom_cell1_name) + "\",\"tips\": \"" + JsonText(inputDto.custom_cell1_tips) + "\",\"url\": \"" + JsonText(domain + "/ThirdOAuth2/Authorize?" + inputDto.custom_cell1_url + "&WeChatCompID=" + _WorkContext.CompID.ToString()) + "\"},");
            }
            #endregion
            // Bonus points are marked as supplied by this system and balance as not supplied.
            // UpdateWeChatInfoSync depends on this when it pushes bonus values per member.
            json.AppendFormat("\"prerogative\": \"{0}\",", JsonText(inputDto.prerogative));
            json.Append("\"wx_activate\": true,");
            json.Append("\"supply_bonus\": true,");
            json.Append("\"supply_balance\": false,");
            #region 默认显示入口
            // custom_field1 codes: "1" is the balance field (name "余额"), "2" the coupon field and
            // "4" the member level field. Any other code adds nothing. The "4" code is what the
            // level-sync code later checks to decide whether to send custom_field_value1.
            if (!string.IsNullOrEmpty(inputDto.custom_field1))
            {
                if (inputDto.custom_field1 == "1")
                {
                    //会员卡充值功能入口                   
                    json.AppendFormat("\"custom_field1\": {0},", "{\"name_type\": \"FIELD_NAME_TYPE_SET_POINTS\",\"url\": \"" + domain + "/ThirdOAuth2/Authorize?type=MemCard&action=Index&WeChatCompID=" + _WorkContext.CompID.ToString() + "\",\"name\":\"余额\"}");
                }
                else if (inputDto.custom_field1 == "2")
                {
                    //优惠券栏位                    
                    json.AppendFormat("\"custom_field1\": {0},", "{\"name_type\": \"FIELD_NAME_TYPE_COUPON\",\"url\": \"" + domain + "/ThirdOAuth2/Authorize?type=MemCard&action=MPMyCoupon&WeChatCompID=" + _WorkContext.CompID.ToString() + "\"}");
                }
                else if (inputDto.custom_field1 == "4")
                {
                    json.AppendFormat("\"custom_field1\": {0},", "{\"name_type\": \"FIELD_NAME_TYPE_LEVEL\",\"url\": \"" + domain + "/ThirdOAuth2/Authorize?type=MemCard&action=Index&WeChatCompID=" + _WorkContext.CompID.ToString() + "\"}");
                }
            }

            // custom_field2 accepts only "2" (coupon) or "4" (level). Other codes, including "1",
            // are ignored.
            if (!string.IsNullOrEmpty(inputDto.custom_field2))
            {
                if (inputDto.custom_field2 == "2")
                {
                    json.AppendFormat("\"custom_field2\": {0},", "{\"name_type\": \"FIELD_NAME_TYPE_COUPON\",\"url\": \"" + domain + "/ThirdOAuth2/Authorize?type=MemCard&action=MPMyCoupon&WeChatCompID=" + _WorkContext.CompID.ToString() + "\"}");
                }
                else if (inputDto.custom_field2 == "4")
                {
                    json.AppendFormat("\"custom_field2\": {0},", "{\"name_type\": \"FIELD_NAME_TYPE_LEVEL\",\"url\": \"" + domain + "/ThirdOAuth2/Authorize?type=MemCard&action=Index&WeChatCompID=" + _WorkContext.CompID.ToString() + "\"}");
                }
            }
            #endregion       

            #region 一键激活
            // The after-submit URL points at the registration view for this company. It is the
            // final member_card property and so has no trailing comma.
            json.Append("\"wx_activate\": true,");
            json.Append("\"wx_activate_after_submit\": true,");
            string wx_activate_after_submit_url = domain + "/ThirdOAuth2/Authorize?type=MemCard&action=WeChatCardRegisterView&WeChatCompID=" + _WorkContext.CompID.ToString();
            json.AppendFormat("\"wx_activate_after_submit_url\":  \"{0}\" ", wx_activate_after_submit_url);
            #endregion                      

            // The three braces close member_card, card and the root object.
            json.Append("}}}");
            #endregion

            // WeChat returns the new card_id on success. errcode 0 means success, and any other
            // code and message are passed straight into the result.
            var result_wx = WxApiHelper.WxCreateMemCard(json.ToString(), _WorkContext.CompID, out errorMessage);
            if (result_wx.errcode == 0)//创建会员卡成功
            {
                inputDto.card_id = result_wx.card_id;

                #region 创建会员卡成功后设置会员字段
                // The mobile number is always required on activation, whatever the registration
                // config says. The config then adds further required fields.
                ActivateuserformDto activate_required = new ActivateuserformDto();
                activate_required.common_field_id_list = new List<string>();
                activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_MOBILE");
                // Only this company's registration items flagged IsRequired == 1 are mapped. Six
                // Chinese item names map to WeChat form flags, and any other ItemName is skipped.
                // required_form is appended to the DTO's current value, with each flag followed by
                // a comma.
                foreach (WxMemRegConfig item in new WxMemRegConfigService(_WorkContext).GetCacheList().Where(p => p.CompID == _WorkContext.CompID && p.IsRequired == 1).ToList())
                {
                    #region 条件赋值
                    if (item.ItemName == "性别")
                    {
                        activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_SEX");
                        inputDto.required_form += "USER_FORM_INFO_FLAG_SEX,";
                    }
                    else if (item.ItemName == "姓名")
                    {
                        activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_NAME");
                        inputDto.required_form += "USER_FORM_INFO_FLAG_NAME,";
                    }
                    else if (item.ItemName == "生日")
                    {
                        activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_BIRTHDAY");
                        inputDto.required_form += "USER_FORM_INFO_FLAG_BIRTHDAY,";
                    }
                    else if (item.ItemName == "身份证")
                    {
                        activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_IDCARD");
                        inputDto.required_form += "USER_FORM_INFO_FLAG_IDCARD,";
                    }
                    else if (item.ItemName == "邮箱")
                    {
                        activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_EMAIL");
                        inputDto.required_form += "USER_FORM_INFO_FLAG_EMAIL,";
                    }
                    else if (item.ItemName == "详细地址")
                    {
                        activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_LOCATION");
                        inputDto.required_form += "USER_FORM_INFO_FLAG_LOCATION,";
                    }
                    #endregion
                }
                // Items with IsRequired == 0 become optional form fields, built the same way into
                // optional_form. Mobile is not added here because it is already required.
                ActivateuserformDto activate_option = new ActivateuserformDto();
                activate_option.common_field_id_list = new List<string>();
                foreach (WxMemRegConfig item in new WxMemRegConfigService(_WorkContext).GetCacheList().Where(p => p.CompID == _WorkContext.CompID && p.IsRequired == 0).ToList())
                {
                    #region 条件赋值
                    if (item.ItemName == "性别")
                    {
                        activate_option.common_field_id_list.Add("USER_FORM_INFO_FLAG_SEX");
                        inputDto.optional_form += "USER_FORM_INFO_FLAG_SEX,";
                    }
                    else if (item.ItemName == "姓名")
                    {
                        activate_option.common_field_id_list.Add("USER_FORM_INFO_FLAG_NAME");
                        inputDto.optional_form += "USER_FORM_INFO_FLAG_NAME,";
                    }
                    else if (item.ItemName == "生日")
                    {
                        activate_option.common_field_id_list.Add("USER_FORM_INFO_FLAG_BIRTHDAY");
                        inputDto.optional_form += "USER_FORM_INFO_FLAG_BIRTHDAY,";
                    }
                    else if (item.ItemName == "身份证")
                    {
                        activate_option.common_field_id_list.Add("USER_FORM_INFO_FLAG_IDCARD");
                        inputDto.optional_form += "USER_FORM_INFO_FLAG_IDCARD,";
                    }
                    else if (item.ItemName == "邮箱")
                    {
                        activate_option.common_field_id_list.Add("USER_FORM_INFO_FLAG_EMAIL");
                        inputDto.optional_form += "USER_FORM_INFO_FLAG_EMAIL,";
                    }
                    else if (item.ItemName == "详细地址")
                    {
                        activate_option.common_field_id_list.Add("USER_FORM_INFO_FLAG_LOCATION");
                        inputDto.optional_form += "USER_FORM_INFO_FLAG_LOCATION,";
                    }
                    #endregion
                }

                // The trailing comma from the loops is removed. For example,
                // "USER_FORM_INFO_FLAG_SEX,USER_FORM_INFO_FLAG_NAME," becomes
                // "USER_FORM_INFO_FLAG_SEX,USER_FORM_INFO_FLAG_NAME", which is the value stored on
                // the record.
                if (!string.IsNullOrEmpty(inputDto.required_form))
                {
                    inputDto.required_form = inputDto.required_form.Substring(0, inputDto.required_form.Length - 1);
                }
                if (!string.IsNullOrEmpty(inputDto.optional_form))
                {
                    inputDto.optional_form = inputDto.optional_form.Substring(0, inputDto.optional_form.Length - 1);
                }

                // Registers the required and optional activation fields on the newly created card
                // id.
                errorMessage = WxApiHelper.Activateuserform(_WorkContext.CompID, result_wx.card_id, _WorkContext.AuthorizerAppID, activate_required, activate_option);
                #endregion
                #region 创建二维码
                // Creates a QR code for the new card and keeps its show_qrcode_url on the DTO. The
                // DTO is then copied into the entity, so the URL is stored with the record.
                dynamic qrCode = Luck.Weixin.Application.WxApiHelper.CreateQrCode(result_wx.card_id, null,null,_WorkContext.CompID);
                inputDto.memQRcode = qrCode.show_qrcode_url;

                #region 添加卡包信息并返回结果 
                // Without a QR code URL nothing is saved locally, even though the card already
                // exists on WeChat. The result then carries code 150301.
                if (!string.IsNullOrEmpty(inputDto.memQRcode))
                {
                    // InjectFrom copies the DTO's same-named properties, including card_id,
                    // required_form, optional_form and memQRcode set above, onto the entity.
                    model.InjectFrom(inputDto);
                    _wx_card_packageRepository.Create(model);
                    // On a successful commit the company cache is cleared, so the next
                    // GetCacheList reloads the new record from the database.
                    result.status = _UnitOfWork.Commit() ? 1 : 0;
                    if (result.status == 1)
                    {
                        RemoveCacheList();
                        result.msg = "新增卡包信息成功";
                        result.data = model.Id;
                    }
                    else
                    {
                        result.code = "009902";
                        result.msg = "新增卡包信息失败";
                    }
                }
                else
                {
                    result.status = 0;
                    result.code = "150301";
                    result.msg = "生成微信会员卡二维码失败";
                }
                #endregion
                #endregion
            }
            else
            {
                // On a WeChat failure the result status is WeChat's own errcode, not 0.
                result.status = result_wx.errcode;
                result.msg = result_wx.errmsg;
            }

            // A log entry is written on every path that reaches here, with the status cast to
            // byte.
            CreateLog(null, model, ActionsType.Create, I18n.T("增加卡包信息"), result.msg, (byte)result.status);
            return result;
        }

        /// <summary>
        /// 获取微信会员卡信息
        /// </summary>
        public WxCardPackageDto GetWeChatCardInfo()
        {
            // Returns null when the company has no card package.
            WxCardPackageDto wix_cardInfo = null;

            // Takes the first cached record for the company; the company is expected to hold at
            // most one card.
            WxCardPackage model = GetCacheList().FirstOrDefault();
            if (model != null)
            {
                wix_cardInfo = new WxCardPackageDto();
                wix_cardInfo.InjectFrom(model);
            }

            return wix_cardInfo;
        }

        /// <summary>
        /// 更新会员卡
        /// </summary>
        /// <param name="dto">卡包传输类</param>
        /// <returns>结果状态</returns>
        public ToResultJson WeChatCardUpdate(WxCardPackageDto dto)
        {
            ToResultJson result = new ToResultJson();

            // The lookup is made in the current company's cache, so an Id that belongs to another
            // company is treated as not found. That case returns code 150302.
            WxCardPackage WxCardPackInfo = GetCacheList().FirstOrDefault(p => p.Id == dto.Id);
            if (WxCardPackInfo == null)
            {
                return new ToResultJson(0, "150302");
            }

            ErrorMessage errorMessage = new ErrorMessage(0, "");
            #region 配置会员卡
            string ImageDomain = Configs.AppSettingsValue("ImageDomain");
            string domain = _WorkContext.WeChatDomain;

            // Same center-title rules as Create: the title may rewrite dto.center_url before it is
            // sent and before it is saved below.
            switch (dto.center_title)
            {
                case "快速买单":
                    dto.center_url = string.Empty;
                    break;
                case "余额储值":
                    dto.center_url = domain + "/ThirdOAuth2/Authorize?type=MemCard&action=MPRecharge&WeChatCompID=" + _WorkContext.CompID.ToString();
                    break;
            }

            // The update payload has card_id and member_card at the root, with no "card" wrapper.
            // Unlike Create, cleared options are sent with empty values instead of being omitted.
            StringBuilder json = new StringBuilder();
            json.Append("{");
            json.AppendFormat("\"card_id\":\"{0}\",", JsonText(dto.card_id));
            json.Append("\"member_card\": {");
            #region 会员卡模板背景
            // An empty background is sent as an empty string rather than left out.
            if (!string.IsNullOrEmpty(dto.background_pic_url))
            {
                json.AppendFormat("\"background_pic_url\":\"{0}\",", JsonText(dto.background_pic_url));
            }
            else
            {
                json.AppendFormat("\"background_pic_url\":\"{0}\",", "");
            }
            #endregion
            json.Append("\"base_info\": {");
            #region 使用微信支付
            // Swipe-card payment follows the "微信支付" title exactly as in Create.
            if (dto.center_title == "微信支付")
            {
                json.Append("\"pay_info\": {\"swipe_card\":{\"is_swipe_card\":true} },");
                json.Append("\"is_pay_and_qrcode\": false,");
            }
            else
            {
                json.Append("\"pay_info\": {\"swipe_card\":{\"is_swipe_card\":false} },");
                json.Append("\"is_pay_and_qrcode\": false,");
            }
            #endregion
            json.AppendFormat("\"logo_url\":\"{0}\",", JsonText(dto.logo_url));
            #region 券颜色
            // There is no default color here; an empty color leaves the key out of the update.
            if (!string.IsNullOrEmpty(dto.color))
            {
                json.AppendFormat("\"color\":\"{0}\",", JsonText(dto.color));
            }
            #endregion
            json.AppendFormat("\"notice\":\"{0}\",", JsonText(dto.notice));
            #region 客服电话
            if (!string.IsNullOrEmpty(dto.service_phone))
            {
                json.AppendFormat("\"service_phone\":\"{0}\",", JsonText(dto.service_phone));
            }
            #endregion
            json.AppendFormat("\"description\":\"{0}\",", JsonText(dto.description));
            #region 条码类型
            json.AppendFormat("\"code_type\":\"{0}\",", JsonText(dto.code_type));
            #endregion
            #region 积分兑换券分享
            // can_share is always written, false for any value other than 1.
            if (dto.can_share == 1)
            {
                json.Append("\"can_share\": true,");
            }
            else
            {
                json.Append("\"can_share\": false,");
            }
            #endregion
            #region 入口设置
            // Without a usable center title, both center keys are sent as empty strings.
            if (!string.IsNullOrEmpty(dto.center_title) && dto.center_title != "微信支付")
            {
                json.AppendFormat("\"center_title\": \"{0}\",", JsonText(dto.center_title));
                json.AppendFormat("\"center_url\": \"{0}\",", JsonText(dto.center_url));
            }
            else
            {
                json.AppendFormat("\"center_title\": \"{0}\",", string.Empty);
                json.AppendFormat("\"center_url\": \"{0}\",", string.Empty);
            }

            // custom_url and promotion_url expand to full callback URLs as in Create. When a URL
            // is empty, its name, URL and subtitle keys are all written empty.
            if (!string.IsNullOrEmpty(dto.custom_url))
            {
                json.AppendFormat("\"custom_url_name\": \"{0}\",", JsonText(dto.custom_url_name));
                json.AppendFormat("\"custom_url\": \"{0}\",", JsonText(domain + "/ThirdOAuth2/Authorize?" + dto.custom_url + "&WeChatCompID=" + _WorkContext.CompID.ToString()));
                json.AppendFormat("\"custom_url_sub_title\": \"{0}\",", JsonText(dto.custom_url_sub_title));
            }
            else
            {
                json.AppendFormat("\"custom_url_name\": \"{0}\",", string.Empty);
                json.AppendFormat("\"custom_url\": \"{0}\",", string.Empty);
                json.AppendFormat("\"custom_url_sub_title\": \"{0}\",", string.Empty);
            }

            if (!string.IsNullOrEmpty(dto.promotion_url))
            {
                json.AppendFormat("\"promotion_url_name\": \"{0}\",", JsonText(dto.promotion_url_name));
                json.AppendFormat("\"promotion_url\": \"{0}\",", JsonText(domain + "/ThirdOAuth2/Authorize?" + dto.promotion_url + "&WeChatCompID=" + _WorkContext.CompID.ToString()));
                json.AppendFormat("\"promotion_url_sub_title\": \"{0}\",", JsonText(dto.promotion_url_sub_title));
            }
            else
            {
                json.AppendFormat("\"promotion_url_name\": \"{0}\",", string.Empty);
                json.AppendFormat("\"promotion_url\": \"{0}\",", string.Empty);
                json.AppendFormat("\"promotion_url_sub_title\": \"{0}\",", string.Empty);
            }
            // get_limit is the last base_info property and has no trailing comma; the format
            // argument has no placeholder and does not change the text.
            json.AppendFormat("\"get_limit\":1", string.Empty);
            #endregion
            json.Append("},");
            #region 卡券要求
            // The custom_cell1 URL built here ends with a WeChatAppID parameter carrying
            // AuthorizerAppID. An empty URL sends the cell with empty name, tips and url.
            if (!string.IsNullOrEmpty(dto.custom_cell1_url))
            {
                json.Append("\"custom_cell1\": {\"name\": \"" + JsonText(dto.custom_cell1_name) + "\",\"tips\": \"" + JsonText(dto.custom_cell1_tips) + "\",\"url\": \"" + JsonText(domain + "/ThirdOAuth2/Authorize?" + dto.custom_cell1_url + "&WeChatAppID=" + _WorkContext.AuthorizerAppID) + "\"},");
            }
            else
            {
                json.Append("\"custom_cell1\": {\"name\": \"\",\"tips\": \"\",\"url\": \"\"},");
            }
            #endregion

            #region 默认显示入口
            // The field codes are the same as in Create, but here each custom_field1 entry also
            // carries an explicit display name.
            if (!string.IsNullOrEmpty(dto.custom_field1))
            {
                if (dto.custom_field1 == "1")
                {
                    //会员卡充值功能入口
                    json.AppendFormat("\"custom_field1\": {0},", "{\"name_type\": \"FIELD_NAME_TYPE_SET_POINTS\",\"url\": \"" + domain + "/ThirdOAuth2/Authorize?type=MemCard&action=Index&WeChatCompID=" + _WorkContext.CompID.ToString() + "\",\"name\":\"余额\"}");
                }
                else if (dto.custom_field1 == "2")
                {
                    //优惠券栏位
                    json.AppendFormat("\"custom_field1\": {0},", "{\"name_type\": \"FIELD_NAME_TYPE_COUPON\",\"url\": \"" + domain + "/ThirdOAuth2/Authorize?type=MemCard&action=MPMyCoupon&WeChatCompID=" + _WorkContext.CompID.ToString() + "\",\"name\":\"优惠券\"}");
                }
                else if (dto.custom_field1 == "4")
                {
                    json.AppendFormat("\"custom_field1\": {0},", "{\"name_type\": \"FIELD_NAME_TYPE_LEVEL\",\"url\": \"" + domain + "/ThirdOAuth2/Authorize?type=MemCard&action=Index&WeChatCompID=" + _WorkContext.CompID.ToString() + "\",\"name\":\"等级\"}");
                }
            }

            if (!string.IsNullOrEmpty(dto.custom_field2))
            {
                if (dto.custom_field2 == "2")
                {
                    json.AppendFormat("\"custom_field2\": {0},", "{\"name_type\": \"FIELD_NAME_TYPE_COUPON\",\"url\": \"" + domain + "/ThirdOAuth2/Authorize?type=MemCard&action=MPMyCoupon&WeChatCompID=" + _WorkContext.CompID.ToString() + "\"}");
                }
                else if (dto.custom_field2 == "4")
                {
                    json.AppendFormat("\"custom_field2\": {0},", "{\"name_type\": \"FIELD_NAME_TYPE_LEVEL\",\"url\": \"" + domain + "/ThirdOAuth2/Authorize?type=MemCard&action=Index&WeChatCompID=" + _WorkContext.CompID.ToString() + "\"}");
                }
            }
            #endregion

            #region 卡券详情卡券使用说明
            // prerogative closes member_card, so it is the only entry here without a trailing
            // comma.
            json.AppendFormat("\"prerogative\": \"{0}\"", JsonText(dto.prerogative));
            #endregion
            json.Append("}}");
            #endregion

            // The update is addressed with the stored record's CompID and card_id, not with the
            // DTO's values.
            errorMessage = WxApiHelper.UpdateCard(WxCardPackInfo.CompID, json.ToString(), WxCardPackInfo.card_id);
            if (errorMessage.IsSuccess)//修改微信会员卡成功
            {
                #region 修改会员卡成功后设置会员字段
                ActivateuserformDto activate_required = new ActivateuserformDto();
                activate_required.common_field_id_list = new List<string>();
                activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_MOBILE");
                // The registration items are filtered only by IsRequired here; the Create path
                // also filters by CompID. Mobile is again always required.
                foreach (WxMemRegConfig item in new WxMemRegConfigService(_WorkContext).GetCacheList().Where(p => p.IsRequired == 1).ToList())
                {
                    #region 条件赋值
                    if (item.ItemName == "性别")
                    {
                        activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_SEX");
                    }
                    else if (item.ItemName == "姓名")
                    {
                        activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_NAME");
                    }
                    else if (item.ItemName == "生日")
                    {
                        activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_BIRTHDAY");
                    }
                    else if (item.ItemName == "身份证")
                    {
                        activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_IDCARD");
                    }
                    else if (item.ItemName == "邮箱")
                    {
                        activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_EMAIL");
                    }
                    else if (item.ItemName == "详细地址")
                    {
                        activate_required.common_field_id_list.Add("USER_FORM_INFO_FLAG_LOCATION");
                    }
                    #endregion
                }
                ActivateuserformDto activate_option = new ActivateuserformDto();
                activate_option.common_field_id_list = new List<string>();
                foreach (WxMemRegConfig item in new WxMemRegConfigService(_WorkContext).GetCacheList().Where(p => p.IsRequired == 0).ToList())
                {
                    #region 条件赋值
                    if (item.ItemName == "性别")
                    {
                        activate_option.common_field_id_list.Add("USER_FORM_INFO_FLAG_SEX");
                    }
                    else if (item.ItemName == "姓名")
                    {
                        activate_option.common_field_id_list.Add("USER_FORM_INFO_FLAG_NAME");
                    }
                    else if (item.ItemName == "生日")
                    {
                        activate_option.common_field_id_list.Add("USER_FORM_INFO_FLAG_BIRTHDAY");
                    }
                    else if (item.ItemName == "身份证")
                    {
                        activate_option.common_field_id_list.Add("USER_FORM_INFO_FLAG_IDCARD");
                    }
                    else if (item.ItemName == "邮箱")
                    {
                        activate_option.common_field_id_list.Add("USER_FORM_INFO_FLAG_EMAIL");
                    }
                    else if (item.ItemName == "详细地址")
                    {
                        activate_option.common_field_id_list.Add("USER_FORM_INFO_FLAG_LOCATION");
                    }
                    #endregion
                }
                // Drops the last character of required_form and optional_form as received on the
                // DTO; these strings are not rebuilt in this method.
                if (!string.IsNullOrEmpty(dto.required_form))
                {
                    dto.required_form = dto.required_form.Substring(0, dto.required_form.Length - 1);
                }
                if (!string.IsNullOrEmpty(dto.optional_form))
                {
                    dto.optional_form = dto.optional_form.Substring(0, dto.optional_form.Length - 1);
                }

                errorMessage = WxApiHelper.Activateuserform(_WorkContext.CompID, dto.card_id, _WorkContext.AuthorizerAppID, activate_required, activate_option);
                #endregion

                #region 修改数据并返回
                // Only these properties are copied back onto the cached entity; fields such as
                // brand_name, title and card_id keep their stored values.
                WxCardPackInfo.logo_url = dto.logo_url;
                WxCardPackInfo.ulogo_url = dto.ulogo_url;
                WxCardPackInfo.background_pic_url = dto.background_pic_url;
                WxCardPackInfo.ubackground_pic_url = dto.ubackground_pic_url;
                WxCardPackInfo.color = dto.color;
                WxCardPackInfo.notice = dto.notice;
                WxCardPackInfo.description = dto.description;
                WxCardPackInfo.custom_field1 = dto.custom_field1;
                WxCardPackInfo.custom_field2 = dto.custom_field2;
                WxCardPackInfo.center_title = dto.center_title;
                WxCardPackInfo.center_sub_title = dto.center_sub_title;
                WxCardPackInfo.center_url = dto.center_url;
                WxCardPackInfo.custom_url_name = dto.custom_url_name;
                WxCardPackInfo.custom_url = dto.custom_url;
                WxCardPackInfo.custom_url_sub_title = dto.custom_url_sub_title;
                WxCardPackInfo.custom_cell1_url = dto.custom_cell1_url;
                WxCardPackInfo.custom_cell1_tips = dto.custom_cell1_tips;
                WxCardPackInfo.custom_cell1_name = dto.custom_cell1_name;
                WxCardPackInfo.promotion_url_name = dto.promotion_url_name;
                WxCardPackInfo.promotion_url = dto.promotion_url;
                WxCardPackInfo.promotion_url_sub_title = dto.promotion_url_sub_title;
                WxCardPackInfo.code_type = dto.code_type;
                WxCardPackInfo.can_share = dto.can_share;
                WxCardPackInfo.required_form = dto.required_form;
                WxCardPackInfo.optional_form = dto.optional_form;
                WxCardPackInfo.prerogative = dto.prerogative;
                WxCardPackInfo.service_phone = dto.service_phone;

                // The update is committed before any member cards are touched. If the commit
                // fails, no member card is updated.
                _wx_card_packageRepository.Update(WxCardPackInfo);
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                if (result.status == 1)
                {
                    RemoveCacheList();
                    #region 修改线下会员
                    // Every non-deleted member of the company with a bound WeChat code is pushed
                    // the new display values. The company's levels are loaded once and matched by
                    // LevelID inside the loop.
                    List<MemCard> memCards = _MemCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && !string.IsNullOrEmpty(p.WeChatCode));
                    List<MemberLevel> levels = _MemberLevelRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);
                    foreach (MemCard item in memCards)
                    {
                        MemberLevel level = new MemberLevel();
                        StringBuilder memJson = new StringBuilder();
                        memJson.Append("{");
                        memJson.AppendFormat("\"code\": \"{0}\",", JsonText(item.WeChatCode));
                        memJson.AppendFormat("\"card_id\": \"{0}\",", JsonText(dto.card_id));
                        // If neither display field uses the level code "4", both custom field
                        // values are sent empty.
                        if (WxCardPackInfo.custom_field1 != "4" && WxCardPackInfo.custom_field2 != "4")
                        {
                            memJson.AppendFormat("\"custom_field_value1\": \"\",", string.Empty);
                            memJson.AppendFormat("\"custom_field_value2\": \"\"", string.Empty);
                        }
                        else
                        {
                            // With field 1 on the level code, value1 carries the member's level
                            // name, or "未知等级" when no non-deleted level matches the member's
                            // LevelID.
                            if (WxCardPackInfo.custom_field1 == "4")
                            {
                                level = levels.Where(p => p.Id == item.LevelID).FirstOrDefault();

                                memJson.AppendFormat("\"custom_field_value1\": \"{0}\",", JsonText(level == null ? "未知等级" : level.LevelName));
                                memJson.AppendFormat("\"custom_field_value2\": \"\"", string.Empty);
                            }

                            // With field 2 on the level code, value2 carries the level name and
                            // value1 is sent empty.
                            if (WxCardPackInfo.custom_field2 == "4")
                            {
                                level = levels.Where(p => p.Id == item.LevelID).FirstOrDefault();

                                memJson.AppendFormat("\"custom_field_value1\": \"\",", string.Empty);
                                memJson.AppendFormat("\"custom_field_value2\": \"{0}\"", JsonText(level == null ? "未知等级" : level.LevelName));
                            }
                        }
                        memJson.Append("}");
                        // One WeChat call per member; the result of each call is not checked and
                        // does not affect the returned status.
                        WxApiHelper.WxUpdateUser(_WorkContext.CompID, memJson.ToString(), WebHelper.GetHostPort());                       
                    }
                    #endregion
                    result.msg = "修改卡包信息成功";
                    result.data = dto.Id;
                }
                else
                {
                    result.code = "009902";
                    result.msg = "修改卡包信息失败";
                }
                #endregion
            }
            else
            {
                // The WeChat error message is appended to the failure text so the caller can see
                // WeChat's reason.
                result.code = "150303";
                result.msg = "修改卡包信息失败！" + errorMessage.errmsg;
            }

            // The log entry is written for both success and failure, using the stored entity.
            CreateLog(null, WxCardPackInfo, ActionsType.Create, I18n.T("修改卡包信息"), result.msg, (byte)result.status);

            return result;
        }

        /// <summary>
        /// 删除微信会员卡
        /// </summary>
        public ToResultJson WeChatCardDelete(string id)
        {
            ToResultJson result = new ToResultJson();
            ErrorMessage errorMessage = new ErrorMessage(0, "");

            // As in WeChatCardUpdate, the Id is looked up only among the current company's cached
            // records.
            WxCardPackage WxCardPackInfo = GetCacheList().FirstOrDefault(p => p.Id == id);
            if (WxCardPackInfo == null)
            {
                return new ToResultJson(0, "150302");
            }

            // Deletion is refused with code 150304 while any non-deleted member of the company
            // still has a WeChat code bound.
            int memCardCount = _MemCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && !string.IsNullOrEmpty(p.WeChatCode)).Count();
            if (memCardCount > 0)
            {
                return new ToResultJson(0, "150304");
            }

            #region 删除微信会员卡
            errorMessage = WxApiHelper.CardDelete(WxCardPackInfo.CompID, WxCardPackInfo.card_id);
            // The local record is removed only after WeChat confirms deletion with errcode 0.
            // Otherwise WeChat's code and message become the result.
            if (errorMessage.errcode == 0)
            {
                _wx_card_packageRepository.Delete(WxCardPackInfo);
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                if (result.status == 1)
                {
                    RemoveCacheList();
                    result.msg = "删除成功";
                }
                else
                {
                    result.code = "009902";
                    result.msg = "删除失败";
                }
            }
            else
            {
                result.status = errorMessage.errcode;
                result.msg = errorMessage.errmsg;
            }
            #endregion

            CreateLog(null, WxCardPackInfo, ActionsType.Create, I18n.T("删除卡包信息"), result.msg, (byte)result.status);

            return result;
        }

        /// <summary>
        /// 根据公司删除微信会员卡记录
        /// </summary>
        public ToResultJson WXCardDelete()
        {
            ToResultJson result = new ToResultJson();
            ErrorMessage errorMessage = new ErrorMessage(0, "");

            // Takes the company's first card package record. The method works without an id and
            // always targets the current company.
            WxCardPackage WxCardPackInfo = GetCacheList().FirstOrDefault(p => p.CompID == _WorkContext.CompID);
            if (WxCardPackInfo == null)
            {
                return new ToResultJson(0, "150302");
            }

            // Every bound member has its WeChat code cleared; these updates are staged and
            // committed together with the record deletion below.
            List<MemCard> memCards = _MemCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && !string.IsNullOrEmpty(p.WeChatCode));
            if (memCards.Count() > 0)
            {
                foreach (MemCard item in memCards)
                {
                    item.WeChatCode = "";
                    _MemCardRepository.Update(item);
                }
            }

            #region 删除微信会员卡
            // The local record is deleted and committed whether or not CardDelete succeeded; its
            // returned message is assigned but not inspected.
            errorMessage = WxApiHelper.CardDelete(WxCardPackInfo.CompID, WxCardPackInfo.card_id);
            _wx_card_packageRepository.Delete(WxCardPackInfo);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                RemoveCacheList();
                result.msg = "删除成功";
            }
            else
            {
                result.code = "009902";
                result.msg = "删除失败";
            }

            #endregion

            CreateLog(null, WxCardPackInfo, ActionsType.Create, I18n.T("删除卡包信息"), result.msg, (byte)result.status);

            return result;
        }

        /// <summary>
        /// 更新微信卡包信息
        /// </summary>
        /// <param name="memCard">会员</param>
        /// <param name="logs">积分记录</param>
        /// <param name="memLevel">等级信息</param>
        /// <param name="memAccountInfo">会员账户</param>
        /// <param name="hostUrl">根URL</param>
        public void UpdateCardPointInfo(MemCard memCard, List<PointLog> logs, MemberLevel memLevel, MemberAccount memAccountInfo, string hostUrl = "")
        {
            try
            {
                //获取卡包信息
                weChatCardInfo = _GarvetraDapperWriteHelper.Instance.Single<WxCardPackage>("wx_card_package", " CompID=" + memCard.CompID, "*");
                // The card package was read by CompID through the ConnectString helper. Nothing is
                // pushed unless the company has a card, the member has a WeChat code and there is
                // at least one point log; a null logs list would throw and be logged below.
                if (weChatCardInfo != null && !string.IsNullOrEmpty(memCard.WeChatCode) && logs.Count > 0)
                {
                    // The arguments are kept in instance fields because the thread entry point
                    // UpdateWeChatInfoSync takes no parameters.
                    memInfo = memCard;
                    pLogs = logs;
                    levelInfo = memLevel;
                    memAccount = memAccountInfo;
                    // An empty hostUrl falls back to the current request's host and port, read
                    // here on the calling thread.
                    url = string.IsNullOrEmpty(hostUrl) ? WebHelper.GetHostPort() : hostUrl;

                    // MemberwiseClone makes a shallow copy, so the thread reads its own field
                    // references. A later call on this instance that reassigns the fields does not
                    // change what the running thread sends; the objects themselves are still
                    // shared.
                    WxCardPackageService snapshot = (WxCardPackageService)MemberwiseClone();
                    System.Threading.Thread m_thread = new System.Threading.Thread(new System.Threading.ThreadStart(snapshot.UpdateWeChatInfoSync));
                    // As a background thread it does not keep the process alive, and any sync
                    // still running at shutdown is abandoned.
                    m_thread.IsBackground = true;
                    m_thread.Start();
                }
            }
            catch (Exception ex)
            {

                // Only failures before the thread starts are caught here. Errors inside the thread
                // are logged by UpdateWeChatInfoSync itself.
                LoggerHelper.Error("卡包信息更新失败，失败原因：" + ex.Message, ex);
            }
        }
        #endregion
        #region 积分含等级信息同步
        /// <summary>
        /// 积分含等级信息同步
        /// </summary>
        public void UpdateWeChatInfoSync()
        {
            try
            {
                // One WeChat update is sent per log entry, each carrying that entry's change and
                // description as the bonus record.
                foreach (PointLog item in pLogs)
                {
                    StringBuilder jsonpLog = new StringBuilder();
                    jsonpLog.Append("{");
                    jsonpLog.AppendFormat("\"code\": \"{0}\",", JsonText(memInfo.WeChatCode));
                    jsonpLog.AppendFormat("\"card_id\": \"{0}\",", JsonText(weChatCardInfo.card_id));
                    // The change is the difference between the log's end and start points. For
                    // example, StartPoint 100 and EndPoint 150 send add_bonus "50", and a
                    // deduction gives a negative number.
                    jsonpLog.AppendFormat("\"add_bonus\": \"{0}\",", item.EndPoint - item.StartPoint);
                    jsonpLog.AppendFormat("\"record_bonus\": \"{0}\",", JsonText(item.ChangeInfo));
                    // If either display field uses the level code "4", the current level name from
                    // levelInfo is sent in that field and the other field is blanked.
                    string custom_field1 = weChatCardInfo.custom_field1, custom_field2 = weChatCardInfo.custom_field2;//默认显示栏位
                    if (custom_field1 == "4")
                    {
                        jsonpLog.AppendFormat("\"custom_field_value1\": \"{0}\",", JsonText(levelInfo.LevelName));
                        jsonpLog.AppendFormat("\"custom_field_value2\": \"\",", string.Empty);
                    }
                    if (custom_field2 == "4")
                    {
                        jsonpLog.AppendFormat("\"custom_field_value1\": \"\",", string.Empty);
                        jsonpLog.AppendFormat("\"custom_field_value2\": \"{0}\",", JsonText(levelInfo.LevelName));
                    }
                    // notify_optional is written with a trailing comma like every other property.
                    // The following line cuts that last character and appends the closing brace.
                    jsonpLog.Append("\"notify_optional\":{\"is_notify_bonus\": false,\"is_notify_balance\": false,\"is_notify_custom_field1\":false},");
                    string memJsonlog = jsonpLog.ToString().Substring(0, jsonpLog.ToString().Length - 1) + "}";
                    WxApiHelper.WxUpdateUser(memInfo.CompID, memJsonlog, url);                    
                }

                // After the per-log updates, one final call sets the absolute bonus to the member
                // account's current points.
                StringBuilder json = new StringBuilder();
                json.Append("{");
                json.AppendFormat("\"code\": \"{0}\",", JsonText(memInfo.WeChatCode));
                json.AppendFormat("\"card_id\": \"{0}\",", JsonText(weChatCardInfo.card_id));
                // bonus is included only when there were logs; otherwise the message carries just
                // code and card_id.
                if (pLogs.Count > 0)
                {
                    json.AppendFormat("\"bonus\": \"{0}\",", memAccount.Point);
                }
                json.Append("\"notify_optional\":{\"is_notify_bonus\": false,\"is_notify_balance\": false,\"is_notify_custom_field1\":false},");
                string memJson = json.ToString().Substring(0, json.ToString().Length - 1) + "}";
                WxApiHelper.WxUpdateUser(memInfo.CompID, memJson, url);
            }
            catch (Exception ex)
            {
                // Exceptions stop the remaining updates; the company and member ids are logged for
                // tracing.
                LoggerHelper.Error (string.Format("卡包信息更新失败Sync CompId={0} MemId={1}，失败原因：{2}",memInfo.CompID,memInfo.Id,ex.Message), ex);
            }
        }
        #endregion
        #region 等级信息同步
        /// <summary>
        /// 积分等级信息同步
        /// </summary>
        /// <param name="memCard">会员</param>
        /// <param name="memLevel">等级信息</param>
        public void UpdateWeChatInfoLevel(MemCard memCard, MemberLevelDto memLevel)
        {
            try
            {
                // The card package is read through the repository by the member's company, not
                // from the cache.
                weChatCardInfo = _wx_card_packageRepository.Find(p => p.CompID == memCard.CompID);
                // Nothing is sent when the company has no card or the member has no WeChat code.
                if (weChatCardInfo != null && !string.IsNullOrEmpty(memCard.WeChatCode))
                {
                    StringBuilder json = new StringBuilder();
                    json.Append("{");
                    json.AppendFormat("\"code\": \"{0}\",", JsonText(memCard.WeChatCode));
                    json.AppendFormat("\"card_id\": \"{0}\",", JsonText(weChatCardInfo.card_id));
                    string custom_field1 = weChatCardInfo.custom_field1, custom_field2 = weChatCardInfo.custom_field2;//默认显示栏位
                    // The level name goes into whichever display field uses the level code "4".
                    // With neither field on that code, the message holds only code and card_id.
                    if (custom_field1 == "4")
                    {
                        json.AppendFormat("\"custom_field_value1\": \"{0}\",", JsonText(memLevel.LevelName));
                        json.AppendFormat("\"custom_field_value2\": \"\"", string.Empty);
                    }
                    if (custom_field2 == "4")
                    {
                        json.AppendFormat("\"custom_field_value1\": \"\",", string.Empty);
                        json.AppendFormat("\"custom_field_value2\": \"{0}\"", JsonText(memLevel.LevelName));
                    }
                    json.Append("}");
                    // The callback base is the url field; in this method it is set only when an
                    // earlier UpdateCardPointInfo call on the same instance assigned it.
                    WxApiHelper.WxUpdateUser(_WorkContext.CompID, json.ToString(), url);
                }
            }
            catch (Exception ex)
            {
                // Only the message text is logged here, not the exception object.
                LoggerHelper.Error("卡包信息更新失败，失败原因：" + ex.Message);
            }
        }
        #endregion
        #region 缓存接口
        /// <summary>
        /// 获取缓存公司所有会员卡包
        /// </summary>
        /// <returns>返回会员卡包实体列表</returns>
        public List<WxCardPackage> GetCacheList()
        {
            // The cache key is derived from the lowercased company code. For example, CompCode
            // "ABC" gives "abc:WxCardPackage:All". A miss calls GetList and stores its result
            // under that key.
            return Luck.Garvetra.Core.LuckCache.CacheInstance.Get(string.Format("{0}:WxCardPackage:All", _WorkContext.CompCode.ToLower()), () => GetList());
        }

        /// <summary>
        /// 清除会员卡包的缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // Every successful create, update and delete calls this after committing, so readers
            // do not keep serving stale card data.
            Luck.Garvetra.Core.LuckCache.CacheInstance.Remove(string.Format("{0}:WxCardPackage:All", _WorkContext.CompCode.ToLower()));
        }

        /// <summary>
        /// 查询会员卡包列表
        /// </summary>
        private List<WxCardPackage> GetList()
        {
            // Loads every card package row whose CompID equals the current company's.
            return _wx_card_packageRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }

        /// <summary>
        /// 转义为JSON字符串内容（不含引号）
        /// </summary>
        private static string JsonText(object value)
        {
            // JsonConvert.ToString produces a quoted, escaped JSON string literal, and the outer
            // quotes are removed so callers can place the text inside their own quotes. For
            // example, a"b becomes a\"b. A null value becomes the empty string through
            // Convert.ToString.
            string quoted = JsonConvert.ToString(Convert.ToString(value));
            return quoted.Substring(1, quoted.Length - 2);
        }
        #endregion
    }
}
