/*
 * Contract for a source that hands out a DbContext of one type.
 */
using System.Data.Entity;

namespace Luck.Common.Core
{
    public interface IDbContextFactory<TContext> where TContext : DbContext, new()
    {
        TContext GetDbContext();
    }
}
