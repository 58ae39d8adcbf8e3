/*
 * Unit of work that also exposes its write and read contexts; the implementations shown return
 * false from Commit on failure instead of throwing.
 */
using System;
using System.Data.Entity;

namespace Luck.Common.Core
{
    public interface IUnitOfWork<TContext> : IDisposable where TContext : DbContext, new()
    {
        /// <summary>写库上下文</summary>
        TContext Context { get; }
        /// <summary>读库上下文</summary>
        TContext ReadContext { get; }
        bool Commit();
        void RollBack();
    }
}
