/*
 * Creates and holds Entity Framework contexts of a given type and gives them out to callers. The
 * single-database factory builds one context in its constructor and returns that same instance on
 * every GetDbContext call. The read/write factory keeps two separate contexts, one per connection
 * string, so reads and writes can go to different databases. Dispose releases the held contexts.
 * Contexts obtained from a factory can't be used after that.
 */
using System.Data.Entity;
using System;

namespace Luck.Common.Core.EntityFramework
{
    /// <summary>
    /// 多个上下文实例支持
    /// </summary>
    /// <typeparam name="TContext"></typeparam>
    public class EFContextFactory<TContext> : IDbContextFactory<TContext> where TContext : DbContext, new()
    {
        string _connectionString;

        TContext _context;

        /// <summary>
        /// The empty string is still assigned to the context's connection, replacing whatever
        /// connection the context type configured for itself.
        /// </summary>
        public EFContextFactory() : this("")
        {

        }
        public EFContextFactory(string connectionString)
        {
            _connectionString = connectionString;
            _context = new TContext();
            // The connection string is set right after construction, before any query, so every
            // use of the returned context goes to this database.
            _context.Database.Connection.ConnectionString = _connectionString;
        }

        public TContext GetDbContext()
        {
            // The same instance is returned on every call, so every caller shares one change
            // tracker.
            return _context;
        }

        public void Dispose()
        {
            if (_context != null)
                _context.Dispose();
            GC.SuppressFinalize(this);
        }
    }

    internal class EFContextFactoryOfAllowRW<TContext> : IDbContextFactoryOfAllowRW<TContext> where TContext : DbContext, new()
    {
        /// <summary>写数据库连接字符串</summary>
        string _writeConnectionString;

        /// <summary>读数据库连接字符串</summary>
        string _readConnectionString;
        /// <summary>写数据库</summary>
        TContext _writeContext;

        /// <summary>读数据库</summary>
        TContext _readContext;

        public EFContextFactoryOfAllowRW() : this("", "")
        {

        }

        public EFContextFactoryOfAllowRW(string writeConnectionString, string readConnectionString)
        {
            _writeConnectionString = writeConnectionString;
            _writeContext = new TContext();
            // Each context gets its own connection string. A single context can't serve both
            // roles.
            _writeContext.Database.Connection.ConnectionString = _writeConnectionString;

            
            _readConnectionString = readConnectionString;
            _readContext = new TContext();
            _readContext.Database.Connection.ConnectionString = _readConnectionString;
        }

        public TContext GetWriteDbContext()
        {
            return _writeContext;
        }

        public TContext GetReadDbContext()
        {
            return _readContext;
        }

        public void Dispose()
        {
            if (_writeContext != null)
                _writeContext.Dispose();
            if (_readContext != null)
                _readContext.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
