/*
 * Serves a group of auxiliary Web API actions: company and admin-password setup, password checks,
 * server status, success-story listing, SMS balance, download links, member-form lookups and cloud
 * printing. Each action reads its input from Request.Properties["ApiActionParameters"], either by
 * casting it to a string dictionary or by deserializing its text with Json.NET. Most non-anonymous
 * actions also read the per-request ChainWorkContext from Request.Properties["ApiWorkContext"]
 * into the shared _WorkContext field and build services with it, while CloudPrint calls
 * BuildWorkContext itself from a company code. Results are wrapped in ToResultJson with a status
 * flag, a code string and optional data. Several actions rethrow unexpected exceptions as
 * CustomValidException with code 009901.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Luck.Garvetra.Core;
using Newtonsoft.Json;
using Luck.Garvetra.API.Filters;
using Luck.Server.Application;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Extensions;
using Luck.Server.Domain.Entities.LuckServer.System;
using System.Data;
using Luck.Garvetra.Application;
using ValidationCodeModel = Luck.Garvetra.Application.ValidationCodeModel;
using Luck.Garvetra.Data.Enums;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Luck.Server.DTO;
using Luck.Garvetra.SMS;
using Luck.Garvetra.Domain;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Common.Log4Net;
using Luck.Server.Domain.Entities;
using System.Reflection;
using System.Security.Cryptography;
using Luck.Common.Core;
using System.Dynamic;
using Luck.Utils.Printer;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        #region 附属方法
        /// <summary>
        /// Completes a company's profile and admin password in one call. Checks run in a fixed
        /// order: company name, contact name, contact mobile, password format, trivial passwords,
        /// then the SMS code, so the first failing rule decides the message. The password changes
        /// only after UpdateCompNameByID reports a positive status, and the final result is then
        /// whatever UpdateAdminPwd returns.
        /// </summary>
        [HttpPost]
        public ToResultJson SaveCompAdminPwd([FromBody] string param_style)
        {
            // _WorkContext is a controller field reassigned from the request on each call; a
            // missing context returns 009901 before any parsing.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (null == _WorkContext)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                CompAdminPwdDto dto = JsonConvert.DeserializeObject<CompAdminPwdDto>(Request.Properties["ApiActionParameters"].ToString());
                if (null == dto)
                {
                    return new ToResultJson(0, "009901");
                }
                // Allows ASCII letters, digits and characters from the listed Unicode ranges, up
                // to 25 of them; the empty match that {0,25} permits is already rejected by
                // IsNullOrEmpty, so a valid name has 1–25 characters.
                Regex regex = new Regex("^[\\u4e00-\\u9fff\\u2400-\\u4dff\\uf900-\\ufaffa-zA-Z0-9]{0,25}$");
                //正则表达式: 只能包含数字、英文、汉字,且长度25以内
                if (string.IsNullOrEmpty(dto.CompName) || !regex.IsMatch(dto.CompName))
                {
                    return new ToResultJson(0, "009904", "企业名称格式不正确，可包含数字、英文、汉字,且长度25以内");
                }
                // Uses the company-name character set plus the middle dot, so "A·B" passes while
                // "A B" fails on the space.
                Regex regexT = new Regex("^[\\u4e00-\\u9fff\\u2400-\\u4dff\\uf900-\\ufaffa-zA-Z0-9\\·]{0,25}$");
                //正则表达式：只能为 包含汉字、字母、数字、’·’的1~25位字符，的字符
                if (string.IsNullOrEmpty(dto.LinkName) || !regexT.IsMatch(dto.LinkName))
                {
                    return new ToResultJson(0, "009904", "负责人名称格式不正确，可包含字母、数字、汉字、“·”，且长度25以内");
                }
                if (string.IsNullOrEmpty(dto.LinkMobile) || !dto.LinkMobile.IsMobile())
                {
                    return new ToResultJson(0, "009904", "负责人手机号格式错误");
                }
                // After the whitespace check, the effective rule is 3–20 characters from letters,
                // digits, underscore, @ and dot; for example "ab" fails on length and "a b c"
                // fails on the spaces.
                Regex regexPwd = new Regex("^\\s{0}$|^[a-zA-Z0-9_\\@\\.]{3,20}$$");
                //正则表达式:密码中不能有空格 只能使用数字、字母、下划线及@.，长度3到20之间
                if (string.IsNullOrWhiteSpace(dto.AdminPwd) || !regexPwd.IsMatch(dto.AdminPwd))
                {
                    return new ToResultJson(0, "009904", "管理员登录密码格式不正确，可包含字母、数字、“_”、“@”、“.”，且长度3-20之间");
                }
                // These two passwords satisfy the format rule, so they are refused by exact
                // comparison.
                if (dto.AdminPwd.Trim().Equals("123456") || dto.AdminPwd.Trim().Equals("123123"))
                {
                    return new ToResultJson(0, "009904", "管理员登录密码过于简单，请重新输入");
                }
                // The code is looked up under "validationcode:" plus the contact mobile, so it
                // must have been sent to the same number entered here; a missing entry and a
                // mismatched code both return 990019.
                ValidationCodeModel model = LuckCache.CacheInstance.Get<ValidationCodeModel>(string.Format("validationcode:{0}", dto.LinkMobile));
                if (null == model || dto.VerificationCode != model.Code)
                {
                    return new ToResultJson(0, "990019", "短信验证码错误");
                }
                if (null != model)
                {
                    // PreSendTime is compared with the current time through the same ToLongValue
                    // conversion, and a gap over 500 in those units counts as expired. Expiry is
                    // tested before the used flag, so an old code that was already used reports
                    // expiry.
                    if (DateTime.Now.ToLongValue() - model.PreSendTime > 500)
                    {
                        return new ToResultJson(0, "990020", "验证码已过期，请重新获取");
                    }
                    if (model.State == 1)
                    {
                        return new ToResultJson(0, "990020", "验证码已使用，请重新获取");
                    }
                    // Writing the entry back with State 1 under the same key sends a second
                    // submission of this code into the 'already used' branch. This happens before
                    // the database updates, so the code is consumed even if a later step fails.
                    model.State = 1;
                    LuckCache.CacheInstance.Add<ValidationCodeModel>(string.Format("validationcode:{0}", dto.LinkMobile), model);
                }
                //验证企业是否存在相同的联系方式手机号
                CompService compService = new CompService();
                // A positive count for this mobile under the current company ID stops the call
                // with 100029 before anything is written.
                if (compService.IsExistCompLinkMobile(_WorkContext.CompID, dto.LinkMobile) > 0)
                {
                    return new ToResultJson(0, "100029");
                }
                // The result starts as a failure. Only its status is replaced by the update's
                // return value, and a value greater than zero counts as success.
                ToResultJson json = new ToResultJson(0, "009901");
                json.status = compService.UpdateCompNameByID(_WorkContext.CompID, dto.CompName, dto.LinkName, dto.LinkMobile);

                if (json.status > 0)
                {
                    MasterService masterService = new MasterService(_WorkContext);
                    json =masterService.UpdateAdminPwd(dto.AdminPwd);
                }
                else
                {
                    json.status = 0;
                    json.code = "009902";
                    json.msg = "修改企业信息失败";
                }
                return json;
            }
            catch
            {
                // Any exception collapses into the generic 009901 result instead of propagating,
                // including a malformed parameter string, a cache failure or a service error.
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// Postpones the account-security prompt for this company by caching its code under
        /// "global:IsOpenAccountSecurity:" plus the code.
        /// </summary>
        [HttpPost]
        public ToResultJson SaveCompAdminPwdNextTime([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (null == _WorkContext)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                DateTime time = DateTime.Now.AddDays(1);
                // Taking .Date of tomorrow's time gives the start of the next day. A call at 15:30
                // yields 00:00 of the following day, whatever the hour, and that DateTime is
                // passed with the cache entry.
                DateTime dateTime = time.Date;
                LuckCache.CacheInstance.StringSet(string.Format("global:IsOpenAccountSecurity:{0}", _WorkContext.CompCode), _WorkContext.CompCode, dateTime);
                return new ToResultJson(1, "000000");
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 验证管理员密码
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson CheckMasterPwd([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (null == _WorkContext) return new ToResultJson(0, "009901");
            try
            {
                // Here the parameters' string form is parsed as a JSON object of string values. A
                // missing "Pwd" key leaves pwd null, which falls into the empty-password reply.
                var jsonDto = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string pwd = string.Empty; jsonDto.TryGetValue("Pwd", out pwd);
                if (string.IsNullOrEmpty(pwd))
                {
                    return new ToResultJson(0, "009901", "请输入密码");
                }
                MasterService masterService = new MasterService(_WorkContext);
                return masterService.CheckMasterPwd(pwd);
            }
            catch (Exception ex)
            {

                // The new exception wraps the caught exception's InnerException, not the caught
                // exception itself.
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion
        /// <summary>
        /// 获取服务状态
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetServerState([FromBody] string param_style)
        {
            // This cast requires the parameters to have been stored as a Dictionary<string,
            // string>. A missing CompCode leaves code null.
            Dictionary<string, string> jsonDto = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
            string code = string.Empty; jsonDto.TryGetValue("CompCode", out code);
            string showAd = Configs.AppSettingsValue("AppAd", "");
            // Per-company advertising applies only when the global AppAd setting is "1" and a
            // company code was sent. With AppAd "0", every caller gets "0"; with AppAd "1" and a
            // CompCode, the caller gets whatever GetCompAd returns for that code.
            if (showAd == "1" && !string.IsNullOrWhiteSpace(code))
            {
                //由子商户后台控制的广告配置
                showAd = new CompService().GetCompAd(code);
            }
            // Each value comes straight from configuration with an empty-string default, so a
            // missing setting is reported as "" rather than raising an error.
            var show = new
            {
                appserverstate = Configs.AppSettingsValue("AppServerState", ""),
                version = Configs.AppSettingsValue("AppServerVersion", ""),
                sysAdState = showAd
            };
            return new ToResultJson(1, "000000", "", show);
        }

        /// <summary>
        /// 将请求字典集合转换为指定的DTO实体
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private void ConvertDto<T>(IDictionary<string, string> parameters, ref T t)
        {
            // Copies matching dictionary entries onto public properties of t by reflection. Keys
            // are matched to property names case-sensitively, and unmatched keys are ignored. Only
            // Int32 properties are converted, using int.Parse; every other property receives the
            // raw string, which SetValue rejects with ArgumentException when the property type
            // cannot hold a string.
            if (parameters != null && parameters.Count > 0)
            {
                var dtoType = typeof(T);
                foreach (var item in parameters)
                {
                    var propertyInfo = dtoType.GetProperty(item.Key);
                    if (propertyInfo != null && !string.IsNullOrEmpty(item.Key))
                    {
                        if (propertyInfo.PropertyType.Name == "Int32")
                        {
                            // For example, {"Age":"30"} sets an Int32 Age to 30, while {"Age":""}
                            // throws FormatException.
                            propertyInfo.SetValue(t, int.Parse(item.Value));
                        }
                        else
                        {
                            propertyInfo.SetValue(t, item.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps "0" to female and "1" to male. Any other value, including null or an empty string,
        /// maps to the 'undisclosed' label.
        /// </summary>
        private string ConvertToSexString(string flag)
        {
            string sex = string.Empty;
            switch (flag)
            {
                case "0":
                    sex = "女";
                    break;
                case "1":
                    sex = "男";
                    break;
                default:
                    sex = "保密";
                    break;
            }
            return sex;
        }

        /// <summary>
        /// 根据定制菜单方案的ID修改左侧目录缓存【后台admin.html页面使用】
        /// 更新单个方案的菜单，并删除 regex:settingmenu:1,*这串匹配key的所有缓存
        /// </summary>
        /// <param name="VersionId">方案ID</param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson RemoveLeftMenu()
        {
            // A missing or empty VersionId returns 990006 without touching the cache. Otherwise
            // SoftVersionService removes the cached menu for that version, and success is reported
            // without checking the outcome.
            Dictionary<string, string> jsonDto = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
            string VersionId = string.Empty; jsonDto.TryGetValue("VersionId", out VersionId);
            if (string.IsNullOrEmpty(VersionId))
                return new ToResultJson(0, "990006");

            SoftVersionService softVersionService = new SoftVersionService();
            softVersionService.RemoveCacheLeftMenuList(VersionId);

            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 验证会员密码
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson CheckMemberPwd([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (null == _WorkContext) return new ToResultJson(0, "009901");
            try
            {
                // The full parameter text is deserialized into CheckMemberPwdDto and handed to
                // MemCardService, whose result is returned unchanged. A deserialization error is
                // rethrown as CustomValidException with 009901.
                CheckMemberPwdDto memberPwdDto = JsonConvert.DeserializeObject<CheckMemberPwdDto>(Request.Properties["ApiActionParameters"].ToString());
                MemCardService cardService = new MemCardService(_WorkContext);
                return cardService.CheckMemPwd(memberPwdDto);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }
        

        /// <summary>
        /// 获取店铺剩余短信条数
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetShopMessageNumber([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (null == _WorkContext) return new ToResultJson(0, "009901");
            try
            {
                // An unknown company or a non-positive SmsState returns success with a count of 0;
                // only the refresh path below can produce a non-zero number.
                CompInfo compInfo = new CompService().GetCompInfoByCode(_WorkContext.CompCode);
                int messageNumber = 0;
                if (compInfo != null && compInfo.SmsState > 0)
                {
                    string[] sms_arr = new string[2];
                    // The SMS credentials come from SmsEvent when it is set, otherwise from SmsAd,
                    // as '|'-separated values. For "x|y", "x" and "y" go to GetSmsInfoGallery and
                    // any further segments are ignored. A value with no '|' gives one element and
                    // skips the lookup. If SmsEvent is empty and SmsAd is null, Split throws and
                    // the catch rethrows.
                    if (!string.IsNullOrEmpty(compInfo.SmsEvent))
                    {
                        sms_arr = compInfo.SmsEvent.Split('|');
                    }
                    else
                    {
                        sms_arr = compInfo.SmsAd.Split('|');
                    }

                    if (sms_arr.Length >= 2)
                    {
                        //获取短信信息
                        Luck.Garvetra.SMS.SmsInfo info = AppSMSService.GetSmsInfoGallery(sms_arr[0], sms_arr[1]);
                        if (info != null)
                        {
                            //直接更新数据库
                            ShopInfoService shopInfoService = new ShopInfoService(_WorkContext);
                            // The provider's balance is written to the shop first, then the shop
                            // is re-read by ID, so the response carries the stored MessageNumber
                            // rather than info.Balance directly.
                            shopInfoService.SynchroMessageNumberByShop(info.Balance, 0);
                            messageNumber = shopInfoService.GetByID(_WorkContext.ShopID).MessageNumber;
                        }
                    }
                }
                return new ToResultJson(1, "000000", "操作成功", messageNumber);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// App下载中心
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<ToResultJson> DownLoadCenter()
        {
            // The body runs on a thread-pool thread via Task.Run and works with Request and
            // _WorkContext through the controller instance.
            return await Task.Run(() =>
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (null == _WorkContext) return new ToResultJson(0, "009901");
                //1.准备
                string clienturl = "";//PC端
                string andurl = "";//安卓端
                string iosurl = "";//IOS端
                string qrcodeurl = "";//QRCODE
                string agentTag = "";
                string agent = "";

                // Agent download links load only when the agent account is not "" and a matching
                // agent with a non-zero Id exists. Each null link is replaced with "", so the link
                // fields never carry null from the agent record.
                if (_WorkContext.AgentAccount != "")
                {
                    Agent agentInfo = new CompService().GetAgentByAccount(_WorkContext.AgentAccount);
                    if (agentInfo != null && agentInfo.Id != 0)
                    {
                        clienturl = agentInfo.PCClientUrl != null ? agentInfo.PCClientUrl : "";
                        andurl = agentInfo.AndroidClientUrl != null ? agentInfo.AndroidClientUrl : "";
                        iosurl = agentInfo.IOSClientUrl != null ? agentInfo.IOSClientUrl : "";
                        qrcodeurl = agentInfo.QrCodeClientUrl != null ? agentInfo.QrCodeClientUrl : "";
                        agent = agentInfo.CreateAgent != null ? agentInfo.CreateAgent : "";
                    }
                }
                agentTag = _WorkContext.AgentTag;
                // Default QR images are used only when the agent supplied none, and only for two
                // specific agent tags; any other tag leaves qrcodeurl empty.
                if (string.IsNullOrWhiteSpace(qrcodeurl))
                {
                    if (agentTag == "luck")
                        qrcodeurl = string.IsNullOrWhiteSpace(qrcodeurl) ? "https://download.vendor.example/pc/appv8.png" : qrcodeurl;
                    else if (agentTag == "welrelix")
                        qrcodeurl = "https://download.vendor.example/pc/brand.png";
                }


                //2.返回
                ToResultJson restult = new ToResultJson();
                restult.status = 1;
                // isWelrelixCode is true whenever the creating agent differs from one specific
                // name, including when no agent record was found and agent stayed "".
                var ResultData = new { clienturl = clienturl, andurl = andurl, iosurl = iosurl, qrcodeurl = qrcodeurl, agentTag = agentTag, isWelrelixCode = agent != "zenvelin" };
                restult.data = ResultData;

                return restult;
            });
        }

        /// <summary>
        /// 成功故事置顶几条故事
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetTopSuccessStory([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (null == _WorkContext) return new ToResultJson(0, "009901");

            // CompService is created without the work context, so this list does not depend on the
            // calling company even though a context is required.
            var storys = new CompService().GetTopSuccessStorys();

            return new ToResultJson(1, "000000", "操作成功", storys);
        }

        /// <summary>
        /// 成功故事列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetSuccessStoryList([FromBody] string param_style)
        {
            Dictionary<string, string> jsonDto = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
            string curPage = string.Empty; jsonDto.TryGetValue("Page", out curPage);
            string pageSizeStr = string.Empty; jsonDto.TryGetValue("Rows", out pageSizeStr);
            int page = 0, pageSize = 0;

            // Paging defaults to page 1 and 20 rows when the values are absent or empty.
            // Non-numeric values return 990001 for the page and 990002 for the rows; Page "a"
            // fails before Rows is parsed.
            if (string.IsNullOrEmpty(curPage)) curPage = "1";
            if (string.IsNullOrEmpty(pageSizeStr)) pageSizeStr = "20";
            if (!int.TryParse(curPage, out page)) return new ToResultJson(0, "990001");
            if (!int.TryParse(pageSizeStr, out pageSize))
                return new ToResultJson(0, "990002");

            string ClassSerchId = "";
            jsonDto.TryGetValue("ClassID", out ClassSerchId);
            // A missing ClassID becomes "0". A non-numeric ClassID makes Convert.ToInt32 throw,
            // and this action has no catch.
            ClassSerchId = string.IsNullOrEmpty(ClassSerchId) ? "0" : ClassSerchId;

            int total = 0;
            CompService companyService = new CompService();
            //                                                                                0-不管这项条件
            var storylist = companyService.GetSuccessStorysListPage(page, pageSize, out total, Convert.ToInt32(ClassSerchId), 0);
            var SuccessStoryClass = companyService.GetSuccessStoryClass();

            // One object carries the page of stories, the total from the out parameter and the
            // full list of story classes.
            return new ToResultJson(1, "000000", "操作成功", new { _total = total, _data = storylist, _data_class = SuccessStoryClass });
        }

        /// <summary>
        /// 成功故事详细
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetSuccessStoryInfo([FromBody] string param_style)
        {
            Dictionary<string, string> jsonDto = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
            string itemId = ""; jsonDto.TryGetValue("ID", out itemId);

            // Convert.ToInt32 turns a missing ID (null) into 0. A non-numeric ID throws
            // FormatException, which is not caught here.
            var storyinfo = new CompService().GetSuccessStoryInfo(Convert.ToInt32(itemId));

            return new ToResultJson(1, "000000", "操作成功", storyinfo);
        }

        /// <summary>
        /// 成功故事详细下面的推荐故事列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetRecommendStoryList([FromBody] string param_style)
        {
            Dictionary<string, string> jsonDto = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
            // TryGetValue overwrites the "0" initializer with null when ID is absent, and
            // Convert.ToInt32(null) later gives 0. A missing ClassID also becomes 0 the same way,
            // without the explicit default used by the plain list action.
            string itemId = "0"; jsonDto.TryGetValue("ID", out itemId);
            string ClassSerchId = "";
            jsonDto.TryGetValue("ClassID", out ClassSerchId);

            //分页
            #region
            string curPage = string.Empty; jsonDto.TryGetValue("Page", out curPage);
            string pageSizeStr = string.Empty; jsonDto.TryGetValue("Rows", out pageSizeStr);
            int page = 0, pageSize = 0;

            if (string.IsNullOrEmpty(curPage)) curPage = "1";
            if (string.IsNullOrEmpty(pageSizeStr)) pageSizeStr = "20";
            if (!int.TryParse(curPage, out page)) return new ToResultJson(0, "990001");
            if (!int.TryParse(pageSizeStr, out pageSize))
                return new ToResultJson(0, "990002");
            #endregion

            int total = 0;
            CompService companyService = new CompService();

            //                                                                                0-不管这项条件
            var storylist = companyService.GetSuccessStorysListPage(page, pageSize, out total, Convert.ToInt32(ClassSerchId), Convert.ToInt32(itemId));

            return new ToResultJson(1, "000000", "操作成功", new { _total = total, _data = storylist });
        }

        [HttpPost]
        public ToResultJson GetMemAddSysArgument()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (null == _WorkContext) return new ToResultJson(0, "009901");

            //系统配置
            SysArgumentsDto sysArgument = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            //增加油支付方式
            sysArgument.OilPaymentConfig = new List<PaymentConfigDto>();
            // Entries with codes 006, 007 and 008 move from PaymentConfig into a freshly created
            // OilPaymentConfig, and code 021 is dropped. For example, codes [001, 006, 021] leave
            // PaymentConfig as [001] and OilPaymentConfig as [006]. These edits change the object
            // returned by GetCacheByCompID.
            if (sysArgument.PaymentConfig.Any(p => p.code == "006" || p.code == "007" || p.code == "008"))
            {
                sysArgument.OilPaymentConfig.AddRange(sysArgument.PaymentConfig.Where(p => p.code == "006" || p.code == "007" || p.code == "008"));
                sysArgument.PaymentConfig.RemoveAll(p => p.code == "006" || p.code == "007" || p.code == "008");
            }
            // 移除海外支付方式
            if (sysArgument.PaymentConfig.Any(p => p.code == "021"))
            { 
                sysArgument.PaymentConfig.RemoveAll(p => p.code == "021");
            }


            //门店列表
            List<ShopBaseDto> shopList = new ShopInfoService(_WorkContext).BaseList();

            //员工分类
            List<StaffClassAPIDto> staffClassList = new StaffClassService(_WorkContext).BaseApiList();


            //员工列表，
            List<StaffInfoBaseDto> staffList = new StaffInfoService(_WorkContext).GetListByStaffType(StaffTypeEnum.全部员工, "");
            //会员等级
            List<LevelOptionItem> memLevelList = new MemberLevelService(_WorkContext).MemBaseLevelList();

            //扩展字段
            List<CustomFieldsOutputDto> customsFields = new CustomFieldsService(_WorkContext).GetCustomFields(CustomTypeEnum.会员, false, true);

            //要提供的字段
            var result = new
            {
                shopList = shopList,
                staffClassList = staffClassList,
                staffList = staffList,
                memLevelList = memLevelList,
                sysArgument= sysArgument,
                customFields=customsFields
            };
            // Shops, staff classes, all staff, member levels, member custom fields and the
            // adjusted settings are all built from the same work context and returned together in
            // one response.
            return new ToResultJson(1, "000000", "操作成功", result);
        }



        /// <summary>
        /// 是否存在或已占用云打印机
        /// </summary>
        /// <param name="msn"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson CheckCloudPrint([FromBody] string param_style)
        {
            string code = string.Empty;
            Dictionary<string, string> jsonDto = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
            jsonDto.TryGetValue("code", out code);
            // The check is keyed only by the device code. A missing code returns 009901; otherwise
            // PrintDeviceService decides the reply.
            if (string.IsNullOrEmpty(code))
            {
                return new ToResultJson(0, "009901", "缺少参数：设备编号");
            }

            PrintDeviceService printDeviceService = new PrintDeviceService();
            return printDeviceService.CheckPrint(code);
        }

        /// <summary>
        /// 云打印
        /// </summary>
        /// <param name="msn"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson CloudPrint([FromBody] string param_style)
        {
            // Prints a ticket in one of two ways. When equipmentId is blank, the printer is named
            // directly by brand and device code. Otherwise a stored equipment record is found
            // through a company code.
            try
            {
                ToResultJson result = new ToResultJson(1, "000000");
                Dictionary<string, string> jsonDto = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
                string brand = string.Empty; jsonDto.TryGetValue("brand", out brand);
                string msn = string.Empty; jsonDto.TryGetValue("code", out msn);
                string number = string.Empty; jsonDto.TryGetValue("num", out number);
                string lineNumber = string.Empty; jsonDto.TryGetValue("linenum", out lineNumber);
                string cut = string.Empty; jsonDto.TryGetValue("cut", out cut);//走纸长度
                string type = string.Empty; jsonDto.TryGetValue("type", out type);
                string ticketMsg = string.Empty; jsonDto.TryGetValue("ticketMsg", out ticketMsg);
                string size = string.Empty; jsonDto.TryGetValue("size", out size); //打印纸的大小型号(58/80)
                string equipmentId = string.Empty;jsonDto.TryGetValue("equipmentId", out equipmentId);
                string CompCode = string.Empty;jsonDto.TryGetValue("CompCode", out CompCode);

                // The DTO is built before any parameter check, so a non-numeric num, linenum, cut
                // or type throws and reaches the catch even when ticketMsg is missing. copies
                // falls back to 1 when num is absent (Convert.ToInt32(null) is 0), zero or
                // negative: "3" prints 3 copies and "-2" prints 1. A missing type becomes ticket
                // type 0.
                CloudPrinterDto cloudPrinterDto = new CloudPrinterDto()
                {
                    copies = Convert.ToInt32(number) <= 0 ? 1 : Convert.ToInt32(number),
                    voiceCnt=1,
                    line = string.IsNullOrEmpty(lineNumber) ? 1 : Convert.ToInt32(lineNumber),
                    cut = string.IsNullOrEmpty(cut) ? 0 : Convert.ToInt32(cut),
                    ticketType = (Luck.Utils.Printer.TicketTypeEnum)Convert.ToInt32(type),
                    ticket = ticketMsg,
                    VoiceType = 1
                };
                if (string.IsNullOrEmpty(ticketMsg))
                {
                    return new ToResultJson(0, "009901", "缺少参数：打印内容");
                }
                if (string.IsNullOrWhiteSpace(equipmentId))
                {
                    if (string.IsNullOrEmpty(brand))
                    {
                        return new ToResultJson(0, "009901", "缺少参数：打印机名称");
                    }
                    if (string.IsNullOrEmpty(msn))
                    {
                        return new ToResultJson(0, "009901", "缺少参数：打印机编码");
                    }
                    // A sent code containing this specific device code anywhere is refused as
                    // unauthorized.
                    if (msn.Contains("05LQV0PJ908ED49"))
                    {
                        return new ToResultJson(0, "009901", "该设备未授权");
                    }
                    // The brand text is reduced to one of three recognised brand names by
                    // substring match, tested in a fixed order; text matching none of them leaves
                    // the brand empty.
                    string tempBrand = "";
                    if (brand.Contains("商米"))
                    {
                        tempBrand = "商米";
                    }
                    else if (brand.Contains("芯烨"))
                    {
                        tempBrand = "芯烨";
                    }
                    else if (brand.Contains("飞鹅"))
                    {
                        tempBrand = "飞鹅";
                    }
                    cloudPrinterDto.brand = tempBrand;
                    cloudPrinterDto.msn = msn;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(CompCode))
                    {
                        return new ToResultJson(0, "009901", "缺少参数：企业号");
                    }
                    // Company checks run in this order: an unknown company, a wrong system type or
                    // a login ban returns 100001; a non-zero DbState returns 000004; any other
                    // non-normal status returns 100002.
                    var compInfo = new CompService().RefreshCompInfoByCode(CompCode.Trim());
                    if (null == compInfo || compInfo.SystemType != (int)SRTStoragerProject.PublicEnum.SystemTypeEnum.会员系统 || compInfo.CompStatus == (int)SRTStoragerProject.PublicEnum.LoudStateEnum.禁止登录)
                    {
                        return new ToResultJson(0, "100001");
                    }
                    //另判断数据库状态非归档非数据备份
                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }
                    //3.5. 验证企业状态是否为锁定状态
                    if (compInfo.CompStatus != (int)SRTStoragerProject.PublicEnum.LoudStateEnum.正常)
                        return new ToResultJson(0, "100002");
                    // Runs before the equipment lookup, which builds its service from
                    // _WorkContext; this action takes no context from the request.
                    BuildWorkContext(compInfo, "");
                    //加载打印设备信息
                    var equipmentInfo = new RestaurantEquipmentService(_WorkContext).GetAllList("").Find(it => it.Id == equipmentId);
                    if (null == equipmentInfo)
                    {
                        return new ToResultJson(0, "009905", "缺少参数：设备信息不存在");
                    }
                    cloudPrinterDto.brand = equipmentInfo.Brand;
                    cloudPrinterDto.msn = equipmentInfo.Number;
                    cloudPrinterDto.VoiceType = equipmentInfo.VoiceType;
                    // The stored brand, number and voice type replace the request defaults. A 58
                    // ticket size maps to the 58 width constant, and every other size maps to the
                    // 80 width.
                    cloudPrinterDto.pageWidth = equipmentInfo.TicketSize == (int)LuckPrinterSize.LuckPageSize58 ? (int)LuckPrinterSize.SunmiPageSize58 : (int)LuckPrinterSize.SunmiPageSize80;
                }
                // Both branches end here, and the printer result is returned unchanged.
                result = LuckPrinter.CloudPrinter(cloudPrinterDto);
                return result;
            }
            catch (Exception ex)
            {

                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }
    }
}
