/*
 * Per-entity data access over a write context and a read context. Members with isUsedRW choose the
 * side for reads, while all changes go through the write side and wait there for a SaveChanges, as
 * in the unit-of-work Commit methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Luck.Common.Core
{
    public interface IGenericRepositoryOfAllowRW<TEntity> where TEntity : class
    {
        /// <summary>
        /// isUsedRW true, the default, reads from the read context; false reads from the write
        /// context.
        /// </summary>
        IQueryable<TEntity> GetAll(bool isUsedRW = true);

        IQueryable<TEntity> Filter(Expression<Func<TEntity, Boolean>> predicate);

        List<TEntity> Get(Expression<Func<TEntity, bool>> filter = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, bool isUsedRW = true);

        List<TEntity> Get(List<Expression<Func<TEntity, bool>>> filters = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, bool isUsedRW = true);

        IQueryable<TEntity> GetPaged(out int total, int start = 0, int length = 20, Expression<Func<TEntity, bool>> filter = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, bool isUsedRW = true);

        IQueryable<TEntity> GetPaged(out int total, int start = 0, int length = 20, List<Expression<Func<TEntity, bool>>> filters = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, bool isUsedRW = true);

        bool Contains(Expression<Func<TEntity, Boolean>> predicate);

        TEntity Find(params object[] keys);

        TEntity Find(Expression<Func<TEntity, Boolean>> predicate);

        /// <summary>
        /// In GenericRepositoryOfAllowRW this returns null on no match instead of throwing.
        /// </summary>
        TEntity Single(Expression<Func<TEntity, Boolean>> predicate, bool isUsedRW = true);

        void Create(TEntity TObject);

        void Create(IEnumerable<TEntity> entities);

        void Delete(TEntity TEntity);

        void Delete(Expression<Func<TEntity, Boolean>> predicate);

        void Delete(IEnumerable<TEntity> entities);

        void Delete(params object[] keys);

        void Update(TEntity TObject);

        IQueryable<TEntity> GetWithRawSql(string query, params object[] parameters);

        /// <summary>
        /// Maps raw SQL results to any T, entity or not.
        /// </summary>
        List<T> SqlQuery<T>(string query);
    }
}
