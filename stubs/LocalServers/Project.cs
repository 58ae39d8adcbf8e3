// Stand-in servers: what they take from the project itself (stand-in code, not the project's).
// The process runs under the API's own Web.config (Program re-enters itself in an AppDomain
// whose configuration file is that Web.config), so the project's classes read the same
// connection strings and settings as the API.
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace LocalServers
{
    public static class Project
    {
        static Type FindType(string assembly, string type)
        {
            try { return Assembly.Load(assembly).GetType(type); } catch { return null; }
        }

        /// <summary>The server database, as the project's DBConnectionStrings gives it to the API.</summary>
        public static string ServerConnectionString()
        {
            var t = FindType("Luck.Garvetra.Core", "Luck.Garvetra.Core.DBConnectionStrings");
            if (t != null)
            {
                try { return (string)t.GetProperty("LuckServerConnStr").GetValue(null); }
                catch (TargetInvocationException ex) { throw ex.InnerException ?? ex; }
            }
            return ConfigurationManager.ConnectionStrings["ServerDbContext"]?.ConnectionString;
        }

        /// <summary>A time in the project's long form (its ToLongValue extension).</summary>
        public static long ToLongValue(DateTime time)
        {
            MethodInfo m = null;
            try
            {
                m = Assembly.Load("Luck.Common.Extensions").GetTypes()
                    .Select(x => x.GetMethod("ToLongValue", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(DateTime) }, null))
                    .FirstOrDefault(x => x != null);
            }
            catch { }
            if (m != null) return Convert.ToInt64(m.Invoke(null, new object[] { time }));
            return long.Parse(time.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
        }
    }
}
