using Luck.Common.Core;
using Luck.Server.Domain.Repository;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// Repository of GoodsBatckStock records, read and written through the generic read/write repository.
    /// </summary>
    public interface IGoodsBatckStockRepository : IGenericRepositoryOfAllowRW<GoodsBatckStock>
    {
    }
}
