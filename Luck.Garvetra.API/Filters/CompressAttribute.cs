/*
 * Compresses an action's response body with gzip or deflate when the request's Accept-Encoding
 * lists one of them. It leaves OPTIONS requests and responses without content untouched. It runs
 * after the action, reads the whole body into memory, and swaps in byte-array content with the
 * matching Content-Encoding header.
 */
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http.Filters;
using System.Net.Http;
using Luck.Garvetra.Core;
using Luck.Common.Utility;

namespace Luck.Garvetra.API.Filters
{
        public class CompressAttribute : ActionFilterAttribute
        {
            public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
            {
                if (actionExecutedContext.Response != null)
                {
                    var content = actionExecutedContext.Response.Content;
                    // Values are matched exactly and case-sensitively, the first matching entry in
                    // header order wins, and quality values are not consulted.
                    var encoding = actionExecutedContext.Request.Headers.AcceptEncoding
                        .Where(x => x.Value == "gzip" || x.Value == "deflate").ToList();

                    if (encoding !=null && encoding.Count>0 && content != null)
                    {
                    if (actionExecutedContext.Request.Method != HttpMethod.Options)
                    {
                        var alg = encoding.FirstOrDefault();
                        if (alg != null)
                        {
                            // The body is read synchronously by blocking on the task, before the
                            // content is replaced.
                            byte[] comressedBytes = content.ReadAsByteArrayAsync().Result;
                            switch (alg.Value)
                            {
                                case "gzip":
                                    // Replacing the content drops the original content headers
                                    // except Content-Type, which is copied, and Content-Encoding
                                    // is set on the new content.
                                    actionExecutedContext.Response.Content = new ByteArrayContent(CompressionHelper.GzipCompress(comressedBytes));
                                    // The original content is still held in the local variable, so
                                    // its Content-Type can be copied after the swap.
                                    actionExecutedContext.Response.Content.Headers.ContentType = content.Headers.ContentType;
                                    actionExecutedContext.Response.Content.Headers.Add("Content-Encoding", "gzip");
                                    break;
                                case "deflate":
                                    actionExecutedContext.Response.Content = new ByteArrayContent(CompressionHelper.DeflateCompress(comressedBytes));
                                    actionExecutedContext.Response.Content.Headers.ContentType = content.Headers.ContentType;
                                        actionExecutedContext.Response.Content.Headers.Add("Content-encoding", "deflate");                                    
                                    break;
                            }
                        }
                    }
                    
                    }
                }

                // The base call runs whether or not compression happened.
                base.OnActionExecuted(actionExecutedContext);
            }
    }
}
