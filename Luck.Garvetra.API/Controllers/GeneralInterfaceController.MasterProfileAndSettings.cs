/*
 * Serves the client app's POST actions for staff lists and trees, custom fields, the signed-in
 * master's profile and password, shared system settings, shift handover, daily sales statistics,
 * feedback, update checks and cashier display settings. Every action except CheckUpdate first
 * reads the work context from Request.Properties under "ApiWorkContext" and stores it in the
 * controller's shared _WorkContext field. When that context is null, the action answers 009901.
 * Inputs come from the "ApiActionParameters" request property rather than the bound param_style
 * body, and are usually parsed from JSON into a string dictionary or a DTO. Each action checks its
 * inputs and returns a failure ToResultJson carrying an error code; otherwise it calls a service
 * built around the work context and wraps the result with status 1 and code 000000.
 */
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using BraneTia.Logic;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Luck.Server.Domain.Entities;
namespace Luck.Garvetra.API.Controllers
{
	/// <summary>
	/// 会员相关接口
	/// </summary>
	public partial class GeneralInterfaceController : ApiController
	{
        /// <summary>
        /// 获取人员列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetStaffList([FromBody]string param_style)
        {
            // The context is cast into the shared _WorkContext field, which every service
            // constructed below receives. A null context stops the request before any parameter is
            // read.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // The parameters are parsed as a flat JSON object of string values. Parse exceptions
            // are not caught in this method, so they propagate to the caller.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var staffName = string.Empty;
            var staffTypeValue = string.Empty;

            // StaffName is optional. When the key is absent, TryGetValue sets staffName to null,
            // so the service receives null rather than an empty string.
            dic.TryGetValue("StaffName", out staffName);

            if (!dic.TryGetValue("StaffType", out staffTypeValue))
            {
                return new ToResultJson(0, "990032") { msg = "缺少参数：提成类型" };
            }

            var staffType = 0;
            // StaffType must be present and must parse as an integer. For example, "2" passes,
            // while "abc" returns 990033 and a missing key returns 990032.
            if (!int.TryParse(staffTypeValue, out staffType))
            {
                return new ToResultJson(0, "990033") { msg = "参数错误：无效提成类型" };
            }

            // The parsed integer is cast to StaffTypeEnum and passed together with the optional
            // name filter. The service's list is returned as the data payload.
            var list = new StaffInfoService(_WorkContext).GetListByStaffType((StaffTypeEnum)staffType, staffName);

            return new ToResultJson(1, "000000", "操作成功", list);
        }

        /// <summary>
        /// 获取人员树
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetStaffTree([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var staffName = string.Empty;
            var staffTypeValue = string.Empty;

            dic.TryGetValue("StaffName", out staffName);

            // The checks match GetStaffList: StaffType is required and numeric, and StaffName may
            // be null.
            if (!dic.TryGetValue("StaffType", out staffTypeValue))
            {
                return new ToResultJson(0, "990032") { msg = "缺少参数：提成类型" };
            }

            var staffType = 0;
            if (!int.TryParse(staffTypeValue, out staffType))
            {
                return new ToResultJson(0, "990033") { msg = "参数错误：无效提成类型" };
            }

            // Only the service call differs from GetStaffList: the same filters produce a tree
            // instead of a flat list.
            var list = new StaffInfoService(_WorkContext).GetTreeByStaffType((StaffTypeEnum)staffType, staffName);

            return new ToResultJson(1, "000000", "操作成功", list);
        }

        /// <summary>
        /// 获取自定义资料信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetCustomFieldList([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string customType = string.Empty;
            int customTypeInt = 1;
            // A missing CustomType key returns 990004. Both a non-numeric value and a number that
            // is not a defined CustomTypeEnum member return 990005. For example, "1" passes only
            // if the enum has a member with value 1.
            if (!dic.TryGetValue("CustomType", out customType))
            {
                return new ToResultJson(0, "990004");
            }
            if (!int.TryParse(customType, out customTypeInt))
            {
                return new ToResultJson(0, "990005");
            }

            if (!Enum.IsDefined(typeof(CustomTypeEnum), customTypeInt))
            {
                return new ToResultJson(0, "990005");
            }

            var list = new CustomFieldsService(_WorkContext).GetCustomFields((CustomTypeEnum)customTypeInt, false,true);

            return new ToResultJson(1, "000000", "操作成功", list);

        }
        /// <summary>
        /// 获取员工信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMasterInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string isQueryReport = "1";
            // When the key is absent, TryGetValue overwrites the "1" default with null. The blank
            // check below is what actually restores "1".
            dic.TryGetValue("IsQueryReport", out isQueryReport);

