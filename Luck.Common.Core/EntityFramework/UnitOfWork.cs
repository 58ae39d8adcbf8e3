/*
 * Unit of work over a single context taken from an injected EFContextFactory. Repositories are
 * created on demand, cached per entity type and all share that context, so changes staged through
 * any of them are saved together by Commit. If SaveChanges fails, Commit logs the error, undoes
 * the staged changes with RollBack and returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Log4Net;

namespace Luck.Common.Core.EntityFramework
{
    public class UnitOfWork<TContext> : IUnitOfWork where TContext : System.Data.Entity.DbContext, new()
    {
        #region Properties
        private EFContextFactory<TContext> _dbContextFactory;
        private TContext _context;
        private bool disposed;

        /// <summary>
        /// The context is fetched once here, so repositories created later receive it.
        /// </summary>
        public UnitOfWork(EFContextFactory<TContext> dbContextFactory)
        {
            _dbContextFactory = dbContextFactory;
            _context = _dbContextFactory.GetDbContext();
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Keyed by entity type; each value is the IGenericRepository&lt;T&gt; for that key's T.
        /// </summary>
        private IDictionary<Type, object> _repositories = new Dictionary<Type, object>();
        public TContext Context
        {
            // Asks the factory again only when the field is null.
            get { return _context ?? (_context = _dbContextFactory.GetDbContext()); }
        }

        /// <summary>
        /// The first repository stored for a type wins; later registrations for it are ignored.
        /// </summary>
        public void Register<T>(IGenericRepository<T> repository) where T : class
        {
            var typeKey = typeof(T);
            if (!_repositories.ContainsKey(typeKey))
            {
                _repositories.Add(typeKey, repository);
            }
        }

        /// <summary>
        /// Returns the registered or cached repository, or creates one with Repository&lt;T&gt;()
        /// and caches it.
        /// </summary>
        public IGenericRepository<T> GetRepository<T>() where T : class
        {
            IGenericRepository<T> repo = null;

            var typeKey = typeof(T);
            if (_repositories.ContainsKey(typeKey))
            {
                repo = (IGenericRepository<T>)_repositories[typeKey];
            }
            else
            {
                repo = Repository<T>();
                _repositories.Add(typeKey, repo);
            }

            return repo;
        }

        protected virtual IGenericRepository<T> Repository<T>() where T : class
        {
            // Virtual so subclasses can supply another repository type; uses the context field
            // directly.
            return new GenericRepository<TContext, T>(_context);
        }
        #endregion

        #region Members / Methods
        /// <summary>
        /// Any exception from SaveChanges is logged and followed by RollBack, so callers only see
        /// false.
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
                // Copied to a list first because state changes inside the loop alter the tracker's
                // entry collection.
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
                    // Deleted entries also reach this line, so a staged delete is cancelled.
                    o.State = System.Data.Entity.EntityState.Unchanged;
                });
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Disposes the current object
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> the object is disposing</param>
        public virtual void Dispose(bool disposing)
        {
            // Disposes the context through the Context property; once disposed is set, later calls
            // do nothing.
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
