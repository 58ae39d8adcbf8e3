/*
 * Builds the startup data a client app needs and handles trial-merchant registration, all as POST
 * actions that return a ToResultJson. The authenticated actions read a ChainWorkContext and a
 * parameter dictionary from Request.Properties under "ApiWorkContext" and "ApiActionParameters".
 * They build their services on that context and answer with status 1 and code "000000", or with
 * status 0 and an error code. InitDataBaseByApp gathers many lookup lists in one response and
 * filters payment methods by the client's APIVersionNumber, while the stock and specs actions page
 * in memory. The two anonymous actions list software versions and forward a registration, after an
 * SMS code check against the cache, to a management API.
 */
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using ValidationCodeModel = Luck.Garvetra.Application.ValidationCodeModel;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.SMS;
using System.IO;
using System.Text;
using Luck.Common.Utility;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.Data;

namespace Luck.Garvetra.API.Controllers {
    /// <summary>
    /// 通用接口
    /// </summary>
    public partial class GeneralInterfaceController : ApiController {

        /// <summary>
        /// 初始化数据库基本信息接口
        /// 9901：系统错误
        /// </summary>
        [HttpPost]
        public ToResultJson InitDataBaseByApp([FromBody]string param_style) {
            // The result starts at status 0, and only the success path below changes it; every
            // error path returns a new ToResultJson instead.
            ToResultJson result_toview_obj = new ToResultJson() { status = 0 };

            //验证
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            // A null context stops the call with 009901 before any service is built, since every
            // service below takes this context.
            if (this._WorkContext == null) {
                return new ToResultJson(0, "009901"); //系统错误
            }
            //获取参数
            Dictionary<string, string> contorller_api_parameters_dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string api_version_value = string.Empty;
            // TryGetValue leaves the value null when the key is absent, so the check below turns
            // both missing and empty into "0".
            contorller_api_parameters_dic.TryGetValue("APIVersionNumber", out api_version_value);
            if (string.IsNullOrEmpty(api_version_value)) {
                api_version_value = "0";
            }
            // Any exception from a service, from JSON parsing or from Convert.ToInt32 on a
            // non-numeric version falls into the bare catch and yields 009901, so no partial data
            // is returned.
            try {
                //系统初始化返回数据
                InitBaseOutputDto init_base_output_dto_obj = new InitBaseOutputDto();

                //获取商户列表
                init_base_output_dto_obj.CompList = new CompService().GetCompInfoDtoByCode(this._WorkContext.JwtToken.CompCode);
                //获取系统参数
                var sysArgList = new SysArgumentService(this._WorkContext).GetCacheByCompID();
                //微信小程序支付暂时取消微信支付
                if (sysArgList.PaymentConfig.Any(p => p.code == "200")) {
                    // Entries with codes "200" and "300" are removed from the PaymentConfig list
                    // of the SysArguments from GetCacheByCompID before that object is attached to
                    // the output.
                    sysArgList.PaymentConfig.RemoveAll(p => p.code == "200");
                }
                //发卡微信支付暂时取消微信支付
                if (sysArgList.PaymentConfig.Any(p => p.code == "300")) {
                    sysArgList.PaymentConfig.RemoveAll(p => p.code == "300");
                }
                init_base_output_dto_obj.SysArguments = sysArgList;

                //获取支付方式
                init_base_output_dto_obj.PaymentConfig = new SysArgumentService(this._WorkContext).GetPayConfig();

                // OilPaymentConfig starts as an empty list, so the client still gets an empty list
                // when the PaymentConfig string is blank.
                init_base_output_dto_obj.OilPaymentConfig = new List<PaymentConfigDto>();
                if (!string.IsNullOrWhiteSpace(init_base_output_dto_obj.PaymentConfig)) {
                    // PaymentConfig comes back as a JSON string; it is parsed here, filtered, and
                    // written back as JSON further down.
                    List<PaymentConfigDto> paymentConfigs = JsonConvert.DeserializeObject<List<PaymentConfigDto>>(init_base_output_dto_obj.PaymentConfig);
                    
                    if (paymentConfigs.Any(p => p.code == "006" || p.code == "007" || p.code == "008")) {
                        // Codes "006", "007" and "008" move from the general list into
                        // OilPaymentConfig; for example [001, 006, 021] leaves [001, 021] in the
                        // general list and [006] in OilPaymentConfig.
                        init_base_output_dto_obj.OilPaymentConfig.AddRange(paymentConfigs.Where(p => p.code == "006" || p.code == "007" || p.code == "008"));
                        paymentConfigs.RemoveAll(p => p.code == "006" || p.code == "007" || p.code == "008");
                    }


                    //压缩包PatchUpdate中APIVersionNumber为100以下
                    if (Convert.ToInt32(api_version_value) < 100) {
                        if (paymentConfigs.Any(p => p.code == "021")) {
                            paymentConfigs.RemoveAll(p => p.code == "021");
                        }
                        init_base_output_dto_obj.OilPaymentConfig = new List<PaymentConfigDto>();
                    }

                    // Codes "200" and "300" are stripped here as well, so this string matches the
                    // SysArguments list filtered above.
                    if (paymentConfigs.Any(p => p.code == "200")) {
                        paymentConfigs.RemoveAll(p => p.code == "200");
                    }
                    if (paymentConfigs.Any(p => p.code == "300")) {
                        paymentConfigs.RemoveAll(p => p.code == "300");
                    }
                    // Re-serializing means the client receives the JSON shape of PaymentConfigDto,
                    // not the original string.
                    init_base_output_dto_obj.PaymentConfig = JsonConvert.SerializeObject(paymentConfigs);
                }
                //获取门店列表
                init_base_output_dto_obj.ShopList = new ShopInfoService(this._WorkContext).GetAll().Where(p => p.IsDelete == 0).ToList();
                //获取会员级别信息表
                init_base_output_dto_obj.MemLevelList = new MemberLevelService(this._WorkContext).GetAll().Where(p => p.IsDelete == 0).ToList();
                //获取商品分类列表
                init_base_output_dto_obj.GoodsClassList = new GoodsClassService(this._WorkContext).GetAll().Where(p => p.IsDelete == 0 && p.IsShelf == 1).ToList();

                //获取买赠规则
                init_base_output_dto_obj.GiftList = new GoodsInfoService(this._WorkContext).GetAllGift();

                //获取商品时限
                init_base_output_dto_obj.GoodsTimeRuleList = new GoodsInfoService(this._WorkContext).GetAllGoodsTimeRule().ToList();

                //获取师傅列表
                init_base_output_dto_obj.MasterList = new MasterService(this._WorkContext).GetAll().Where(p => p.IsDelete == 0).ToList();

                //获取员工分类列表
                init_base_output_dto_obj.StaffClassList = new StaffClassService(this._WorkContext).GetAllList().Where(p => p.IsDelete == 0).ToList();

                //获取员工列表
                init_base_output_dto_obj.StaffList = new StaffInfoService(this._WorkContext).GetAllList().Where(p => p.IsDelete == 0).ToList();

                //获取活动列表
                init_base_output_dto_obj.ActivityList = new ActivityService(this._WorkContext).GetAll().Where(p => p.IsDelete == 0).ToList();

                //获取游客卡信息
                init_base_output_dto_obj.MemCardInfo = new MemCardService(this._WorkContext).GetGuest();

                //初始化提成方案列表
                init_base_output_dto_obj.CommissionPlanList = new StaffCommissionPlanService(this._WorkContext).GetAllList().Where(p => p.IsDelete == 0).ToList();

                //获取自定义字段
                init_base_output_dto_obj.CustomFieldList = new CustomFieldsService(this._WorkContext).GetAllList().Where(p => p.IsDelete == 0).ToList();

                //图片根地址
                init_base_output_dto_obj.ImageServerPath = ConfigHelper.AppSettingsValue("ImageDomain");

                //获取商品套餐
                init_base_output_dto_obj.GoodsComboList = new ComboGoodsService(this._WorkContext).GetInitList()
                    .Where(p => p.IsDelete == 0)
                    .ToList();
                //商品分类码
                init_base_output_dto_obj.GoodsSecondaryCodeList = new GoodsSecondaryCodeService(this._WorkContext).GetAll();

                //全部服务项目
                init_base_output_dto_obj.ResItemList = new ReservationItemService(this._WorkContext).GetAll(false);
                //全部预约排班班次
                init_base_output_dto_obj.ResSchedulingShiftList = new ReservationSchedulingShiftService(this._WorkContext).GetAll(false);
                //预约设置
                init_base_output_dto_obj.ResSetting = new ReservationSettingsService(this._WorkContext).GetReservationSettings();
                //全部技师
                init_base_output_dto_obj.ResTechnicianList = new ReservationTechnicianService(this._WorkContext).GetAll(false);



                // The success fields are set only after every lookup above has returned without
                // throwing.
                result_toview_obj.status = 1;
                result_toview_obj.data = init_base_output_dto_obj;
                result_toview_obj.code = "000000";
                result_toview_obj.msg = "获取初始化数据成功";
                return result_toview_obj;
            } catch {
                return new ToResultJson(0, "009901"); //系统错误
            }
        }

