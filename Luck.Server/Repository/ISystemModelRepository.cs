using Luck.Common.Core;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Repository
{
    /// <summary>
    /// Repository of SystemModel records, read and written through the generic read/write repository.
    /// </summary>
    public interface ISystemModelRepository : IGenericRepositoryOfAllowRW<SystemModel>
    {
    }
}