            if (string.IsNullOrWhiteSpace(isQueryReport))
            {
                isQueryReport = "1";
            }

            // An empty UID is rejected with 100011 before the master record is looked up.
            if (string.IsNullOrEmpty(_WorkContext.UID))
            {
                return new ToResultJson(0, "100011");
            }

            //查询员工信息
            var masInfo = new MasterService(_WorkContext).GetDtoByID();
            // The master is loaded from the context. A missing record or a blank Id returns
            // 100003. A State above 1 returns 100005, so only states 0 and 1 (and negatives)
            // continue.
            if (masInfo == null || string.IsNullOrWhiteSpace(masInfo.Id))
            {
                return new ToResultJson(0, "100003");
            }

            if (masInfo.State > 1)
            {
                return new ToResultJson(0, "100005");
            }

            PersonalCenterOutputDto reModel = new PersonalCenterOutputDto();
            // InjectFrom copies the properties whose names match from masInfo. MasterName and
            // MasterAccount are set by hand because their source names, UserName and UserAccount,
            // differ.
            reModel.InjectFrom(masInfo);
            reModel.MasterName = masInfo.UserName;
            reModel.MasterAccount = masInfo.UserAccount;

            // A blank agent account on the context falls back to the literal "official" for the
            // agent lookup.
            string agentAccount = string.IsNullOrWhiteSpace(_WorkContext.AgentAccount) ? "official" : _WorkContext.AgentAccount;
            //拼接上二维码图片地址
            string oldPath = Configs.AppSettingsValue("QrCodeSkinUrl", "");//这里使用的是公司皮肤图片地址，兼容二维码图片地址
            CompService compService = new CompService();
            var agentModel = compService.GetAgentByAccount(agentAccount);
            if (agentModel != null)
            {
                reModel.HotLine = agentModel.HotLine;
                reModel.CustomerQQ = agentModel.CustomerQQ;
                // The QR code address joins the QrCodeSkinUrl setting and the agent's file name
                // with "/". For example, a setting of "base" and a file of "qr.png" give
                // "base/qr.png", and a missing setting gives "/qr.png". A blank agent QrCode
                // yields an empty string.
                reModel.QrCode = !string.IsNullOrWhiteSpace(agentModel.QrCode) ? oldPath + "/" + agentModel.QrCode : "";
            }
            else
            {
                // When no agent record matches, fixed literal hotline and QQ values are returned
                // and the QR code is left empty.
                reModel.HotLine = "4000-000-000";//新用户默认热线
                reModel.CustomerQQ = "10000000";
                reModel.QrCode = "";
            }

            var model = new MasterRoleService(_WorkContext).GetByID();

            // The role record is always fetched, but RoleId "admin" overrides its name with a
            // fixed label. Otherwise the role's name is used, or "" when no role is found.
            if (masInfo.RoleId == "admin")
            {
                reModel.RoleName = "管理员";
            }
            else
            {
                reModel.RoleName = model == null ? "" : model.RoleName;
            }
            // Only the exact value "1" loads today's figures. Any other value, such as "0", leaves
            // those three fields at their defaults.
            if (isQueryReport == "1")
            {
                var todayPerformanceStatistics = new DataStatisticsService(_WorkContext).GetAppTodayPerformanceBase();
                reModel.NewMembersToday = todayPerformanceStatistics.OpenCardNum;
                reModel.SalesToday = todayPerformanceStatistics.ConsumeTotalAmount;
                reModel.RechargeCountToday = todayPerformanceStatistics.RechargeCountTotalAmount;
            }
            return new ToResultJson(1, "000000", "操作成功", reModel);

        }

