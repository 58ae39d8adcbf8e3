/*
 * Every derived service gets its own three MySQL helpers, created from static connection strings
 * whenever an instance is built, so each new service object makes a fresh set.
 */
using Luck.Common.Core;
using Luck.Server.Domain;
using Luck.Server.DTO;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;

namespace Luck.Server.Application
{
    public class ServiceBase
    {
        //服务器读库驱动
        protected readonly ServerDapperHelper _ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
        //服务器写库驱动
        protected readonly ServerDapperHelper _ServerWriteDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);
        //短信数据库驱动
        protected readonly ServerDapperHelper _SmsDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.LuckServerConnStr);

        /// <summary>
        /// Field initializers run before this empty body and before any subclass constructor body,
        /// so derived constructors can already use the helpers.
        /// </summary>
        public ServiceBase() { }

    }
}
