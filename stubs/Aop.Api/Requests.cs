// Stand-in for the Alipay SDK Aop.Api (not served): the two requests the code sends.
using System.Collections.Generic;
using Aop.Api.Response;

namespace Aop.Api.Request
{
    /// <summary>alipay.commerce.iot.receipt.send: biz_content is the JSON the caller builds.</summary>
    public class AlipayCommerceIotReceiptSendRequest : IAopRequest<AlipayCommerceIotReceiptSendResponse>
    {
        public string BizContent { get; set; }

        public string GetApiName()
        {
            return "alipay.commerce.iot.receipt.send";
        }

        public IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string> { { "biz_content", BizContent } };
        }
    }

    /// <summary>alipay.system.oauth.token: trades an auth code (or refresh token) for the user.</summary>
    public class AlipaySystemOauthTokenRequest : IAopRequest<AlipaySystemOauthTokenResponse>
    {
        public string GrantType { get; set; }
        public string Code { get; set; }
        public string RefreshToken { get; set; }

        public string GetApiName()
        {
            return "alipay.system.oauth.token";
        }

        public IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string> { { "grant_type", GrantType }, { "code", Code }, { "refresh_token", RefreshToken } };
        }
    }
}
