/*
 * Exposes anonymous POST actions that reset or purge one company's data, move data from JJK into
 * V8, clear cached shop data, and register or remove cloud printers. Every action reads its inputs
 * from a string dictionary stored in Request.Properties under ApiActionParameters, not from the
 * bound body string. The data-clearing actions and the cache action share one gate. The gate looks
 * up the company by trimmed code through CompService, rejects it by SystemType, CompStatus and
 * DbState, builds _WorkContext only if it is still null, then hands the company ID (or the company
 * itself) to a service built on that context. For the clearing actions, a service result with
 * status 1 becomes code 000000 and a Chinese label ending in 成功; anything else becomes code 009901
 * and the same label ending in 失败. The migration and printer actions skip the company gate and
 * pass their values straight to JJKTransferService or LuckPrinter.
 */
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.WindowsService;
using Luck.Utils.Printer;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 工具箱通用控制器
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 初始化系统设置:成功/失败
        /// </summary>
        /// <param name="param">
        ///  {
        ///    "type":"1",//1 初始化自定义属性数据 2 初始化自定义提醒 3 初始化收银端数据
        ///    "compCode": "01010"
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson ClearSystemSetting([FromBody] string param_style)
        {
            // The [FromBody] string parameter is never read. The action requires the request
            // properties to already hold a Dictionary<string, string> under ApiActionParameters,
            // and every field below comes from that dictionary.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var compCode = string.Empty;
            // compCode is required. If it is absent, the action stops with 100013 before any
            // company lookup or service call.
            if (!dic.TryGetValue("compCode", out compCode)) return new ToResultJson(0, "100013");
            CompService compService = new CompService();
            // The lookup uses the trimmed code, so " 01010 " and "01010" resolve to the same
            // company.
            var comp = compService.RefreshCompInfoByCode(compCode.Trim());
            // The order of these checks decides which error code a caller sees. A missing company,
            // a SystemType other than 3, or a CompStatus of 0 all give 100001. Because CompStatus
            // 0 is caught here, the later CompStatus != 1 check only catches other values such as
            // 2.
            if (comp == null || comp.SystemType != 3 || comp.CompStatus == 0) return new ToResultJson(0, "100001");
            // DbState is tested before the expiry check. For example, a company with CompStatus 2
            // and DbState 1 gets 000004, not 100002.
            if (comp.DbState != 0) return new ToResultJson(0, "000004"); //企业正在升级，请稍后再操作
            // Reached only when DbState is 0 and CompStatus is neither 0 nor 1. For example,
            // CompStatus 2 with DbState 0 returns 100002.
            if (comp.CompStatus != 1) return new ToResultJson(0, "100002"); //酒店企业已到期请续费后再使用

            var type = string.Empty;
            // type is read only after the company passes the gate. A request with a bad company
            // and no type therefore reports the company error, not 009901. The value is not
            // trimmed or range-checked and goes to the service as sent.
            if (!dic.TryGetValue("type", out type)) return new ToResultJson(0, "009901"); //未找到初始化类型
            // A context is built only when none exists. If _WorkContext is already set, it is
            // kept, and the service below runs with that context rather than one built from this
            // comp.
            if (_WorkContext == null)
            {
                BuildWorkContext(comp, "");
            }
            var miniToolsService = new MiniToolsService(_WorkContext);
            // The service runs before any label is chosen. The label only shapes the reply text
            // and has no effect on what gets cleared.
            ToResultJson result = miniToolsService.ClearSystemSetting(comp.ID, type);
            var msgLog = "初始化系统设置";
            // Equals is an exact ordinal match. "1", "2" and "3" pick their own labels. Any other
            // value, such as "4" or " 1", keeps the generic label, yet is still passed to the
            // service unchanged.
            if (type.Equals("1"))
            {
                msgLog = "初始化自定义属性数据";
            }
            else if (type.Equals("2"))
            {
                msgLog = "初始化自定义提醒";
            }
            else if (type.Equals("3"))
            {
                msgLog = "初始化收银端数据";
            }
            // Only status 1 counts as success. The service's own code and message are dropped and
            // replaced by 000000 or 009901 plus the label. For example, type "2" with status 0
            // replies 009901 with "初始化自定义提醒：失败！".
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000", msgLog + "：成功！");
            }
            return new ToResultJson(0, "009901", msgLog + "：失败！");
        }

        /// <summary>
        /// 初始化系统交班:成功/失败
        /// </summary>
        /// <param name="param">
        ///  {
        ///    "compCode": "01010"
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson ClearShiftTurn([FromBody] string param_style)
        {
            // Reads the same parameter dictionary and runs the same company gate as
            // ClearSystemSetting. No type key is used here, so only compCode matters.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var compCode = string.Empty;
            if (!dic.TryGetValue("compCode", out compCode)) return new ToResultJson(0, "100013");
            CompService compService = new CompService();
            var comp = compService.RefreshCompInfoByCode(compCode.Trim());
            if (comp == null || comp.SystemType != 3 || comp.CompStatus == 0) return new ToResultJson(0, "100001");
            if (comp.DbState != 0) return new ToResultJson(0, "000004"); //企业正在升级，请稍后再操作
            if (comp.CompStatus != 1) return new ToResultJson(0, "100002"); //酒店企业已到期请续费后再使用

            // The work context is reused if already present and otherwise built from the looked-up
            // company with an empty second argument.
            if (_WorkContext == null)
            {
                BuildWorkContext(comp, "");
            }
            var miniToolsService = new MiniToolsService(_WorkContext);
            // Only the company ID is passed. Any extra keys in the dictionary are ignored.
            ToResultJson result = miniToolsService.ClearShiftTurn(comp.ID);
            // Any status other than 1, including 0, yields 009901 with the fixed failure text. The
            // service's own message does not reach the caller.
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000", "初始化系统交班：成功！");
            }
            return new ToResultJson(0, "009901", "初始化系统交班：失败！");
        }

        /// <summary>
        /// 初始化短信模板
        /// </summary>
        /// <param name="param">
        ///  {
        ///    "compCode": "01010"
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson ClearSmsTemp([FromBody] string param_style)
        {
            // Same gate as the other clearing actions: compCode is required, and the company must
            // exist with SystemType 3, DbState 0 and CompStatus 1 before anything is cleared.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var compCode = string.Empty;
            if (!dic.TryGetValue("compCode", out compCode)) return new ToResultJson(0, "100013");
            CompService compService = new CompService();
            var comp = compService.RefreshCompInfoByCode(compCode.Trim());
            if (comp == null || comp.SystemType != 3 || comp.CompStatus == 0) return new ToResultJson(0, "100001");
            if (comp.DbState != 0) return new ToResultJson(0, "000004"); //企业正在升级，请稍后再操作
            if (comp.CompStatus != 1) return new ToResultJson(0, "100002"); //酒店企业已到期请续费后再使用

            if (_WorkContext == null)
            {
                BuildWorkContext(comp, "");
            }
            var miniToolsService = new MiniToolsService(_WorkContext);
            // Unlike the other clearing actions, this passes the whole company object returned by
            // RefreshCompInfoByCode rather than comp.ID.
            ToResultJson result = miniToolsService.ClearSmsTemp(comp);
            //初始化短信模板
            if (result.status == 1)
            {
                // Success text is fixed. Only status 1 reaches this line, and every other status
                // falls through to the 009901 reply.
                return new ToResultJson(1, "000000", "初始化短信模板：成功！");
            }
            return new ToResultJson(0, "009901", "初始化短信模板：失败！");
        }

        /// <summary>
        /// 初始化进销存数据:成功/失败
        /// </summary>
        /// <param name="param">
        ///  {
        ///    "compCode": "01010"
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson ClearInventory([FromBody] string param_style)
        {
            // Same request shape and company gate as the other clearing actions. Only compCode is
            // read.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var compCode = string.Empty;
            if (!dic.TryGetValue("compCode", out compCode)) return new ToResultJson(0, "100013");
            CompService compService = new CompService();
            var comp = compService.RefreshCompInfoByCode(compCode.Trim());
            if (comp == null || comp.SystemType != 3 || comp.CompStatus == 0) return new ToResultJson(0, "100001");
            if (comp.DbState != 0) return new ToResultJson(0, "000004"); //企业正在升级，请稍后再操作
            if (comp.CompStatus != 1) return new ToResultJson(0, "100002"); //酒店企业已到期请续费后再使用

            if (_WorkContext == null)
            {
                BuildWorkContext(comp, "");
            }
            var miniToolsService = new MiniToolsService(_WorkContext);
            // Receives just the company ID, and its status alone decides the reply below.
            ToResultJson result = miniToolsService.ClearInventory(comp.ID);
            if (result.status == 1)
            {
                // Status 1 maps to 000000 with a fixed label. Any other result gives 009901, and
                // the service's detail is not forwarded.
                return new ToResultJson(1, "000000", "初始化进销存数据：成功！");
            }
            return new ToResultJson(0, "009901", "初始化进销存数据：失败！");
        }

        /// <summary>
        /// 清除会员消费数据:成功/失败
        /// </summary>
        /// <param name="param">
        ///  {
        ///    "type":"1",//1 清除会员消费数据 2 清除会员充值数据 3 清除会员充次数据
        ///    "compCode": "01010"
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson ClearConsumption([FromBody] string param_style)
        {
            // Same company gate as ClearSystemSetting, followed by a required type key.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var compCode = string.Empty;
            if (!dic.TryGetValue("compCode", out compCode)) return new ToResultJson(0, "100013");
            CompService compService = new CompService();
            var comp = compService.RefreshCompInfoByCode(compCode.Trim());
            if (comp == null || comp.SystemType != 3 || comp.CompStatus == 0) return new ToResultJson(0, "100001");
            if (comp.DbState != 0) return new ToResultJson(0, "000004"); //企业正在升级，请稍后再操作
            if (comp.CompStatus != 1) return new ToResultJson(0, "100002"); //酒店企业已到期请续费后再使用

            var type = string.Empty;
            // A missing type returns 009901, the same code used for a failed clear. Callers can
            // only tell the two cases apart by the message being absent here.
            if (!dic.TryGetValue("type", out type)) return new ToResultJson(0, "009901"); //未找到初始化类型
            if (_WorkContext == null)
            {
                BuildWorkContext(comp, "");
            }
            var miniToolsService = new MiniToolsService(_WorkContext);
            // type is forwarded untrimmed and unvalidated. Its meaning is left entirely to
            // ClearConsumption.
            ToResultJson result = miniToolsService.ClearConsumption(comp.ID, type);
            var msgLog = "清除会员消费数据";
            // Only "2" and "3" get their own labels. "1" and any unrecognised value fall back to
            // the consumption label. For example, type "9" still calls the service and reports
            // either "清除会员消费数据：成功！" or the matching failure text.
            if (type.Equals("2")) {
                msgLog = "清除会员充值数据";
            }
            else if (type.Equals("3")) {
                msgLog = "清除会员充次数据";
            }
            // Reply mapping matches the other actions: status 1 gives 000000, anything else gives
            // 009901 with the chosen label.
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000", msgLog + "：成功！");
            }
            return new ToResultJson(0, "009901", msgLog + "：失败！");
        }

        /// <summary>
        /// 清除小程序数据:成功/失败
        /// </summary>
        /// <param name="param">
        ///  {
        ///    "compCode": "01010"
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost,Anonymous]
        public ToResultJson ClearMall([FromBody] string param_style)
        {
            // Only compCode is read, and the company must pass the same SystemType, DbState and
            // CompStatus checks.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var compCode = string.Empty;
            if (!dic.TryGetValue("compCode", out compCode)) return new ToResultJson(0, "100013");
            CompService compService = new CompService();
            var comp = compService.RefreshCompInfoByCode(compCode.Trim());
            if (comp == null || comp.SystemType != 3 || comp.CompStatus == 0) return new ToResultJson(0, "100001");
            if (comp.DbState != 0) return new ToResultJson(0, "000004"); //企业正在升级，请稍后再操作
            if (comp.CompStatus != 1) return new ToResultJson(0, "100002"); //酒店企业已到期请续费后再使用

            if (_WorkContext == null)
            {
                BuildWorkContext(comp, "");
            }
            var miniToolsService = new MiniToolsService(_WorkContext);
            // Called with the company ID after the work context is ensured. The label below is
            // fixed because this action takes no type.
            ToResultJson result = miniToolsService.ClearMall(comp.ID);
            var msgLog = "清除小程序数据";
            // The service result affects only which of the two fixed replies is sent.
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000", msgLog + "：成功！");
            }
            return new ToResultJson(0, "009901", msgLog + "：失败！");
        }

        /// <summary>
        /// 清除积分变动:成功/失败
        /// </summary>
        /// <param name="param">
        ///  {
        ///    "compCode": "01010"
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson ClearPointChange([FromBody] string param_style)
        {
            // Same gate as the other clearing actions. A missing compCode returns 100013 before
            // CompService is created.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var compCode = string.Empty;
            if (!dic.TryGetValue("compCode", out compCode)) return new ToResultJson(0, "100013");
            CompService compService = new CompService();
            var comp = compService.RefreshCompInfoByCode(compCode.Trim());
            if (comp == null || comp.SystemType != 3 || comp.CompStatus == 0) return new ToResultJson(0, "100001");
            if (comp.DbState != 0) return new ToResultJson(0, "000004"); //企业正在升级，请稍后再操作
            if (comp.CompStatus != 1) return new ToResultJson(0, "100002"); //酒店企业已到期请续费后再使用

            if (_WorkContext == null)
            {
                BuildWorkContext(comp, "");
            }
            var miniToolsService = new MiniToolsService(_WorkContext);
            // The company ID is the only input. The reply depends solely on whether status equals
            // 1.
            ToResultJson result = miniToolsService.ClearPointChange(comp.ID);
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000", "清除积分变动：成功！");
            }
            return new ToResultJson(0, "009901", "清除积分变动：失败！");
        }

        /// <summary>
        /// 清除余额变动:成功/失败
        /// </summary>
        /// <param name="param">
        ///  {
        ///    "compCode": "01010"
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson ClearMoneyChange([FromBody] string param_style)
        {
            // Same gate and context handling as the other clearing actions.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var compCode = string.Empty;
            if (!dic.TryGetValue("compCode", out compCode)) return new ToResultJson(0, "100013");
            CompService compService = new CompService();
            var comp = compService.RefreshCompInfoByCode(compCode.Trim());
            if (comp == null || comp.SystemType != 3 || comp.CompStatus == 0) return new ToResultJson(0, "100001");
            if (comp.DbState != 0) return new ToResultJson(0, "000004"); //企业正在升级，请稍后再操作
            if (comp.CompStatus != 1) return new ToResultJson(0, "100002"); //酒店企业已到期请续费后再使用

            if (_WorkContext == null)
            {
                BuildWorkContext(comp, "");
            }
            var miniToolsService = new MiniToolsService(_WorkContext);
            // The company ID is the only input. Any non-1 status becomes the fixed 009901 failure
            // reply.
            ToResultJson result = miniToolsService.ClearMoneyChange(comp.ID);
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000", "清除余额变动：成功！");
            }
            return new ToResultJson(0, "009901", "清除余额变动：失败！");
        }

        /// <summary>
        /// 清除员工提成:成功/失败
        /// </summary>
        /// <param name="param">
        ///  {
        ///    "compCode": "01010"
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson ClearStaffComm([FromBody] string param_style)
        {
            // Same gate and context handling as the other clearing actions.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var compCode = string.Empty;
            if (!dic.TryGetValue("compCode", out compCode)) return new ToResultJson(0, "100013");
            CompService compService = new CompService();
            var comp = compService.RefreshCompInfoByCode(compCode.Trim());
            if (comp == null || comp.SystemType != 3 || comp.CompStatus == 0) return new ToResultJson(0, "100001");
            if (comp.DbState != 0) return new ToResultJson(0, "000004"); //企业正在升级，请稍后再操作
            if (comp.CompStatus != 1) return new ToResultJson(0, "100002"); //酒店企业已到期请续费后再使用

            if (_WorkContext == null)
            {
                BuildWorkContext(comp, "");
            }
            var miniToolsService = new MiniToolsService(_WorkContext);
            // The company ID is the only input. The reply text names 提成记录, while the summary above
            // names 提成.
            ToResultJson result = miniToolsService.ClearStaffComm(comp.ID);
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000", "清除员工提成记录：成功！");
            }
            return new ToResultJson(0, "009901", "清除员工提成记录：失败！");
        }

        /// <summary>
        /// 清除操作日志:成功/失败
        /// </summary>
        /// <param name="param">
        ///  {
        ///    "compCode": "01010"
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson ClearUserLog([FromBody] string param_style)
        {
            // Same gate and context handling as the other clearing actions.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var compCode = string.Empty;
            if (!dic.TryGetValue("compCode", out compCode)) return new ToResultJson(0, "100013");
            CompService compService = new CompService();
            var comp = compService.RefreshCompInfoByCode(compCode.Trim());
            if (comp == null || comp.SystemType != 3 || comp.CompStatus == 0) return new ToResultJson(0, "100001");
            if (comp.DbState != 0) return new ToResultJson(0, "000004"); //企业正在升级，请稍后再操作
            if (comp.CompStatus != 1) return new ToResultJson(0, "100002"); //酒店企业已到期请续费后再使用

            if (_WorkContext == null)
            {
                BuildWorkContext(comp, "");
            }
            var miniToolsService = new MiniToolsService(_WorkContext);
            // The company ID is the only input. Status 1 gives 000000, and anything else gives
            // 009901 with the fixed label.
            ToResultJson result = miniToolsService.ClearUserLog(comp.ID);
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000", "清除操作日志：成功！");
            }
            return new ToResultJson(0, "009901", "清除操作日志：失败！");
        }

        #region 久久客数据迁移(自动执行)

        /// <summary>
        /// 久久客数据迁移到新纳客
        /// </summary>
        /// <param name="param">
        ///  {
        ///    "JJKCompCode":"00001", ///久久客企业号 
        ///    "V8CompCode": "00002", ///新纳客V8企业号
        ///    "JJKAccount": "admin",
        ///    "JJKPassword": "******",
        ///    "V8Account": "admin",
        ///    "V8Password": "******",
        ///    "UserName":"admin"
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson SaveJJKToV8([FromBody] string param_style)
        {
            // No company lookup, status check or work context happens here. The seven values are
            // read from the same dictionary and handed to JJKTransferService as read, without
            // trimming.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var jjkCompCode = string.Empty;
            var v8CompCode = string.Empty;
            var jjkAccount = string.Empty;
            var jjkPassWord = string.Empty;
            var v8Account = string.Empty;
            var v8PassWord = string.Empty;
            var userName = string.Empty;

            // The keys are checked in a fixed order, and the first missing one decides the reply.
            // All seven share code 100013 with different messages. For example, a request missing
            // both V8CompCode and UserName gets "缺少新纳客V8企业号".
            if (!dic.TryGetValue("JJKCompCode", out jjkCompCode)) return new ToResultJson(0, "100013", "缺少久久客企业号");
            if (!dic.TryGetValue("V8CompCode", out v8CompCode)) return new ToResultJson(0, "100013", "缺少新纳客V8企业号");
            if (!dic.TryGetValue("JJKAccount", out jjkAccount)) return new ToResultJson(0, "100013", "缺少久久客管理员账户");
            if (!dic.TryGetValue("JJKPassword", out jjkPassWord)) return new ToResultJson(0, "100013", "缺少久久客管理员密码");
            if (!dic.TryGetValue("V8Account", out v8Account)) return new ToResultJson(0, "100013", "缺少新纳客管理员账户");
            if (!dic.TryGetValue("V8Password", out v8PassWord)) return new ToResultJson(0, "100013", "缺少新纳客管理员密码");
            if (!dic.TryGetValue("UserName", out userName)) return new ToResultJson(0, "100013", "缺少操作员登录账号");
            ToResultJson msg=new ToResultJson();
           
            // The argument order groups values by system: JJK code, account and password, then V8
            // code, account and password, then userName. The service's result is returned as is,
            // so its status, code and message reach the caller unchanged.
            return new JJKTransferService().JJKToV8(jjkCompCode, jjkAccount, jjkPassWord, v8CompCode, v8Account, v8PassWord, userName);
        }


        /// <summary>
        /// 久久客订单数据迁移到新纳客
        /// </summary>
        /// <param name="param">
        ///  {
        ///    "JJKCompCode":"00001", ///久久客企业号 
        ///    "V8CompCode": "00002", ///新纳客V8企业号
        ///    "JJKAccount": "admin",
        ///    "JJKPassword": "******",
        ///    "V8Account": "admin",
        ///    "V8Password": "******",
        ///    "UserName":"admin"
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson SaveJJKOrderToV8([FromBody] string param_style)
        {
            // Reads the same seven keys as SaveJJKToV8 and likewise does no company gate or
            // context setup.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var jjkCompCode = string.Empty;
            var v8CompCode = string.Empty;
            var jjkAccount = string.Empty;
            var jjkPassWord = string.Empty;
            var v8Account = string.Empty;
            var v8PassWord = string.Empty;
            var userName = string.Empty;

            // The first missing key in this order wins. Each failure returns 100013 with a message
            // naming that key.
            if (!dic.TryGetValue("JJKCompCode", out jjkCompCode)) return new ToResultJson(0, "100013", "缺少久久客企业号");
            if (!dic.TryGetValue("V8CompCode", out v8CompCode)) return new ToResultJson(0, "100013", "缺少新纳客V8企业号");
            if (!dic.TryGetValue("JJKAccount", out jjkAccount)) return new ToResultJson(0, "100013", "缺少久久客管理员账户");
            if (!dic.TryGetValue("JJKPassword", out jjkPassWord)) return new ToResultJson(0, "100013", "缺少久久客管理员密码");
            if (!dic.TryGetValue("V8Account", out v8Account)) return new ToResultJson(0, "100013", "缺少新纳客管理员账户");
            if (!dic.TryGetValue("V8Password", out v8PassWord)) return new ToResultJson(0, "100013", "缺少新纳客管理员密码");
            if (!dic.TryGetValue("UserName", out userName)) return new ToResultJson(0, "100013", "缺少操作员登录账号");
            ToResultJson msg = new ToResultJson();

            // Same argument order as SaveJJKToV8, passed to the order-data migration. Its result
            // goes back to the caller unchanged.
            return new JJKTransferService().JJKOrderDataToV8(jjkCompCode, jjkAccount, jjkPassWord, v8CompCode, v8Account, v8PassWord, userName);
        }


        /// <summary>
        /// 同步久久客密码到新纳客
        /// </summary>
        /// <param name="param">
        ///  {
        ///    "V8CompCode": "00002", ///新纳客V8企业号
        ///    "V8Account": "admin",
        ///    "V8Password": "******",
        ///    "UserName":"admin"
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson JJKPassWordToV8([FromBody] string param_style)
        {
            // Only the V8 side and the operator are needed, so no JJK code, account or password is
            // read.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var v8CompCode = string.Empty;
            var v8Account = string.Empty;
            var v8PassWord = string.Empty;
            var userName = string.Empty;

            // The four required keys are checked in order, and each missing one returns 100013
            // with its own message.
            if (!dic.TryGetValue("V8CompCode", out v8CompCode)) return new ToResultJson(0, "100013", "缺少新纳客V8企业号");
            if (!dic.TryGetValue("V8Account", out v8Account)) return new ToResultJson(0, "100013", "缺少新纳客管理员账户");
            if (!dic.TryGetValue("V8Password", out v8PassWord)) return new ToResultJson(0, "100013", "缺少新纳客管理员密码");
            if (!dic.TryGetValue("UserName", out userName)) return new ToResultJson(0, "100013", "缺少操作员登录账号");
            ToResultJson msg = new ToResultJson();

            // Hands the values to JJKTransferService untrimmed and returns its result directly.
            return new JJKTransferService().JJKPassWordToV8(v8CompCode, v8Account, v8PassWord, userName);
        }
        #endregion

        /// <summary>
        /// 清除前台缓存
        /// </summary>
        /// <param name="param">
        ///  {    
        ///    "CompCode": "01010" // 企业编号
        ///    "OilsInit": "1"   //是否清除油品缓存：1-执行，其他值-不执行    
        ///  }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson ClearShopCache([FromBody] string param_style)
        {
            // Unlike the clearing actions, this reads the company code under the key "CompCode"
            // with a capital C.
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var compCode = string.Empty;
            if (!dic.TryGetValue("CompCode", out compCode)) return new ToResultJson(0, "100013");

            var oilsInitFlag = string.Empty;
            // OilsInit is optional, and the TryGetValue result is ignored. When the key is absent,
            // the out value becomes null, so the later check fails and the oils cache is left
            // alone.
            dic.TryGetValue("OilsInit", out oilsInitFlag);

            // The company gate runs after both keys are read, with the same codes as the clearing
            // actions: 100001, then 000004, then 100002.
            CompService compService = new CompService();
            var comp = compService.RefreshCompInfoByCode(compCode.Trim());
            if (comp == null || comp.SystemType != 3 || comp.CompStatus == 0) return new ToResultJson(0, "100001");
            if (comp.DbState != 0) return new ToResultJson(0, "000004"); //企业正在升级，请稍后再操作
            if (comp.CompStatus != 1) return new ToResultJson(0, "100002"); //酒店企业已到期请续费后再使用

            // As elsewhere, an existing _WorkContext is reused, and one is built from comp only
            // when it is null.
            if(_WorkContext==null)
            {
                 BuildWorkContext(comp, "");
            } 

            // The shop cache removal runs whenever the company passes the gate. Nothing it returns
            // is checked.
            new ShopInfoService(_WorkContext).RemoveCacheList();

            // Only the exact string "1" triggers oils cache removal. "0", "true", " 1" or a
            // missing key all skip it.
            if (oilsInitFlag == "1")
                new OilsGoodsService(_WorkContext).RemoveCacheList();

            // The reply is success with no message, because neither removal call feeds into it.
            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 添加打印机打印设置
        /// </summary>
        /// <param name="param">
        /// {
        ///    "DeviceCode": "111" // 打印机编号
        /// }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson AddXYPrinter([FromBody] string param_style)
        {
            // result starts with code "0" and a fallback message, but it is overwritten by
            // AddPrinter's return before it is read.
            ResultData result = new ResultData() { code = "0", msg = "设备获取失败" };
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var DeviceCode = string.Empty;

            // Only DeviceCode is required. No company is looked up, and the code is passed
            // untrimmed.
            if (!dic.TryGetValue("DeviceCode", out DeviceCode)) return new ToResultJson(0, "100013");

            // The enum value selects which cloud printer backend LuckPrinter registers the device
            // with.
            result = LuckPrinter.AddPrinter(eCloudPrinter.XY, DeviceCode);
            // Success needs code to be exactly the string "1". Any other code returns 999999
            // carrying LuckPrinter's msg, so the caller sees the backend's reason.
            if (result.code == "1")
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "999999", result.msg);
            }

        }


        /// <summary>
        /// 添加打印机打印设置
        /// </summary>
        /// <param name="param">
        /// {
        ///    "DeviceCode": "111" // 打印机编号
        /// }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson AddFEPrinter([FromBody] string param_style)
        {
            ResultData result = new ResultData() { code = "0", msg = "设备获取失败" };
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var DeviceCode = string.Empty;

            // A missing DeviceCode returns 100013 with no message. No lookup or company check
            // happens first.
            if (!dic.TryGetValue("DeviceCode", out DeviceCode)) return new ToResultJson(0, "100013");

            // Registers the device with the FE backend. Its code and msg decide the reply exactly
            // as in AddXYPrinter.
            result = LuckPrinter.AddPrinter(eCloudPrinter.FE, DeviceCode);
            if (result.code == "1")
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "999999", result.msg);
            }

        }


        /// <summary>
        /// 添加打印机打印设置
        /// </summary>
        /// <param name="param">
        /// {
        ///    "DeviceCode": "111" // 打印机编号
        /// }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson AddTrenditPrinter([FromBody] string param_style)
        {
            ResultData result = new ResultData() { code = "0", msg = "设备获取失败" };
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var DeviceCode = string.Empty;

            // Unlike the XY and FE actions, a missing DeviceCode here returns 100013 together with
            // the message "打印机编号".
            if (!dic.TryGetValue("DeviceCode", out DeviceCode)) return new ToResultJson(0, "100013","打印机编号");

            // Registers the device with the Trendit backend. Only code "1" counts as success, and
            // any other code returns 999999 with the backend's msg.
            result = LuckPrinter.AddPrinter(eCloudPrinter.Trendit, DeviceCode);
            if (result.code == "1")
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "999999", result.msg);
            }

        }
        /// <summary>
        /// 删除打印机打印设置
        /// </summary>
        /// <param name="param">
        /// {
        ///    "DeviceCode": "111" // 打印机编号
        /// }
        /// </param>
        /// <returns></returns>
        [HttpPost, Anonymous]
        public ToResultJson DelTrenditPrinter([FromBody] string param_style)
        {
            ResultData result = new ResultData() { code = "0", msg = "设备获取失败" };
            var dic = Request
                .Properties["ApiActionParameters"] as Dictionary<string, string>;
            var DeviceCode = string.Empty;
            var IsDefault = string.Empty;

            // Only DeviceCode is required. It goes to the delete call untrimmed, with no company
            // check.
            if (!dic.TryGetValue("DeviceCode", out DeviceCode)) return new ToResultJson(0, "100013");

            // Removes the device from the Trendit backend. The same code "1" rule decides between
            // 000000 and 999999 with the backend's msg.
            result = LuckPrinter.DelPrinter(eCloudPrinter.Trendit, DeviceCode);
            if (result.code == "1")
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "999999", result.msg);
            }

        }
    }
}
