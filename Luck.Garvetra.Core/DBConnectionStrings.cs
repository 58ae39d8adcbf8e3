/*
 * Supplies database connection strings, either read by name from the application's
 * connectionStrings section or built from a delimited server descriptor. Each named property looks
 * up its entry on every access, with no caching. Every property except WelrelixCommonWriteConnStr
 * passes the stored text through SecureHelper.DecryptConnectionString, and that one returns it as
 * stored. The two GetConnectionString methods instead split a '※'-separated descriptor into fixed
 * positions and format a SQL Server or MySQL connection string from them.
 */
using System.Configuration;
using Luck.Common.Utility;

namespace Luck.Garvetra.Core
{
    public class DBConnectionStrings
    {
        public static string LuckServerConnStr
        {
            get
            {
                // ConnectionStrings returns null for an absent name, so a missing
                // "ServerDbContext" entry makes this getter throw a NullReferenceException; the
                // same holds for each property here.
                ConnectionStringSettings connstring = ConfigurationManager.ConnectionStrings["ServerDbContext"];
                return SecureHelper.DecryptConnectionString(connstring.ConnectionString);
            }
        }

        public static string LuckServerReadConnStr
        {
            get
            {
                ConnectionStringSettings connstring = ConfigurationManager.ConnectionStrings["ServerReadDbContext"];
                return SecureHelper.DecryptConnectionString(connstring.ConnectionString);
            }
        }
        public static string WelrelixManageCenterConnStr
        {
            get
            {
                // The property name and the configuration key differ: this reads the
                // "NakemanageDbContext" entry, and the read variant below reads
                // "NakemanageReadDbContext".
                ConnectionStringSettings connstring = ConfigurationManager.ConnectionStrings["NakemanageDbContext"];
                return SecureHelper.DecryptConnectionString(connstring.ConnectionString);
            }
        }

        public static string WelrelixManageCenterReadConnStr
        {
            get
            {
                ConnectionStringSettings connstring = ConfigurationManager.ConnectionStrings["NakemanageReadDbContext"];
                return SecureHelper.DecryptConnectionString(connstring.ConnectionString);
            }
        }

        public static string LuckPaymentReadDbContextStr
        {
            get
            {
                ConnectionStringSettings connstring = ConfigurationManager.ConnectionStrings["LuckPaymentReadDbContext"];
                return SecureHelper.DecryptConnectionString(connstring.ConnectionString);
            }
        }

        public static string LuckddddConnStr
        {
            get
            {
                ConnectionStringSettings connstring = ConfigurationManager.ConnectionStrings["LuckddddDbContext"];
                return SecureHelper.DecryptConnectionString(connstring.ConnectionString);
            }
        }

        public static string UserFeedbackDbContext
        {
            get
            {
                ConnectionStringSettings connstring = ConfigurationManager.ConnectionStrings["UserFeedbackDbContext"];
                return SecureHelper.DecryptConnectionString(connstring.ConnectionString);
            }
        }


        public static string LuckUserLoginLogConnStr {
            get
            {
                ConnectionStringSettings connstring = ConfigurationManager.ConnectionStrings["LuckUserLoginLogConnStr"];
                return SecureHelper.DecryptConnectionString(connstring.ConnectionString);
            }
        }

        public static string LuckUserLoginIPConnStr
        {
            get
            {
                ConnectionStringSettings connstring = ConfigurationManager.ConnectionStrings["LuckUserLoginIPConnStr"];
                return SecureHelper.DecryptConnectionString(connstring.ConnectionString);
            }
        }

        public static string GetConnectionStringBySQL(int dbid, string dbinfo)
        {
            // Positions are 0 server, 1 user, 2 password, 3 catalog, so "srv※u※p※shop" gives Data
            // Source=srv;Initial Catalog=shop;User ID=u;Password=p; fewer than four parts throws
            // IndexOutOfRangeException.
            string[] dbinfos = dbinfo.Split('※');
            return string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3};MultipleActiveResultSets=true;",
                dbinfos[0], dbinfos[3], dbinfos[1], dbinfos[2]);
        }

        public static string GetConnectionStringByMySQL(int dbid, string dbinfo)
        {
            // Positions are 0 host, 1 port, 2 user, 3 password, 4 database, so "srv※3306※u※p※shop"
            // gives Data Source=srv;Port=3306;Initial Catalog=shop;User Id=u;Password=p, plus
            // fixed pooling of 10 to 100 connections and a 15-second timeout.
            string[] dbinfos = dbinfo.Split('※');
            return string.Format("Data Source={0};Port={1};Initial Catalog={4};User Id={2};Password={3};Charset=utf8;Allow User Variables=True;Pooling=true;Max Pool Size=100;Min Pool Size=10;Connection Timeout=15;",
                dbinfos[0], dbinfos[1], dbinfos[2], dbinfos[3], dbinfos[4]);
        }

        public static string LuckPaymentDbContextStr
        {
            get
            {
                ConnectionStringSettings connstring = ConfigurationManager.ConnectionStrings["LuckPaymentDbContext"];
                return SecureHelper.DecryptConnectionString(connstring.ConnectionString);
            }
        }

        public static string WelrelixCommonWriteConnStr
        {
            get
            {
                ConnectionStringSettings connstring = ConfigurationManager.ConnectionStrings["WelrelixCommonWriteConnStr"];
                // Returned without decryption, so this entry must be stored in its plain form.
                return connstring.ConnectionString;
            }
        }


    }
}
