/*
 * Repository for one entity type over two contexts of the same type, one for writing and one for
 * reading. Members that take isUsedRW read from the read context when it is true, the default, and
 * from the write context when false. Every other member, including Filter, Find, Contains and all
 * Create, Delete and Update calls, works on the write context only. Changes are staged in the
 * write context and saved by whoever calls its SaveChanges, as the unit-of-work classes do in
 * Commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Core.Objects;

namespace Luck.Common.Core.EntityFramework
{
    public class GenericRepositoryOfAllowRW<TContext, TEntity> : IGenericRepositoryOfAllowRW<TEntity>
        where TEntity : class
        where TContext : DbContext, new()
    {
        /// <summary>
        /// Leaves every context and set null; the unit-of-work classes use the two-context
        /// constructor.
        /// </summary>
        public GenericRepositoryOfAllowRW()
        {

        }

        /// <summary>
        /// Caches one set per context so members reuse them.
        /// </summary>
        public GenericRepositoryOfAllowRW(TContext context, TContext readContext)
        {
            IsAllowRW = true;
            _context = context;
            _set = _context.Set<TEntity>();
            _readContext = readContext;
            _readSet = _readContext.Set<TEntity>();
        }

        #region Properties
        protected TContext _context;
        protected readonly IDbSet<TEntity> _set;
        protected TContext _readContext;
        protected readonly IDbSet<TEntity> _readSet;
        protected bool IsAllowRW = true;

        protected virtual TContext Context
        {
            get
            {
                return _context;
            }
        }

        protected virtual IDbSet<TEntity> DbSet
        {
            get
            {
                if (_set != null)
                {
                    return _set;
                }
                return _context.Set<TEntity>();
            }
        }

        protected virtual TContext ReadContext
        {
            get
            {
                return _readContext;
            }
        }

        protected virtual IDbSet<TEntity> ReadDbSet
        {
            get
            {
                if (_readSet != null)
                {
                    return _readSet;
                }
                return _readContext.Set<TEntity>();
            }
        }
        #endregion

        #region Implementation

        /// <summary>
        /// Neither branch turns tracking off, so entities are tracked by whichever context loaded
        /// them, and changes to ones loaded by the read context are not saved by the write context.
        /// </summary>
        public virtual IQueryable<TEntity> GetAll(bool isUsedRW = true)
        {
            if (!isUsedRW)
            {
                return DbSet.AsQueryable();
            }

            return ReadDbSet.AsQueryable();
        }

        public virtual IQueryable<TEntity> Filter(Expression<Func<TEntity, Boolean>> predicate)
        {
            return this.DbSet.Where(predicate).AsQueryable<TEntity>();
        }

        /// <summary>
        /// Unlike GenericRepository.Get, results are tracked by the context GetAll picked; a null
        /// filter returns every row.
        /// </summary>
        public virtual List<TEntity> Get(Expression<Func<TEntity, bool>> filter = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, bool isUsedRW = true)
        {
            IQueryable<TEntity> query = GetAll(isUsedRW);
            if (filter != null)
            {
                query = query.Where(filter);
            }

            if (orderBy != null)
            {
                query = orderBy(query).AsQueryable();
            }
            else
            {
                query.AsQueryable();
            }

            return query.AsQueryable().ToList();
        }

        /// <summary>
        /// One Where per expression, so all must hold; a null or empty list filters nothing.
        /// </summary>
        public virtual List<TEntity> Get(List<Expression<Func<TEntity, bool>>> filters = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, bool isUsedRW = true)
        {
            IQueryable<TEntity> query = GetAll(isUsedRW);
            if (filters != null)
            {
                foreach (var filter in filters)
                {
                    query = query.Where(filter);
                }
            }

            if (orderBy != null)
            {
                query = orderBy(query).AsQueryable();
            }
            else
            {
                query.AsQueryable();
            }

            return query.AsQueryable().ToList();
        }

        /// <summary>
        /// total counts the filtered rows before paging; with start above 0 and no orderBy, rows
        /// are key-ordered so Skip is allowed, e.g. start 20, length 10 returns rows 21 to 30.
        /// </summary>
        public virtual IQueryable<TEntity> GetPaged(out int total, int start = 0, int length = 20, Expression<Func<TEntity, bool>> filter = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, bool isUsedRW = true)
        {
            IQueryable<TEntity> query = GetAll(isUsedRW);

            if (filter != null)
            {
                query = query.Where(filter);
            }

            var linq = orderBy != null ? orderBy(query).AsQueryable() : query.AsQueryable();
            total = linq.Count();
            // Context is used here only to read the key members of TEntity; the query itself stays
            // on the context GetAll chose.
            linq = start == 0 ? linq.Take(length) : (orderBy != null ? linq : GenericRepository<TContext, TEntity>.OrderByKey(Context, linq)).Skip(start).Take(length);
            return linq.AsQueryable();
        }

        public virtual IQueryable<TEntity> GetPaged(out int total, int start = 0, int length = 20, List<Expression<Func<TEntity, bool>>> filters = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, bool isUsedRW = true)
        {
            IQueryable<TEntity> query = GetAll(isUsedRW);

            if (filters != null)
            {
                foreach (var filter in filters)
                {
                    query = query.Where(filter);
                }
            }
            var linq = orderBy != null ? orderBy(query).AsQueryable() : query.AsQueryable();
            total = linq.Count();
            linq = start == 0 ? linq.Take(length) : (orderBy != null ? linq : GenericRepository<TContext, TEntity>.OrderByKey(Context, linq)).Skip(start).Take(length);
            return linq.AsQueryable();
        }

        public virtual bool Contains(Expression<Func<TEntity, Boolean>> predicate)
        {
            return DbSet.AsNoTracking().Any(predicate);
        }

        /// <summary>
        /// Checks the write context's tracked entities before querying; null when nothing matches.
        /// </summary>
        public virtual TEntity Find(params object[] keys)
        {
            return DbSet.Find(keys);
        }

        public virtual TEntity Find(Expression<Func<TEntity, Boolean>> predicate)
        {
            return DbSet.FirstOrDefault(predicate);
        }

        /// <summary>
        /// Returns the first match or null instead of throwing; reads from the read context unless
        /// isUsedRW is false.
        /// </summary>
        public virtual TEntity Single(Expression<Func<TEntity, Boolean>> predicate, bool isUsedRW = true)
        {
            return GetAll(isUsedRW).FirstOrDefault(predicate);
        }

        public virtual void Create(TEntity entity)
        {
            DbSet.Add(entity);
        }

        /// <summary>
        /// Cast because AddRange is only on the concrete DbSet&lt;TEntity&gt;.
        /// </summary>
        public virtual void Create(IEnumerable<TEntity> entities)
        {
            (DbSet as DbSet<TEntity>).AddRange(entities);
        }

        /// <summary>
        /// A detached instance is attached to the write context first, since Remove needs a tracked
        /// entity.
        /// </summary>
        public virtual void Delete(TEntity entity)
        {
            DbEntityEntry dbEntityEntry = Context.Entry(entity);
            if (dbEntityEntry.State == EntityState.Detached)
            {
                DbSet.Attach(entity);
            }
            DbSet.Remove(entity);
        }

        /// <summary>
        /// Matches are loaded from the write context through Filter, so the removed entities are
        /// ones it tracks.
        /// </summary>
        public virtual void Delete(Expression<Func<TEntity, Boolean>> predicate)
        {
            foreach (TEntity entity in Filter(predicate))
            {
                DbSet.Remove(entity);
            }
        }

        /// <summary>
        /// Nothing is attached first, so the entities must already be tracked by the write context.
        /// </summary>
        public virtual void Delete(IEnumerable<TEntity> entities)
        {
            (DbSet as DbSet<TEntity>).RemoveRange(entities);
        }

        /// <summary>
        /// A missing key makes Find return null, which goes on to Delete(TEntity).
        /// </summary>
        public virtual void Delete(params object[] keys)
        {
            TEntity entity = DbSet.Find(keys);
            Delete(entity);
        }

        /// <summary>
        /// Attach then Modified flags every property, so SaveChanges updates all columns of the
        /// row.
        /// </summary>
        public virtual void Update(TEntity entity)
        {
            var entry = Context.Entry(entity);
            DbSet.Attach(entity);
            entry.State = EntityState.Modified;
        }

        /// <summary>
        /// Untracked results from the write context's database; further LINQ on them runs in
        /// memory.
        /// </summary>
        public virtual IQueryable<TEntity> GetWithRawSql(string query, params object[] parameters)
        {
            return _context.Database.SqlQuery<TEntity>(query, parameters).AsQueryable();
        }

        /// <summary>
        /// EF maps result columns to the properties of T by name, so T need not be an entity; the
        /// query runs at once on the write context's database.
        /// </summary>
        public virtual List<T> SqlQuery<T>(string query)
        {
            return _context.Database.SqlQuery<T>(query)?.ToList();
        }

        #endregion

        #region Disable Context Tracking
        /// <summary>
        /// Builds the entity's key from its key property values and looks it up with
        /// TryGetObjectByKey, which checks the write context's state manager and otherwise queries
        /// the database; a found instance is detached, and the result says whether one was found.
        /// </summary>
        private bool RemoveHoldingEntityInContext(TEntity entity)
        {
            var objContext = ((IObjectContextAdapter)_context).ObjectContext;
            var objSet = objContext.CreateObjectSet<TEntity>();
            var entityKey = objContext.CreateEntityKey(objSet.EntitySet.Name, entity);

            Object foundEntity;
            var exists = objContext.TryGetObjectByKey(entityKey, out foundEntity);

            if (exists)
            {
                objContext.Detach(foundEntity);
            }

            return (exists);
        }

        #endregion
    }
}
