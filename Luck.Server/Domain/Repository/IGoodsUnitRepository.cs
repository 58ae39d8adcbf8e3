using Luck.Common.Core;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Repository
{
    /// <summary>
    /// Repository of GoodsUnit records, read and written through the generic read/write repository.
    /// </summary>
    public interface IGoodsUnitRepository : IGenericRepositoryOfAllowRW<GoodsUnit>
    {
    }
}
