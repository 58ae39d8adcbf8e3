/*
 * Names two Request.Properties keys; the strings equal PropertyConstants' keys, so both classes
 * reach the same entries.
 */
namespace Luck.Garvetra.Core
{
    /// <summary>The Request.Properties keys WebApiTokenAttribute fills.</summary>
    public static class GlobalAStorageData
    {
        public const string API_WORKCONTEXT = "ApiWorkContext";
        public const string API_ACTION_PARAMETERS = "ApiActionParameters";
    }
}