        /// <summary>
        /// 商品库存初始接口
        /// 9900：登录信息已失效，请从新登录
        /// 9901：系统错误
        /// </summary>
        [HttpPost]
        public ToResultJson InitDataGoodsStockByApp([FromBody]string param_style) {
            // Same result setup as InitDataBaseByApp: status 0 until the success path.
            ToResultJson result_toview_obj = new ToResultJson() { status = 0 };

            //验证
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            // A null work context returns 009901 before paging values are read.
            if (this._WorkContext == null) {
                return new ToResultJson(0, "009901"); //系统错误
            }
            //获取参数
            Dictionary<string, string> contorller_api_parameters_dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());

            string api_version_value = string.Empty;
            contorller_api_parameters_dic.TryGetValue("APIVersionNumber", out api_version_value);

            if (string.IsNullOrEmpty(api_version_value)) {
                api_version_value = "0";
            }
            string page_value = string.Empty;//页
            string rows_value = string.Empty;//行
            int page = 0;
            int rows = 0;

            // A page that is missing or empty defaults to "1", and rows likewise defaults to "20".
            if (!contorller_api_parameters_dic.TryGetValue("page", out page_value) || string.IsNullOrEmpty(page_value)) {
                page_value = "1";//默认第1页
            }
            if (!contorller_api_parameters_dic.TryGetValue("rows", out rows_value) || string.IsNullOrEmpty(rows_value)) {
                rows_value = "20";//默认第20条
            }
            // A non-numeric page returns 990001 and a non-numeric rows returns 990002, both before
            // any data is loaded. No range check follows: LINQ treats a negative Skip count as
            // zero, and a Take of zero or less gives an empty list.
            if (!int.TryParse(page_value, out page)) {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(rows_value, out rows)) {
                return new ToResultJson(0, "990002");
            }