        #region 个人中心修改密码 - 开放给旧
        /// <summary>
        /// 个人中心修改密码
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ModifyMasterPassword([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Unlike GetMasterInfo, the UID check here runs before the parameters are parsed.
            if (string.IsNullOrEmpty(_WorkContext.UID))
            {
                return new ToResultJson(0, "100011");
            }

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string oldPwd = string.Empty;
            string newPwd = string.Empty;

            // Both passwords must be present and non-empty. A missing OldPassword returns 990009
            // and a missing NewPassword returns 990008, both before the master is loaded.
            if (!dic.TryGetValue("OldPassword", out oldPwd) || string.IsNullOrEmpty(oldPwd))
            {
                return new ToResultJson(0, "990009");
            }
            if (!dic.TryGetValue("NewPassword", out newPwd) || string.IsNullOrEmpty(newPwd))
            {
                return new ToResultJson(0, "990008");
            }

            var masInfo = new MasterService(_WorkContext).GetDtoByID();
            if (masInfo == null || string.IsNullOrWhiteSpace(masInfo.Id))
            {
                return new ToResultJson(0, "100003");
            }

            if (masInfo.State > 1)
            {
                return new ToResultJson(0, "100005");
            }

            // The submitted old password is hashed with SecureHelper.MD5 and compared ordinally,
            // and so case-sensitively, with the stored Password; a mismatch returns 990010. Only
            // after this does the new password's format get checked with IsPassword, where a
            // failure returns 120103.
            if (string.CompareOrdinal(masInfo.Password, Common.Utility.SecureHelper.MD5(oldPwd)) != 0)
            {
                return new ToResultJson(0, "990010");
            }

            if (!newPwd.IsPassword())
            {
                return new ToResultJson(0, "120103");
            }

            MasterInputDto editMasterDto = new MasterInputDto();
            // Copying every current value means Update receives the full record with only Password
            // changed. newPwd is assigned as entered and is not hashed in this method.
            editMasterDto.InjectFrom(masInfo);



            editMasterDto.Password = newPwd;

            var model = new MasterService(_WorkContext).Update(editMasterDto);

            // Success is judged solely by status == 1 on the returned result. Any other status
            // reports 999999.
            if (model.status == 1)
            {
                return new ToResultJson(1, "000000", "密码修改成功");
            }
            return new ToResultJson(0, "999999", "密码修改失败");
        }
        #endregion


        #region 保存基本资料
        /// <summary>
        /// 保存基本资料
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveMasterData([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // The try block turns any exception, including malformed JSON, into 009901.
            try
            {
                // The body is deserialized straight into MasterUpdateMyInfoDto, which is null when
                // the body is the JSON literal null.
                var model = JsonConvert.DeserializeObject<MasterUpdateMyInfoDto>(Request.Properties["ApiActionParameters"].ToString());

                if (model == null)
                {
                    return new ToResultJson(0, "009901");
                }

                // UserAccount is only required to be non-empty. It is not compared with the
                // context's account in this method.
                if (string.IsNullOrEmpty(model.UserAccount))
                {
                    return new ToResultJson(0, "100011");
                }

                //验证表单
                var regex = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9_\u4E00-\u9FFF]+$");

                // UserName must be one or more letters, digits, underscores or CJK characters in
                // the range U+4E00 to U+9FFF. For example, "Li_3" passes, and "Li 3" fails because
                // of the space.
                if (string.IsNullOrEmpty(model.UserName) || !regex.IsMatch(model.UserName))
                {
                    return new ToResultJson(0, "009904", "姓名必须是字母,数字,汉字,下划线");
                }

                var moblieReg = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9_\u4E00-\u9FFF]+$");
                // Mobile is required and must match a pattern allowing letters, digits,
                // underscores and CJK characters in U+4E00 to U+9FFF.
                if (string.IsNullOrEmpty(model.Mobile) || !moblieReg.IsMatch(model.Mobile))
                {
                    return new ToResultJson(0, "009904", "手机号码不正确");
                }

                // The service's ToResultJson is returned unchanged, so its status and code reach
                // the client directly.
                return new MasterService(_WorkContext).UpdateByAPI(model);


            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009901");
            }

        }
        #endregion



        #region 公共设置

