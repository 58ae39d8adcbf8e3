/*
 * Builds one IDapperRepository at construction time, choosing the MySQL or SQL Server
 * implementation from a DatabaseType and a connection string. Each constructor reads whatever the
 * caller leaves out from configuration: the GarvetraDbType app setting for the type, and the
 * GarvetraDbContext connection string. Every path then funnels into the two-argument
 * GetDapperRepository, which holds the only switch. The result is exposed read-only through
 * Instance and is not reassigned after the constructor.
 */
using Luck.Common.Core;
using System;
using System.Configuration;

namespace Luck.Garvetra.Domain
{
    public class GarvetraDapperHelper
    {
        private IDapperRepository _DapperRepository;
        public IDapperRepository Instance
        {
            get { return _DapperRepository; }
        }
        /// <summary>
        /// Both the type (GarvetraDbType app setting) and the connection string (GarvetraDbContext)
        /// come from configuration.
        /// </summary>
        public GarvetraDapperHelper()
        {
            _DapperRepository = GetDapperRepository();
        }

        public GarvetraDapperHelper(DatabaseType dbType)
        {
            _DapperRepository = GetDapperRepository(dbType);
        }

        public GarvetraDapperHelper(string connectionString)
        {
            _DapperRepository = GetDapperRepository(connectionString);
        }

        public GarvetraDapperHelper(DatabaseType dbType, string ConnectString)
        {
            _DapperRepository = GetDapperRepository(dbType, ConnectString);
        }

        /// <summary>
        /// Same as the (type, string) constructor with the arguments swapped, so callers may pass
        /// them in either order.
        /// </summary>
        public GarvetraDapperHelper(string connectString, DatabaseType type) : this(type, connectString)
        {
        }

        /// <summary>
        /// Enum.Parse matches names case-sensitively, so "MySql" parses but "mysql" throws
        /// ArgumentException; a numeric string parses even when it names no member, and the switch
        /// default then rejects it.
        /// </summary>
        private DatabaseType GetDatabaseType(string dbTypeName)
        {
            if (string.IsNullOrEmpty(dbTypeName))
            {
                throw new Exception("需配置默认数据库类型 GarvetraDbType ");
            }
            return (DatabaseType)Enum.Parse(typeof(DatabaseType), dbTypeName);
        }
        private IDapperRepository GetDapperRepository()
        {
            var dbType = GetDatabaseType(ConfigurationManager.AppSettings["GarvetraDbType"]);
            // If the GarvetraDbContext entry is missing, the indexer returns null and reading
            // ConnectionString throws NullReferenceException.
            var connectionString = ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
            return GetDapperRepository(dbType, connectionString);
        }

        /// <summary>
        /// Takes the type from the caller but still reads the connection string from the
        /// GarvetraDbContext configuration entry.
        /// </summary>
        private IDapperRepository GetDapperRepository(DatabaseType dbType)
        {
            var connectionString = ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
            return GetDapperRepository(dbType, connectionString);
        }

        /// <summary>
        /// Here the caller supplies the connection string, and the type still comes from the
        /// GarvetraDbType app setting.
        /// </summary>
        private IDapperRepository GetDapperRepository(string connectionString)
        {
            var dbType = GetDatabaseType(ConfigurationManager.AppSettings["GarvetraDbType"]);
            return GetDapperRepository(dbType, connectionString);
        }

        private IDapperRepository GetDapperRepository(DatabaseType dbType, string connectionString)
        {
            IDapperRepository dapperRepository = null;
            // Any DatabaseType other than MySql and SqlServer reaches default and throws, so a new
            // database type also needs its own case here.
            switch (dbType)
            {
                case DatabaseType.MySql:
                    dapperRepository = new MySqlDapperRepository(connectionString);
                    break;
                case DatabaseType.SqlServer:
                    dapperRepository = new MSSQLDapperRepository(connectionString);
                    break;
                default:
                    throw new Exception("在工厂 GarvetraDapperHelper 中试图创建 IDapperRepository 时，发现数据库类型不明确（考虑遗漏了类型）");
            }
            return dapperRepository;
        }
    }
}
