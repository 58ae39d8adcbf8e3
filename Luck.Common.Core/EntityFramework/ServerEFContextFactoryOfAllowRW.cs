/*
 * Creates one write and one read context of the same type when constructed, pointing each at its
 * own connection string, and hands back those same two instances on every call, so all callers of
 * one factory share them. Dispose releases both.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Core.Metadata.Edm;

namespace Luck.Common.Core.EntityFramework
{
    internal partial class ServerEFContextFactoryOfAllowRW<TContext> : IDbContextFactoryOfAllowRW<TContext>, IDisposable
        where TContext : DbContext, new()
    {
        private string _writeConnectionString;
        private string _readConnectionString;

        private TContext _writeContext;
        private TContext _readContext;
        
        /// <summary>
        /// Passes empty strings, so both contexts get an empty connection string.
        /// </summary>
        public ServerEFContextFactoryOfAllowRW() : this("", "")
        {

        }

        public ServerEFContextFactoryOfAllowRW(string writeConnectionString, string readConnectionString)
        {
            this._writeConnectionString = writeConnectionString;
            this._writeContext = new TContext();
            // Replaces the connection string of the new context's connection, which has not been
            // opened yet; an open connection would not accept the change.
            this._writeContext.Database.Connection.ConnectionString = this._writeConnectionString;
            this._readConnectionString = readConnectionString;
            this._readContext = new TContext();
            this._readContext.Database.Connection.ConnectionString = this._readConnectionString;
        }

        public TContext GetWriteDbContext()
        {
            return this._writeContext;
        }

        public TContext GetReadDbContext()
        {
            return this._readContext;
        }

        /// <summary>
        /// Each context is disposed only if it was created.
        /// </summary>
        public void Dispose()
        {
            if (_writeContext != null)
            {
                _writeContext.Dispose();
            }

            if (_readContext != null)
            {
                _readContext.Dispose();
            }

            GC.SuppressFinalize(this);
        }
    }
}
