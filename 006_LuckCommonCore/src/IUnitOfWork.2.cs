using System;
using System.Data.Entity;

namespace Luck.Common.Core
{
    /// <summary>
    /// Same contract as IUnitOfWork, but tied to a context type.
    /// </summary>
    public interface IUnitOfWork<TContext> : IDisposable where TContext : DbContext, new()
    {
        bool Commit();
        void RollBack();
    }
}