        /// <summary>
        /// Returns the cached system settings after reshaping the payment lists and the money
        /// precision according to the client's API version and the shop's installment setup.
        /// </summary>
        [HttpPost]
        public ToResultJson GetSysArgument()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var apiVersion = string.Empty;
            dic.TryGetValue("APIVersionNumber", out apiVersion);

            // An absent or empty APIVersionNumber becomes "0", so every version branch below
            // applies. A non-numeric value makes Convert.ToInt32 throw FormatException, which is
            // not caught here.
            if (string.IsNullOrEmpty(apiVersion))
            {
                apiVersion = "0";
            }

            var syargument = new SysArgumentService(_WorkContext).GetCacheByCompID(false);

            //兼容APIV300之前调用的版本
            if (Convert.ToInt32(apiVersion) < 300 && syargument.MoneyPrecision == 7)
            {
                // Clients below version 300 see MoneyPrecision 0 instead of 7. For example,
                // version "250" with precision 7 gets 0, while "300" keeps 7. Other precision
                // values pass through unchanged.
                syargument.MoneyPrecision = 0;
            }

            //兼容旧版系统(移除油站积分，油卡充值专用)
            syargument.PaymentConfig = new SysArgumentService(_WorkContext).AddPaymentConfig();
            // PaymentConfig is replaced by AddPaymentConfig's list, and codes 006, 007 and 008 are
            // then moved out into a fresh OilPaymentConfig. For example, [001, 006, 008] becomes
            // PaymentConfig [001] and OilPaymentConfig [006, 008].
            syargument.OilPaymentConfig = new List<Luck.Garvetra.DTO.PaymentConfigDto>();
            if (syargument.PaymentConfig.Any(p => p.code == "006" || p.code == "007" || p.code == "008"))
            {
                syargument.OilPaymentConfig.AddRange(syargument.PaymentConfig.Where(p => p.code == "006" || p.code == "007" || p.code == "008"));
                syargument.PaymentConfig.RemoveAll(p => p.code == "006" || p.code == "007" || p.code == "008");
            }

            //兼容旧版系统：型号小于v100时移除分期购功能
            if (Convert.ToInt32(apiVersion) < 100)
            {
                // Versions below 100 lose code 021, and OilPaymentConfig is emptied. Because this
                // runs after the split above, codes 006 to 008 disappear entirely for those
                // clients.
                if(syargument.PaymentConfig.Any(p => p.code == "021")) syargument.PaymentConfig.RemoveAll(p => p.code == "021");
                syargument.OilPaymentConfig = new List<PaymentConfigDto>();
            }

