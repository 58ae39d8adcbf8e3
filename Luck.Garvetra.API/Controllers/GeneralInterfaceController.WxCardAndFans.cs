/*
 * Serves three POST endpoints of the shared partial controller: saving a WeChat card setup, paging
 * keyword replies, and paging shop member fans. Each call reads the caller's work context from the
 * request properties into the shared _WorkContext field and stops with 009901 when it is null. It
 * then deserializes the JSON stored under "ApiActionParameters" into a dictionary and checks,
 * defaults or converts the values. Finally it builds a service with that context and returns the
 * service's result or a {total, rows} page.
 */
using Luck.Server.Application;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 领取微信卡券
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveWxCard()
        {
            //检查用户身份
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            // A null context fails before any parameter is read; the Properties indexer itself
            // throws if the "ApiWorkContext" key is absent.
            if (_WorkContext == null)
            {

                return new ToResultJson(0, "009901");
            }

          

            // Values are dynamic so nested JSON arrays or objects, such as MemService and MemAcc,
            // stay as tokens instead of being forced into strings.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(Request.Properties["ApiActionParameters"].ToString());

            dynamic BgType = string.Empty;
           
            // All fifteen keys below are required and checked one by one; the first missing key
            // ends the call with 009901. Only presence is tested, so a key sent as null or ""
            // passes.
            if (!dic.TryGetValue("BgType", out BgType))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic BgValue = string.Empty;
            if (!dic.TryGetValue("BgValue", out BgValue))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic MemServiceTitle = string.Empty;
            if (!dic.TryGetValue("MemServiceTitle", out MemServiceTitle))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic MemCenter = string.Empty;
            if (!dic.TryGetValue("MemCenter", out MemCenter))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic MemService = string.Empty;
            // Kept as a raw token here; it is turned back into JSON text when the DTO is built.
            if (!dic.TryGetValue("MemService", out MemService))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic MemServiceEnable = string.Empty;
            if (!dic.TryGetValue("MemServiceEnable", out MemServiceEnable))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic MemAccTitle = string.Empty;
            if (!dic.TryGetValue("MemAccTitle", out MemAccTitle))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic MemAccEnable = string.Empty;
            if (!dic.TryGetValue("MemAccEnable", out MemAccEnable))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic MemAcc = string.Empty;
            if (!dic.TryGetValue("MemAcc", out MemAcc))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic MemLevlTitle = string.Empty;
            if (!dic.TryGetValue("MemLevlTitle", out MemLevlTitle))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic MemLevlEnable = string.Empty;
            if (!dic.TryGetValue("MemLevlEnable", out MemLevlEnable))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic ShopTitel = string.Empty;
            if (!dic.TryGetValue("ShopTitel", out ShopTitel))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic ShopEnable = string.Empty;
            if (!dic.TryGetValue("ShopEnable", out ShopEnable))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic MemGrowthTitle = string.Empty;
            if (!dic.TryGetValue("MemGrowthTitle", out MemGrowthTitle))
            {
                return new ToResultJson(0, "009901");
            }

            dynamic MemGrowthEnable = string.Empty;
            if (!dic.TryGetValue("MemGrowthEnable", out MemGrowthEnable))
            {
                return new ToResultJson(0, "009901");
            }

            // BgType and every *Enable value go through Convert.ToInt32, so 1 or "1" becomes 1 and
            // "yes" throws a FormatException. MemService and MemAcc are re-serialized, so an
            // incoming [{"a":1}] is stored as the text [{"a":1}].
            WxCardInputDto modal = new WxCardInputDto() { BgType = Convert.ToInt32(BgType), BgValue = BgValue, MemCenter = MemCenter,MemServiceTitle= MemServiceTitle,
                MemService = Newtonsoft.Json.JsonConvert.SerializeObject(MemService), MemServiceEnable= Convert.ToInt32(MemServiceEnable),MemAccTitle=MemAccTitle,MemAccEnable= Convert.ToInt32(MemAccEnable),
                MemAcc= Newtonsoft.Json.JsonConvert.SerializeObject(MemAcc),MemLevlTitle= MemLevlTitle,MemLevlEnable= Convert.ToInt32(MemLevlEnable),ShopTitel= ShopTitel, ShopEnable= Convert.ToInt32(ShopEnable),
                MemGrowthTitle= MemGrowthTitle, MemGrowthEnable= Convert.ToInt32(MemGrowthEnable) };
          
            // The service gets the same checked context, and its Save result is returned
            // unchanged.
            WxCardService service = new WxCardService(_WorkContext);

           return service.Save(modal);
        }

        /// <summary>
        /// 微信规则关键词回复查询
        /// </summary>
        /// <param name="Key">备注名称</param>
        /// <param name="Type">消息类型：1文本，2图文，3图片，4语音</param>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetWxSelReplyPageList([FromBody]string param_style)
        {
            //检查用户身份
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {

                return new ToResultJson(0, "009901");
            }
            // Values are read as plain strings here. When TryGetValue misses, it sets the out
            // variable to null, so an absent Key or Type reaches the service as null rather than
            // the empty string it was initialised to.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string KEY = string.Empty;
            dic.TryGetValue("Key", out KEY);

            string TYPE = string.Empty;
            dic.TryGetValue("Type", out TYPE);

            string PAGE = string.Empty;
            string ROWS = string.Empty;
            int INTPAGE = 0;
            int INTROWS = 0;

            // A missing or empty page becomes 1 and missing rows becomes 10, so {"page":""} asks
            // for page 1. There is no range check, so 0 or negative numbers pass to the service.
            if (!dic.TryGetValue("page", out PAGE) || string.IsNullOrEmpty(PAGE))
            {
                PAGE = "1";
            }

            if (!dic.TryGetValue("rows", out ROWS) || string.IsNullOrEmpty(ROWS))
            {
                ROWS = "10";
            }
            // Non-numeric paging text such as "abc" fails with 990001 for page or 990002 for rows.
            if (!int.TryParse(PAGE, out INTPAGE))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(ROWS, out INTROWS))
            {
                return new ToResultJson(0, "990002");
            }
            int ROWCOUNT = 0;
            // The service returns only the requested page in lst and reports the full match count
            // through ROWCOUNT.
            List<WxReplyMaterialDto> lst = new WxReplyMaterialService(_WorkContext).GetWxSelReplyMaterialTableData(KEY, TYPE, INTPAGE, INTROWS,out ROWCOUNT);
            // Wrapped as {total, rows} so a pager can show the total next to the current page.
            object data = new
            {
                total = ROWCOUNT,

                rows = lst

            };
            return new ToResultJson(1, "000000", "操作成功", data);
        }


        /// <summary>
        /// 获取商城会员列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetUserFansList()
        {
            //检查用户身份
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {

                return new ToResultJson(0, "009901");
            }


            // Same reading and paging rules as the reply list, except that rows defaults to 20.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string PAGE = string.Empty;
            string ROWS = string.Empty;
            int INTPAGE = 0;
            int INTROWS = 0;

            if (!dic.TryGetValue("page", out PAGE) || string.IsNullOrEmpty(PAGE))
            {
                PAGE = "1";
            }

            if (!dic.TryGetValue("rows", out ROWS) || string.IsNullOrEmpty(ROWS))
            {
                ROWS = "20";
            }
            if (!int.TryParse(PAGE, out INTPAGE))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(ROWS, out INTROWS))
            {
                return new ToResultJson(0, "990002");
            }
            string NickName = string.Empty;
            // Filters that are absent stay null, because a failed TryGetValue overwrites the
            // empty-string start value.
            dic.TryGetValue("NickName", out NickName);

            string Province = string.Empty;
            dic.TryGetValue("Province", out Province);//省份

            string Sex = string.Empty;
            dic.TryGetValue("Sex", out Sex);//性别

            string sort = string.Empty;
            dic.TryGetValue("sort", out sort);
            WxUserFansFilterDto modal = new WxUserFansFilterDto();
            modal.NickName = NickName;
            modal.Province = Province;
            // Sex is set only when non-empty and must be numeric; a value such as "male" throws a
            // FormatException, and an omitted Sex leaves the DTO's default.
            if (!string.IsNullOrEmpty(Sex))
            {
                modal.Sex = Convert.ToInt32(Sex);
            }
            int ROWCOUNT = 0;
            // sort is passed through unchanged and may be null.
            List<WxUserFansOutputDto> lst = new WxUserFansService(_WorkContext).GetList(INTPAGE, INTROWS, out ROWCOUNT, modal, sort);
            // Success sets only status and data, unlike the reply list, which also passes a code
            // and a message.
            return new ToResultJson()
            {
                status = 1,
                data = new
                {
                    total = ROWCOUNT,
                    rows = lst
                }
            };
        }
    }
}
