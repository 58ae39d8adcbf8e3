/*
 * Serves POST actions for freight rule templates, recharge settings, a promotion QR code, WeChat
 * member cards and member registration settings. Each action first loads the per-request
 * ChainWorkContext from Request.Properties["ApiWorkContext"] into the shared _WorkContext member,
 * and answers status 0 with code 009901 when it is null. It then reads its arguments from the JSON
 * text in Request.Properties["ApiActionParameters"] and hands the work to a service built with
 * that context. Results are either wrapped in a new ToResultJson or returned exactly as the
 * service produced them.
 */
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.WeChat;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Web.Http;


namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 获取运费模板
        /// </summary>
        [HttpPost]
        public ToResultJson GetFreightTemplateForSelect()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // The full template list is returned unpaged, with no parameters read.
            var result = new ToResultJson() { status = 1, code = "000000", data = new WxFreightRulesTemplateService(_WorkContext).GetWxFreightRulesTemplateInfoAll() };

            return result;
        }
        /// <summary>
        /// 获取运费模板
        /// </summary>
        [HttpPost]
        public ToResultJson GetFreightTemplateList()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string pageString = string.Empty;
            string pagesizeString = string.Empty;

            int page = 0, pagesize = 0;

            // An absent or empty Page defaults to 1 and Rows to 20. Any other text must parse as
            // an int or the action returns 990001 or 990002. Zero or negative values are not
            // rejected and reach the service as given.
            if (!param.TryGetValue("Page", out pageString) || string.IsNullOrEmpty(pageString))
                pageString = "1";
            if (!param.TryGetValue("Rows", out pagesizeString) || string.IsNullOrEmpty(pagesizeString))
                pagesizeString = "20";

            if (!int.TryParse(pageString, out page))
                return new ToResultJson(0, "990001");
            if (!int.TryParse(pagesizeString, out pagesize))
                return new ToResultJson(0, "990002");


            int total = 0;
            // total is filled by the service through out and returned beside the rows, so a client
            // can work out the page count, for example 45 templates at 20 rows give 3 pages.
            var tpyeList = new WxFreightRulesTemplateService(_WorkContext).GetWxFreightRulesTemplatePage(page, pagesize, out total);
            // Unlike the other actions here, this success result sets no code.
            var result = new ToResultJson() { status = 1, data = new { total = total, rows = tpyeList } };

            return result;
        }

       /// <summary>
        /// 保存运费模板
       /// </summary>
        [HttpPost]
        public ToResultJson SaveFreightTemplate()
        {

            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // Values are read as object so that ServiceArea can arrive as a JSON array or object
            // and be written back as JSON text below.
            var param = JsonConvert.DeserializeObject<Dictionary<string, object>>(Request.Properties["ApiActionParameters"].ToString());
            dynamic id = string.Empty;
            // Id is optional. When it is missing, TryGetValue leaves id null.
            param.TryGetValue("Id", out id);
            dynamic templateName = string.Empty;
            // TemplateName, FreightTemplate and ServiceArea are only checked for presence, so an
            // explicit null or empty value still passes this check.
            if (!param.TryGetValue("TemplateName", out templateName))
                return new ToResultJson(0, "009901");
            dynamic freightTemplate = string.Empty;
            if (!param.TryGetValue("FreightTemplate", out freightTemplate))
                return new ToResultJson(0, "009901");
            dynamic serviceArea = string.Empty;
            if (!param.TryGetValue("ServiceArea", out serviceArea))
                return new ToResultJson(0, "009901");
            dynamic createTime = string.Empty;
            param.TryGetValue("CreateTime", out createTime);


            var dto = new WxFreightRulesTemplateDto();
            dto.Id = id;
            dto.TemplateName = templateName;
            // FreightTemplate may arrive as a number or as numeric text. Convert.ToInt32 throws on
            // text that is not an integer, and nothing here catches it.
            dto.FreightTemplate = Convert.ToInt32(freightTemplate);
            // ServiceArea is kept as serialized JSON text, for example the array [1,2] becomes
            // "[1,2]".
            dto.ServiceArea = JsonConvert.SerializeObject(serviceArea);
            long createTimeLong = 0;
            // CreateTime is applied only when its text parses as a long. Otherwise the DTO keeps
            // its default value.
            if (long.TryParse(Convert.ToString(createTime), out createTimeLong))
                dto.CreateTime = createTimeLong;          


            // The service result is returned directly, so its status and code reach the caller
            // unchanged.
            return new WxFreightRulesTemplateService(_WorkContext).SaveWxFreightRulesTemplateInfo(dto);
        }

        /// <summary>
        /// 根据ＩＤ获取运费模板
        /// </summary>
        [HttpPost]
        public ToResultJson GetFreightTemplateByID()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;

            // Both a missing Id and an empty Id return 990003.
            if (!param.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(0, "990003");

            var result = new ToResultJson() { status = 1, code = "000000", data = new WxFreightRulesTemplateService(_WorkContext).GetWxFreightRulesTemplateInfo(id) };

            return result;
        }

        /// <summary>
        /// 删除运费模板
        /// </summary>
        [HttpPost]
        public ToResultJson DeleteFreightTemplate()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;

            if (!param.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(0, "990003");



            // The delete result is nested as data inside an outer success, so the outer status is
            // 1 even if the service reports a failure.
            return new ToResultJson() { status = 1, code = "000000", data = new WxFreightRulesTemplateService(_WorkContext).DelWxFreightRulesTemplateInfo(id) };
        }

        /// <summary>
        /// 获取充值设置
        /// </summary>
        [HttpPost]
        public ToResultJson GetRechargeSetting()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var setting = new WxRechargeSettingService(_WorkContext).GetModel();

            return new ToResultJson() { status = 1, code = "000000", data = setting };
        }

        /// <summary>
        /// 保存充值信息
        /// </summary>
        [HttpPost]
        public ToResultJson SaveRechargeSetting()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // The whole parameter object goes to Save with no null check.
            var param = JsonConvert.DeserializeObject<WxRechargeSettingInputDto>(Request.Properties["ApiActionParameters"].ToString());

            return new WxRechargeSettingService(_WorkContext).Save(param);
        }

        /// <summary>
        /// 获取推广二维码
        /// </summary>
        [HttpPost]
        public ToResultJson GetShowQrCode()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string url = string.Empty;

            // The URL must be absolute and its host must be exactly mp.weixin.qq.com, otherwise
            // 990001 is returned before any request is made.
            if (!param.TryGetValue("url", out url) || string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out Uri qrCodeUri) || qrCodeUri.Host != "mp.weixin.qq.com")
            {
                return new ToResultJson(0, "990001");
            }
            HttpWebResponse response = HttpWebResponseUtility.CreateGetHttpResponse(url, null, null, null);
            byte[] imagebyte = null;

            // imagebyte is filled only when the remote server answers 200 OK.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                Stream backstream = response.GetResponseStream();
                MemoryStream ms = new MemoryStream();
                byte[] buffer = new byte[2048];
                int num;
                // The response body is copied into memory in chunks of up to 2048 bytes until Read
                // returns 0.
                while ((num = backstream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, num);
                }
                imagebyte = ms.ToArray();
            }


            // The image is stored under folder type 3 for this company with the fixed name
            // showqrcode.jpg, passed as base64.
            var showqrcode = LuckObjectStorage.ObjectStorageInstance.GetFolderUrl(3, _WorkContext.CompID, "showqrcode.jpg", Convert.ToBase64String(imagebyte));
                      

            // ImageDomain is returned next to the stored path so the client can build a full image
            // address.
            return new ToResultJson() { status = 1, data = new { showqrcode = showqrcode, weChatDomain = _WorkContext.ImageDomain } };
        }

        /// <summary>
        /// 微信会员卡_删除
        /// </summary>
        [HttpPost]
        public ToResultJson WeChatDelete()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;

            // The key here is lowercase id, and its absence returns 990001 rather than the 990003
            // used by the template actions.
            if (!param.TryGetValue("id", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(0, "990001");

            return new WxCardPackageService(_WorkContext).WeChatCardDelete(id);
        }


        /// <summary>
        /// 微信会员卡_创建
        /// </summary>
        [HttpPost]
        public ToResultJson WeChatCardCreate()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var param = JsonConvert.DeserializeObject<WxCardPackageCreateDto>(Request.Properties["ApiActionParameters"].ToString());

            return new WxCardPackageService(_WorkContext).Create(param);
        }


        /// <summary>
        /// 微信会员卡_更新
        /// </summary>
        [HttpPost]
        public ToResultJson WeChatCardUpdate()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var param = JsonConvert.DeserializeObject<WxCardPackageDto>(Request.Properties["ApiActionParameters"].ToString());

            // Every forward slash in prerogative and description is turned into a backslash before
            // the update, so "a/b" is sent as "a\b".
            param.prerogative = param.prerogative.Replace("/", @"\");
            param.description = param.description.Replace("/", @"\");

            return new WxCardPackageService(_WorkContext).WeChatCardUpdate(param);
        }

        /// <summary>
        /// 微信会员卡_读取卡详情
        /// </summary>
        [HttpPost]
        public ToResultJson GetWeChatCardInfo()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            var result=new WxCardPackageService(_WorkContext).GetWeChatCardInfo();

            // A missing card is answered with status 0 and the message that it is not set, rather
            // than success with empty data.
            if (null == result) return new ToResultJson { status = 0, code = "009901", msg = "未设置" };

            // The open-card link joins the WeChatDomain app setting with an authorize path whose
            // query carries the company ID, type MemCard, the target action and the card_id. An
            // absent setting leaves a link that starts with "/ThirdOAuth2".
            var opencardid = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/Authorize?WeChatCompID=" + _WorkContext.CompID.ToString() + "&type=MemCard&action=WeChatCardOpenCardView&opencardid=" + result.card_id;

            return new ToResultJson { status = 1, code = "000000", data = new { cardInfo = result, weChatImageDomain = _WorkContext.ImageDomain, opencardid = opencardid } };
        }

        /// <summary>
        ///会员注册页面获取注册项
        /// </summary>
        [HttpPost]
        public ToResultJson GetMemberCustomField()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");


            var svc = new CustomFieldsService(_WorkContext);

            // Only fields of the Member custom type are requested.
            var resultList = svc.GetCustomFields(CustomTypeEnum.Member, true, true);
            return new ToResultJson() { status = 1, code = "000000", data = resultList };
        }

        /// <summary>
        /// 门店值机信息
        /// </summary>
        [HttpPost]
        public ToResultJson GetWxMemItemSet()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            WxMemRegConfigService svc = new WxMemRegConfigService(_WorkContext);
            ToResultJson result = new ToResultJson();
            // The card settings come from the cache-backed lookup. With no card, MemShop stays
            // empty and MemShopType stays 0.
            WxCard wxCard = new WxCardService(_WorkContext).GetModelByRedis();
            string MemShop = string.Empty;
            int MemShopType = 0;
            if (wxCard != null)
            {
                MemShop = wxCard.MemShop;
                MemShopType = wxCard.MemShopType;
            }
            // Registration config, shop choice, member card details, register type and auth type
            // are all returned in one object, so the page needs a single call.
            result.data = new
            {
              config=  svc.GetWxMemItemSet(),
              MemShopType = MemShopType,
              MemShop = string.IsNullOrWhiteSpace(MemShop) ? _WorkContext.MShopID: MemShop,
              wxMemCard = new WxCardPackageService(_WorkContext).GetWeChatCardInfo(),
              RegisterType = new SysArgumentService(_WorkContext).GetCacheByCompID(false).RegisterType,
              AuthType =_WorkContext.AuthType

            };
            result.status = 1;
            result.code = "000000";
            return result;
        }
    }
}