            //兼容新的分期购配置
            var fenQiMerchant = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, 1, false);
            // Independent of version, code 021 is also removed when the current shop's merchant
            // record of kind 1 has an empty FenQiNum. That record must not be null, since FenQiNum
            // is read from it directly.
            if (string.IsNullOrEmpty(fenQiMerchant.FenQiNum))
            {
                if (syargument.PaymentConfig.Any(p => p.code == "021")) syargument.PaymentConfig.RemoveAll(p => p.code == "021");
            }

            // Code 100 is removed last, for every client version.
            syargument.PaymentConfig.RemoveAll(p => p.code == "100");

            return new ToResultJson(1, "000000", "操作成功", syargument);
        }




        /// <summary>
        /// 保存公共设置
        /// </summary>
        [HttpPost]
        public ToResultJson SaveSysArgument([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // The whole body is deserialized into SysArgumentsDto. A null result or any
                // exception gives 009901, and otherwise the service's result is returned as it
                // stands.
                var dic = JsonConvert.DeserializeObject<SysArgumentsDto>(Request.Properties["ApiActionParameters"].ToString());
                if (dic == null)
                {
                    return new ToResultJson(0, "009901");
                }

                return new SysArgumentService(_WorkContext).SaveAPPSysArguments(dic);

            }
            catch (Exception)
            {
                return new ToResultJson(0, "009901");
            }
        }

        #endregion

        #region 交班管理

        /// <summary>
        /// 获取交班管理原始数据，生成交班管理页面
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetShiftTurnOverData()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }


            // No parameters are read. The handover data and its response come entirely from the
            // statistics service.
            return new DataStatisticsService(_WorkContext).GetUserShiftTurnoverStatistics();

        }



        [HttpPost]
        public ToResultJson SaveShiftTurnOverData([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var remark = string.Empty;
            // The remark is looked up under "remark" first and under "Remark" only when the first
            // is missing or empty. If neither exists, null is passed to the service.
            dic.TryGetValue("remark", out remark);
            if (string.IsNullOrEmpty(remark))
            {
                dic.TryGetValue("Remark", out remark);
            }

            return new DataStatisticsService(_WorkContext).SaveShiftTurnOverData(remark);
        }

        /// <summary>
        /// 保存补打数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveMGShiftTurnOverDataAgain([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var shiftTurnOverId = string.Empty;
            dic.TryGetValue("Id", out shiftTurnOverId);

            // The handover Id is required; a missing or whitespace value returns 009904 before the
            // service is called.
            if (string.IsNullOrWhiteSpace(shiftTurnOverId))
            {
                return new ToResultJson(0, "009904", "交班ID不能为空");
            }


            return new DataStatisticsService(_WorkContext).SaveMGShiftTurnOverDataAgain(shiftTurnOverId);
        }

        #endregion

        #region 今日报表

        /// <summary>
        /// 获取首页折线图，今日销售、当月销售、储值会员数量、销售前五名分类销售数据 - 即将废弃  对应的接口 GetTodayStatementStatisticsData
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetTodayStatementStatisticsData()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Returns the service's today statistics object as the data payload with no filtering.
            var todayPerformanceStatistics = new DataStatisticsService(_WorkContext).GetAppTodayPerformanceStatistics();

            return new ToResultJson(1, "000000", "操作成功", todayPerformanceStatistics);
        }

        /// <summary>
        /// 获取App的销售统计 - 对应的客户端接口 GetTodayStatementStatisticsData
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetAppDailyStatementStatisticsData()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Like the action above, takes no parameters and wraps the service result in a success
            // response.
            var todayPerformanceStatistics = new DataStatisticsService(_WorkContext).GetAppTodayStatementStatistics();

            return new ToResultJson(1, "000000", "操作成功", todayPerformanceStatistics);
        }

        /// <summary>
        /// 根据日期查询该日的销售统计数据（弃用）
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetAppDailyStatementStatisticsDataNew()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                //查询条件
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                // Both StartTime and EndTime keys must exist, though their values are not checked
                // here. Otherwise 009901 is returned with a message.
                if (!dic.Keys.Contains("StartTime") || !dic.Keys.Contains("EndTime")) { return new ToResultJson(0, "009901", "缺少必要的参数"); }
                // ConvertToEntity maps the dictionary onto DateTimeLongIntervalDto. Its StartTime
                // and EndTime are long values that ToDateTimeByLong turns into dates for the
                // query.
                var queryData = dic.ConvertToEntity<DateTimeLongIntervalDto>();
                // ShopID defaults to the context's ShopID only when none is supplied and MShopID
                // differs from ShopID. When the two are equal, ShopID stays empty.
                if (string.IsNullOrEmpty(queryData.ShopID) && _WorkContext.MShopID != _WorkContext.ShopID) queryData.ShopID = _WorkContext.ShopID;//么有传入店铺时默认入当前主管理账号的门店
                // isOilType is 1 when the substring "oils.manager.oilstation.oilgood" appears
                // anywhere in SoftModuleJson, and 0 otherwise.
                int isOilType = _WorkContext.SoftModuleJson.IndexOf("oils.manager.oilstation.oilgood") > -1 ? 1 : 0;

                var todayPerformanceStatistics = new DataStatisticsService(_WorkContext).GetDailyStatementStatisticsByDate(queryData.StartTime.ToDateTimeByLong(), queryData.EndTime.ToDateTimeByLong(), queryData.ShopID, queryData.UserID, isOilType);

                return new ToResultJson(1, "000000", "操作成功", todayPerformanceStatistics);
            }
            catch (Exception ex)
            {
                // Unlike the other actions, failures here are thrown as CustomValidException with
                // code 009901 instead of being returned. The caught exception's InnerException is
                // passed on rather than the exception itself.
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion

        #region 保存意见反馈
        /// <summary>
        /// 保存反馈信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveUserFeedBackData([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var model = JsonConvert.DeserializeObject<FeedbackInputDto>(Request.Properties["ApiActionParameters"].ToString());

                if (model == null)
                {
                    return new ToResultJson(0, "009901");
                }

                // MessageType must be 1, 2, 3 or 4, so values such as 0 or 5 return 009904.
                // Message, Name and Phone are then each required in that order, and the first
                // empty one is reported.
                if (!new int[] { 1, 2, 3, 4 }.Contains(model.MessageType))
                {
                    return new ToResultJson(0, "009904", "意见类型值无效");
                }

                if (string.IsNullOrEmpty(model.Message))
                {
                    return new ToResultJson(0, "009904", "问题描述不能为空");
                }

                if (string.IsNullOrEmpty(model.Name))
                {
                    return new ToResultJson(0, "009904", "联系人不能为空");
                }


                if (string.IsNullOrEmpty(model.Phone))
                {
                    return new ToResultJson(0, "009904", "联系方式不能为空");
                }

                // Code and MasterID are overwritten from the context, so any values the client
                // sends for them are ignored. MasterID comes from _WorkContext.User.UID.
                model.Code = _WorkContext.CompCode;
                model.MasterID = _WorkContext.User.UID;

                // UserFeedbackService is constructed without the work context, so the values set
                // above are what link the feedback to the company and master.
                return new UserFeedbackService().Comments(model);

            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009901");
            }

        }
        #endregion

        #region 检查新版本
        /// <summary>
        /// 检查更新 - 服务端
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson CheckUpdate([FromBody]string param_style)
        {

            // Because this action is Anonymous, no work context is read. The parameters property
            // is cast directly to Dictionary<string, string> instead of being parsed from JSON, so
            // it must already hold that type.
            var dic = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
            var versionEXE = string.Empty;
            var versionAutoExe = string.Empty;
            // A missing VersionExe returns 990033, and a missing VersionAutoExe returns 990034.
            // Both version strings are passed to the update service without further checks.
            if (!dic.TryGetValue("VersionExe", out versionEXE))
            {
                return new ToResultJson(0, "990033");
            }
            if (!dic.TryGetValue("VersionAutoExe", out versionAutoExe))
            {
                return new ToResultJson(0, "990034");
            }

            return new AutoUpdateService().GetUpdateInfo(versionEXE, versionAutoExe);
        }
        #endregion

        #region 获取收银台设置
        /// <summary>
        /// 获取收银台设置
        /// </summary>
        [HttpPost]
        public ToResultJson GetCashierSetting()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                var entity = new CashierSettingService(_WorkContext).GetByID();

                // When no setting exists, a new CashierSetting carrying only CompID is used, so
                // every other field takes its type default in the response.
                if (entity == null)
                {
                    entity = new CashierSetting()
                    {
                        CompID = _WorkContext.CompID
                    };

                }
                // Only adverts with State 1 are kept, sorted in ascending Sort order.
                var dic = new CashierAdvertService(_WorkContext).GetAll(false).Where(p => p.State == 1).OrderBy(o => o.Sort).ToList();

                // Most JSON keys in this anonymous object are inferred from the CashierSetting
                // property names. Renaming those properties changes the keys clients receive.
                return new ToResultJson(1, "000000")
                {
                    data = new
                    {
                        domain = _WorkContext.ImageDomain,//图片域名
                        entity.IsEnableViceScreen,//叫号机器启用开关
                        entity.IsEnableShoppingCart,//买单查询期间购物使用开关 1-营业员操作 
                        entity.IsFixedShoppingCart,//定位购物车 1-固定位置 0-智能切换位置
                        entity.IsEnableAudio,//播报音频功能
                        entity.PictureSwitchTime,//图片切换时间
                        entity.IsShowGoodsImage,//购物车显示图片
                        entity.IsShowGoodsSpecs,//购物车是否显示规格 scGoodsName
                        entity.IsShowGoodsUnit,//购物车是否显示商品单位csUnitID 
                        entity.IsShowGoodsStock,//购物车是否显示商品库存
                        entity.GoodsNameSize,//商品名称字号
                        entity.GoodsPriceSize,//商品价格字号
                        adverts = dic//轮播图
                    }
                };
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009901");
            }
        }
        #endregion
    }
}
