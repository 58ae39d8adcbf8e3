/*
 * Exposes HTTP POST actions on the general interface controller for receipt printing, notice and
 * logout settings, the Alipay applet ad flag and speech-synthesis configuration. Each action reads
 * its input from request properties set before it runs. Most actions take a ChainWorkContext from
 * "ApiWorkContext" and return 009901 when it is absent, then hand the work to an application
 * service (CompService, BusinessService, ShopPrintTemplateService and others). The two anonymous
 * actions build or skip the context themselves. Every result is a ToResultJson: status 1 with
 * "000000" on success, status 0 with an error code otherwise.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using ValidationCodeModel = Luck.Garvetra.Application.ValidationCodeModel;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Garvetra.WindowsService;
using Newtonsoft.Json;
using Luck.Weixin.Application;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 从新方法获取打印内容
        /// </summary>
        [HttpPost]
        [Anonymous]
        [LimitCheck]
        public ToResultJson NewPrintTicket([FromBody]string param_style)
        {
            // Any exception here, including a failed parameter conversion or a service error, is
            // rethrown as a CustomValidException carrying code 009901 and the caught exception's
            // InnerException.
            try
            {
                // Parameters are already parsed into a string dictionary under
                // "ApiActionParameters"; this action casts it directly instead of deserializing
                // JSON as SaveCompLogout does.
                var paramdto = (Dictionary<string, string>)base.Request.Properties["ApiActionParameters"];
                var entity = paramdto.ConvertToEntity<PrintTicketParamDto>();

                if (entity == null)
                {
                    return new ToResultJson(0, "009901");
                }
                if (string.IsNullOrWhiteSpace(entity.OrderID))
                {
                    return new ToResultJson(0, "009904", "订单ID不能为空");
                }
                if (string.IsNullOrWhiteSpace(entity.CompCode))
                {
                    return new ToResultJson(0, "009904", "企业号不能为空");
                }
                var compService = new CompService();
                var comp = compService.RefreshCompInfoByCode(entity.CompCode.Trim());

                // The checks run in order, so the first failure decides the code. For example,
                // SystemType 3 with CompStatus 2 passes this check and DbState 0 passes the next,
                // but the third check returns 100002.
                if (comp == null || comp.SystemType != 3 || comp.CompStatus == 0)
                {
                    return new ToResultJson(0, "100001");
                }
                if (comp.DbState != 0)
                {
                    return new ToResultJson(0, "000004");
                }
                if (comp.CompStatus != 1)
                {
                    return new ToResultJson(0, "100002");
                }
                // This anonymous action has no context from the request, so one is built from the
                // company and shop before BusinessService is constructed from this._WorkContext on
                // the next line.
                BuildWorkContext(comp, entity.ShopID);

                var buss = new BusinessService(this._WorkContext);
                return buss.NewPrintTicket(entity);

            }
            catch (Exception ex)
            {
                throw new Filters.CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }

        }

        /// <summary>
        /// 获取logo和二维码
        /// </summary>
        [HttpPost]
        public ToResultJson FindTicketLogoAndQRCode([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            string logo = "";
            string qrcode = "";
            try
            {
                // A null template or any exception leaves logo and qrcode as empty strings.
                // Failures are only logged, so the caller still gets status 1 with empty values.
                var result = new ShopPrintTemplateService(this._WorkContext).FindTicketTemplateInfo();
                if (result != null)
                {
                    logo = result.logo.value;
                    qrcode = result.qrcode.value;
                }
            }
            catch (Exception exp)
            {

                LoggerHelper.Error("获取小票打印LOGO与二维码异常" + exp.Message, exp);
            }
            return new ToResultJson(1, "000000")
            {
                data = new
                {
                    logo = logo,
                    qrcode = qrcode
                }
            };
        }

        [HttpPost]
        public ToResultJson GetWssInfo()
        {
            try
            {
                this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
                if (this._WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                // The flag is true when the company has collect-money info and its notice config
                // has IsProgram 1. Otherwise the venue setting is checked, and IsOpenNotice 1 also
                // sets it. Example: no collect-money info, IsOpenNotice 1 gives true.
                bool flag = false;
                if (new AppletCommService().FindCollectMoneyListInfo(_WorkContext.CompID) != null)
                {
                    var cfgLists = new MpOrderNoticeService(_WorkContext).GetByUser();
                    if (cfgLists != null && cfgLists.IsProgram == 1)
                    {
                        flag = true;
                    }
                }
                if (!flag)
                {
                    var element = new VenueSettingService(_WorkContext).GetOne();
                    if (element.IsOpenNotice == 1)
                    {
                        flag = true;
                    }
                }
                return new ToResultJson(1, "000000")
                {
                    data = flag
                };
            }
            catch (Exception ex)
            {
                throw new Filters.CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }

        }

        [HttpPost]
        public ToResultJson GetCompLogoutState()
        {
            ToResultJson resultJson = new ToResultJson(1, "000000");
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The logout state value from CompService is passed to the caller unchanged as data.
            var data = new CompService().GetCompLogoutState(_WorkContext.CompID);
            resultJson.data = data;
            return resultJson;
        }

        [HttpPost]
        public ToResultJson SaveCompLogout()
        {
            ToResultJson resultJson = new ToResultJson(1, "000000");
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Here the parameters are read by calling ToString on the stored property and
            // deserializing the text as a JSON object of string pairs.
            Dictionary<string, string> args = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string Mobile = string.Empty;
            string Code = string.Empty;
            // Validation order: a missing or empty Mobile gives 990006, a badly formed number
            // 990007, and a missing Code 990018.
            if (!args.TryGetValue("Mobile", out Mobile) || string.IsNullOrEmpty(Mobile))
            {
                return new ToResultJson(0, "990006");
            }
            if (!string.IsNullOrEmpty(Mobile) && !Mobile.IsMobile())
            {
                return new ToResultJson(0, "990007");
            }
            if (!args.TryGetValue("Code", out Code) || string.IsNullOrEmpty(Code))
            {
                return new ToResultJson(0, "990018");

            }
            // Codes are cached per mobile under "validationcode:{Mobile}". A missing cache entry
            // and a mismatched code both give 990019.
            ValidationCodeModel model = LuckCache.CacheInstance.Get<ValidationCodeModel>(string.Format("validationcode:{0}", Mobile));
            if (model == null || Code != model.Code)
            {
                return new ToResultJson(0, "990019");
            }
            if (model != null)
            {
                // The code expires once the current ToLongValue time exceeds PreSendTime by more
                // than 500 in the same units.
                if ((DateTime.Now.ToLongValue() - model.PreSendTime) > 500)
                {
                    return new ToResultJson(0, "990020", "验证码已过期，请重新获取");
                }
                else
                {
                    if (model.State == 1)
                    {
                        return new ToResultJson(0, "990020", "验证码已使用，请重新获取");
                    }
                    // The code is marked used and written back to the cache before the logout
                    // state is checked. A request later rejected with 009910 therefore still
                    // consumes the code.
                    model.State = 1;
                    LuckCache.CacheInstance.Add(string.Format("validationcode:{0}", Mobile), model);
                }
            }
            var data = new CompService().GetCompLogoutState(_WorkContext.CompID);
            // Logout state 0 or 1 blocks the request. Any other value goes on to SaveCompLogout,
            // and the prebuilt success result is returned.
            if (data == 0 || data == 1)
            {
                return new ToResultJson(0, "009910");
            }
            new CompService().SaveCompLogout(_WorkContext.CompID);
            return resultJson;
        }

        /// <summary>
        /// 查询支付宝广告小程序是否展示
        /// </summary>
        [HttpPost]
        public ToResultJson QueryAliPayAppletAdIsShow([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                var compService = new CompService();
                // The service builds the whole ToResultJson, so this action adds only the context
                // check and the exception wrapping.
                return compService.QueryAliPayAppletAdIsShow(_WorkContext.CompID);

            }
            catch (Exception ex)
            {
                throw new Filters.CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }


        /// <summary>
        /// 更新支付宝广告小程序是否展示
        /// </summary>
        [HttpPost]
        public ToResultJson UpdateAliPayAppletAdIsShow([FromBody]string param_style)
        {
            this._WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (this._WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                Dictionary<string, string> args = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string operateType = string.Empty;
                // TryGetValue leaves operateType null when the key is missing, and the empty check
                // below catches that case.
                args.TryGetValue("OperateType", out operateType);
                if (string.IsNullOrEmpty(operateType))
                {
                    return new ToResultJson(0, "009901", "请输入操作类型");
                }
                var compService = new CompService();
                // int.Parse throws on non-numeric text. For example, OperateType "abc" raises a
                // FormatException, which the catch turns into a CustomValidException with code
                // 009901.
                return compService.UpdateAliPayAppletAdIsShow(int.Parse(operateType), _WorkContext.CompID);

            }
            catch (Exception ex)
            {
                throw new Filters.CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        [HttpPost]
        [Anonymous]
        public ToResultJson GetSpeechSynthesis([FromBody] string param_style)
        {
            // This anonymous action needs no work context and casts the parsed parameter
            // dictionary directly.
            Dictionary<string, string> args = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
            try
            {
                string name = string.Empty;
                // A missing or empty "package" value returns 009908 before any service call.
                if (!args.TryGetValue("package", out name) || string.IsNullOrEmpty(name))
                {
                    return new ToResultJson(0, "009908", "包名不能为空");

                }
                CompService.Speech result = new CompService().GetSpeech(name);
                return new ToResultJson(1, "000000", "操作成功", result);
            }
            catch (Exception ex)
            {
                // Unlike the other actions, exceptions here are logged and answered with a 009901
                // result instead of being rethrown.
                LoggerHelper.Error("百度语音合成配置接口（GetSpeechSynthesis）异常："+ ex.Message, ex);
                return new ToResultJson(0, "009901");
            }

        }

    }

}
