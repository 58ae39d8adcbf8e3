/*
 * Gives query, paging and change-staging access to one entity type through one DbContext. Reads
 * return either deferred IQueryable results, which run when enumerated, or untracked lists that
 * run at once. Create, Delete and Update only set tracking state, so nothing reaches the database
 * until the context's SaveChanges runs, as UnitOfWork.Commit does. The set is taken from the
 * context once and reused by every member, and paging without an ordering falls back to OrderByKey
 * so Skip can run.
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
    public class GenericRepository<TContext, TEntity> : IGenericRepository<TEntity>
        where TEntity : class
        where TContext : DbContext, new()
    {
        /// <summary>
        /// Leaves the context and the cached set null; members that touch the set need the context
        /// passed to the other constructor.
        /// </summary>
        public GenericRepository()
        {

        }

        public GenericRepository(TContext context)
        {
            _context = context;
            _set = _context.Set<TEntity>();
        }

        #region Properties
        protected TContext _context;
        /// <summary>
        /// Set for TEntity taken from _context at construction; readonly, so it stays null when the
        /// parameterless constructor is used.
        /// </summary>
        protected readonly IDbSet<TEntity> _set;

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
        #endregion

        #region Implementation

        /// <summary>
        /// Deferred and tracked: entities read through this query are tracked by the context, so
        /// edits to them are saved on the next SaveChanges.
        /// </summary>
        public virtual IQueryable<TEntity> GetAll()
        {
            return this.DbSet.AsQueryable();
        }

        public virtual IQueryable<TEntity> Filter(Expression<Func<TEntity, Boolean>> predicate)
        {
            return this.DbSet.Where(predicate).AsQueryable<TEntity>();
        }

        /// <summary>
        /// Runs at once with AsNoTracking, so returned entities are not tracked and need Update for
        /// their changes to be saved; a null filter returns every row.
        /// </summary>
        public virtual List<TEntity> Get(Expression<Func<TEntity, bool>> filter = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null)
        {
            IQueryable<TEntity> query = DbSet.AsNoTracking();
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
        /// Each expression becomes another Where, so all must hold, e.g. [x =&gt; x.A &gt; 0, x
        /// =&gt; x.B == 2] keeps rows where both are true; a null or empty list filters nothing.
        /// </summary>
        public virtual List<TEntity> Get(List<Expression<Func<TEntity, bool>>> filters = null , Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null)
        {
            IQueryable<TEntity> query = DbSet.AsNoTracking();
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
        /// start is a row offset, not a page number; the page comes back as a deferred query.
        /// </summary>
        public virtual IQueryable<TEntity> GetPaged(out int total, int start = 0, int length = 20, Expression<Func<TEntity, bool>> filter = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null)
        {
            IQueryable<TEntity> query = DbSet.AsNoTracking();

            if (filter != null)
            {
                query = query.Where(filter);
            }

            var linq = orderBy != null ? orderBy(query).AsQueryable() : query.AsQueryable();
            total = linq.Count();
            // At start 0 only Take is needed; otherwise EF requires an ordered query before Skip,
            // so without orderBy the rows are ordered by key, e.g. start 40, length 20 gives rows
            // 41 to 60.
            linq = start == 0 ? linq.Take(length) : (orderBy != null ? linq : OrderByKey(Context, linq)).Skip(start).Take(length);
            return linq.AsQueryable();
        }

        public virtual IQueryable<TEntity> GetPaged(out int total, int start = 0, int length = 20, List<Expression<Func<TEntity, bool>>> filters = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null)
        {
            IQueryable<TEntity> query = DbSet.AsNoTracking();

            if (filters != null)
            {
                foreach (var filter in filters)
                {
                    query = query.Where(filter);
                }
            }
            
            var linq = orderBy != null ? orderBy(query).AsQueryable() : query.AsQueryable();
            total = linq.Count();
            linq = start == 0 ? linq.Take(length) : (orderBy != null ? linq : OrderByKey(Context, linq)).Skip(start).Take(length);
            return linq.AsQueryable();
        }

        /// <summary>
        /// Chains OrderBy on the first key member and ThenBy on each further one, e.g. keys
        /// (OrderId, LineNo) give OrderBy(e =&gt; e.OrderId).ThenBy(e =&gt; e.LineNo); with no key
        /// members the query is returned unchanged.
        /// </summary>
        internal static IQueryable<TEntity> OrderByKey(DbContext context, IQueryable<TEntity> query)
        {
            var keys = ((IObjectContextAdapter)context).ObjectContext.CreateObjectSet<TEntity>().EntitySet.ElementType.KeyMembers;
            var param = Expression.Parameter(typeof(TEntity), "e");
            var method = "OrderBy";
            foreach (var key in keys)
            {
                var body = Expression.Property(param, key.Name);
                var lambda = Expression.Lambda(body, param);
                // Generic arguments are the entity type and the key property's type, so keys of
                // any type work; the lambda is quoted so the provider receives it as an
                // expression.
                query = query.Provider.CreateQuery<TEntity>(Expression.Call(typeof(Queryable), method, new[] { typeof(TEntity), body.Type }, query.Expression, Expression.Quote(lambda)));
                method = "ThenBy";
            }
            return query;
        }

        public virtual bool Contains(Expression<Func<TEntity, Boolean>> predicate)
        {
            return DbSet.AsNoTracking().Any(predicate);
        }

        /// <summary>
        /// Checks entities the context already tracks before querying the database, and returns
        /// null when none has these key values, which go in the model's key order.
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
        /// Throws when no row or more than one row matches.
        /// </summary>
        public virtual TEntity Single(Expression<Func<TEntity, Boolean>> predicate)
        {
            return DbSet.AsNoTracking().Single(predicate);
        }

        public virtual void Create(TEntity entity)
        {   
            DbSet.Add(entity);  
        }

        /// <summary>
        /// AddRange is only on the concrete DbSet&lt;TEntity&gt;, which Set&lt;TEntity&gt;()
        /// returns, hence the cast.
        /// </summary>
        public virtual void Create(IEnumerable<TEntity> entities)
        {
            (DbSet as DbSet<TEntity>).AddRange(entities);
        }

        /// <summary>
        /// Remove needs a tracked entity, so a detached one, such as one returned by Get, is
        /// attached first.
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

        public virtual void Delete(Expression<Func<TEntity, Boolean>> predicate)
        {
            foreach (TEntity entity in Filter(predicate))
            {
                DbSet.Remove(entity); 
            }
        }

        /// <summary>
        /// Unlike Delete(TEntity), nothing is attached here, so the entities must already be
        /// tracked by this context.
        /// </summary>
        public virtual void Delete(IEnumerable<TEntity> entities)
        {
            (DbSet as DbSet<TEntity>).RemoveRange(entities);
        }

        /// <summary>
        /// If no entity has these keys, Find returns null and that null goes on to Delete(TEntity).
        /// </summary>
        public virtual void Delete(params object[] keys)
        {
            TEntity entity = DbSet.Find(keys);
            Delete(entity);
        }

        /// <summary>
        /// Attach tracks the instance as Unchanged; setting Modified then flags every property, so
        /// SaveChanges writes all columns, not just changed ones.
        /// </summary>
        public virtual void Update(TEntity entity)
        {
            var entry = Context.Entry(entity);
            DbSet.Attach(entity);
            entry.State = EntityState.Modified;
        }

        /// <summary>
        /// Database.SqlQuery results are never tracked; the SQL runs on enumeration and any further
        /// LINQ runs in memory.
        /// </summary>
        public virtual IQueryable<TEntity> GetWithRawSql(string query, params object[] parameters)
        {
            return _context.Database.SqlQuery<TEntity>(query, parameters).AsQueryable();
        }

        #endregion
    }
}
