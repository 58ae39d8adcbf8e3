/*
 * Implements IDapperRepository against SQL Server with two connection strings. Get, GetPaged,
 * GetPagedByProc and every Single overload open their connection from the read string, while Add,
 * Update, Delete, GetDT, Contains, Execute and ExecuteList use the primary string. Each call
 * builds, uses and disposes its own connection through DapperConnectionFactory, so the two strings
 * are the only shared state. Statement text comes from the caller or from SqlDbTool; batch writes
 * and the table-based Delete run in one transaction that rolls back and rethrows on any exception.
 */
using Dapper;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Luck.Common.Core
{
	public class MSSQLRWDapperRepository : IDapperRepository
	{
		/// <summary>
		/// Both strings are stored as given and may be equal, in which case every call reaches the
		/// same database.
		/// </summary>
		public MSSQLRWDapperRepository(string connectionString, string readConnectionString)
		{
			this._connectionString = connectionString;
			this._readConnectionString = readConnectionString;
		}

		public int Add<T>(T model, string table, string autoPrimaryKey = "id")
		{
			// Generates the INSERT for one model and runs it on the primary connection with no
			// transaction, returning the affected-row count.
			string insertSql = SqlDbTool.GetInsertSql<T>(model, table, autoPrimaryKey, true);
			int result = 0;
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._connectionString))
			{
				result = conn.Execute(insertSql, null, null, new int?(SqlDbTool.COMMAND_TIMEOUT), null);
			}
			return result;
		}

		public int Add<T>(List<T> models, string table, string autoPrimaryKey = "id")
		{
			int result = 0;
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._connectionString))
			{
				// The connection is opened explicitly because a transaction can only begin on an
				// open connection.
				if (conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}
				IDbTransaction transaction = conn.BeginTransaction();
				try
				{
					// The statements share one transaction, and the running total adds up affected
					// rows: two models inserting one row each give 2.
					models.ForEach(delegate(T d)
					{
						string insertSql = SqlDbTool.GetInsertSql<T>(d, table, autoPrimaryKey, true);
						result += conn.Execute(insertSql, null, transaction, new int?(SqlDbTool.COMMAND_TIMEOUT), null);
					});
					transaction.Commit();
				}
				catch (Exception)
				{
					// If any insert throws, all earlier inserts in the list are undone and the
					// exception propagates.
					result = 0;
					transaction.Rollback();
					throw;
				}
			}
			return result;
		}

		public int Delete<T>(string table, string where)
		{
			// Runs the single DELETE built from table and where inside its own transaction on the
			// primary connection, returning the rows removed, or rethrowing after rollback.
			string deleteSql = string.Format(SqlDbTool.DELETE_TABLE_WHERE, table, where);
			int result = 0;
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._connectionString))
			{
				if (conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}
				IDbTransaction transaction = conn.BeginTransaction();
				try
				{
					result = conn.Execute(deleteSql, null, transaction, new int?(SqlDbTool.COMMAND_TIMEOUT), null);
					transaction.Commit();
				}
				catch (Exception)
				{
					result = 0;
					transaction.Rollback();
					throw;
				}
			}
			return result;
		}

		/// <summary>
		/// Caller-written statement, primary connection, no transaction; returns its affected-row
		/// count.
		/// </summary>
		public int Delete(string sqlStr)
		{
			int result = 0;
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._connectionString))
			{
				result = conn.Execute(sqlStr, null, null, new int?(SqlDbTool.COMMAND_TIMEOUT), null);
			}
			return result;
		}

		public List<T> Get<T>(string table, string where, params string[] attrs)
		{
			// Null attrs or exactly one "*" gives "*"; any other names are comma-joined, e.g.
			// {"a","b"} gives "a,b".
			string attr2Sql = (attrs == null) ? "*" : ((attrs.Length == 1 && attrs[0] == "*") ? "*" : string.Join(",", attrs));
			string sql = string.Format(SqlDbTool.Query_ITEM_TABLE_WHERE, attr2Sql, table, where);
			// This delegation sends the table query to the read connection.
			return this.Get<T>(sql);
		}

		public List<T> Get<T>(string sqlStr)
		{
			// Passing an empty object adds no parameters to the command.
			return this.Get<T>(sqlStr, new object());
		}

		public List<T> Get<T>(string sqlStr, object param)
		{
			List<T> result = new List<T>();
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._readConnectionString))
			{
				// Reading is unbuffered, so the list must be filled before the using block
				// disposes the read connection.
				result = conn.Query<T>(sqlStr, param, null, false, new int?(SqlDbTool.COMMAND_TIMEOUT), null).ToList<T>();
			}
			return result;
		}

		public List<T> GetPaged<T>(int page, int rows, string table, string where, out int total, params string[] attrs)
		{
			string attr2Sql = (attrs == null) ? "*" : ((attrs.Length == 1 && attrs[0] == "*") ? "*" : string.Join(",", attrs));
			// The offset skips the earlier pages: page 2 with rows 10 skips 10 rows, and page 0 is
			// handled like page 1.
			int offSet = (page == 0) ? 0 : ((page - 1) * rows);
			// Arguments fill the paged template in order: columns, table, filter (" 1=1 " when
			// none is given), offset and rows.
			string sql = string.Format(SqlDbTool.Query_ITEM_TABLE_WHERE_PAGED, new object[]
			{
				attr2Sql,
				table,
				string.IsNullOrEmpty(where) ? " 1=1 " : where,
				offSet,
				rows
			});
			total = 0;
			return this.GetPaged<T>(sql, out total, null);
		}

		public List<T> GetPaged<T>(string sqlStr, out int total, object param = null)
		{
			List<T> result = new List<T>();
			total = 0;
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._readConnectionString))
			{
				// Both result sets come from the read connection: first the page rows, then a
				// single total. A missing total reads as 0, and several total rows make
				// SingleOrDefault throw.
				using (SqlMapper.GridReader multi = conn.QueryMultiple(sqlStr, param, null, new int?(SqlDbTool.COMMAND_TIMEOUT), null))
				{
					result = multi.Read<T>(true).ToList<T>();
					total = multi.Read<int>(true).SingleOrDefault<int>();
				}
			}
			return result;
		}

		public List<T> GetPagedByProc<T>(string procName, DynamicParameters param, string output, out int total)
		{
			List<T> result = new List<T>();
			total = 0;
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._readConnectionString))
			{
				// The procedure runs on the read connection. Only its first result set becomes
				// rows, and total is read from the output parameter that param must declare under
				// the name output.
				using (SqlMapper.GridReader multi = conn.QueryMultiple(procName, param, null, new int?(SqlDbTool.COMMAND_TIMEOUT), new CommandType?(CommandType.StoredProcedure)))
				{
					result = multi.Read<T>(true).ToList<T>();
					total = param.Get<int>(output);
				}
			}
			return result;
		}

		public T Single<T>(string sqlStr)
		{
			T result = default(T);
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._readConnectionString))
			{
				// Returns the first row from the read connection, or default(T) if the query
				// yields none.
				result = conn.Query<T>(sqlStr, null, null, false, new int?(SqlDbTool.COMMAND_TIMEOUT), null).FirstOrDefault<T>();
			}
			return result;
		}

		public T Single<T>(string sqlStr, object param)
		{
			T result = default(T);
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._readConnectionString))
			{
				result = conn.Query<T>(sqlStr, param, null, false, new int?(SqlDbTool.COMMAND_TIMEOUT), null).FirstOrDefault<T>();
			}
			return result;
		}

		public T Single<T>(string table, string where, params string[] attrs)
		{
			string attr2Sql = (attrs == null) ? "*" : ((attrs.Length == 1 && attrs[0] == "*") ? "*" : string.Join(",", attrs));
			string sql = string.Format(SqlDbTool.Query_ITEM_TABLE_WHERE, attr2Sql, table, where);
			// Resolves through Single(sqlStr), so this table lookup also uses the read connection.
			return this.Single<T>(sql);
		}

		public int Update<T>(T model, string table, string where, params string[] attrs)
		{
			// UPDATE text from SqlDbTool runs on the primary connection without a transaction; the
			// affected-row count is returned.
			string updateSql = SqlDbTool.GetUpdateSql<T>(model, table, where, attrs);
			int result = 0;
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._connectionString))
			{
				result = conn.Execute(updateSql, null, null, new int?(SqlDbTool.COMMAND_TIMEOUT), null);
			}
			return result;
		}

		public int Update(string sqlStr, object param = null)
		{
			int result = 0;
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._connectionString))
			{
				result = conn.Execute(sqlStr, param, null, new int?(SqlDbTool.COMMAND_TIMEOUT), null);
			}
			return result;
		}

		public DataTable GetDT(string sqlStr)
		{
			DataTable dt = new DataTable();
			// Unlike the other query methods, this one reads through the primary connection. The
			// reader is fully loaded into dt before that connection is disposed.
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._connectionString))
			{
				IDataReader idr = conn.ExecuteReader(sqlStr, null, null, new int?(SqlDbTool.COMMAND_TIMEOUT), null);
				dt.Load(idr);
			}
			return dt;
		}

		public int Execute(List<string> sqlArray)
		{
			int result = 0;
			// Statements run in list order on the primary connection under one transaction. The
			// returned value is their summed affected-row counts, and any exception rolls
			// everything back and is rethrown.
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._connectionString))
			{
				if (conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}
				IDbTransaction transaction = conn.BeginTransaction();
				try
				{
					sqlArray.ForEach(delegate(string d)
					{
						result += conn.Execute(d, null, transaction, new int?(SqlDbTool.COMMAND_TIMEOUT), null);
					});
					transaction.Commit();
				}
				catch (Exception)
				{
					result = 0;
					transaction.Rollback();
					throw;
				}
			}
			return result;
		}

		public bool Contains(string table, string where)
		{
			string sql = string.Format(SqlDbTool.CONTAIN_TABLE_WHERE, table, where);
			int result = 0;
			// This existence check also runs on the primary connection. A missing row yields 0 and
			// so false, while several rows throw.
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._connectionString))
			{
				result = conn.QuerySingleOrDefault<int>(sql, null, null, new int?(SqlDbTool.COMMAND_TIMEOUT), null);
			}
			return result > 0;
		}

		public bool ExecuteList(List<string> sqlArray)
		{
			bool result = true;
			using (IDbConnection conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MSSQL, this._connectionString))
			{
				if (conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}
				IDbTransaction transaction = conn.BeginTransaction();
				try
				{
					sqlArray.ForEach(delegate(string d)
					{
						// Any statement affecting zero or fewer rows clears result, but the loop
						// keeps running the rest. Counts 3, 0 still execute both statements before
						// the rollback.
						if (conn.Execute(d, null, transaction, new int?(SqlDbTool.COMMAND_TIMEOUT), null) <= 0)
						{
							result = false;
						}
					});
					// Commit happens only if no statement came back with zero or fewer rows;
					// otherwise every statement is undone and false is returned.
					if (result)
					{
						transaction.Commit();
					}
					else
					{
						transaction.Rollback();
					}
				}
				catch (Exception)
				{
					// An exception also causes a rollback, and it is rethrown to the caller
					// instead of being returned as false.
					result = false;
					transaction.Rollback();
					throw;
				}
			}
			return result;
		}

		/// <summary>
		/// Primary string used for all writes and for GetDT, Contains, Execute and ExecuteList.
		/// </summary>
		private string _connectionString;

		/// <summary>
		/// Used only by the Get, GetPaged, GetPagedByProc and Single queries.
		/// </summary>
		private string _readConnectionString;
	}
}
