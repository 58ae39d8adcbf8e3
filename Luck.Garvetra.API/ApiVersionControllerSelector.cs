/*
 * Replaces Web API's controller lookup with a dictionary keyed by controller name, plus a "V{n}"
 * suffix for controllers whose namespace carries a version. The dictionary is built on the first
 * SelectController call by scanning ApiController types in assemblies whose full name starts with
 * "Luck.Garvetra.API", and is then reused. Each request's key joins the "controller" route value
 * with a version number read from the request path. Lookups ignore case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Net.Http;
using System.Reflection;

namespace Luck.Garvetra.API
{
    public class ApiVersionControllerSelector : DefaultHttpControllerSelector
    {      
        public HttpConfiguration _config;
        /// <summary>
        /// Cache of the mapping; it stays null until GetControllerMapping first runs, and each
        /// later call replaces it whole.
        /// </summary>
        private IDictionary<string, HttpControllerDescriptor> controllers;

        /// <summary>
        /// 重载构造函数
        /// </summary>
        /// <param name="config"></param>
        public ApiVersionControllerSelector(HttpConfiguration config):base(config)
        {
            _config = config;
        }
        public override HttpControllerDescriptor SelectController(HttpRequestMessage request)
        {
            if (controllers == null)
            {
                GetControllerMapping();
            }
            string controller = (string)request.GetRouteData().Values["controller"];//控制器名称             
            // Takes the digits after "api/V" anywhere in the path and query: "/api/V2/Order/Get"
            // gives "2" and key "OrderV2". With no match the group is empty and the plain
            // controller name is the key. The "V" match is case-sensitive, so "api/v2" counts as
            // unversioned.
            string version = Regex.Match(request.RequestUri.PathAndQuery, @"api/V(\d+)").Groups[1].Value;
            string keystring = "";
            if (string.IsNullOrEmpty(version))
                keystring = controller;
            else
                keystring = (controller + "V" + version);
            if (controllers.ContainsKey(keystring))
            {
                return controllers[keystring];
            }
            // A key with no entry yields null, and the base selector's own lookup is not
            // consulted.
            return null;
        }
        public override IDictionary<string, HttpControllerDescriptor> GetControllerMapping()
        {
            Dictionary<string, HttpControllerDescriptor> controllers2 = new Dictionary<string, HttpControllerDescriptor>(StringComparer.OrdinalIgnoreCase);           
            Assembly[] assemblies = _config.Services.GetAssembliesResolver().GetAssemblies().ToArray();
            foreach (Assembly assembly in assemblies)
            {
                if (assembly.FullName.StartsWith("Luck.Garvetra.API"))
                {
                    Type[] types = assembly.GetTypes().Where(p => !p.IsAbstract && typeof(ApiController).IsAssignableFrom(p)).ToArray();
                    foreach (Type type in types)
                    {
                        // A namespace such as "Luck.Garvetra.API.Controllers.V3" gives version
                        // "3"; the dots in the pattern match any character.
                        Match match = Regex.Match(type.Namespace, @"Luck.Garvetra.API.Controllers.V(\d+)");
                        if (match.Success)
                        {
                            string version = match.Groups[1].Value;
                            // The greedy group takes everything before the last "Controller", so
                            // "OrderController" gives "Order". A type name without "Controller"
                            // gives an empty name.
                            string controllerNamespace = Regex.Match(type.Name, @"(.+)Controller").Groups[1].Value;
                            string key = (controllerNamespace + "V" + version);
                            // Indexer assignment lets a later type with the same key replace an
                            // earlier one instead of throwing.
                            controllers2[key] = new HttpControllerDescriptor(_config, controllerNamespace, type);
                        }
                        else
                        {
                            string controllerNamespace = Regex.Match(type.Name, @"(.+)Controller").Groups[1].Value;
                            controllers2[controllerNamespace] = new HttpControllerDescriptor(_config, controllerNamespace, type);
                        }                            
                    }
                }
            }
            controllers = controllers2;
            return controllers2;
        }       
    }
}
