// Stand-in for MySql.Data.EntityFramework.MySqlProviderServices (Oracle's EF6 provider for MySQL).
// The command trees are turned into SQL by EF6's own SQL Server generator (EntityFramework.SqlServer,
// manifest "2008"); MySqlDialect rewrites that text for MySQL/MariaDB and MySqlCommand runs it.
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.SqlServer;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    /// <summary>
    /// EF6 provider services for the invariant name "MySql.Data.MySqlClient".
    /// </summary>
    public class MySqlProviderServices : DbProviderServices
    {
        /// <summary>
        /// Each EF6 command is written as T-SQL by EF6's SQL Server generator, rewritten for MySQL
        /// and given copies of its parameters on a MySqlCommand; the real provider writes MySQL SQL
        /// with its own generator.
        /// </summary>
        public const string ProviderInvariantName = "MySql.Data.MySqlClient";

        /// <summary>The manifest of SQL Server 2008, whose SQL generation the rewrite expects.</summary>
        private const string ManifestToken = "2008";

        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        private static DbProviderServices Generator
        {
            get { return SqlProviderServices.Instance; }
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return ManifestToken;
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            // The manifestToken argument is ignored, so this always gives the SQL Server 2008
            // manifest; the real provider builds its manifest from the token.
            return Generator.GetProviderManifest(ManifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            DbCommand sqlCommand = Generator.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            var command = new MySqlCommand(MySqlDialect.Rewrite(sqlCommand.CommandText));
            command.CommandType = sqlCommand.CommandType;
            foreach (SqlParameter sqlParameter in sqlCommand.Parameters)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = sqlParameter.ParameterName;
                parameter.Direction = sqlParameter.Direction;
                parameter.IsNullable = sqlParameter.IsNullable;
                parameter.Value = sqlParameter.Value;
                command.Parameters.Add(parameter);
            }
            return CreateCommandDefinition(command);
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, Lazy<StoreItemCollection> storeItemCollection)
        {
            var builder = new MySqlConnectionStringBuilder(connection.ConnectionString);
            string database = builder.Database;
            builder.Database = "";
            using (var server = new MySqlConnection(builder.ConnectionString))
            using (var command = new MySqlCommand("SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = @name", server))
            {
                command.Parameters.AddWithValue("@name", database);
                server.Open();
                return Convert.ToInt64(command.ExecuteScalar()) > 0;
            }
        }
    }
}
