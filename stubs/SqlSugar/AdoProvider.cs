// Stand-in for SqlSugar (not served): db.Ado, the raw SQL calls the code makes, handed on to Dapper.
// Parameters come as an anonymous object (its properties) or as SugarParameter[]; rows map to T
// by column name as Dapper does; SqlQuerySingle gives the first row or default(T).
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;

namespace SqlSugar
{
    public class AdoProvider
    {
        private readonly SqlSugarClient _client;

        internal AdoProvider(SqlSugarClient client)
        {
            _client = client;
        }

        public List<T> SqlQuery<T>(string sql, object parameters = null)
        {
            return Run(() => _client.Connection.Query<T>(sql, Params(parameters), _client.Transaction).ToList());
        }

        public T SqlQuerySingle<T>(string sql, object parameters = null)
        {
            return Run(() => _client.Connection.QueryFirstOrDefault<T>(sql, Params(parameters), _client.Transaction));
        }

        public int ExecuteCommand(string sql, params SugarParameter[] parameters)
        {
            return Run(() => _client.Connection.Execute(sql, Params(parameters), _client.Transaction));
        }

        public int ExecuteCommand(string sql, object parameters)
        {
            return Run(() => _client.Connection.Execute(sql, Params(parameters), _client.Transaction));
        }

        /// <summary>Keeps the connection open until the returned object is disposed.</summary>
        public IDisposable OpenAlways()
        {
            return new OpenHold(_client);
        }

        /// <summary>Runs action in a transaction: commits when it returns, rolls back when it throws.</summary>
        public DbResult<bool> UseTran(Action action)
        {
            var result = new DbResult<bool>();
            try
            {
                _client.BeginTran();
                action();
                _client.CommitTran();
                result.IsSuccess = true;
                result.Data = true;
            }
            catch (Exception ex)
            {
                _client.RollbackTran();
                result.ErrorException = ex;
                result.ErrorMessage = ex.Message;
            }
            return result;
        }

        private T Run<T>(Func<T> command)
        {
            try
            {
                return command();
            }
            finally
            {
                _client.CloseIfIdle();
            }
        }

        private static object Params(object parameters)
        {
            var list = parameters as IEnumerable<SugarParameter>;
            if (list == null)
            {
                return parameters;
            }
            var dynamicParameters = new DynamicParameters();
            foreach (var p in list)
            {
                dynamicParameters.Add(p.ParameterName, p.Value);
            }
            return dynamicParameters;
        }

        private class OpenHold : IDisposable
        {
            private SqlSugarClient _client;

            public OpenHold(SqlSugarClient client)
            {
                _client = client;
                client.Hold();
            }

            public void Dispose()
            {
                if (_client != null)
                {
                    _client.Release();
                    _client = null;
                }
            }
        }
    }
}
