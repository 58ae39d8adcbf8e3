using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Luck.Garvetra.API
{
    /// <summary>
    /// The host here (Mono's FastCGI server behind nginx) hands a request header on through its CGI
    /// variable, HTTP_LUCK_API_TOKEN, and names it back with dashes: Luck-Api-Token. The token
    /// header gets back the name the filters and actions read, luck_api_token, as IIS passes it.
    /// </summary>
    public class FastCgiHeaderHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            IEnumerable<string> values;
            if (!request.Headers.Contains("luck_api_token") && request.Headers.TryGetValues("Luck-Api-Token", out values))
            {
                request.Headers.TryAddWithoutValidation("luck_api_token", values);
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
