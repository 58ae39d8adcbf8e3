// Stand-in for SqlSugar (not served): SqlSugarScope, safe to share between threads. Each async
// flow (request or thread) gets its own SqlSugarClient, so a transaction begun through the scope
// covers the Ado calls made through the same scope in the same flow.
using System.Threading;

namespace SqlSugar
{
    public class SqlSugarScope
    {
        private readonly AsyncLocal<SqlSugarClient> _context = new AsyncLocal<SqlSugarClient>();

        public SqlSugarScope(ConnectionConfig config)
        {
            CurrentConnectionConfig = config;
        }

        public ConnectionConfig CurrentConnectionConfig { get; private set; }

        private SqlSugarClient Client
        {
            get
            {
                if (_context.Value == null)
                {
                    _context.Value = new SqlSugarClient(CurrentConnectionConfig);
                }
                return _context.Value;
            }
        }

        public AdoProvider Ado
        {
            get { return Client.Ado; }
        }

        public void BeginTran()
        {
            Client.BeginTran();
        }

        public void CommitTran()
        {
            Client.CommitTran();
        }

        public void RollbackTran()
        {
            Client.RollbackTran();
        }

        /// <summary>A new client on the same settings, apart from this scope's connection.</summary>
        public SqlSugarClient CopyNew()
        {
            return new SqlSugarClient(CurrentConnectionConfig);
        }
    }
}
