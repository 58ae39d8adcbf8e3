using Luck.Common.Core;
using Luck.Server.Domain.Repository;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// Repository of GoodsGiveawayLog records, read and written through the generic read/write repository.
    /// </summary>
    public interface IGoodsGiveawayLogRepository : IGenericRepositoryOfAllowRW<GoodsGiveawayLog>
    {
    }
}
