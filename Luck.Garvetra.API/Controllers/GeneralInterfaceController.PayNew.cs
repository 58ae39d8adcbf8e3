/*
 * Starts the newer barcode-payment flow by deserializing the request into OrderTempAddDto and
 * passing it, together with the raw JSON, to OrderTempService, whose ToResultJson is returned.
 * Like the other payment actions, it refuses to run while a data processing task is reported. A
 * helper maps an auth code's prefix and length to a pay type code.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Luck.Garvetra.Core;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Server.Domain.Entities;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        #region 第三方聚合扫码支付 新流程

        /// <summary>
        /// 第三方聚合扫码支付
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ComboBarcodePayCreateTemp([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            if (new DoTaskLogService(_WorkContext).HasTask())
            {
                return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
            }

            #region 接收参数

            string vdata = Request.Properties["ApiActionParameters"].ToString();
            OrderTempAddDto model = null;
            try
            {
                model = JsonConvert.DeserializeObject<OrderTempAddDto>(vdata);
            }
            catch (Exception ex)
            {
                // The raw payload is logged together with the exception, so a malformed request
                // can be inspected later.
                LoggerHelper.Error("聚合条码支付新流程创建临时表 数据提交异常："+ vdata,ex);
                return new ToResultJson(0, "009901");
            }
            if (model == null)
            {
                return new ToResultJson(0, "009901");
            }
            #endregion

            // If the service throws, the exception is logged and this preset result, with status 0
            // and an empty code, is returned instead.
            ToResultJson result = new ToResultJson(0, "");

            try
            {
                result = new OrderTempService(_WorkContext).ComboBarcodePayCheckOrderTemp(model, vdata);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("聚合条码支付新流程创建临时表" , ex);
            }

            return result;
        }


        /// <summary>
        /// Returns the pay type codes listed in QueryPay's messages (010, 020, 200 or 300), or "-1"
        /// when nothing matches. For example, "134567890123456789" starts with "13" and has 18
        /// characters, so it gives "010"; the same prefix with 17 characters gives "-1".
        /// </summary>
        private string GetPayType(string auth_no)
        {
            string[] WeChat = "10|11|12|13|14|15".Split('|');
            string[] AliPay = "25|26|27|28|29|30".Split('|');
            string unionpay = "01";
            string ETinmail = "77";
            string Payresult = "-1";
            // Codes shorter than two characters cannot supply a prefix, so they return "-1" before
            // Substring is called.
            if (string.IsNullOrEmpty(auth_no) || auth_no.Length < 2) return Payresult;
            string startSign = auth_no.Substring(0, 2);
            if (WeChat.Contains(startSign) && auth_no.Length == 18) return "010";//微信
            if (AliPay.Contains(startSign) && auth_no.Length >= 16 && auth_no.Length <= 24) return "020";//支付宝
            // string.Contains on a two-character prefix is true only when the prefix equals "01"
            // (or "77" on the next line), so these checks are exact matches.
            if (unionpay.Contains(startSign) && auth_no.Length == 19) return "200";//数字人民币
            if (ETinmail.Contains(startSign) && auth_no.Length >= 8 && auth_no.Length <= 12) return "300";//一卡通
            return Payresult;
        }

        #endregion

    }
}
