// Stand-in for SqlSugar (not served): SqlSugarClient, one connection and its transaction.
// SQL runs through Dapper on MySqlConnection (DbType.MySql) or SqlConnection (DbType.SqlServer).
using System;
using System.Data;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;

namespace SqlSugar
{
    public class SqlSugarClient : IDisposable
    {
        private IDbConnection _connection;
        private int _openHolds;

        public SqlSugarClient(ConnectionConfig config)
        {
            CurrentConnectionConfig = config;
            Ado = new AdoProvider(this);
        }

        public ConnectionConfig CurrentConnectionConfig { get; private set; }

        public AdoProvider Ado { get; private set; }

        internal IDbTransaction Transaction { get; private set; }

        internal IDbConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    // Every DbType other than SqlServer gets a MySqlConnection in this stub,
                    // whereas SqlSugar chooses a provider for each database type.
                    _connection = CurrentConnectionConfig.DbType == DbType.SqlServer
                        ? (IDbConnection)new SqlConnection(CurrentConnectionConfig.ConnectionString)
                        : new MySqlConnection(CurrentConnectionConfig.ConnectionString);
                }
                if (_connection.State != ConnectionState.Open)
                {
                    _connection.Open();
                }
                return _connection;
            }
        }

        internal void Hold()
        {
            _openHolds++;
        }

        internal void Release()
        {
            _openHolds--;
            CloseIfIdle();
        }

        /// <summary>Closes the connection when auto-close is on and nothing keeps it open.</summary>
        internal void CloseIfIdle()
        {
            if (_connection != null && Transaction == null && _openHolds <= 0 && CurrentConnectionConfig.IsAutoCloseConnection)
            {
                _connection.Dispose();
                _connection = null;
            }
        }

        public void BeginTran()
        {
            if (Transaction == null)
            {
                Transaction = Connection.BeginTransaction();
            }
        }

        public void CommitTran()
        {
            if (Transaction != null)
            {
                Transaction.Commit();
                Transaction.Dispose();
                Transaction = null;
            }
            CloseIfIdle();
        }

        public void RollbackTran()
        {
            if (Transaction != null)
            {
                Transaction.Rollback();
                Transaction.Dispose();
                Transaction = null;
            }
            CloseIfIdle();
        }

        public SqlSugarClient CopyNew()
        {
            return new SqlSugarClient(CurrentConnectionConfig);
        }

        public void Dispose()
        {
            if (Transaction != null)
            {
                Transaction.Dispose();
                Transaction = null;
            }
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }
    }
}
