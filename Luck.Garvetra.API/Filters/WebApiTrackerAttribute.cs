/*
 * Times each Web API action and writes a monitor log for some calls. OnActionExecuting stores a
 * WebApiMonitorLog in the request's Properties under a fixed key, and OnActionExecuted reads it
 * back, so the two callbacks must run on the same request in that order. After the action, the
 * response body is parsed, and the result status and elapsed time decide whether the log is
 * written.
 */
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using System;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Luck.Garvetra.Core;
using Newtonsoft.Json;

namespace Luck.Garvetra.API.Filters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class WebApiTrackerAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Request property key that carries the log from OnActionExecuting to OnActionExecuted;
        /// both methods must use the same value.
        /// </summary>
        private readonly string Key = "_thisWebApiOnActionMonitorLog_";

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            base.OnActionExecuting(actionContext);

            // ActionParams holds a reference to the action's own ActionArguments dictionary, so
            // the keys added later are written into that dictionary too.
            var log = new WebApiMonitorLog { ExecuteStartTime = DateTime.Now, ActionParams = actionContext.ActionArguments, HttpRequestHeaders = actionContext.Request.Headers.ToString(), HttpMethod = actionContext.Request.Method.Method };
            actionContext.Request.Properties[Key] = log;
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            // The cast yields null if no log was stored under Key.
            var log = actionExecutedContext.Request.Properties[Key] as WebApiMonitorLog;
            log.ExecuteEndTime = DateTime.Now;
            log.ActionName = actionExecutedContext.ActionContext.ActionDescriptor.ActionName; //Action名称
            log.ControllerName = actionExecutedContext.ActionContext.ActionDescriptor.ControllerDescriptor.ControllerName; //Action属于哪个Controller
            try
            {
                // The response bytes are Base64-encoded and passed to GetGZipUnString. Any failure
                // here or in the parse below, including a null Response, goes to the catch block.
                var resultStr = Convert.ToBase64String(actionExecutedContext.Response.Content.ReadAsByteArrayAsync().Result).GetGZipUnString();
                var result = JsonConvert.DeserializeObject<ToResultJson>(resultStr);
                // Calls whose status is 0 are always logged with their parameters, result and
                // token.
                if (result.status == 0)
                {
                    string data = JsonConvert.SerializeObject(actionExecutedContext.Request.Properties["ApiActionParameters"]);
                    log.ActionParams["__EntityParamsList__"] = data;
                    log.ActionParams["__ToResultJson__"] = resultStr;
                    // Uses the first value of the luck_api_token header. JWTHelper.Get turns it
                    // into a JWTToken, which is stored as JSON.
                    if (actionExecutedContext.Request.Headers.Any(p => p.Key == "luck_api_token"))
                        log.ActionParams["__luck_api_token__"] = JsonConvert.SerializeObject(JWTHelper.Get<JWTToken>(actionExecutedContext.Request.Headers.First(p => p.Key == "luck_api_token").Value.First(), ""));
                    LoggerHelper.Monitor(log.GetLoginfo());
                }
                else
                {
                    // Other statuses are logged only when the call is slow or is one of the two
                    // named actions. For example, a call that starts at 10:00:00.0 and ends at
                    // 10:00:02.5 takes 2.5 s and is logged, while one taking exactly 2.0 s is not.
                    if ((log.ExecuteEndTime - log.ExecuteStartTime).TotalSeconds > 2 || log.ActionName == "OnlinePayTempOrder" || log.ActionName == "GetRestingOpenOrderData")
                    {
                        string data = JsonConvert.SerializeObject(actionExecutedContext.Request.Properties["ApiActionParameters"]);
                        log.ActionParams["__EntityParamsList__"] = data;
                        log.ActionParams["__ToResultJson__"] = resultStr;
                        if (actionExecutedContext.Request.Headers.Any(p => p.Key == "luck_api_token"))
                            log.ActionParams["__luck_api_token__"] = JsonConvert.SerializeObject(JWTHelper.Get<JWTToken>(actionExecutedContext.Request.Headers.First(p => p.Key == "luck_api_token").Value.First(), ""));
                        LoggerHelper.Monitor(log.GetLoginfo());
                    }
                }
            }
            catch
            {
                // When the body could not be read, only slow calls or OnlinePayTempOrder are
                // logged, and no result string is attached.
                if ((log.ExecuteEndTime - log.ExecuteStartTime).TotalSeconds > 2 || log.ActionName == "OnlinePayTempOrder")
                {
                    string data = JsonConvert.SerializeObject(actionExecutedContext.Request.Properties["ApiActionParameters"]);
                    log.ActionParams["__EntityParamsList__"] = data;
                    if (actionExecutedContext.Request.Headers.Any(p => p.Key == "luck_api_token"))
                        log.ActionParams["__luck_api_token__"] = JsonConvert.SerializeObject(JWTHelper.Get<JWTToken>(actionExecutedContext.Request.Headers.First(p => p.Key == "luck_api_token").Value.First(), ""));
                    LoggerHelper.Monitor(log.GetLoginfo());
                }
            }
        }
    }
}
