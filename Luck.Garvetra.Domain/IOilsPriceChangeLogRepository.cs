using Luck.Common.Core;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// Repository of OilsPriceChangeLog records, read and written through the generic read/write repository.
    /// </summary>
    public interface IOilsPriceChangeLogRepository : IGenericRepositoryOfAllowRW<OilsPriceChangeLog>
    {
    }
}
