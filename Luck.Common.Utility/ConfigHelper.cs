/*
 * Reads string and integer settings from the application's appSettings section, with the integer
 * reader built on the string one.
 */
using System;
using System.Configuration;

namespace Luck.Common.Utility
{
    public class ConfigHelper
    {
        /// <summary>
        /// 获取AppSettings的值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string AppSettingsValue(string key)
        {
            // A missing key makes the indexer return null and ToString then throws, so
            // AppSettingsIntValue's default covers only blank or non-numeric text; values are
            // trimmed, e.g. " 30 " gives "30".
            return ConfigurationManager.AppSettings[key].ToString().Trim();
        }

        public static int AppSettingsIntValue(string key, int defaultValue)
        {
            string v = AppSettingsValue(key);
            int val;
            if (!string.IsNullOrWhiteSpace(v) && int.TryParse(v, out val))
            {
                return val;
            }
            return defaultValue;
        }

    }
}
