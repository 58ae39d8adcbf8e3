/*
 * Holds the same key strings as GlobalAStorageData, so either class's constants reach the same
 * entries.
 */
namespace Luck.Garvetra.Core
{
    /// <summary>The Request.Properties keys WebApiTokenAttribute fills.</summary>
    public static class PropertyConstants
    {
        public const string ApiWorkContextKey = "ApiWorkContext";
        public const string ApiActionParamterKey = "ApiActionParameters";
    }
}
