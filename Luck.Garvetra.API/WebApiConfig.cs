/*
 * Sets up the Web API pipeline. It adds the global filters for exceptions, WebApiTrackerAttribute,
 * token checks and compression, a FastCgiHeaderHandler message handler, attribute routes plus two
 * convention routes, the versioned controller selector, and JSON serializer settings.
 */
using System.Web.Http;
using Luck.Common.Extensions;
using System.Web.Http.Dispatcher;
using Luck.Garvetra.API.Filters;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace Luck.Garvetra.API
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.Filters.Add(new WebApiExceptionAttribute());//记录异常
            config.Filters.Add(new WebApiTrackerAttribute());
            config.Filters.Add(new WebApiTokenAttribute());//Token验证
            config.Filters.Add(new CompressAttribute());//压缩类
            config.MessageHandlers.Add(new FastCgiHeaderHandler());
            //路由注册
            config.MapHttpAttributeRoutes();
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            // Both routes feed ApiVersionControllerSelector, which reads the version from the
            // request path itself rather than from the {version} route value.
            config.Routes.MapHttpRoute(
               name: "VersionApi",
               routeTemplate: "api/{version}/{controller}/{action}/{id}",
               defaults: new { id = RouteParameter.Optional }
           );

            // The replacement selector builds its controller map from this same configuration's
            // assembly resolver.
            config.Services.Replace(typeof(IHttpControllerSelector), new ApiVersionControllerSelector(config));
            //请求数据相关设置
            Init(config);
        }

        public static void Init(HttpConfiguration config)
        {
            //去除循环引用
            config.Formatters.JsonFormatter.SerializerSettings.ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore;
            // Null properties are left out of the JSON output, and the contract resolver then
            // formats DateTime values.
            config.Formatters.JsonFormatter.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;
            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new NullToEmptyStringResolver();
        }
    }
}
