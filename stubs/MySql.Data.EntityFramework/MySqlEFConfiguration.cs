// Stand-in for MySql.Data.EntityFramework.MySqlEFConfiguration (Oracle's EF6 provider for MySQL,
// not served by a registry here): registers the provider below for "MySql.Data.MySqlClient".
using System.Data.Entity;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    /// <summary>
    /// EF6 code-based configuration for MySQL: provider factory, provider services and the
    /// connection factory used when a context is named by a plain connection string.
    /// </summary>
    public class MySqlEFConfiguration : DbConfiguration
    {
        public MySqlEFConfiguration()
        {
            SetProviderFactory(MySqlProviderServices.ProviderInvariantName, MySqlClientFactory.Instance);
            SetProviderServices(MySqlProviderServices.ProviderInvariantName, MySqlProviderServices.Instance);
            SetDefaultConnectionFactory(new MySqlConnectionFactory());
        }
    }
}
