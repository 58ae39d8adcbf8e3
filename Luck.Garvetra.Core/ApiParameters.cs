/*
 * Readers of Request.Properties must use these exact strings, or their lookup finds no entry.
 */
namespace Luck.Garvetra.Core
{
    /// <summary>The Request.Properties keys WebApiTokenAttribute fills.</summary>
    public static class ApiParameters
    {
        public const string ApiWorkContext = "ApiWorkContext";
        public const string ApiActionParameters = "ApiActionParameters";
    }
}
