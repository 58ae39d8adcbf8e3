/*
 * Swashbuckle operation filter that adds two optional header parameters, "luck_api_token" and
 * "tokenid", to each documented operation whose action descriptor has no AnonymousAttribute, so
 * the Swagger UI offers input fields for them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Swashbuckle.Swagger;
using System.Web.Http.Description;
using System.Web.Http.Filters;

namespace Luck.Garvetra.API.Filters
{
    public class CustomOperationFilter : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            // Operations without parameters may have a null list, so the list is created first for
            // the Adds below.
            if (operation.parameters == null)
                operation.parameters = new List<Parameter>();

            //判断该方法是否含有标签
            var isAnonymous = apiDescription.ActionDescriptor.GetCustomAttributes<AnonymousAttribute>().Any();
            // Anonymous actions are documented with no token headers.
            if (!isAnonymous)
            {
                operation.parameters.Add(new Parameter
                {
                    name = "luck_api_token",
                    @in = "header",
                    description = "令牌",
                    type = "string",
                    required = false
                });

                operation.parameters.Add(new Parameter
                {
                    name = "tokenid",
                    @in = "header",
                    description = "tokenid",
                    type = "string",
                    required = false
                });
            }
        }
    }
}
