/*
 * Handles anonymous company sign-up and the initial data load for a signed-in client.
 * RegCompSendCode checks the mobile, company name and app tag, picks the SMS signature and texts a
 * four-character code. RegCompInfo checks the code cached under validationcode:{Mobile}, marks it
 * used and forwards the sign-up to the management-centre API. GetValidateCode returns a fresh code
 * with its rendered image, and InitData gathers the company's lookup lists, skipping soft-deleted
 * rows and filtering payment codes by client version. Request parameters come from
 * Request.Properties["ApiActionParameters"]; the action's body argument is never read.
 */
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using ValidationCodeModel = Luck.Garvetra.Application.ValidationCodeModel;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 一般性数据接口(验证码，注册信息 等)
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 注册企业帐号发送短信验证码
        /// </summary>
        [HttpPost]
        [Anonymous]
        public ToResultJson RegCompSendCode([FromBody]string param_style)
        {//param_style 区别restful接口请求 参数_style=param

            // The action parameters arrive already parsed in the request properties as a string
            // dictionary, so a missing key is handled by TryGetValue below rather than by model
            // binding.
            Dictionary<string,string> parameters = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
             
            string Mobile =string.Empty;
            if (!parameters.TryGetValue("Mobile", out Mobile))
            {
                // A missing or empty Mobile returns 990006, while a present but badly formed one
                // returns 990007 below, so the two cases give different codes.
                return new ToResultJson(0, "990006");
            }
            if(string.IsNullOrEmpty(Mobile))
            {
                return new ToResultJson(0, "990006");
            }
            if (!string.IsNullOrEmpty(Mobile) && !Mobile.IsMobile())
            {
                return new ToResultJson(0, "990007");
            }
            string CompName = string.Empty;
            if (!parameters.TryGetValue("CompName", out CompName))
            {
                return new ToResultJson(0, "100021");
            }
            if (string.IsNullOrEmpty(CompName))
            {
                return new ToResultJson(0, "100021");
            }


            #region 应用程序验证
            // With the AgentTags setting empty, Split gives a list holding only "", so any
            // supplied non-empty tag is then rejected with 990036.
            List<string> lstAgentTags = Configs.AppSettingsValue("AgentTags", "").Split('|').ToList();

            //应用程序标签，默认 luck 总后台
            string AgentTag = string.Empty;

            // An absent AgentTag falls back to "luck" without being checked against the configured
            // list; only a supplied tag must appear in it.
            if (!parameters.TryGetValue("AgentTag", out AgentTag))
            {
                AgentTag = "luck";
            }
            else
            {
                if (!lstAgentTags.Contains(AgentTag))
                {
                    return new ToResultJson(0, "990036");
                }
            }

            #endregion

            #region 代理商验证

            string AgentAccount = string.Empty;

            parameters.TryGetValue("AgentAccount", out AgentAccount);

            string agentName = string.Empty;
            // The agent's own SMS signature is used only when an AgentAccount is given and the tag
            // is "luck". An unknown account or a blank SmsSign falls back to the default
            // signature. With any other tag the account is ignored and the switch picks the
            // signature by tag.
            if (!string.IsNullOrEmpty(AgentAccount) && AgentTag == "luck")
            {
                Agent agent = new CompService().GetAgentByAccount(AgentAccount);
                if (agent != null && !string.IsNullOrWhiteSpace(agent.SmsSign))
                {
                    agentName = agent.SmsSign;
                }
                else
                {
                    agentName = "云帆信息";
                }


            }
            else
            {
                switch (AgentTag)
                {
                    case "welrelix":
                        agentName = "星桥系统";
                        break;
                    case "jjk":
                        agentName = "明月会员";
                        break;
                    case "ruijie":
                        agentName = "青松会员助手";
                        break;
                    case "luck":
                    // Unlisted tags that passed the AgentTags check share the "luck" signature
                    // through the default branch.
                    default:
                        agentName = "云帆信息";
                        break;
                }
            }
            #endregion

            //注册企业 企业是否存在
            if (new CompService().RefreshCompInfoByCode(Mobile) != null)
            {
                // A company already found for this mobile stops the flow with 100022 before any
                // SMS is sent.
                return new ToResultJson(0, "100022");
            }

            ChainWorkContext workcontext = new ChainWorkContext();
            workcontext.IsHttpAjax = Luck.Common.Utility.WebHelper.IsAjax();
            workcontext.IP = Luck.Common.Utility.WebHelper.GetIP();
            workcontext.Url = Luck.Common.Utility.WebHelper.GetUrl();
            workcontext.UrlReferrer = Luck.Common.Utility.WebHelper.GetUrlReferrer();
            workcontext.SmsAd = Configs.AppSettingsValue("SMSSendCodeAccount", ""); //短信广告头

            // The code goes out only inside the message text. RegCompInfo later compares the
            // submitted Code with the ValidationCodeModel cached under validationcode:{Mobile}.
            string code = Luck.Common.Utility.VerifyHelper.CreateValidateCode(4);
            string mesSms = "您账号注册验证码为：" + code;
            return new DbServerService().SendSmsValidationCode(Mobile, mesSms, agentName);

        }


        /// <summary>
        /// 注册企业
        /// </summary>
        [HttpPost]
        [Anonymous]
        public ToResultJson RegCompInfo([FromBody]string param_style)
        {//param_style 区别restful接口请求 参数_style=param

            Dictionary<string, string> parameters = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];

            string Mobile = string.Empty;
            string Code = string.Empty;
            string RegSourceStr = string.Empty;
            // RegSource defaults to 5 when absent or empty. For example "abc" fails parsing and
            // "7" fails the range check, and both return 990035.
            int RegSource = 5;//注册来源 1~6，默认 5 系统注册，6 小程序

            parameters.TryGetValue("RegSource", out RegSourceStr);
            if (!string.IsNullOrEmpty(RegSourceStr))
            {
                if (!Int32.TryParse(RegSourceStr, out RegSource))
                {
                    return new ToResultJson(0, "990035");
                }
            }

            List<int> RegSourceList = new List<int>() { 1, 2, 3, 4, 5,6 };
            if (!RegSourceList.Contains(RegSource))
            {
                return new ToResultJson(0, "990035");
            }
           
            // Mobile is checked for presence and format before Code, so a request missing both
            // reports 990006 first.
            if (!parameters.TryGetValue("Mobile", out Mobile) || string.IsNullOrEmpty(Mobile))
            {
                return new ToResultJson(0, "990006");
            }
            if (!string.IsNullOrEmpty(Mobile) && !Mobile.IsMobile())
            {
                return new ToResultJson(0, "990007");
            }
            if (!parameters.TryGetValue("Code", out Code) || string.IsNullOrEmpty(Code))
            {
                return new ToResultJson(0, "990018");
            }


            #region 应用程序验证
            List<string> lstAgentTags = Configs.AppSettingsValue("AgentTags", "").Split('|').ToList();

            //应用程序标签，默认 luck 总后台
            string AgentTag = string.Empty;

            // Same tag rule as in RegCompSendCode: an absent tag becomes "luck", and a supplied
            // one must be in the AgentTags list.
            if (!parameters.TryGetValue("AgentTag", out AgentTag))
            {
                AgentTag = "luck";
            }
            else
            {
                if (!lstAgentTags.Contains(AgentTag))
                {
                    return new ToResultJson(0, "990036");
                }
            }

            // Source 6 replaces AgentTag after the list check, so a mini-program sign-up is always
            // sent on with the "welrelix" tag whatever tag was supplied.
            if(RegSource==6)//注册来源 6：小程序
            {
                AgentTag = "welrelix";
            }


            #endregion


            // A missing cache entry and a wrong code both give 990019, so the caller cannot tell
            // an expired entry from a mistyped code.
            ValidationCodeModel objValidationCode = LuckCache.CacheInstance.Get<ValidationCodeModel>(string.Format("validationcode:{0}", Mobile));
            if (objValidationCode == null || Code != objValidationCode.Code)
            {
                return new ToResultJson(0, "990019");
            }

            if (objValidationCode != null)
            {
                // Expiry compares ToLongValue of the current time with the stored PreSendTime. For
                // example, stored 1000 and now 1600 give 600, which is over 500 and is rejected.
                if (DateTime.Now.ToLongValue() - objValidationCode.PreSendTime > 500)
                    return new ToResultJson(0, "990020", "验证码已过期，请重新获取");
                if (objValidationCode.State == 1)
                    return new ToResultJson(0, "990020", "验证码已使用，请重新获取");

                // The state is set to 1 and written back under the same key only after both checks
                // pass, so a second call with the same code hits the "already used" branch.
                objValidationCode.State = 1;//标记已使用
                LuckCache.CacheInstance.Add<ValidationCodeModel>(string.Format("validationcode:{0}", Mobile), objValidationCode);


            }
            #region 企业名称验证


            string CompName = string.Empty;
            // The company name is checked only after the code has been marked used, so a request
            // missing CompName still uses up the code.
            if (!parameters.TryGetValue("CompName", out CompName))
            {
                return new ToResultJson(0, "100021");
            }
            if (string.IsNullOrEmpty(CompName))
            {
                return new ToResultJson(0, "100021");
            }
            #endregion

            #region 代理商验证

            string AgentAccount = string.Empty;
            
            parameters.TryGetValue("AgentAccount", out AgentAccount);

            string agentSmsSign = string.Empty;
            // agentSmsSign stays empty when no account is given or the account is not found, and
            // it is used only for the success SMS.
            if (!string.IsNullOrEmpty(AgentAccount))
            {
                Agent agent = new CompService().GetAgentByAccount(AgentAccount);
                if (agent != null)
                {
                    agentSmsSign = agent.SmsSign;
                }


            }
            #endregion

            //调用管理中心接口，创建企业
            string url = Configs.AppSettingsValue("WelrelixManageCenterAPIUrl", "") + "/api/RegComp/RegCompInfo";

            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("CompName", CompName);
            param.Add("Mobiles", Mobile);
            // YZCode is sent empty, because the verification code has already been checked above.
            param.Add("YZCode", "");
            // SystemType is fixed at "3" for every sign-up made through this endpoint.
            param.Add("SystemType", "3");
            param.Add("AgentAccount", AgentAccount);
            param.Add("RegSource", RegSource.ToString());

            param.Add("AgentTag", AgentTag);//客户端程序标签


           
            // The parameters are posted as UTF-8 JSON, and the whole reply body is read as UTF-8
            // text before being deserialized into ToResultJson.
            StreamReader responseReader = new StreamReader(HttpWebResponseUtility.CreatePostHttpResponseByJson(url, JsonConvert.SerializeObject(param), 3600000, null, Encoding.UTF8, null).GetResponseStream(), Encoding.UTF8); //绑定远程返回的输入流
            string responseStr = responseReader.ReadToEnd();    //存储返回的字符串
            responseReader.Close();
            // Any reply whose status is not 1 is returned to the caller unchanged, with the remote
            // code and message.
            ToResultJson objResult = JsonConvert.DeserializeObject<ToResultJson>(responseStr); //反序列化

            //json.status== 1 操作成功
            if (objResult.status == 1)
            {
                // On success the remote data is replaced by an object holding the mobile, the
                // company name and fixed login values.
                objResult.data = new { CompName = Mobile, AccountName = CompName, UserName = "admin", Password = "123456" };

                // SMS errors are only logged, so a failed success message never turns a completed
                // sign-up into an error reply.
                try
                {
                    //未指定代理商时发送用户注册成功短信
                    if (string.IsNullOrWhiteSpace(AgentAccount))
                    {
                        ChainWorkContext workcontext = new ChainWorkContext();
                        workcontext.IsHttpAjax = Luck.Common.Utility.WebHelper.IsAjax();
                        workcontext.IP = Luck.Common.Utility.WebHelper.GetIP();
                        workcontext.Url = Luck.Common.Utility.WebHelper.GetUrl();
                        workcontext.UrlReferrer = Luck.Common.Utility.WebHelper.GetUrlReferrer();
                        workcontext.SmsAd = Configs.AppSettingsValue("SMSSendCodeAccount", ""); //短信广告头
                        new DbServerService().SendRegSuccessSms(Mobile, string.Format(Configs.AppSettingsValue("RegCompSuccessSMS", ""), Mobile), workcontext, agentSmsSign);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("试用帐号注册成功短信", ex);

                }
            }
            return objResult;
        }


        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetValidateCode()
        {
            // Each call makes a new four-character code independent of any cached one. The code
            // text and its image bytes, as Base64, are returned together.
            string code = Luck.Common.Utility.VerifyHelper.CreateValidateCode(4);
            string images = Convert.ToBase64String(Luck.Common.Utility.VerifyHelper.CreateValidateGraphic(code));

            return new ToResultJson(1, "000000") { data = new { code, images } };
        }



        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson InitData([FromBody]string param_style)
        {
            // The result starts at status 0 and becomes a success only after every list below has
            // loaded.
            ToResultJson objResult = new ToResultJson() { status = 0 };


            // The work context, with the JWT whose CompCode scopes all the services below, comes
            // from the request properties. When it is absent the call returns 009901.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Here the parameters are read as JSON text through ToString, not cast to a dictionary
            // as in the sign-up actions.
            Dictionary<string, string> parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string APIVersionNumber = string.Empty;
            parameters.TryGetValue("APIVersionNumber", out APIVersionNumber);
            if (string.IsNullOrEmpty(APIVersionNumber))
            {
                // An absent version counts as "0", so such clients get the oldest payment list.
                APIVersionNumber = "0";
            }
            try
            {

                InitOutputDto objInit = new InitOutputDto();
                objInit.CompList = new CompService().GetCompInfoDtoByCode(_WorkContext.JwtToken.CompCode);



                //配送、提货配置

                SysArgumentsDto objSysArguments = new SysArgumentService(_WorkContext).GetCacheByCompID(false);

                // Payment codes 200 and 300 are stripped from the system arguments before they are
                // returned.
                if (objSysArguments.PaymentConfig.Any(p => p.code == "200"))
                {
                    objSysArguments.PaymentConfig.RemoveAll(p => p.code == "200");
                }
                if (objSysArguments.PaymentConfig.Any(p => p.code == "300"))
                {
                    objSysArguments.PaymentConfig.RemoveAll(p => p.code == "300");
                }

                objInit.SysArguments = objSysArguments;

                objInit.PaymentConfig = new SysArgumentService(_WorkContext).GetPayConfig();

                objInit.OilPaymentConfig = new List<PaymentConfigDto>();
                // When the pay config string is blank, PaymentConfig stays blank and
                // OilPaymentConfig stays an empty list.
                if (!string.IsNullOrWhiteSpace(objInit.PaymentConfig))
                {

                    List<PaymentConfigDto> objPayList = JsonConvert.DeserializeObject<List<PaymentConfigDto>>(objInit.PaymentConfig);
                    // Codes 006, 007 and 008 are moved out of the general list into
                    // OilPaymentConfig, so each appears in only one of the two lists.
                    if (objPayList.Any(p => p.code == "006" || p.code == "007" || p.code == "008"))
                    {
                        objInit.OilPaymentConfig.AddRange(objPayList.Where(p => p.code == "006" || p.code == "007" || p.code == "008"));
                        objPayList.RemoveAll(p => p.code == "006" || p.code == "007" || p.code == "008");
                    }


                    // A non-numeric version throws here and lands in the catch, returning 009901.
                    // For example "99" is below 100, so code 021 is dropped and the oil list is
                    // emptied, while "100" keeps both.
                    if (Convert.ToInt32(APIVersionNumber) < 100)
                    {
                        if (objPayList.Any(p => p.code == "021"))
                        {
                            objPayList.RemoveAll(p => p.code == "021");
                        }

                        objInit.OilPaymentConfig = new List<PaymentConfigDto>();
                    }

                    // Codes 200 and 300 are also removed from the pay list, matching the
                    // system-arguments filtering above.
                    if (objPayList.Any(p => p.code == "200"))
                    {
                        objPayList.RemoveAll(p => p.code == "200");
                    }

                    if (objPayList.Any(p => p.code == "300"))
                    {
                        objPayList.RemoveAll(p => p.code == "300");
                    }

                    // The filtered list is written back as a JSON string, keeping the same form
                    // GetPayConfig returned.
                    objInit.PaymentConfig = JsonConvert.SerializeObject(objPayList);
                }




                // Most lists leave out soft-deleted rows (IsDelete 0 only). Goods classes must
                // also be on shelf (IsShelf 1).
                objInit.ShopList = new ShopInfoService(_WorkContext).GetAll(false).Where(p => p.IsDelete == 0).ToList();
                objInit.MemLevelList = new MemberLevelService(_WorkContext).GetAll(false).Where(p => p.IsDelete == 0).ToList();


                objInit.GoodsClassList = new GoodsClassService(_WorkContext).GetAll(false).Where(p => p.IsDelete == 0 && p.IsShelf == 1).ToList();
                // Goods, gifts, time rules and stock are taken as the services return them, with
                // no IsDelete filter here.
                objInit.GoodsList = new GoodsInfoService(_WorkContext).GetAllGoods(true).ToList();
                objInit.GiftList = new GoodsInfoService(_WorkContext).GetAllGift();
                objInit.GoodsTimeRuleList = new GoodsInfoService(_WorkContext).GetAllGoodsTimeRule().ToList();
                objInit.GoodsStockList = new GoodsStockService(_WorkContext).GetAll().ToList();

                objInit.MasterList = new MasterService(_WorkContext).GetAll(false).Where(p => p.IsDelete == 0).ToList();
                objInit.StaffClassList = new StaffClassService(_WorkContext).GetAllList(false).Where(p => p.IsDelete == 0).ToList();
                objInit.StaffList = new StaffInfoService(_WorkContext).GetAllList(false).Where(p => p.IsDelete == 0).ToList();
                objInit.ActivityList = new ActivityService(_WorkContext).GetAll(false).Where(p => p.IsDelete == 0).ToList();

                objInit.MemCardInfo = new MemCardService(_WorkContext).GetGuest();
                //提成方案
                objInit.CommissionPlanList = new StaffCommissionPlanService(_WorkContext).GetAllList(false).Where(p => p.IsDelete == 0).ToList();
                //开卡时的自定义字段
                objInit.CustomFieldList = new CustomFieldsService(_WorkContext).GetAllList(false).Where(p => p.IsDelete == 0).ToList();

                //图片上传域名
                objInit.ImageServerPath = ConfigHelper.AppSettingsValue("ImageDomain");

                //2018-09-26套餐相关数据 
                objInit.GoodsComboList = new ComboGoodsService(_WorkContext).GetInitList().Where(p => p.IsDelete == 0).ToList();

                //2018-09-28规格相关数据 
                objInit.SpecsList = new GoodsSpecsService(_WorkContext).GetAllGoodsSpecs().Where(p => p.IsDelete == 0).ToList();
                // The specification detail, list, key and value collections are also passed
                // through unfiltered, unlike SpecsList above.
                objInit.SpecsDetailList = new GoodsSpecsDetailService(_WorkContext).GetAll();
                objInit.SpecsListList = new GoodsSpecsListService(_WorkContext).GetAll();
                objInit.SpecsKeyList = new GoodsSpecsKeyService(_WorkContext).GetAll(false);
                objInit.SpecsValueList = new GoodsSpecsValueService(_WorkContext).GetAll(false);

                //2018-10-18预约项目相关数据 
                objInit.ResItemList = new ReservationItemService(_WorkContext).GetAll(false);
                //2018-10-18预约排班班次相关数据 
                objInit.ResSchedulingShiftList = new ReservationSchedulingShiftService(_WorkContext).GetAll(false);
                //2018-10-18预约设置相关数据 
                objInit.ResSetting = new ReservationSettingsService(_WorkContext).GetReservationSettings();
                //2018-10-18技师设置相关数据 
                objInit.ResTechnicianList = new ReservationTechnicianService(_WorkContext).GetAll(false);

                //20181023  二级编码
                objInit.GoodsSecondaryCodeList = new GoodsSecondaryCodeService(_WorkContext).GetAll();



                // Success fields are set only after every load has finished, so partial data is
                // never returned.
                objResult.status = 1;
                objResult.data = objInit;
                objResult.code = "000000";
                objResult.msg = "获取初始化数据成功";
            }
            catch
            {
                // Any failure while loading discards everything gathered so far and returns the
                // same 009901 code as a missing work context.
                return new ToResultJson(0, "009901");
            }

            return objResult;
        }
    }
}
