/*
 * Maps a DatabaseType to a new, unopened provider connection built from the given connection
 * string: MySqlConnection for MySQL, SqlConnection for MSSQL, and any other value throws a general
 * Exception.
 */
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;

namespace Luck.Common.Core
{
	public class DapperConnectionFactory
	{
		public static IDbConnection GetDbConnection(DatabaseType dbType, string connectionString)
		{
			IDbConnection result = null;
			switch (dbType)
			{
			case DatabaseType.MySQL:
				result = new MySqlConnection(connectionString);
				break;
			case DatabaseType.MSSQL:
				result = new SqlConnection(connectionString);
				break;
			default:
				throw new Exception("在工厂 DapperConnectionFactory 中试图创建 IDbConnection 时，发现数据库类型不明确（考虑遗漏了类型）");
			}
			return result;
		}
	}
}
