/*
 * Reads Redis connection settings from a custom section of the application configuration file.
 * Each attribute of the section element maps to a typed property through the ConfigurationSection
 * indexer, and an attribute that is left out falls back to its declared default. RedisManager
 * loads the default section once and uses its hosts, database number, default key and logging
 * flag.
 */
using System;
using System.Configuration;


namespace Luck.Common.Redis
{
    public sealed class RedisConfigInfo : ConfigurationSection
    {
        #region GetConfig

        public static RedisConfigInfo GetConfig()
        {
            // Looks up the fixed name "RedisConfig" and does no null check, unlike the overload
            // below, so a missing section comes back to the caller as null.
            return (RedisConfigInfo)ConfigurationManager.GetSection("RedisConfig");
        }

        public static RedisConfigInfo GetConfig(string sectionName)
        {
            // A null or empty name falls back to "RedisConfig". A missing section then throws
            // ConfigurationErrorsException with the name that was passed in, which is empty in the
            // fallback case.
            RedisConfigInfo section = (RedisConfigInfo)ConfigurationManager.GetSection(string.IsNullOrEmpty(sectionName) ? "RedisConfig" : sectionName);
            if (section == null)
            {
                throw new ConfigurationErrorsException("Section " + sectionName + " is not found.");
            }
            return section;
        }

        #endregion

        #region 属性

        /// <summary>
        /// host
        /// </summary>
        [ConfigurationProperty("ServerHosts", IsRequired = false)]
        public string ServerHosts
        {
            // RedisManager passes this string straight to ConnectionMultiplexer.Connect, and its
            // static constructor throws when the value is absent or whitespace.
            get { return (string)this["ServerHosts"]; }
            set { this["ServerHosts"] = value; }
        }

        #endregion

        #region 属性

        /// <summary>
        /// 默认缓存时间.秒
        /// </summary>
        [ConfigurationProperty("LocalCacheTime", IsRequired = false, DefaultValue = 36000)]
        public Int32 LocalCacheTime
        {
            // The value is in seconds, so the default of 36000 is ten hours.
            get { return (Int32)this["LocalCacheTime"]; }
            set { this["LocalCacheTime"] = value; }
        }

        #endregion

        #region 属性

        /// <summary>
        /// 是否记录日志
        /// </summary>
        [ConfigurationProperty("RecordeLog", IsRequired = false, DefaultValue = false)]
        public bool RecordeLog
        {
            // Decides whether RedisManager's connection event handlers write anything to the Redis
            // log.
            get { return (bool)this["RecordeLog"]; }
            set { this["RecordeLog"] = value; }
        }

        #endregion

        #region 属性

        /// <summary>
        /// 默认Key
        /// </summary>
        [ConfigurationProperty("DefaultKey", IsRequired = false, DefaultValue = "luck")]
        public string DefaultKey
        {
            get { return (string)this["DefaultKey"]; }
            set { this["DefaultKey"] = value; }
        }

        #endregion

        /// <summary>
        /// 数据数据库序号
        /// </summary>
        [ConfigurationProperty("DbIndex", IsRequired = false, DefaultValue = "-1")]
        public int DbIndex
        {
            // Used as the database number for GetDatabase and for key scans. In
            // StackExchange.Redis, -1 selects the default database of the connection.
            get { return (int)this["DbIndex"]; }
            set { this["DbIndex"] = value; }
        }
    }
}
