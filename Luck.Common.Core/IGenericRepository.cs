/*
 * Contract for per-entity data access over one context: IQueryable members are deferred, List
 * members run at once. In GenericRepository the write members only stage changes, which a later
 * SaveChanges, as in UnitOfWork.Commit, stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Luck.Common.Core
{
    public interface IGenericRepository<TEntity> where TEntity : class
    {
        IQueryable<TEntity> GetAll();

        IQueryable<TEntity> Filter(Expression<Func<TEntity, Boolean>> predicate);

        List<TEntity> Get(Expression<Func<TEntity, bool>> filter = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null);

        List<TEntity> Get(List<Expression<Func<TEntity, bool>>> filters = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null);

        /// <summary>
        /// start is a row offset and length the page size; total receives the count of all filtered
        /// rows.
        /// </summary>
        IQueryable<TEntity> GetPaged(out int total, int start = 0, int length = 20, Expression<Func<TEntity, bool>> filter = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null);

        IQueryable<TEntity> GetPaged(out int total, int start = 0, int length = 20, List<Expression<Func<TEntity, bool>>> filters = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null);

        bool Contains(Expression<Func<TEntity, Boolean>> predicate);

        /// <summary>
        /// Key values go in the order of the entity's key.
        /// </summary>
        TEntity Find(params object[] keys);

        TEntity Find(Expression<Func<TEntity, Boolean>> predicate);

        TEntity Single(Expression<Func<TEntity, Boolean>> predicate);

        void Create(TEntity TObject);

        void Create(IEnumerable<TEntity> entities);

        void Delete(TEntity TEntity);

        void Delete(Expression<Func<TEntity, Boolean>> predicate);

        void Delete(IEnumerable<TEntity> entities);

        void Delete(params object[] keys);

        void Update(TEntity TObject);

        /// <summary>
        /// Results come back untracked in GenericRepository.
        /// </summary>
        IQueryable<TEntity> GetWithRawSql(string query, params object[] parameters);
    }
}
