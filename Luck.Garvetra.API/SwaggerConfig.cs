/*
 * Registers Swagger documentation and its UI on the global Web API configuration as a single
 * version "v1". It reads XML doc comments from the build output and applies CustomOperationFilter
 * to every operation.
 */
using System;
using System.Web;
using System.Web.Http;
using Swashbuckle.Application;

namespace Luck.Garvetra.API
{
    public class SwaggerConfig
    {
        public static void Register()
        {
            var thisAssembly = typeof(SwaggerConfig).Assembly;
            GlobalConfiguration.Configuration
                .EnableSwagger(c =>
                {
                    c.SingleApiVersion("v1", "Luck.Garvetra.API");
                    c.IncludeXmlComments(GetXmlCommentsPath());
                    c.OperationFilter<Filters.CustomOperationFilter>();
                })
                .EnableSwaggerUi(c =>
                {
                   
                });
        }
        public static string GetXmlCommentsPath()
        {
            var basePath = AppDomain.CurrentDomain.BaseDirectory;
            // The path is the application base directory followed by bin/Luck.Garvetra.API.XML.
            string xmlpath = string.Format("{0}/bin/Luck.Garvetra.API.XML", basePath);

            return xmlpath;
        }
    }
}
