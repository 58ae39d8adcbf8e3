using Luck.Common.Core;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// Repository of GoodsSecondaryCode records, read and written through the generic read/write repository.
    /// </summary>
    public interface IGoodsSecondaryCodeRepository : IGenericRepositoryOfAllowRW<GoodsSecondaryCode>
    {
    }
}
