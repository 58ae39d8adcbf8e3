/*
 * Builds one IDapperRepository at construction and exposes it through Instance. Each constructor
 * fills in what it was not given from app configuration: the ServerDbType app setting supplies the
 * database type and the ServerDbContext entry supplies the connection string. Every path then ends
 * in the two-argument GetDapperRepository, which picks MySqlDapperRepository or
 * MSSQLDapperRepository. Configuration errors surface as exceptions thrown from the constructor.
 */
using System;
using System.Configuration;
using Luck.Common.Core;

namespace Luck.Server.Domain
{
    public class ServerDapperHelper
    {
        IDapperRepository _DapperRepository;
        public IDapperRepository Instance { get { return _DapperRepository; } }
        public ServerDapperHelper()
        {
            _DapperRepository = GetDapperRepository();
        }
        public ServerDapperHelper(DatabaseType dbType)
        {
            _DapperRepository = GetDapperRepository(dbType);
        }
        public ServerDapperHelper(string connectionString)
        {
            _DapperRepository = GetDapperRepository(connectionString);
        }
        public ServerDapperHelper(DatabaseType dbType, string connectionString)
        {
            _DapperRepository = GetDapperRepository(dbType, connectionString);
        }

        /// <summary>
        /// Enum.Parse matches member names case-sensitively and throws ArgumentException on an
        /// unknown name; a numeric string parses without a check that it is a defined member, which
        /// leaves the switch default to reject it.
        /// </summary>
        private DatabaseType GetDatabaseType(string dbTypeName)
        {
            if (string.IsNullOrEmpty(dbTypeName))
                throw new Exception("需配置默认数据库类型 ServerDbType ");
            else
                return (DatabaseType)Enum.Parse(typeof(DatabaseType), dbTypeName);
        }

        private IDapperRepository GetDapperRepository()
        {
            var dbType = GetDatabaseType(ConfigurationManager.AppSettings["ServerDbType"]);
            // If no ServerDbContext entry exists, the indexer returns null and reading
            // ConnectionString throws NullReferenceException.
            var connectionString = ConfigurationManager.ConnectionStrings["ServerDbContext"].ConnectionString;
            return GetDapperRepository(dbType, connectionString);
        }
        private IDapperRepository GetDapperRepository(DatabaseType dbType)
        {
            var connectionString = ConfigurationManager.ConnectionStrings["ServerDbContext"].ConnectionString;
            return GetDapperRepository(dbType, connectionString);
        }
        private IDapperRepository GetDapperRepository(string connectionString)
        {
            var dbType = GetDatabaseType(ConfigurationManager.AppSettings["ServerDbType"]);
            return GetDapperRepository(dbType, connectionString);
        }
        private IDapperRepository GetDapperRepository(DatabaseType dbType, string connectionString)
        {
            IDapperRepository repository = null;
            switch (dbType)
            {
                case DatabaseType.MySql: repository = new MySqlDapperRepository(connectionString); break;
                case DatabaseType.SqlServer: repository = new MSSQLDapperRepository(connectionString); break;
                // Any DatabaseType besides MySql and SqlServer lands here, so a new enum member
                // needs a matching case.
                default:
                    throw new Exception("在工厂 ServerDapperHelper 中试图创建 IDapperRepository 时，发现数据库类型不明确（考虑遗漏了类型）");
            }
            return repository;
        }
    }
}
