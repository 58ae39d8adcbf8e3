/*
 * Unit of work over a write database and a read database whose contexts come from an
 * EFContextFactoryOfAllowRW built from the two connection strings. Repositories are created on
 * demand, cached per entity type and all receive the same pair of contexts, so reads can go to the
 * read side while every change is staged in the write context. Commit saves the write context; on
 * failure it logs, undoes the staged changes with RollBack and returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Log4Net;
using System.Data.Entity;

namespace Luck.Common.Core.EntityFramework
{
    public class UowOfAllowRW<TContext> : IUnitOfWork<TContext>, IUnitOfWork where TContext : DbContext, new()
    {
        #region Properties
        private EFContextFactoryOfAllowRW<TContext> _dbContextFactory;
        private string _writeConnectionString;
        private TContext _context;
        private string _readConnectionString;
        private TContext _readContext;
        private bool disposed;

        /// <summary>
        /// Both contexts are fetched here, so repositories created later receive non-null contexts.
        /// </summary>
        public UowOfAllowRW(string writeConnectionString, string readConnectionString)
        {
            _writeConnectionString = writeConnectionString;
            _readConnectionString = readConnectionString;

            _dbContextFactory = new EFContextFactoryOfAllowRW<TContext>(_writeConnectionString, _readConnectionString);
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
            // Asks the factory for the write context again only when the field is null.
            get { return _context ?? (_context = _dbContextFactory.GetWriteDbContext()); }
        }

        public TContext ReadContext
        {
            // Asks the factory for the read context again only when the field is null.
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

        /// <summary>
        /// Returns the registered or cached repository, or creates one with Repository&lt;T&gt;()
        /// and caches it.
        /// </summary>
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
        /// Virtual so subclasses can supply another repository type; passes the context fields, not
        /// the lazy properties.
        /// </summary>
        protected virtual IGenericRepositoryOfAllowRW<T> Repository<T>() where T : class
        {
            return new GenericRepositoryOfAllowRW<TContext, T>(_context, _readContext);
        }
        #endregion

        #region Members / Methods
        /// <summary>
        /// Only the write context is saved; any exception is logged and followed by RollBack, so
        /// callers only see false.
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
