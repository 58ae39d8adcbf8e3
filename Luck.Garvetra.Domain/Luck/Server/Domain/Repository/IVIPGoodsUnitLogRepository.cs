using Luck.Common.Core;
using Luck.Server.Domain.Repository;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Server.Domain.Repository
{
    /// <summary>
    /// Repository of VIPGoodsUnitLog records, read and written through the generic read/write repository.
    /// </summary>
    public interface IVIPGoodsUnitLogRepository : IGenericRepositoryOfAllowRW<VIPGoodsUnitLog>
    {
    }
}
