namespace Luck.Garvetra.Core
{
    /// <summary>The shared server database connection the server-side Dapper writes use (ServerDbContext).</summary>
    public static class SharedServerConfigKeys
    {
        public static string DefaultMysqlDbKey
        {
            get { return DBConnectionStrings.LuckServerConnStr; }
        }
    }
}