            try {
                //系统初始化返回数据
                InitGoodsStockOutputDto init_output_dto_obj = new InitGoodsStockOutputDto();
                // All stock rows are loaded and then paged in memory, and TotalNum is the count
                // before paging. With 45 rows, page 3 and rows 20: Skip(40) then Take(20) returns
                // 5 items, and TotalNum is 45.
                var goods_list = new GoodsStockService(this._WorkContext).GetAll().ToList();
                var num = goods_list.Count;
                init_output_dto_obj.GoodsStockList = goods_list.Skip((rows * (page - 1))).Take(rows).ToList();
                init_output_dto_obj.TotalNum = num;

                result_toview_obj.status = 1;
                result_toview_obj.data = init_output_dto_obj;
                result_toview_obj.code = "000000";
                result_toview_obj.msg = "获取数据成功";
                return result_toview_obj;
            } catch {
                return new ToResultJson(0, "009901");//系统错误
            }
        }


        /// <summary>
        /// 商品规格列表初始化
        /// 9900：登录信息已失效，请从新登录
        /// 9901：系统错误
        /// </summary>
        [HttpPost]
        public ToResultJson InitDataSpecsListByApp([FromBody]string param_style) {
            // Same result setup as the stock action.
            ToResultJson result_toview_obj = new ToResultJson() { status = 0 };

            //验证
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            // A null work context returns 009901 before paging values are read.
            if (this._WorkContext == null) {
                return new ToResultJson(0, "009901"); //系统错误
            }
            //获取参数
            Dictionary<string, string> contorller_api_parameters_dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());

            string api_version_value = string.Empty;
            contorller_api_parameters_dic.TryGetValue("APIVersionNumber", out api_version_value);

            if (string.IsNullOrEmpty(api_version_value)) {
                api_version_value = "0";
            }
            string page_value = string.Empty;//页
            string rows_value = string.Empty;//行
            int page = 0;
            int rows = 0;

            // Same defaults as the stock action: page "1" and rows "20" when missing or empty.
            if (!contorller_api_parameters_dic.TryGetValue("page", out page_value) || string.IsNullOrEmpty(page_value)) {
                page_value = "1";//默认第1页
            }
            if (!contorller_api_parameters_dic.TryGetValue("rows", out rows_value) || string.IsNullOrEmpty(rows_value)) {
                rows_value = "20";//默认第20条
            }
            // Non-numeric page or rows return 990001 or 990002 before the specs query runs.
            if (!int.TryParse(page_value, out page)) {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(rows_value, out rows)) {
                return new ToResultJson(0, "990002");
            }

