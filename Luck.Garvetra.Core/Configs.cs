using System.Configuration;

namespace Luck.Garvetra.Core
{
    /// <summary>
    /// Reads the appSettings of Web.config.
    /// </summary>
    public static class Configs
    {
        /// <summary>
        /// The trimmed value of the key, or defaultValue when the key is missing or blank.
        /// </summary>
        public static string AppSettingsValue(string key, string defaultValue = "")
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value.Trim();
        }
    }
}
