// Stand-in for the Alipay SDK Aop.Api (not served): the answers of the two requests.
using Newtonsoft.Json;

namespace Aop.Api.Response
{
    public class AlipayCommerceIotReceiptSendResponse : AopResponse
    {
    }

    public class AlipaySystemOauthTokenResponse : AopResponse
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }
    }
}