            try {
                //系统初始化返回数据
                InitGoodsSpecsListOutputDto init_output_dto_obj = new InitGoodsSpecsListOutputDto();
                // Rows with IsDelete other than 0 are excluded, so TotalNum counts only live
                // specs. Where is deferred, so Count() and the later Skip/Take each run the
                // filtered sequence separately.
                var goods_specs_list = new GoodsSpecsService(this._WorkContext).GetAllGoodsSpecs().Where(p=>p.IsDelete == 0);
                var num = goods_specs_list.Count();
                // Paging works as in the stock action: page 2 with rows 20 skips 20 and takes up
                // to 20.
                init_output_dto_obj.GoodsSpecsList = goods_specs_list.Skip((rows * (page - 1))).Take(rows).ToList();
                init_output_dto_obj.TotalNum = num;

                result_toview_obj.status = 1;
                result_toview_obj.data = init_output_dto_obj;
                result_toview_obj.code = "000000";
                result_toview_obj.msg = "获取数据成功";
                return result_toview_obj;
            } catch {
                return new ToResultJson(0, "009901");//系统错误
            }
        }


        /// <summary>
        /// 获取原生调阅软件版本
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetWelrelixSoftVersion([FromBody]string param_style) {
            // Marked Anonymous and reads no work context, so the version list is returned as-is
            // with status 1.
            var list = new SoftVersionService().GetWelrelixSoftVersionList();

            return new ToResultJson(1, "000000", "操作成功", list);
        }

        /// <summary>
        /// 原生调阅软件注册试用商户
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson RegWelrelixCompInfo([FromBody]string param_style) {
            //获取参数
            Dictionary<string, string> contorller_api_parameters_dic = (Dictionary<string, string>)base.Request.Properties["ApiActionParameters"];

            // Unlike the actions above, the parameters are cast straight to a dictionary rather
            // than parsed from JSON text.
            string compName = string.Empty;//商户名称
            string mobile = string.Empty;//手机号
            string regSource = string.Empty;//注册来源
            string regSourceValue = string.Empty;//注册来源
            // registerType stays 5 when RegSource is absent or empty, because TryParse is only
            // reached for a non-empty value.
            int registerType = 5;

            contorller_api_parameters_dic.TryGetValue("RegSource", out regSource);
            // A non-numeric RegSource is rejected with 990035.
            if (!string.IsNullOrEmpty(regSource) && !int.TryParse(regSource, out registerType)) {
                return new ToResultJson(0, "990035");  //	注册来源不正确！
            }
            // A number outside this set is rejected the same way; for example "7" parses but is
            // refused.
            var regSourceList = new List<int>() { 1, 2, 3, 4, 5, 6, 8 };
            if (!regSourceList.Contains(registerType)) {
                return new ToResultJson(0, "990035");  //	注册来源不正确！
            }
            regSourceValue = registerType.ToString();

            // The mobile is required and must pass IsMobile, giving 990006 or 990007.
            if (!contorller_api_parameters_dic.TryGetValue("Mobile", out mobile) || string.IsNullOrEmpty(mobile)) {
                return new ToResultJson(0, "990006");  //注册手机号未填写
            }
            if (!string.IsNullOrEmpty(mobile) && !mobile.IsMobile()) {
                return new ToResultJson(0, "990007");  //请填写正确格式的注册手机号
            }
            // The verification code is required and returns 990018 when absent or empty.
            if (!contorller_api_parameters_dic.TryGetValue("Code", out string code) || string.IsNullOrEmpty(code)) {
                return new ToResultJson(0, "990018"); //您还没有填写验证码
            }
            // This fixed tag is forwarded to the management API as AgentTag.
            var AgentTag = "welrelix";
            //验证验证码是否正确
            ValidationCodeModel validationCodeModel = LuckCache.CacheInstance.Get<ValidationCodeModel>(string.Format("validationcode:{0}", mobile));
            // The code is looked up under "validationcode:" plus the mobile; a missing entry or a
            // different value returns 990019.
            if (validationCodeModel == null || code != validationCodeModel.Code) {
                return new ToResultJson(0, "990019"); //验证码填写错误
            }

            //验证是否过期或者已经使用
            if (validationCodeModel != null) {
                // The code counts as expired when DateTime.Now.ToLongValue() minus PreSendTime
                // exceeds 500.
                if (DateTime.Now.ToLongValue() - validationCodeModel.PreSendTime > 500) {
                    return new ToResultJson(0, "990020", "验证码已过期，请重新获取"); //验证码已过期
                }
                // State 1 marks a code that has already been consumed.
                if (validationCodeModel.State == 1) {
                    return new ToResultJson(0, "990020", "验证码已使用，请重新获取"); //验证码已使用
                }
                // The code is marked used and written back before the remaining checks, so a later
                // failure such as a missing CompName or VersionID still uses it up.
                validationCodeModel.State = 1;
                LuckCache.CacheInstance.Add(string.Format("validationcode:{0}", mobile), validationCodeModel);
            }

            // A CompName that is missing or empty returns 100021.
            if (!contorller_api_parameters_dic.TryGetValue("CompName", out compName)) {
                return new ToResultJson(0, "100021"); //商户名称不能为空
            }

            if (string.IsNullOrEmpty(compName)) {
                return new ToResultJson(0, "100021"); //商户名称不能为空
            }

            string agentAccount = string.Empty;
            // AgentAccount is optional and is forwarded as received, even empty or unknown.
            contorller_api_parameters_dic.TryGetValue("AgentAccount", out agentAccount);
            string smsSign = string.Empty;
            //验证代理商账号是否存在
            if (!string.IsNullOrEmpty(agentAccount)) {
                // The agent lookup only supplies SmsSign; an unknown account leaves smsSign empty.
                Agent agent = new CompService().GetAgentByAccount(agentAccount);
                if (agent != null) {
                    smsSign = agent.SmsSign;
                }
            }
            var versionType = "";
            // VersionID is required and becomes VersionType in the forwarded body; empty returns
            // 100028.
            contorller_api_parameters_dic.TryGetValue("VersionID", out versionType);

            if (string.IsNullOrEmpty(versionType)) {
                return new ToResultJson(0, "100028"); //商户版本不能为空
            }

            //调用大后台接口开通试用账户
            string manageApiUrl = Configs.AppSettingsValue("WelrelixManageCenterAPIUrl", "") + "/api/RegComp/RegCompInfo";
            // The body sends the mobile under "Mobiles", a fixed SystemType of "3" and an empty
            // YZCode, along with the validated values.
            Dictionary<string, string> newDic = new Dictionary<string, string>();
            newDic.Add("CompName", compName);
            newDic.Add("Mobiles", mobile);
            newDic.Add("YZCode", "");
            newDic.Add("SystemType", "3");
            newDic.Add("AgentAccount", agentAccount);
            newDic.Add("RegSource", regSourceValue);
            newDic.Add("AgentTag", AgentTag);
            newDic.Add("VersionType", versionType);

            // The JSON body is posted with 1000 * 60 * 60 as the timeout argument. Exceptions from
            // the request or the stream read are not caught here.
            Stream bakStream = HttpWebResponseUtility.CreatePostHttpResponseByJson(manageApiUrl, JsonConvert.SerializeObject(newDic), 1000 * 60 * 60, null, Encoding.UTF8, null).GetResponseStream();
            StreamReader streamReader = new StreamReader(bakStream, Encoding.UTF8);
            string getJosnData = streamReader.ReadToEnd();
            streamReader.Close();
            // The remote response is parsed into ToResultJson and returned unchanged, so its
            // status, code and message reach the caller directly.
            ToResultJson Instance = JsonConvert.DeserializeObject<ToResultJson>(getJosnData);
            // The success SMS is attempted only when the remote status is 1 and no AgentAccount
            // was given; on that path smsSign is always empty.
            if (Instance.status == 1) {
                try {
                    if (string.IsNullOrWhiteSpace(agentAccount)) {
                        //发送短信
                        ChainWorkContext workContext = new ChainWorkContext();
                        workContext.IsHttpAjax = WebHelper.IsAjax();
                        workContext.IP = WebHelper.GetIP();
                        workContext.Url = WebHelper.GetUrl();
                        workContext.UrlReferrer = WebHelper.GetUrlReferrer();
                        workContext.SmsAd = Configs.AppSettingsValue("SMSSendCodeAccount", "");
                        var dbServerService = new DbServerService();
                        // The message text is the RegCompSuccessSMS setting with the mobile
                        // substituted for {0}.
                        dbServerService.SendRegSuccessSms(mobile, String.Format(Configs.AppSettingsValue("RegCompSuccessSMS", ""), mobile), workContext, smsSign);
                    }
                } catch (Exception ex) {
                    // SMS errors are logged and swallowed, so the registration result is still
                    // returned to the caller.
                    LoggerHelper.Error("试用帐号注册成功短信", ex);
                }
            }
            return Instance;

        }
    }
}
