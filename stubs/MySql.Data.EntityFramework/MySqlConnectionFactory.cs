// Stand-in for MySql.Data.EntityFramework.MySqlConnectionFactory (Oracle's EF6 provider for MySQL).
using System.Data.Common;
using System.Data.Entity.Infrastructure;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    /// <summary>
    /// Makes a MySqlConnection for a context named by a connection string, or by a database name
    /// (then on the local server as root).
    /// </summary>
    public class MySqlConnectionFactory : IDbConnectionFactory
    {
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            if (nameOrConnectionString.Contains("="))
                return new MySqlConnection(nameOrConnectionString);
            var builder = new MySqlConnectionStringBuilder { Server = "127.0.0.1", UserID = "root", Database = nameOrConnectionString };
            return new MySqlConnection(builder.ConnectionString);
        }
    }
}
