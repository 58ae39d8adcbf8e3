/*
 * Contract that hands out a write context and a read context of one type.
 */
using System.Data.Entity;

namespace Luck.Common.Core
{
    public interface IDbContextFactoryOfAllowRW<TContext> where TContext : DbContext, new()
    {
        TContext GetWriteDbContext();
        TContext GetReadDbContext();
    }
}
