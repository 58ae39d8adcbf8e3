// Stand-in for Swashbuckle.Core's document model (Swashbuckle.Swagger): the members the API uses.
using System.Collections.Generic;
using System.Web.Http.Description;
using Newtonsoft.Json;

namespace Swashbuckle.Swagger
{
    /// <summary>One operation of a Swagger 2.0 document.</summary>
    public class Operation
    {
        public string operationId;
        public string summary;
        public IList<string> tags;
        public IList<Parameter> parameters;
        public IDictionary<string, Response> responses;
    }

    public class Parameter
    {
        public string name;
        public string @in;
        public string description;
        public string type;
        public bool? required;
    }

    public class Response
    {
        public string description;
    }

    /// <summary>Holds the schema definitions of a document; this stand-in keeps none beyond the names.</summary>
    public class SchemaRegistry
    {
        [JsonIgnore]
        public IDictionary<string, object> Definitions { get; } = new Dictionary<string, object>();
    }

    public interface IOperationFilter
    {
        void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription);
    }
}
