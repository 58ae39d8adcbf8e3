using Luck.Common.Core;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// Repository of OrderLog records, read and written through the generic read/write repository.
    /// </summary>
    public interface IOrderLogRepository : IGenericRepositoryOfAllowRW<OrderLog>
    {
    }
}
