// Stand-in for Swashbuckle.Core's configuration and handlers (Swashbuckle.Application): EnableSwagger
// serves swagger/docs/{apiVersion} as a Swagger 2.0 document built from Web API's ApiExplorer, and
// EnableSwaggerUi serves swagger/ui/index, a plain page that lists the operations of that document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using System.Xml.Linq;
using Newtonsoft.Json;
using Swashbuckle.Swagger;

namespace Swashbuckle.Application
{
    /// <summary>
    /// In this stub the only settings are the version, title, XML comment files and operation
    /// filters; Swashbuckle's SwaggerDocsConfig offers many more, and they are not available here.
    /// </summary>
    public class SwaggerDocsConfig
    {
        internal string Version = "v1";
        internal string Title = "";
        internal readonly List<Func<string>> XmlCommentPaths = new List<Func<string>>();
        internal readonly List<Func<IOperationFilter>> OperationFilters = new List<Func<IOperationFilter>>();

        public void SingleApiVersion(string version, string title)
        {
            Version = version;
            Title = title;
        }

        public void IncludeXmlComments(string filePath)
        {
            XmlCommentPaths.Add(() => filePath);
        }

        public void OperationFilter<TFilter>() where TFilter : IOperationFilter, new()
        {
            OperationFilters.Add(() => new TFilter());
        }
    }

    /// <summary>
    /// This class is empty, so any configure callback passed to EnableSwaggerUi gets an object with
    /// no options to set; Swashbuckle's SwaggerUiConfig carries settings for its UI.
    /// </summary>
    public class SwaggerUiConfig
    {
    }

    public class SwaggerEnabledConfiguration
    {
        private readonly HttpConfiguration _config;
        private readonly string _docsRoute;

        internal SwaggerEnabledConfiguration(HttpConfiguration config, string docsRoute)
        {
            _config = config;
            _docsRoute = docsRoute;
        }

        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure = null)
        {
            configure?.Invoke(new SwaggerUiConfig());
            // Only the single route swagger/ui/index is mapped, and it serves a plain list page.
            // Swashbuckle maps swagger/ui/{*assetPath} and serves the full swagger-ui assets.
            _config.Routes.MapHttpRoute("swagger_ui", "swagger/ui/index", null, null, new SwaggerUiHandler(_docsRoute));
        }
    }

    public static class HttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, Action<SwaggerDocsConfig> configure = null)
        {
            var docsConfig = new SwaggerDocsConfig();
            configure?.Invoke(docsConfig);
            httpConfig.Routes.MapHttpRoute("swagger_docs", "swagger/docs/{apiVersion}", null, null, new SwaggerDocsHandler(httpConfig, docsConfig));
            return new SwaggerEnabledConfiguration(httpConfig, "swagger/docs/" + docsConfig.Version);
        }
    }

    internal class SwaggerDocsHandler : HttpMessageHandler
    {
        private readonly HttpConfiguration _config;
        private readonly SwaggerDocsConfig _docs;

        public SwaggerDocsHandler(HttpConfiguration config, SwaggerDocsConfig docs)
        {
            _config = config;
            _docs = docs;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var version = request.GetRouteData()?.Values["apiVersion"] as string;
            if (version != _docs.Version)
                return Task.FromResult(request.CreateResponse(HttpStatusCode.NotFound));

            var summaries = ReadSummaries();
            var registry = new SchemaRegistry();
            var filters = _docs.OperationFilters.Select(f => f()).ToList();
            var paths = new SortedDictionary<string, Dictionary<string, Operation>>();
            foreach (var api in _config.Services.GetApiExplorer().ApiDescriptions)
            {
                var path = "/" + api.RelativePath.Split('?')[0];
                var action = api.ActionDescriptor;
                var method = action.ControllerDescriptor.ControllerType.GetMethod(action.ActionName);
                string summary = null;
                if (method != null)
                    summaries.TryGetValue("M:" + method.DeclaringType.FullName + "." + method.Name, out summary);
                var op = new Operation
                {
                    operationId = action.ControllerDescriptor.ControllerName + "_" + action.ActionName,
                    summary = summary,
                    tags = new List<string> { action.ControllerDescriptor.ControllerName },
                    parameters = api.ParameterDescriptions.Select(p => new Parameter
                    {
                        name = p.Name,
                        @in = p.Source == ApiParameterSource.FromUri ? "query" : "body",
                        description = p.Documentation,
                        required = p.ParameterDescriptor != null && !p.ParameterDescriptor.IsOptional
                    }).ToList(),
                    responses = new Dictionary<string, Response> { { "200", new Response { description = "OK" } } }
                };
                foreach (var filter in filters)
                    filter.Apply(op, registry, api);
                if (!paths.TryGetValue(path, out var item))
                    paths[path] = item = new Dictionary<string, Operation>();
                item[api.HttpMethod.Method.ToLowerInvariant()] = op;
            }

            var doc = new
            {
                swagger = "2.0",
                info = new { version = _docs.Version, title = _docs.Title },
                host = request.RequestUri.Authority,
                schemes = new[] { request.RequestUri.Scheme },
                paths
            };
            var json = JsonConvert.SerializeObject(doc, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") });
        }

        /// <summary>Member summaries from the XML comment files, by member id ("M:Type.Method").</summary>
        private Dictionary<string, string> ReadSummaries()
        {
            var result = new Dictionary<string, string>();
            foreach (var path in _docs.XmlCommentPaths.Select(p => p()))
            {
                if (!File.Exists(path))
                    continue;
                foreach (var member in XDocument.Load(path).Descendants("member"))
                {
                    var name = (string)member.Attribute("name");
                    var summary = member.Element("summary")?.Value.Trim();
                    if (name != null && summary != null)
                        result[name.Split('(')[0]] = summary;
                }
            }
            return result;
        }
    }

    internal class SwaggerUiHandler : HttpMessageHandler
    {
        private readonly string _docsRoute;

        public SwaggerUiHandler(string docsRoute)
        {
            _docsRoute = docsRoute;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var docsUrl = request.GetRequestContext().VirtualPathRoot.TrimEnd('/') + "/" + _docsRoute;
            var html = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>API</title></head><body><ul id=\"ops\"></ul><script>"
                + "fetch('" + docsUrl + "').then(function(r){return r.json();}).then(function(d){var ul=document.getElementById('ops');"
                + "Object.keys(d.paths).forEach(function(p){Object.keys(d.paths[p]).forEach(function(m){var li=document.createElement('li');"
                + "li.textContent=m.toUpperCase()+' '+p+' '+(d.paths[p][m].summary||'');ul.appendChild(li);});});});"
                + "</script></body></html>";
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(html, Encoding.UTF8, "text/html") });
        }
    }
}
