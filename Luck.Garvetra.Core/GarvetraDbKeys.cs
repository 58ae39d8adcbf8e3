using System.Configuration;
using Luck.Common.Utility;

namespace Luck.Garvetra.Core
{
    /// <summary>
    /// The store (business) database connections the Dapper helpers are built on: the GarvetraDbContext
    /// entry, read on every access and decrypted like DBConnectionStrings; the configuration has one
    /// entry for reads and writes.
    /// </summary>
    public static class GarvetraDbKeys
    {
        public static string StoresMysqlConn
        {
            get { return SecureHelper.DecryptConnectionString(ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString); }
        }

        public static string StoresMysqlConnReadOnly
        {
            get { return StoresMysqlConn; }
        }
    }
}
