/*
 * Three configuration endpoints for a WeChat member card, each following the same path. Each one
 * first reads the ChainWorkContext stored in the request properties under "ApiWorkContext" and
 * returns code "009901" when that value is null. It then builds its services from that context.
 * AddWxMemItemSet reads its JSON parameters, requires four keys, and writes the settings through
 * three services in turn. GetWxCardModel combines three lookups into one response, and ResetWxCard
 * hands off to the card service.
 */
using Luck.Server.Application;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.WeChat;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 常规接口管理
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        #region cs
        /// <summary>
        /// 会员设置保存
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson AddWxMemItemSet()
        {
            // The null check below only covers a stored null; the indexer is used directly, with
            // no test that the key exists.
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return (new ToResultJson(0, "009901")); //获取Tokne未正确获取
            }
            // The request parameters arrive as one JSON object string. Values nested inside it
            // stay untyped here, as Newtonsoft tokens, numbers or strings.
            Dictionary<string, object> objs = JsonConvert.DeserializeObject<Dictionary<string, object>>(Request.Properties["ApiActionParameters"].ToString());
            // This initial value is always replaced by TryGetValue, which assigns its out
            // parameter in both the found and not-found cases.
            object MemShop = string.Empty;
            if (!objs.TryGetValue("MemShop", out MemShop))
            {
                return (new ToResultJson(0, "009901"));   //参数丢失Err
            }
            object MemShopType = string.Empty;
            if (!objs.TryGetValue("MemShopType", out MemShopType))
            {
                return (new ToResultJson(0, "009901"));   //参数丢失Err
            }
            object RegisterType = string.Empty;
            if (!objs.TryGetValue("RegisterType", out RegisterType))
            {
                return (new ToResultJson(0, "009901"));   //参数丢失Err
            }
            object vipConfigListModel = string.Empty;
            if (!objs.TryGetValue("WxMemRegConfigDto", out vipConfigListModel))
            {
                return (new ToResultJson(0, "009901"));   //参数丢失Err
            }
            // The untyped value for WxMemRegConfigDto is serialized back to JSON text so it can be
            // deserialized into a typed list further down.
            string strJson = JsonConvert.SerializeObject(vipConfigListModel);
            // Convert.ToInt32 accepts a JSON number or a numeric string, so "2" becomes 2. The
            // (string) cast requires MemShop to be a JSON string; a number there throws
            // InvalidCastException.
            global::Luck.Garvetra.DTO.WeChat.WxMemRegInputDto vipConfig = new WxMemRegInputDto()
            {
                MemShopType = Convert.ToInt32(MemShopType),
                MemShop = (string)MemShop,
                RegisterType=Convert.ToInt32(RegisterType)
            };

            // Turns the round-tripped JSON into the list of register-config items. A JSON null
            // gives a null list.
            vipConfig.WxMemRegConfigDto = JsonConvert.DeserializeObject<List<WxMemRegConfigInputDto>>(strJson);
            if (vipConfig == null)
            {
                return (new ToResultJson(0, "151601"));  //入参丢失Err
            }
            WxCardService wxCardService = new WxCardService(this._WorkContext);
            // The shop setting is saved first, then the register type, then the config list. The
            // results of the first two calls are not checked, so the response is whatever the
            // config service returns.
            wxCardService.SaveMemShop(vipConfig.MemShopType, vipConfig.MemShop);//公众号门店

            SysArgumentService sysArgumentService = new SysArgumentService(this._WorkContext);
            sysArgumentService.SetRegisterType(vipConfig.RegisterType);

            WxMemRegConfigService wxMemRegConfigService = new WxMemRegConfigService(this._WorkContext);
            return wxMemRegConfigService.AddWxMemItemSet(vipConfig.WxMemRegConfigDto);
        }

        /// <summary>
        /// 微信卡卷基础设置查询
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetWxCardModel()
        {
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return (new ToResultJson(0, "009901")); //获取Tokne未正确获取
            }
            WxCardService wxCardService = new WxCardService(this._WorkContext);
            WxCard wxCard = wxCardService.GetByModel();

            MemberLevelService memberLevelService = new MemberLevelService(this._WorkContext);
            MemberLevel memberLevel = memberLevelService.MpDefaultLevel();

            ShopInfoService shopInfoService = new ShopInfoService(this._WorkContext);
            ShopInfo shopInfo = shopInfoService.GetByID();
            // Status 1 with code "000000" marks success. The three lookups are returned as they
            // are, including any null values, under fixed property names.
            var result = new ToResultJson()
            {
                status = 1,
                code = "000000",
                data = new
                {
                    WxCard = wxCard,
                    MemberLevel = memberLevel,
                    ShopInfo = shopInfo
                }
            };
            return result;
        }

        /// <summary>
        /// 微信卡卷基础设置重置
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ResetWxCard()
        {
            this._WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return (new ToResultJson(0, "009901")); //获取Tokne未正确获取
            }
            WxCardService wxCardService = new WxCardService(this._WorkContext);
            // The reset result is passed through unchanged as this action's response.
            return wxCardService.ResetWxCard();
        }
        #endregion
    }
}
