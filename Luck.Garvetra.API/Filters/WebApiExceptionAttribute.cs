/*
 * Turns unhandled action exceptions into JSON error responses built from ToResultJson. A
 * CustomValidException becomes an HTTP 200 reply carrying its own error code and message. Any
 * other exception first removes the request's "token" entry from the "OrderTokens" cache when
 * present, is logged, and becomes an HTTP 500 reply with code "999999" and the exception message.
 * Both paths end by throwing HttpResponseException with the prepared response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.Http.Filters;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Newtonsoft.Json;

namespace Luck.Garvetra.API.Filters
{
    /// <summary>
    /// Specifies to include ajax error info in the response.  Logs caught exceptions, but passes them through.
    /// </summary>
    public class WebApiExceptionAttribute : ExceptionFilterAttribute
    {
        /// <summary>
        /// This method catches only unhandled exceptions
        /// </summary>
        /// <param name="actionExecutedContext"></param>
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
                    base.OnException(actionExecutedContext);

                    // Names the controller and action for the log entry, and is used only on the
                    // non-validation path.
                    string msg = $"在执行 controller[{actionExecutedContext.ActionContext.ActionDescriptor.ControllerDescriptor.ControllerName}] 的 action[{actionExecutedContext.ActionContext.ActionDescriptor.ActionName}] 时产生异常";
                    if (actionExecutedContext.Exception is CustomValidException)
                    {
                        var exp = (CustomValidException)actionExecutedContext.Exception;
                        ToResultJson bm = new ToResultJson(0, exp.GetErrorCode())
                        {
                            msg = exp.Message,
                        };
                        // Validation failures are sent as status 200 with UTF-8 JSON, so the
                        // caller reads the error from the body rather than from the status.
                        throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.OK)
                        {
                            Content = new StringContent(JsonConvert.SerializeObject(bm), Encoding.GetEncoding("UTF-8"), "application/json"),
                            ReasonPhrase = "InternalServerErrorException"
                        });
                         
                    }
                    else
                    {

                    // Clears the order token stored under the request's "token" property, so a
                    // failed request does not leave it cached.
                    if (actionExecutedContext.Request.Properties.Any(p => p.Key == "token"))
                    {
                        string token = actionExecutedContext.Request.Properties["token"].ToString();
                        if (LuckCache.CacheInstance.Exist<string>("OrderTokens", token))
                        {
                            LuckCache.CacheInstance.Remove("OrderTokens", token);
                        }
                    }

                    // Cancellations are logged by message only, without the exception object.
                    if (actionExecutedContext.Exception is System.OperationCanceledException)
                            LoggerHelper.Error(msg, null);
                        else
                            LoggerHelper.Error(msg, actionExecutedContext.Exception);
  

                    ToResultJson bms = new ToResultJson(0, "999999")
                    {
                        msg = actionExecutedContext.Exception.Message,
                    };
                    // This StringContent gets no explicit encoding or media type, unlike the 200
                    // path.
                    throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.InternalServerError)
                    {
                        Content = new StringContent(JsonConvert.SerializeObject(bms)),
                        ReasonPhrase = "InternalServerErrorException"
                    });
                    }


        }
    }
}
