/*
 * Groups work against a write database and a read database: a ServerEFContextFactoryOfAllowRW
 * built from the two connection strings supplies both contexts, and every repository the unit
 * hands out shares them. Repositories are cached per entity type, so repeated GetRepository calls
 * for one type return one instance. Changes staged through the repositories stay in the write
 * context until Commit saves them; on failure Commit logs, undoes the staged changes with RollBack
 * and returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Log4Net;
using System.Data.Entity;

namespace Luck.Common.Core.EntityFramework
{
    public class ServerUowOfAllowRW<TContext> : IUnitOfWork<TContext>, IUnitOfWork where TContext : DbContext, new()
    {
        #region Properties
        private ServerEFContextFactoryOfAllowRW<TContext> _dbContextFactory;
        private string _writeConnectionString;
        private TContext _context;
        private string _readConnectionString;
        private TContext _readContext;
        private bool disposed;

        /// <summary>
        /// Both contexts are fetched here, so repositories created later receive non-null contexts.
        /// </summary>
        public ServerUowOfAllowRW(string writeConnectionString, string readConnectionString)
        {
            _writeConnectionString = writeConnectionString;
            _readConnectionString = readConnectionString;

            _dbContextFactory = new ServerEFContextFactoryOfAllowRW<TContext>(_writeConnectionString, _readConnectionString);
            _context = _dbContextFactory.GetWriteDbContext();
            _readContext = _dbContextFactory.GetReadDbContext();
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Keyed by entity type; each value is the IGenericRepositoryOfAllowRW&lt;T&gt; for that
        /// key's T and is cast back in GetRepository.
        /// </summary>
        private IDictionary<Type, object> _repositories =  new Dictionary<Type, object>();
        public TContext Context
        {
            // Refetches from the factory only when the field is null; the factory returns the same
            // instance each time.
            get { return _context ?? (_context = _dbContextFactory.GetWriteDbContext()); }
        }

        public TContext ReadContext
        {
            get { return _readContext ?? (_readContext = _dbContextFactory.GetReadDbContext()); }
        }

        /// <summary>
        /// The first repository stored for a type wins; later registrations for that type,
        /// including after GetRepository cached one, are ignored.
        /// </summary>
        public void Register<T>(IGenericRepositoryOfAllowRW<T> repository) where T : class
        {
            var typeKey = typeof(T);
            if (!_repositories.ContainsKey(typeKey))
            {
                _repositories.Add(typeKey, repository);
            }
        }

        public IGenericRepositoryOfAllowRW<T> GetRepository<T>() where T : class
        {
            IGenericRepositoryOfAllowRW<T> repo = null;

            var typeKey = typeof(T);
            if (_repositories.ContainsKey(typeKey))
            {
                repo = (IGenericRepositoryOfAllowRW<T>)_repositories[typeKey];
            }
            else
            {
                repo = Repository<T>();
                _repositories.Add(typeKey, repo);
            }

            return repo;
        }

        /// <summary>
        /// Virtual so subclasses can supply another repository type; it passes the context fields
        /// directly rather than the lazy properties.
        /// </summary>
        protected virtual IGenericRepositoryOfAllowRW<T> Repository<T>() where T : class
        {
            return new GenericRepositoryOfAllowRW<TContext, T>(_context, _readContext);
        }
        #endregion

        #region Members / Methods
        /// <summary>
        /// Any exception from SaveChanges, including validation and concurrency errors, is logged
        /// and followed by RollBack, so callers only see false.
        /// </summary>
        public bool Commit()
        {
            try
            {
                Context.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(ex.Message, ex);
                RollBack();
                return false;
            }
        }

        public void RollBack()
        {
            try
            {
                // Copied to a list first because changing entry states inside the loop alters the
                // tracker's entry collection.
                var changedEntries = Context.ChangeTracker.Entries().ToList();
                // Added entries are detached, edited values are restored and the tracking states are reset.
                changedEntries.ForEach(o =>
                {
                    if (o.State == System.Data.Entity.EntityState.Added)
                    {
                        o.State = System.Data.Entity.EntityState.Detached;
                        return;
                    }
                    if (o.State == System.Data.Entity.EntityState.Modified)
                        o.CurrentValues.SetValues(o.OriginalValues);
                    // Deleted entries also reach this line, so a staged delete is cancelled rather
                    // than kept.
                    o.State = System.Data.Entity.EntityState.Unchanged;
                });
            }
            catch (Exception ex)
            {
                // Errors during rollback are logged and not rethrown.
                LoggerHelper.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Disposes the current object
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> the object is disposing</param>
        public virtual void Dispose(bool disposing)
        {
            // Disposes the write context through the Context property; once disposed is set, later
            // calls do nothing.
            if (!this.disposed)
            {
                if (disposing)
                {
                    Context.Dispose();
                }
            }

            //Prevent from being called multiple times.
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
