using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Weixin.Application;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Calls to the WeChat official-account API made for a company through its authorized account.
    /// </summary>
    public static class WxApiHelper
    {
        /// <summary>
        /// The URL of a permanent follow QR code of the company's account whose scene names the
        /// company and the shop ({"WxCompID":..,"WxShopID":..}, read back by the scan reply);
        /// empty when WeChat gives none.
        /// </summary>
        public static string CreateWxQrCode(int compId, string shopId, int authType)
        {
            var scene = JsonConvert.SerializeObject(new Dictionary<string, string> { { "WxCompID", compId.ToString() }, { "WxShopID", shopId } });
            return CreateQrCodeUrl(compId, authType, new { action_name = "QR_LIMIT_STR_SCENE", action_info = new { scene = new { scene_str = scene } } });
        }

        /// <summary>
        /// The URL of a 30-day QR code of the company's account whose scene names the company and
        /// the order ({"WxCompID":..,"WxOrderID":..}); empty when WeChat gives none.
        /// </summary>
        public static string CreateWxQrCodeOrder(int compId, string orderId, int authType)
        {
            var scene = JsonConvert.SerializeObject(new Dictionary<string, string> { { "WxCompID", compId.ToString() }, { "WxOrderID", orderId } });
            return CreateQrCodeUrl(compId, authType, new { expire_seconds = 2592000, action_name = "QR_STR_SCENE", action_info = new { scene = new { scene_str = scene } } });
        }

        private static string CreateQrCodeUrl(int compId, int authType, object body)
        {
            var compInfo = new CompService().GetCompInfoByID(compId);
            if (compInfo == null)
            {
                return string.Empty;
            }
            // The account that answers is the one the caller's context was authorized through.
            compInfo.AuthType = authType;
            string token = WxCommService.GetAuthorizerAccessToken(compInfo);
            if (string.IsNullOrEmpty(token))
            {
                return string.Empty;
            }
            var response = HttpWebResponseUtility.CreatePostHttpResponseByJson("https://api.weixin.qq.com/cgi-bin/qrcode/create?access_token=" + token, JsonConvert.SerializeObject(body));
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                var result = JObject.Parse(reader.ReadToEnd());
                return (string)result["url"] ?? string.Empty;
            }
        }
    }
}
