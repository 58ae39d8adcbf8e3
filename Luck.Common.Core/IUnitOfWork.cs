/*
 * Unit of work without context access: commit or undo staged changes, then dispose.
 */
using System;

namespace Luck.Common.Core
{
    public interface IUnitOfWork : IDisposable
    {
        bool Commit();
        void RollBack();
    }
}
